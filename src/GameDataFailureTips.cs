/*
 * Picks a text key for a tip after a mission ends, together with a portrait ID, using the current
 * game state and a saved failure history. OnMissionEnded updates failure counters keyed by a
 * "level-challenge" string. GetTip tests specific conditions in a fixed priority order and
 * otherwise cycles through a generic list, advancing the saved cycle index on each fallback.
 * GetTip sets the portrait ID as a side effect, so GetTipPortraitID reflects the most recent
 * GetTip call.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameDataFailureTips
{
	/// <summary>
	/// Consecutive failures of the same level-challenge; it restarts at 1 when a different one
	/// fails.
	/// </summary>
	private int m_sameMissionFailedCount;
	/// <summary>
	/// Failures since the last successful mission. GetTip offers the better-gear tip once this
	/// exceeds 2.
	/// </summary>
	private int m_anyMissionFailedCount;
	/// <summary>
	/// GetTip increments this before reading it, so from a fresh value of 0 the first generic tip
	/// shown is index 1.
	/// </summary>
	private int m_genericTipCycleIdx;

	string m_lastMissionFailed = string.Empty;
	string m_tipPortraitID = string.Empty;
	
	string[] m_genericTips = new string[] { "STR_FAILURETIP_WEAPONS_01",
		"STR_FAILURETIP_RELOAD_01",
		"STR_FAILURETIP_TARGETS_01",
		"STR_FAILURETIP_REVIVE_01",
		"STR_FAILURETIP_ARMOUR_01" };

	public GameDataFailureTips ()
	{
		GameData.GetInstance ().RegisterSaveGameHandlers(Load, Save);
		
	}
	
	public void Load(PTKeyValueStore kvs)
	{
		m_lastMissionFailed = kvs.GetString ("FailureTips.LastMissionFailed", string.Empty);
		m_sameMissionFailedCount = kvs.GetInt ("FailureTips.SameMissionFailed", 0);
		m_anyMissionFailedCount = kvs.GetInt ("FailureTips.AnyMissionFailed", 0);
		m_genericTipCycleIdx = kvs.GetInt ("FailureTips.GenericTipCycle", 0);
	}
	
	public void Save(PTKeyValueStore kvs)
	{
		kvs.SetString ("FailureTips.LastMissionFailed", m_lastMissionFailed);
		kvs.SetInt ("FailureTips.SameMissionFailed", m_sameMissionFailedCount);
		kvs.SetInt ("FailureTips.AnyMissionFailed", m_anyMissionFailedCount);
		kvs.SetInt ("FailureTips.GenericTipCycle", m_genericTipCycleIdx);
	}

	/// <summary>
	/// Success resets all counters. Failure increments the any-mission count and either restarts or
	/// extends the same-mission count; for example, failing A, A, then B leaves the same-mission
	/// count at 1 and the any-mission count at 3.
	/// </summary>
	public void OnMissionEnded(bool completed)
	{
		GameDataChallenge cha = GameData.GetInstance().GetSelectedChallenge();
		string levelChallenge = string.Format ("{0}-{1}", cha.GetLevel ().GetID (), cha.GetID ());

		if (completed)
		{
			m_anyMissionFailedCount = 0;
			m_sameMissionFailedCount = 0;
			m_lastMissionFailed = string.Empty;
		}
		else
		{
			m_anyMissionFailedCount++;
			if( m_lastMissionFailed != levelChallenge )
			{
				m_lastMissionFailed = levelChallenge;
				m_sameMissionFailedCount = 1;
			}
			else
			{
				m_sameMissionFailedCount++;
			}
		}
	}

	/// <summary>
	/// Conditions are checked in priority order and the first match wins, so the checkpoint tip
	/// outranks all others.
	/// </summary>
	public string GetTip()
	{
		if (Game.GetInstance().GetPlayer().HasPassedLastCheckpoint ())
		{
			m_tipPortraitID = "lucius";
			return "STR_FAILURETIP_KNIGHTPOWER_01";
		}

		if (IsStructuralIntegrityLow ())
		{
			m_tipPortraitID = "lucius";
			return "STR_FAILURETIP_INTEGRITY_01";
		}

		if(CheckTriggeredManyOutOfAmmo(CoreValues.Get().FailureTips.OutOfAmmoCount))
		{
			m_tipPortraitID = "lucius";
			return "STR_FAILURETIP_RELOAD_01";
		}

		if(CheckForLowLevelShield(6))
		{
			m_tipPortraitID = "lucius";
			return "STR_FAILURETIP_BETTERSHIELD_01";
		}

		if(CheckEnemyHealthPercentageUnder(
			CoreValues.Get().FailureTips.EnemiesHealthPercentage, 
			CoreValues.Get().FailureTips.EnemiesHealthPercentageUnitCount))
		{
			m_tipPortraitID = "lucius";

			bool firstTip = Random.Range(0, 2) == 0;
			return firstTip ? "STR_FAILURETIP_TARGETS_02" : "STR_FAILURETIP_TARGETS_01";
		}

		// With the counter above 2, this applies from the third failure without a success onward,
		// and only while the Crafting feature is unlocked.
		if (m_anyMissionFailedCount > 2 && GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Crafting))
		{
			m_tipPortraitID = "lucius";
			return "STR_FAILURETIP_BETTERGEAR_01";
		}


		// Wraps to 0 once the index reaches the list's length of 5.
		m_genericTipCycleIdx++;
		if( m_genericTipCycleIdx >= m_genericTips.Length )
		{
			m_genericTipCycleIdx = 0;		// reset back to the first tip
		}
		
		m_tipPortraitID = "lucius";

		// skip the revive tip when no revives are owned
		if( string.Equals( m_genericTips[m_genericTipCycleIdx], "STR_FAILURETIP_REVIVE_01") &&
		   GameData.GetInstance().GetConsumables().Get(EConsumable.Revive).GetCount() <= 0 )
		{
			// Stepping past the revive entry, which is index 3, lands on index 4 without another
			// wrap check.
			m_genericTipCycleIdx++;
		}
		
			return m_genericTips[m_genericTipCycleIdx];
	}

	public string GetTipPortraitID()
	{
		return m_tipPortraitID;
	}

	/// <summary>
	/// Returns true when the level ID resolves and that level's first challenge is unlocked; an
	/// unknown ID gives false.
	/// </summary>
	public bool IsLevelUnlocked(string levelID)
	{
		int lvlIdx = GameData.GetInstance ().GetLevelIndexByID (levelID);
		if (lvlIdx >= 0)
		{
			GameDataLevel lvl = GameData.GetInstance().GetLevel (lvlIdx);
			bool isUnlocked = lvl.GetChallenge(0).GetUnlocked();
			return isUnlocked;
		}

		return false;
	}


	/// <summary>
	/// Applies only once level "RS03" is unlocked. It returns true when the selected challenge's
	/// enemy level exceeds the equipped shield's level by at least levelsBelowMission, for example
	/// 20 against 14 with a threshold of 6. With no shield equipped it returns false.
	/// </summary>
	public bool CheckForLowLevelShield(int levelsBelowMission)
	{
		if (IsLevelUnlocked("RS03") == false)
			return false;

		GameData gameData = GameData.GetInstance();
		GameDataChallenge cha = gameData.GetSelectedChallenge();
		Inventory inventory = gameData.GetInventory();
		InventoryItem shieldItem = inventory.GetEquippedItem(ItemSlot.Shield);
		if (shieldItem != null)
		{
			int shieldLevel = shieldItem.GetLevel();
			if (cha.GetEnemyLevel() - shieldLevel >= levelsBelowMission)
			{
				return true;
			}
		}

		return false;
	}

	private bool CheckTriggeredManyOutOfAmmo(int manyCount)
	{
		int outOfAmmoCount = Game.GetInstance().GetOutOfAmmoCount();
		return outOfAmmoCount >= manyCount;
	}

	// Check to see if at least N enemies are under the given health percentage
	private bool CheckEnemyHealthPercentageUnder(float minHealthPercentage, int minUnitsUnderHealthPercentage)
	{
		// The loop returns as soon as the required count is reached, so the remaining enemies are
		// not examined.
		List<AttackableObject> enemies = new List<AttackableObject>();

		AttackableObjectManager.GetEnemyObjects (enemies);

		int enemiesUnderHealthPercentage = 0;
		foreach (AttackableObject attackableObject in enemies)
		{
			// Ignore dynamic objects which change as the level is played
			if (attackableObject as AttackableSmallHumanoid == null &&
			    attackableObject as AttackableProjectile == null &&
				attackableObject as AttackableDestructibleBodyPart == null)
			{
				float hpPercentage = attackableObject.GetHP () / attackableObject.GetInitialHP ();
				if (hpPercentage < minHealthPercentage)
				{
					enemiesUnderHealthPercentage++;
					if (enemiesUnderHealthPercentage >= minUnitsUnderHealthPercentage)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// True when the player's structural integrity is below the core value StrInt.TFP.
	/// </summary>
	public bool IsStructuralIntegrityLow()
	{
		GameData gameData = GameData.GetInstance();
		GameDataPlayer playerData = gameData.GetPlayerData();

		if (playerData.GetStructuralIntegrity () < CoreValues.Get ().StrInt.TFP)
		{
			return true;
		}

		return false;
	}


}
