/*
 * Decides whether a drop yields an item crate, what quality the crate has and which slot and
 * subtype it fills. OnLevelStart builds one item drop scale from the challenge type, any earlier
 * success, item effects and the loot consumable, then computes a weight for each table entry.
 * DoLootRoll uses that scale to roll a quality, trying the highest first, and can fall back to a
 * Masterwork pity drop. It then rebuilds the weights for the rolled quality and draws an entry by
 * cumulative weight. Each LootDroppable caches the player's best item for its slot and subtype,
 * and raises its own weight when that item scores below the table average.
 */
using System;
using UnityEngine;

// Tables and rolls for dropping random weapons and loot
public class LootDrops
{
	private const float k_fMinPityTimerDuration = 900;
	private const float k_fMaxPityTimerDuration = 7200;

	/// <summary>
	/// Largest extra multiplier an entry can gain. An entry whose best item scores 0 gets base
	/// weight × (1 + 2.0), which is 3× base; see LootDroppable.RecalcWeight.
	/// </summary>
	public const float k_fMaxWeightBoostForLowOrEmptySlot = 2.0f;

	/// <summary>
	/// Sums of the current weights from the last RecalcWeights call. The pickers draw values in the
	/// range 0 to these totals, so the totals must be rebuilt whenever the weights change, or the
	/// draw can run past every entry and return null.
	/// </summary>
	float m_totalWeight;
	float m_totalWeaponWeight;
	float m_totalArmorWeight;

	/// <summary>
	/// Fixed table with one entry per slot and subtype, walked in this order by the pickers. All
	/// base weights are 1.0, and the last two entries are pickable only when the rolled quality is
	/// at least Artifact.
	/// </summary>
	LootDroppable[] m_Droppables =
	{
	    new LootDroppable(ItemSlot.Helm,ItemSubType.Helm, 1.0f, false,ItemQuality.Common),
		new LootDroppable(ItemSlot.Carapace,ItemSubType.Carapace, 1.0f, false,ItemQuality.Common),
		new LootDroppable(ItemSlot.Pauldrons, ItemSubType.Pauldrons, 1.0f, false,ItemQuality.Common),
		new LootDroppable(ItemSlot.Chest,ItemSubType.Chest, 1.0f, false,ItemQuality.Common),
		new LootDroppable(ItemSlot.Legs,ItemSubType.Legs, 1.0f, false,ItemQuality.Common),
		new LootDroppable(ItemSlot.Shield,ItemSubType.Shield, 1.0f, false,ItemQuality.Common),

		new LootDroppable(ItemSlot.Weapon_Gun, ItemSubType.Stubber, 1.0f, true,ItemQuality.Common),
		new LootDroppable(ItemSlot.Weapon_Gun, ItemSubType.Melta, 1.0f, true,ItemQuality.Common),

		new LootDroppable(ItemSlot.Weapon_Cannon, ItemSubType.BattleCannon, 1.0f, true,ItemQuality.Common),
		new LootDroppable(ItemSlot.Weapon_Cannon, ItemSubType.ThermalCannon, 1.0f, true,ItemQuality.Common),
		new LootDroppable(ItemSlot.Weapon_Cannon, ItemSubType.GatlingCannon, 1.0f, true,ItemQuality.Common),
		
		new LootDroppable(ItemSlot.Weapon_Carapace, ItemSubType.RocketLauncher, 1.0f, true,ItemQuality.Common),
		new LootDroppable(ItemSlot.Weapon_Carapace, ItemSubType.MissileLauncher, 1.0f, true,ItemQuality.Common),
		new LootDroppable(ItemSlot.Weapon_Carapace, ItemSubType.AutoCannon, 1.0f, true,ItemQuality.Common),
		
		new LootDroppable(ItemSlot.Weapon_Melee, ItemSubType.Chainsword, 1.0f, true,ItemQuality.Common),
		new LootDroppable(ItemSlot.Weapon_Melee, ItemSubType.PowerFist, 1.0f, true,ItemQuality.Artifact),
		new LootDroppable(ItemSlot.Weapon_Cannon, ItemSubType.LightningCannon, 1.0f, true,ItemQuality.Artifact)
	};
	
