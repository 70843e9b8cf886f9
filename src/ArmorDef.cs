using UnityEngine;

public class ArmorDef : ScriptableObject
{
	public bool IsPlayer;	// relic of the past, unsure if it is still useful?
	public float BaseHP = 100;
	/// <summary>
	/// The array is indexed by AttackType as an int and holds damage multipliers, where 1 means no
	/// resistance and 0 means immune.
	/// </summary>
	public float[] Resistances = new float[AttackInfo.TotalAttackTypeCount];

	public static void ApplyResistances(AttackInfo incomingAttack, AttackableObject obj)
	{
		if (obj.Armor)
		{
			int type = (int)incomingAttack.Type;
			float resist = 1;	// no resistance by default
			// Attack types past the end of the array take full damage.
			if (type < obj.Armor.Resistances.Length)
			{
				resist = obj.Armor.Resistances[type];
			}
			// This changes the passed attack in place, so it must be applied only once per attack.
			incomingAttack.Damage *= resist;
		}
	}

	public static float ReturnResistance(AttackInfo incomingAttack, AttackableObject obj)
	{
		if (obj.Armor)
		{
			int type = (int)incomingAttack.Type;
			float resist = 1;	// no resistance by default
			if (type < obj.Armor.Resistances.Length)
			{
				resist = obj.Armor.Resistances[type];
			}
			return resist;
		}
		return 1;
	}

	public static float CalcInitialHP(AttackableObject obj)
	{	
		float flHP = 1;
		if (obj.Armor)
		{
			if ((obj as Player) != null)
			{
				//scaled by player tier & prestige
				float baseHP = GameData.GetInstance().GetLevellingData().GetPlayerBaseHP();
				flHP = baseHP * GameData.GetInstance().GetPlayerData().GetStats().m_fHPScale;
			}
			else
			{
				//scaled via difficulty
				float baseHP = obj.Armor.BaseHP;
				flHP = baseHP * GameData.GetInstance().GetLevellingData().GetEnemyScalingData(obj.GetLevel()).fHPScale;
			}
			// Rounding keeps hit points whole; for example 100 base HP with a 1.37 scale gives
			// 137.
			flHP = Mathf.Round(flHP);	// ensure even values across the board
		}		
		return flHP;
	}

	//return a crude estimate of how many lockons are required to kill this attackable
	public static int GetMaxLockOns(AttackableObject obj, AttackInfo incomingAttack)
	{
		// This applies the resistance to the caller's attack in place, so its damage stays reduced
		// after the call.
		ArmorDef.ApplyResistances(incomingAttack, obj);	// apply resist
		// Zero damage, for example from full resistance, can never kill, so it needs the most lockons.
		if (incomingAttack.Damage <= 0)
		{
			return int.MaxValue;
		}
		int iLockCount = Mathf.CeilToInt(obj.GetHP() / incomingAttack.Damage);	// that should be more or less the worst case
		return iLockCount;
	}

	//call this when loading an asset, to fix up any deltas between code and .asset files
	public bool ValidateResistances()
	{
		int data_len = 0;
		if (Resistances != null)
		{
			data_len = Resistances.Length;
		}
		if (data_len != AttackInfo.TotalAttackTypeCount)
		{			
			float[] data = new float[AttackInfo.TotalAttackTypeCount];
			for (int i = 0; i < data.Length; ++i)
			{
				if (i < data_len)
				{
					data[i] = Resistances[i];
				}
				else
				{
					// Slots added to pad the array default to 1, no resistance.
					data[i] = 1.0f;
				}
			}
			Resistances = data;
			return true;
		}
		return false;
	}
}
