/*
 * Lets the player block NPC attacks with shield charges. BlockNPCAttackID spends a charge to
 * register a tap for one NPC attack ID, and the tap is kept for 8 seconds. When an attack reaches
 * the shield, TestForBlock looks for a live tap with the same ID. A match scales the damage by the
 * player's block scale, marks the attack blocked and clears the miss count. Update ages the taps
 * and recharges the cooldown, and consecutive misses counted by OnFailedToBlockAttack can spawn a
 * shield tutorial for early players.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerShield : AttackableObject
{
	public float m_BlockThresholdAngle = 30f;

	public float m_NiceBlockAngle = 15f;

	private float m_fShieldFade = 1f;

	public GameObject m_ImpactEffect;

	private bool m_bShieldHitFlashActive;

	private float m_fShieldHitFlash;

	private Color m_OriginalColor;

	private float m_fTargetAngle;

	private float m_fCurrentAngle;

	private const float m_CooldownTime = 8f;

	private const int m_MaxCharges = 2;

	private PlayerCooldown m_CoolDown = new PlayerCooldown();

	/// <summary>
	/// Live taps, aged and expired in UpdateBlocks; several may share an attack ID.
	/// </summary>
	private List<PlayerShieldBlock> m_BlockTaps = new List<PlayerShieldBlock>();

	private const float k_fBlockTapValidTime = 8f;

	private int m_iLastBlockedAttackID;

	[SerializeField]
	private GameObject m_shieldMissTutorialPrefab;

	private GameObject m_shieldMissTutorialInst;

	private int m_shieldBlocksMissed;

	private float m_tutorialShieldChargeReloadFactor = 1f;

	private bool m_showShieldTutorialWhenTooManyMisses = true;

	private void Awake()
	{
		InventoryItem equippedItem = GameData.GetInstance().GetActiveKnightState().GetEquippedItem(ItemSlot.Shield);
		// Defaults when no shield item is equipped: 3 charges, 9 seconds to reload.
		int maxCharges = 3;
		float cooldownReloadTime = 9f;
		if (null != equippedItem)
		{
			maxCharges = (int)equippedItem.GetStats().m_fWeaponCapacity;
			// Reload rate is read as milliseconds, so 6000 gives 6 seconds; capacity is truncated
			// to a whole count.
			cooldownReloadTime = equippedItem.GetStats().m_fReloadRate / 1000f;
		}
		this.m_CoolDown.Init(maxCharges, cooldownReloadTime, 1, 0f, 0f);
		this.m_CoolDown.m_RechargeAudio = "Player_ShieldReady";
		this.m_CoolDown.m_Parent = base.transform;
		bool overrideLimitedByLevel = false;
		// The miss tutorial is offered only while its cap level is not unlocked and the player's
		// level is at most the configured maximum.
		this.m_showShieldTutorialWhenTooManyMisses = !GameDataUnlocking.GetLevelUnlocked(CoreValues.Get().Tutorials.DynamicShieldSpawnLevelCap, ref overrideLimitedByLevel);
		this.m_showShieldTutorialWhenTooManyMisses &= GameData.GetInstance().GetPlayerData().GetCurrentLevel() <= CoreValues.Get().Tutorials.DynamicShieldMaxPlayerLevel;
		this.Friendly = true;
	}

	private void Update()
	{
		this.UpdateBlocks();
		float rechargeRate = 1f;
		// The item effect and tutorial factor speed up recharge by scaling elapsed time: an effect
		// of 0.25 with factor 2 runs it at 2.5 times.
		rechargeRate += ItemEffects.GetInstance().GetItemEffectPercentage(EItemEffectType.IncreaseShieldRechargeRate);
		rechargeRate *= this.m_tutorialShieldChargeReloadFactor;
		this.m_CoolDown.Process(Time.deltaTime * rechargeRate, true, false);
	}

	public PlayerCooldown GetCooldown()
	{
		return this.m_CoolDown;
	}

	public bool IsOnCooldown()
	{
		// True only with zero charges, not while a charge is merely recharging.
		return this.m_CoolDown.GetNumCharges() == 0;
	}

	public EShieldHitResult TestForBlock(AttackInfo atk)
	{
		if (atk.Blockable)
		{
			bool blocked = false;
			blocked = this.WasAttackBlocked(atk);
			if (blocked)
			{
				this.m_bShieldHitFlashActive = true;
				this.m_fShieldHitFlash = 1f;
				float shieldBlockDamageScale = GameData.GetInstance().GetPlayerData().GetShieldBlockDamageScale(atk.Level);
				// Returns PartBlocked because damage is scaled, not removed; clearing Blockable
				// makes a repeat test of this AttackInfo pass through without scaling again.
				atk.Damage *= shieldBlockDamageScale;
				atk.Blocked = true;
				atk.Blockable = false;
				ItemEffects.GetInstance().OnTriggerEvent(EItemEffectTrigger.OnBlock);
				this.m_shieldBlocksMissed = 0;
				return EShieldHitResult.PartBlocked;
			}
			return EShieldHitResult.PassedThrough;
		}
		return EShieldHitResult.PassedThrough;
	}

	public override void OnAttacked(AttackInfo atk)
	{
		Player player = Game.GetInstance().GetPlayer();
		// Hits on the shield itself are passed to the player.
		player.OnAttacked(atk);
	}

	public void BlockNPCAttackID(int iID)
	{
		if (this.m_CoolDown.GetNumCharges() > 0)
		{
			PlayerShieldBlock playerShieldBlock = new PlayerShieldBlock(Vector3.one, Vector3.one);
			this.m_BlockTaps.Add(playerShieldBlock);
			playerShieldBlock.m_iNPCAttackID = iID;
			playerShieldBlock.m_fAge = 0f;
			// Charges are counted before consuming, so 1 means this tap used the last one.
			playerShieldBlock.m_iChargesLeft = this.m_CoolDown.GetNumCharges();
			PTAudio.GetInstance().Play("Player_ShieldSuccess", base.transform.position, false);
			this.m_CoolDown.ConsumeCharge();
			Analytics.GetCastedInstance().GetStatsTracker().Count(AnalyticsStatsTracker.ECount.ShieldUses);
		}
	}

	private void UpdateBlocks()
	{
		int count = this.m_BlockTaps.Count;
		float deltaTime = Time.deltaTime;
		// Reverse order lets RemoveAt run without skipping the next element; age uses scaled frame
		// time.
		for (int i = count - 1; i >= 0; i--)
		{
			this.m_BlockTaps[i].m_fAge += deltaTime;
			if (this.m_BlockTaps[i].m_fAge >= k_fBlockTapValidTime)
			{
				this.m_BlockTaps.RemoveAt(i);
			}
		}
	}

	public bool IsAttackBlocked(int NPCAttackID)
	{
		for (int i = 0; i < this.m_BlockTaps.Count; i++)
		{
			PlayerShieldBlock playerShieldBlock = this.m_BlockTaps[i];
			if (playerShieldBlock.m_iNPCAttackID == NPCAttackID)
			{
				return true;
			}
		}
		return false;
	}

	private bool WasAttackBlocked(AttackInfo atk)
	{
		// The threat indicator is told about every blockable attack reaching the shield, matched
		// or not.
		HUDThreatIndicator.OnAttackReachedPlayerShield(atk.NPCAttackID);
		Camera mainCamera = Game.GetInstance().GetCameraManager().GetMainCamera();
		Vector3 originScreenPos = mainCamera.WorldToScreenPoint(atk.OriginPos);
		Vector3 hitScreenPos = mainCamera.WorldToScreenPoint(atk.HitPos);
		Vector2 attackScreenDir = new Vector2(originScreenPos.x - hitScreenPos.x, originScreenPos.y - hitScreenPos.y);
		attackScreenDir.Normalize();
		for (int i = 0; i < this.m_BlockTaps.Count; i++)
		{
			PlayerShieldBlock playerShieldBlock = this.m_BlockTaps[i];
			// Only the first matching tap plays effects; it is not removed, so a later attack with
			// that ID can match it again until it expires.
			if (playerShieldBlock.m_iNPCAttackID == atk.NPCAttackID)
			{
				if (this.m_BlockTaps[i].m_iNPCAttackID != this.m_iLastBlockedAttackID)
				{
					this.m_iLastBlockedAttackID = this.m_BlockTaps[i].m_iNPCAttackID;
				}
				GameObject impactEffect = PTPoolManager.AllocFromPool(this.m_ImpactEffect) as GameObject;
				impactEffect.transform.parent = base.transform.parent;
				impactEffect.transform.position = atk.HitPos;
				// The extra 90 degrees about x turns the effect's local up axis toward the hit
				// normal.
				impactEffect.transform.rotation = Quaternion.LookRotation(atk.HitNormal) * Quaternion.Euler(90f, 0f, 0f);
				if (playerShieldBlock.m_iChargesLeft == 1)
				{
					PTAudio.GetInstance().Play("Player_ShieldBlockLast", base.transform.position, false);
				}
				else
				{
					PTAudio.GetInstance().Play("Player_ShieldBlock", base.transform.position, false);
				}
				return true;
			}
		}
		return false;
	}

	public void SetTutorialShieldChargeReloadFactor(float factor)
	{
		this.m_tutorialShieldChargeReloadFactor = factor;
	}

	public void OnFailedToBlockAttack()
	{
		if (this.m_showShieldTutorialWhenTooManyMisses)
		{
			if (!GameData.GetInstance().GetStatTracker().Stats.ContainsKey("ShieldThreatsBlockedTotalCount"))
			{
				GameData.GetInstance().GetStatTracker().Stats.Add("ShieldThreatsBlockedTotalCount", 0.0);
			}
			double totalBlocks = GameData.GetInstance().GetStatTracker().GetValue("ShieldThreatsBlockedTotalCount");
			// Stops counting once the ShieldThreatsBlockedTotalCount stat exceeds the configured
			// maximum.
			if (totalBlocks > CoreValues.Get().Tutorials.DynamicShieldMaxShieldBlocks)
			{
				return;
			}
			this.m_shieldBlocksMissed++;
			if (this.m_shieldBlocksMissed >= CoreValues.Get().Tutorials.DynamicShieldConcecutiveBlockFailCount)
			{
				// Any tutorial already showing is aborted and destroyed before a new one replaces
				// it.
				if (null != this.m_shieldMissTutorialInst)
				{
					this.m_shieldMissTutorialInst.GetComponent<PTTutorial>().OnAbort();
					UnityEngine.Object.DestroyImmediate(this.m_shieldMissTutorialInst);
				}
				this.m_shieldMissTutorialInst = (UnityEngine.Object.Instantiate(this.m_shieldMissTutorialPrefab) as GameObject);
				this.m_shieldMissTutorialInst.GetComponent<PTTutorial>().Show();
				// Counting restarts, so with a threshold of 3 the next tutorial needs three more
				// misses in a row.
				this.m_shieldBlocksMissed = 0;
			}
		}
	}
}