	/// <summary>
	/// Multiplies every quality probability in DoLootRoll. OnLevelStart sets it for each level and
	/// forces it to 0 in the prologue, which also blocks the pity drop.
	/// </summary>
	float m_globalItemDropRateScale = 1.0f;
	float m_globalResourceDropRateScale = 1.0f;

	private static LootDrops s_Instance = null;
	private static  TalroLor s_Log = TalroLor.Create("LootDrops");

	/// <summary>
	/// Creates the one shared instance on first use, so the scales and weights set in OnLevelStart
	/// are the same ones DoLootRoll reads later.
	/// </summary>
	public static LootDrops GetInstance()
	{
		if ( s_Instance == null)
		{
			s_Instance = new LootDrops();
		}

		return s_Instance;
	}

	// Called on a level load
	public void OnLevelStart(GameDataChallenge chal)
	{
		// The scale starts from the global value and is multiplied by one factor for the challenge
		// type; types not in the switch keep only the global value. Example: global 1.0 with a
		// first-time Story factor of 2.0 gives 2.0.
		float fScale = CoreValues.Get().Loot.DropScale_Global;

		// Any best-star result above 0 counts as an earlier success and selects the replay factor.
		bool bSucceededBefore = (chal.GetBestStars() > 0);

		switch(chal.GetChallengeType())
		{
			case EChallengeType.Story:
			{
				if (bSucceededBefore == false)
				{
					fScale *= CoreValues.Get().Loot.DropScale_Story_FirstTime;
				}
				else
				{
					fScale *= CoreValues.Get().Loot.DropScale_Story_Replay;
				}
				break;
			}

			case EChallengeType.Challenge:
			{
				if (bSucceededBefore == false)
				{
					fScale *= CoreValues.Get().Loot.DropScale_Challenge_FirstTime;
				}
				else
				{
					fScale *= CoreValues.Get().Loot.DropScale_Challenge_Replay;
				}
				break;
			}

			case EChallengeType.Patrol:
			{
				fScale *= CoreValues.Get().Loot.DropScale_Patrol;
				break;
			}

			case EChallengeType.Periodic:
			{
				// Daily/active
				fScale *= CoreValues.Get().Loot.DropScale_Daily;
				break;
			}
		}

		m_globalItemDropRateScale = fScale;

		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

		// A negative stored timer is treated as unset and gets a fresh random value. Zero is left
		// as it is, because zero is what grants the pity drop.
		if (playerData.GetLootDropPityTimer() < 0)
		{
			ResetPityTimer();
		}

		float fIncreaseModifier = ItemEffects.GetInstance().GetItemEffectPercentage(EItemEffectType.IncreaseItemDropRate);

		// The effect percentage is a fraction added on top, so 0.25 turns a scale of 2.0 into 2.5.
		// Zero or negative values leave the scale unchanged.
		if (fIncreaseModifier > 0)
		{
			m_globalItemDropRateScale *= (1.0f + fIncreaseModifier);
		}

		if ( GameData.GetInstance().GetConsumables().IsCurrentlyActive(EConsumable.BoostLoot))
		{
			float fBoostLootMod = CoreValues.Get().Consumables.LOOTRATEMUL;

			m_globalItemDropRateScale *= fBoostLootMod;
		}

		// Passing true refreshes every entry's cached best item. DoLootRoll passes false and
		// reuses that cache. This runs before the prologue override below.
		RecalcWeights(true);

		// Override this in the prologue
		if ( GameData.GetInstance().IsPrologueActive() )
		{
			// A zero scale makes every quality probability 0 and fails the pity condition, so
			// DoLootRoll never produces an item while the prologue is active.
			m_globalItemDropRateScale = 0.0f;
		}
	}

