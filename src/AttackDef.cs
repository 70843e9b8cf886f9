using UnityEngine;

public class AttackDef : ScriptableObject
{
	public AttackSource Source;					// enemy or player attack
	public AttackType Type;						// neutral, elemental (fire), etc
	public AttackDamageType DamageType;			// Single or Spread
	public ItemSlot PlayerSlot;					// gun, cannon, carapace...
	public bool Blockable;						// missiles blockable by shield arm?
	public AttackHitFlash HitFlash;				// which style of hit effect to use?
	public bool MultiLockOn;					// only allow the attack to damage first target or all targets within its radius or line of travel?

	public float Damage;						// amount of damage inflicted	
	public float AoEPercentage;
	public float BlastRadius;					// radius of area of effect
	public float FalloffPercentage;				// share of the blast radius where damage starts to drop, reaching none at the edge
	public float NPCDamageModifier = 1.0f;		// how much should this attack scale based on NPC damage setting in Options
	public float PlayerDamageScale = 1.0f;		// how much should this attack scale based on player damage 

	public void GetAttackInfo(AttackInfo inf, int iLevel=1)
	{
		inf.Source = this.Source;
		inf.Type = this.Type;
		inf.Slot = this.PlayerSlot;
		inf.Blockable = this.Blockable;
		inf.Blocked = false;
		inf.HitFlash = this.HitFlash;
		inf.Damage = this.Damage;
		inf.AoEPercentage = this.AoEPercentage;
		inf.BlastRadius = this.BlastRadius;
		inf.FalloffPercentage = this.FalloffPercentage;
		inf.Crit = false;
		inf.DamageType = this.DamageType;
		inf.Level = iLevel;

		if (Source == AttackSource.Player && Type != AttackType.Stomp)
		{
			
			// Player attacks other than stomp take their damage from player stats, so the Damage
			// set above is overwritten.
			CalcRealPlayerDamage(inf);	// calc real damage			
			NPCDamageModifier = 1.0f;						// remove npc modifier
		}
		else
		{
			// scale npc damage based on level
			EnemyLevelScaling levelInfo = GameData.GetInstance().GetLevellingData().GetEnemyScalingData(iLevel);
			inf.Damage *= levelInfo.fDamageScale;

		}
	}

	public void CalcRealPlayerDamage(AttackInfo inf)
	{
		//player damage stats
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		PlayerStats stats = player.GetStats();
		if (inf.Slot == ItemSlot.Weapon_Gun)
		{
			inf.Damage = stats.m_fGunDamage;
		}
		if (inf.Slot == ItemSlot.Weapon_Cannon)
		{
			inf.Damage = stats.m_fCannonDamage;

			if (stats.m_cannonSubtype != ItemSubType.LightningCannon && (stats.m_fCannonBlastRadius > 0.0f))
			{
				// nonlightning cannon, player defines blast radius
				inf.BlastRadius = stats.m_fCannonBlastRadius;
			}
		}
		if (inf.Slot == ItemSlot.Weapon_Carapace)
		{
			inf.Damage = stats.m_fCarapaceDamage;
		}
		if (inf.Slot == ItemSlot.Weapon_Melee)
		{
			inf.Damage = stats.m_fMeleeDamage;
		}		
		// apply the random multiplier
		inf.Damage = inf.Damage * Random.Range(0.95f, 1.05f);
		
		/// finally apply the global modifier
		inf.Damage *= stats.m_fBaseDamageScale;

		// crit chance
		if (inf.Slot != ItemSlot.Weapon_Melee && Random.Range(0.0f, 1.0f) <= stats.m_fCritChance)
		{
			inf.Damage *= (1 + stats.m_fCritDamage);
			inf.Crit = true;
		}

		float percentageIncrease = ItemEffects.GetInstance().GetItemEffectPercentage(EItemEffectType.DamageIncrease);
		if (percentageIncrease > 0.0f)
		{
			// damage increase boost
			inf.Damage += inf.Damage * percentageIncrease;
		}

		// The per-attack scale is applied last, after every other modifier.
		inf.Damage *= PlayerDamageScale;
	}
}