	// Called once at the start of a level, but also after the player has got a qualified item
	public void RecalcWeights(bool firstTime, ItemQuality qual = ItemQuality.Common)
	{
		// Works in two passes. The first averages the best-item gear score over all 17 entries,
		// with empty slots counting as 0. The second rescales each weight against that average and
		// rebuilds the three totals.
		m_totalWeight = 0;
		m_totalWeaponWeight = 0.0f;
		m_totalArmorWeight = 0.0f;

		float gearScoreAvg = 0;
		int slotCount = 0;

		foreach(LootDroppable Drp in m_Droppables)
		{
			if(firstTime == true)
			{
				Drp.FindCurrentBestItem();
			}

			gearScoreAvg += Drp.GetCurrentBestItemGearScore();
			slotCount++;
		}

		float fAverage = gearScoreAvg / slotCount;

		foreach(LootDroppable Drp in m_Droppables)
		{
			Drp.RecalcWeight(fAverage, qual);
			m_totalWeight += Drp.GetWeight();

			if ( Drp.IsWeapon())
			{
				m_totalWeaponWeight += Drp.GetWeight();
			}

			if ( Drp.IsArmor())
			{
				m_totalArmorWeight += Drp.GetWeight();
			}
		}
	}

	// Pick a weighted random item from the list
	public LootDroppable PickWeightedRandomDroppable()
	{
		// Cumulative-range draw. With weights 1, 2 and 3 (total 6), a roll of 2.5 skips [0,1] and
		// lands in [1,3], so the second entry is returned. The bounds are inclusive, so a value on
		// a shared edge goes to the earlier entry.
		float fRand = UnityEngine.Random.Range(0, m_totalWeight);
		float fAccumulatedWeight = 0;

		for(int i=0;i<m_Droppables.Length;i++)
		{
			float fDrpWeight = m_Droppables[i].GetWeight();
			float fDrpMinWeight = fAccumulatedWeight;
			float fDrpMaxWeight = fAccumulatedWeight+fDrpWeight;

			if ( fRand >= fDrpMinWeight && fRand <= fDrpMaxWeight)
			{
				return m_Droppables[i];
			}
			else
			{
				fAccumulatedWeight = fDrpMaxWeight;
			}
		}
		
		return null;
	}

	public LootDroppable PickWeightedRandomDroppable_Weapon()
	{
		// Same draw limited to weapon entries. The accumulator advances only over weapons, so its
		// ranges line up with m_totalWeaponWeight.
		float fRand = UnityEngine.Random.Range(0, m_totalWeaponWeight);
		float fAccumulatedWeight = 0;
		
		for(int i=0;i<m_Droppables.Length;i++)
		{
			LootDroppable drp = m_Droppables[i];
			
			if ( drp.IsWeapon())
			{
				float fDrpWeight = drp.GetWeight();
				float fDrpMinWeight = fAccumulatedWeight;
				float fDrpMaxWeight = fAccumulatedWeight+fDrpWeight;
				
				if ( fRand >= fDrpMinWeight && fRand <= fDrpMaxWeight)
				{
					return drp;
				}
				else
				{
					fAccumulatedWeight = fDrpMaxWeight;
				}
			}
		}
		
		return null;
	}
	
	public LootDroppable PickWeightedRandomDroppable_Armor()
	{
		// Walks the non-weapon entries, which are exactly the IsArmor ones, so the ranges line up
		// with m_totalArmorWeight.
		float fRand = UnityEngine.Random.Range(0, m_totalArmorWeight);
		float fAccumulatedWeight = 0;
		
		for(int i=0;i<m_Droppables.Length;i++)
		{
			LootDroppable drp = m_Droppables[i];
			
			if ( !drp.IsWeapon())
			{
				float fDrpWeight = drp.GetWeight();
				float fDrpMinWeight = fAccumulatedWeight;
				float fDrpMaxWeight = fAccumulatedWeight+fDrpWeight;
				
				if ( fRand >= fDrpMinWeight && fRand <= fDrpMaxWeight)
				{
					return drp;
				}
				else
				{
					fAccumulatedWeight = fDrpMaxWeight;
				}
			}
		}
		
		return null;
	}

	public float GetGlobalItemDropScale()
	{
		return m_globalItemDropRateScale;
	}

	public float GetGlobalResourceDropScale()
	{
		return m_globalResourceDropRateScale;
	}

	public InventoryItem DoLootRoll(LootDef def, int iLevel)
	{
        // When drops are not allowed, no roll is made and the pity timer is left untouched.
        if ( !GameData.GetInstance().AreLootDropsAllowed() )
        {
            return null;
        }

		InventoryItem returnItem = null;

		// The integer Range excludes its upper bound, so the level shifts by -2 to +2 and is then
		// clamped. Level 10 becomes 8 to 12; level 1 becomes 1 to 3.
		iLevel = Mathf.Clamp(iLevel + UnityEngine.Random.Range(-2,3), 1, GameDataLevelling.GetPlayerLevelCap());

		if(returnItem == null)
		{
			bool bMadeRoll = false;

			// Calculate probabilities for the item quality, from highest to lowest
			float fQualityRoll = UnityEngine.Random.Range(0.0f, 100.0f);

			ItemQuality eFinalQuality = ItemQuality.Common;

			// Indices 4 down to 0 are treated as ItemQuality values and tested against one shared
			// roll in 0 to 100. The first quality whose scaled probability exceeds the roll wins,
			// so higher indices take priority. Example: rate 5 × curve 1.2 × global 1.5 × VIP 1.0
			// gives 9, so a roll of 7.3 yields that quality. def must supply at least five rates
			// and five curves.
			for(int i=4;i>=0;i--)
			{
				float fQualityProb = def.ItemQualityDropRates[i];

				// Boost chance by level
				fQualityProb *= def.ItemQualityCurves[i].Evaluate(iLevel);

				// Boost by global scale
				fQualityProb *= m_globalItemDropRateScale;

				// Boost by VIP level
				int iVIPLevel 		= GameData.GetInstance().GetPlayerData().GetVIPLevel();
				// VIPBens is indexed directly by the VIP level, so it needs an entry for every
				// level the player can hold.
				float fVIPBonus 	= CoreValues.Get().VIPBens[iVIPLevel].LDQ;

				fQualityProb *= fVIPBonus;

				if (fQualityRoll < fQualityProb)
				{
					bMadeRoll = true;
					eFinalQuality = ((ItemQuality)i);

					// While the loot consumable is active, any quality other than Masterwork or
					// Artifact moves up one step with probability LOOTQUALBIAS.
					if ( GameData.GetInstance().GetConsumables().IsCurrentlyActive(EConsumable.BoostLoot) )
					{
						float fQualBoost = CoreValues.Get().Consumables.LOOTQUALBIAS;
						float fQualityRand = UnityEngine.Random.Range(0,1.0f);
						if ( eFinalQuality != ItemQuality.Masterwork && eFinalQuality != ItemQuality.Artifact && fQualityRand < fQualBoost )
						{
							eFinalQuality++;
						}
					}

					break;
				}
			}

			// Are we owed a free roll?
			if	(	(bMadeRoll == false)
				&&	(GameData.GetInstance().GetPlayerData().GetLootDropPityTimer() == 0)
				&&	(m_globalItemDropRateScale > 0.0f) )
			{
				// Pity drop: a failed roll becomes Masterwork only when the stored timer is
				// exactly 0 and the item scale is positive.
				bMadeRoll = true;
				eFinalQuality = ItemQuality.Masterwork;
			}

			if ( bMadeRoll == true)
			{
				// Got an item!
				if(eFinalQuality >= ItemQuality.Masterwork)
				{
					// Any quality at Masterwork or later in ItemQuality order restarts the pity
					// timer with a new random duration.
					ResetPityTimer();
				}

				// Pick the item we want from the weighted list
				RecalcWeights(false, eFinalQuality);
				// The weights were just rebuilt for the rolled quality from the cached best items,
				// so Artifact-minimum entries drop out of any lower-quality draw.
				LootDroppable drp = PickWeightedRandomDroppable();

				// And make it for real
				returnItem = GenerateItemCrate(drp, iLevel, eFinalQuality);
			}
		}

		return returnItem;
	}

	public InventoryItem GenerateItemCrate(LootDroppable drp, int iLevel, ItemQuality eQual, float chanceOfNamedItem = 0.0f)
	{
		ItemSlot eLootSlot 	= drp.GetSlot();	

		InventoryItem cretItem = null;

		// The crate is created with no slot and given its slot and subtype afterwards. The crate
		// kind follows InventoryItem.SlotIsWeapon for the slot, not the entry's own weapon flag.
		cretItem = new InventoryItem(ItemSlot.None, eQual, iLevel);
		bool isWeapon = InventoryItem.SlotIsWeapon(eLootSlot);
		cretItem.SetAsCrate(isWeapon ? ItemCrateType.Weapon : ItemCrateType.Armor);

		cretItem.SetSubType(drp.GetSubType());
		cretItem.SetSlot(eLootSlot);

		return cretItem;
	}

	private void ResetPityTimer()
	{
		float fMinPityTimer = CoreValues.Get().Loot.PityTimerMin;
		float fMaxPityTimer = CoreValues.Get().Loot.PityTimerMax;

		// The float Range can return either bound, so the duration falls anywhere from
		// PityTimerMin to PityTimerMax inclusive.
		float fPityTimer = UnityEngine.Random.Range(fMinPityTimer, fMaxPityTimer);

		GameData.GetInstance().GetPlayerData().SetLootDropPityTimer(fPityTimer);
	}
}

/// <summary>
/// One table entry: a slot and subtype with a base weight, a weapon flag, a minimum quality, and
/// the current weight that RecalcWeight derives.
/// </summary>
public class LootDroppable
{
	ItemSlot m_slot;
	ItemSubType m_subtype;

	float m_baseweight;

	bool m_isWeapon;

	ItemQuality m_minQuality;

	float m_currweight;
	/// <summary>
	/// The player's best item for this slot and subtype, cached by FindCurrentBestItem. Null counts
	/// as a gear score of 0.
	/// </summary>
	InventoryItem m_currentBestItem;


	public LootDroppable(ItemSlot slot, ItemSubType subtype, float baseWeight, bool isWeapon, ItemQuality minQuality)
	{
		m_slot = slot;
		m_subtype = subtype;
		m_baseweight = baseWeight;
		m_isWeapon = isWeapon;
		m_minQuality = minQuality;
	}

	public void FindCurrentBestItem()
	{
		m_currentBestItem = GameData.GetInstance().GetInventory().FindCurrentBestItem(m_slot, m_subtype, 0);
	}

	public float GetCurrentBestItemGearScore()
	{
		if(m_currentBestItem!=null)
		{
			return m_currentBestItem.CalcGearScore();
		}
		else
		{
			return 0;
		}
	}

	public void RecalcWeight(float averageGearScore, ItemQuality qual)
	{
		// Each call restarts from the base weight, so boosts never compound across calls.
		m_currweight = m_baseweight;

		// Check item type unlock
		bool bExcludeItem = (WargearDatabase.GetInstance().GetItemDef(m_subtype).unlocked == false);

		// An entry gets weight 0 when its minimum quality is above the rolled one, or when its
		// subtype's WargearDatabase definition is not unlocked.
		if(qual< m_minQuality)
			bExcludeItem = true;

		if(bExcludeItem)
		{
			m_currweight = 0.0f;		// Nuke weight
		}
		else
		{
			// Modify weight based on the score between this item and the player's current best
			float playerScore = GetCurrentBestItemGearScore();

			// Only entries below the average are boosted, in proportion to how far below they are.
			// Average 200 and score 50 give ratio 0.25, difference 0.75 and multiplier 1 + 2.0 ×
			// 0.75 = 2.5; a score of 0 gives 3.0. Entries at or above the average keep their base
			// weight.
			if(playerScore < averageGearScore)
			{
				float fRatio = playerScore / averageGearScore;
				float fDifferenceRatio = 1.0f - fRatio;

				float fMaxBonus = 1.0f + (LootDrops.k_fMaxWeightBoostForLowOrEmptySlot*fDifferenceRatio);

				m_currweight *= fMaxBonus;
			}

		}
	}
	public float GetWeight()
	{
		return m_currweight;
	}

	public ItemSlot GetSlot()
	{
		return m_slot;
	}

	public ItemSubType GetSubType()
	{
		return m_subtype;
	}

	public bool IsWeapon()
	{
		return m_isWeapon;
	}

	public bool IsArmor()
	{
		return !m_isWeapon;
	}
}
