/*
 * Holds the player's persistent profile: level and XP, VIP tier and tokens, both currencies,
 * knight name, structural integrity, supply-run and daily-reward bookkeeping, and a set of one-way
 * flags. The constructor registers Load and Save with GameData's save-game handlers, and those two
 * methods read and write matching "Player." keys (plus one "Android." key) through a
 * PTKeyValueStore, falling back to defaults when a key is absent. Structural integrity is a 0..1
 * value that missions lower through ReduceStructuralIntegrity and elapsed wall-clock time raises
 * through UpdateStructuralIntegrity, which also derives a stat multiplier and schedules repair
 * notifications. XP is stored as a level plus XP within that level and converted through
 * cumulative totals from the levelling tables. Gear score, failure counters, the previewed
 * integrity reduction, the notification latch and the fake medal counts live only in memory and
 * are never saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class GameDataPlayer
{
    const int k_iStartingSoftCurrency = 0;
    /// <summary>
    /// Load uses these as defaults when no currency key exists; until Load runs, both currency
    /// fields hold the int default of 0.
    /// </summary>
    const int k_iStartingHardCurrency = 5;

	/// <summary>
	/// Filled by RecalcStats from the active knight and read by GetShieldBlockDamageScale; it is
	/// not saved.
	/// </summary>
	PlayerStats m_Stats = new PlayerStats();

	int m_iPlayerLevel = 1;
	/// <summary>
	/// XP earned inside the current level, not a cumulative total; AddXPAndCheckForLevelUp keeps it
	/// between 0 and that level's iXPToLevel.
	/// </summary>
	int m_iLevelXP;

    /// <summary>
    /// Index into CoreValues VIPBens; IsMaxVIPLevel treats the last index as the top tier, and
    /// GetStructuralIntegrityRepairPerSecond reads that entry's RR.
    /// </summary>
    int m_iVIP;
    int m_iVIPTokens;

    int m_iNumPatrolMedals;
    /// <summary>
    /// Set by AddVIPTokens whenever a tier is gained and cleared only by ClearNewVIP or a Load that
    /// finds false.
    /// </summary>
    bool m_bNewVIP;

	bool m_bDoneCrafting;

    bool m_bDoneNameEntry;
	
    int m_SoftCurrency;
    int m_HardCurrency;

	string m_knightName;

	/// <summary>
	/// Process only counts this down while it is positive, so the initial -1 is left untouched
	/// until SetLootDropPityTimer or Load supplies another value.
	/// </summary>
	float m_LootDropPityTimer = -1f;

	float m_structuralIntegrity = 1f;
	/// <summary>
	/// A timestamp far in the past means the first auto-repair sees a very long elapsed time;
	/// RepairStructuralIntegrity clamps the result at 1.
	/// </summary>
	DateTime m_lastStructuralIntegrityRepairTimeStamp = new DateTime(2000,1,1);
	/// <summary>
	/// Both constants are level differences used by GetShieldBlockDamageScale: 10 levels below the
	/// attack removes the block entirely, and 10 levels above doubles it before clamping.
	/// </summary>
	const float k_fLevelsUntilShieldIneffective = 10.0f;
	const float k_fLevelsUntilShieldTwiceAsEffective = 10.0f;

	string m_DefaultKnightName = "Vortigan";
	GameDataTimer m_supplyRunTimer = new GameDataTimer();
	DateTime m_lastTimeSupplyRunReseted = DateTime.MinValue;
	int m_salvageSpinCostIndex;
	/// <summary>
	/// One flag per slot; Load and Save persist each slot under a key with the slot index appended,
	/// so changing the length changes which keys are read and written.
	/// </summary>
	bool[] m_supplyRunCollectedReward = new bool[6];
	int m_supplyRunUsedCount;
	int m_supplyRunSeed = 1;
	int m_revivesUsedCount;
	bool m_purchasedFirstPremiumCrate;
	string m_supplyDropCratesToCollect = "-1,0";

	bool m_firstTimeCarapaceWeaponUseTutorialShown = false;

	string m_lastSocialLoginType = "None"; 
	bool m_hasRecievedFacebookIncentive = false;
	bool m_hasSyncedLeaderboards = false;

	// Trophy 
	bool m_hasEverOwnedAPowerFist = false;
	bool m_hasEverOwnedALightningCannon = false;
	
	// Daily Rewards
	int m_dr_dateLastStarterReward = -1;

	/// <summary>
	/// The daily-reward fields are plain storage read and written through the DR_ accessors;
	/// DailyRewards is told about a newly loaded set at the end of Load.
	/// </summary>
	bool m_dr_serverRewardsActive = false;
	int m_dr_indexOfLastReward = -1;
	int m_dr_indexOfLastReward_VIP = -1;
	int m_dr_nextQueryTimeInSeconds = -1;
	int m_dr_nextConnectReminderTime = 0;

	int m_dr_dev_timeshiftHours = 0;

	bool m_hasEverCancelledGPGSLogin = false;

	int m_offerwallPendingGold = 0;

	/// <summary>
	/// Load and Save reach this object only through the registered handlers, so every field keeps
	/// its initializer value until the first Load.
	/// </summary>
	public GameDataPlayer()
	{
		// register ourself for save game events
		GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
	}
	
	public string GetDefaultKnightName()
	{
		return m_DefaultKnightName;
	}

	/// <summary>
	/// Counts the pity timer down by timeStep and clamps it at 0, e.g. 0.5 remaining with a step of
	/// 0.8 becomes 0; once it reaches 0 it is no longer decremented. ItemEffects is ticked on every
	/// call regardless.
	/// </summary>
	public void Process(float timeStep)
	{
		if (m_LootDropPityTimer > 0.0f)
		{
			m_LootDropPityTimer = Mathf.Max (0.0f, m_LootDropPityTimer - timeStep);
		}

		ItemEffects.GetInstance ().Process(timeStep);
	}
	
	/// <summary>
	/// Some keys default to the field's current value (pity timer, reward slots, seed, spin cost
	/// index, premium crate flag, crates string), so a missing key keeps what the object already
	/// held instead of resetting it.
	/// </summary>
	public void Load (PTKeyValueStore kvs)
	{
		m_iPlayerLevel = kvs.GetInt ("Player.Level", 1);
		m_iLevelXP = kvs.GetInt ("Player.XP", 0);

        m_iVIP = kvs.GetInt("Player.VIPLevel", 0);
        m_iVIPTokens = kvs.GetInt("Player.VIPTokens", 0);

        m_iNumPatrolMedals = kvs.GetInt("Player.PatrolMedals", 0);
        m_bNewVIP = kvs.GetBool("Player.NewVIP", false);

		m_bDoneCrafting = kvs.GetBool ("Player.DoneCrafting", false);

        m_bDoneNameEntry = kvs.GetBool("Player.DoneNameEntry", false);

        m_SoftCurrency = kvs.GetInt("Player.m_SoftCurrency", k_iStartingSoftCurrency);
        m_HardCurrency = kvs.GetInt("Player.m_HardCurrency", k_iStartingHardCurrency);

		m_LootDropPityTimer = kvs.GetFloat ("Player.m_LootDropPityTimer", m_LootDropPityTimer);

		m_structuralIntegrity = kvs.GetFloat ("Player.m_structuralIntegrity", 1.0f);
		m_lastStructuralIntegrityRepairTimeStamp = kvs.GetDateTime("Player.m_lastStructuralIntegrityRepairTimeStamp", new DateTime(2000,1,1));

		m_knightName = kvs.GetString ("Player.KnightName", m_DefaultKnightName);

		m_firstTimeCarapaceWeaponUseTutorialShown = kvs.GetBool( "Player.FirstTimeCarapaceWeaponUseTutorialShown", false );

		for (int s = 0; s < m_supplyRunCollectedReward.Length; ++s)
		{
			m_supplyRunCollectedReward[s] = kvs.GetBool ("Player.SupplyRunCollectedReward" + s.ToString (), m_supplyRunCollectedReward [s]);
		}
		m_supplyRunTimer.Load (kvs, "Player.supplyRunTimer");
		m_supplyRunUsedCount = kvs.GetInt ("Player.SupplyRunUsedCount", 0);
		// The key name differs from the field name; Save writes the same key, and the two must
		// stay identical or existing saves lose this value.
		m_lastTimeSupplyRunReseted = kvs.GetDateTime ("Player.LastTimeFreeSalvageCollected", DateTime.MinValue);

		m_revivesUsedCount = kvs.GetInt ("Player.RevivesUsedCount", 0);

		m_supplyRunSeed = kvs.GetInt ("Player.SupplyRunSeed", m_supplyRunSeed);
		m_salvageSpinCostIndex = kvs.GetInt ("Player.SalvageSpinCostIndex", m_salvageSpinCostIndex);
		m_purchasedFirstPremiumCrate = kvs.GetBool ("Player.PurchasedFirstPremiumCrate", m_purchasedFirstPremiumCrate);
		m_supplyDropCratesToCollect = kvs.GetString ("Player.SupplyDropCratesToCollect", m_supplyDropCratesToCollect);

		m_lastSocialLoginType = kvs.GetString ("Player.LastSocialLoginType", "None");
		m_hasRecievedFacebookIncentive = kvs.GetBool("Player.HasRecievedFacebookIncentive", false);

		m_hasSyncedLeaderboards = kvs.GetBool("Player.HasSyncedLeaderboards", false);

		// Trophy
		m_hasEverOwnedAPowerFist = kvs.GetBool("Player.HasOwnedAFist", false);
		m_hasEverOwnedALightningCannon = kvs.GetBool("Player.HasOwnedALightningCannon", false);

		// Daily Rewards
		m_dr_dateLastStarterReward = kvs.GetInt("Player.DailyR_LastRewardDate", -1);
		m_dr_serverRewardsActive = kvs.GetBool("Player.DailyR_ServerRewards", false);
		m_dr_indexOfLastReward = kvs.GetInt("Player.DailyR_LastRewardID", -1);
		m_dr_indexOfLastReward_VIP = kvs.GetInt("Player.DailyR_LastRewardIDVIP", -1);
		m_dr_nextQueryTimeInSeconds = kvs.GetInt("Player.DailyR_NextQueryTime", -1);
		m_dr_nextConnectReminderTime = kvs.GetInt("Player.DailyR_NextConnectReminder", 0);
		m_dr_dev_timeshiftHours = kvs.GetInt("Player.DailyR_DevTimeshift", 0);


		m_hasEverCancelledGPGSLogin = kvs.GetBool("Android.HasEverCancelledGPGSLogin", false);

		m_offerwallPendingGold = kvs.GetInt("Player.OfferwallPendingGold", 0);

		// Runs last so DailyRewards sees all the daily-reward fields already loaded; it is skipped
		// when no DailyRewards instance exists.
		if (DailyRewards.GetInstance() != null)
		{
			DailyRewards.GetInstance().OnLoadNewSaveGame();
		}
	}

	
	/// <summary>
	/// Every key here must match the one Load reads; write order does not matter because values are
	/// stored by key.
	/// </summary>
	public void Save (PTKeyValueStore kvs)
	{
		kvs.SetInt("Player.Level", m_iPlayerLevel);
		kvs.SetInt("Player.XP", m_iLevelXP);

        kvs.SetInt("Player.VIPLevel", m_iVIP);
        kvs.SetInt("Player.VIPTokens", m_iVIPTokens);

        kvs.SetInt("Player.PatrolMedals", m_iNumPatrolMedals);
        kvs.SetBool("Player.NewVIP", m_bNewVIP);

		kvs.SetBool("Player.DoneCrafting", m_bDoneCrafting);

        kvs.SetBool("Player.DoneNameEntry", m_bDoneNameEntry);

        kvs.SetInt("Player.m_SoftCurrency", m_SoftCurrency);
        kvs.SetInt("Player.m_HardCurrency", m_HardCurrency);

		kvs.SetFloat("Player.m_LootDropPityTimer", m_LootDropPityTimer);

		kvs.SetFloat("Player.m_structuralIntegrity", m_structuralIntegrity);
		kvs.SetDateTime("Player.m_lastStructuralIntegrityRepairTimeStamp",m_lastStructuralIntegrityRepairTimeStamp);

		kvs.SetString("Player.KnightName", m_knightName);

		kvs.SetBool ("Player.FirstTimeCarapaceWeaponUseTutorialShown", m_firstTimeCarapaceWeaponUseTutorialShown);

		for (int s = 0; s < m_supplyRunCollectedReward.Length; ++s)
		{
			kvs.SetBool ("Player.SupplyRunCollectedReward" + s.ToString (), m_supplyRunCollectedReward [s]);
		}
		m_supplyRunTimer.Save (kvs, "Player.supplyRunTimer");
		kvs.SetDateTime("Player.LastTimeFreeSalvageCollected", m_lastTimeSupplyRunReseted);
		kvs.SetInt ("Player.SupplyRunUsedCount", m_supplyRunUsedCount);
		kvs.SetInt ("Player.RevivesUsedCount", m_revivesUsedCount);

		kvs.SetInt ("Player.SalvageSpinCostIndex", m_salvageSpinCostIndex);

		kvs.SetInt ("Player.SupplyRunSeed", m_supplyRunSeed);
		kvs.SetBool ("Player.PurchasedFirstPremiumCrate", m_purchasedFirstPremiumCrate);
		kvs.SetString ("Player.SupplyDropCratesToCollect", m_supplyDropCratesToCollect);

		kvs.SetString ("Player.LastSocialLoginType", m_lastSocialLoginType);
		kvs.SetBool ("Player.HasRecievedFacebookIncentive", m_hasRecievedFacebookIncentive);

		kvs.SetBool ("Player.HasSyncedLeaderboards", m_hasSyncedLeaderboards);

		//trophy 
		kvs.SetBool ("Player.HasOwnedAFist", m_hasEverOwnedAPowerFist);
		kvs.SetBool ("Player.HasOwnedALightningCannon", m_hasEverOwnedALightningCannon);

		// Daily Rewards
		kvs.SetInt("Player.DailyR_LastRewardDate", m_dr_dateLastStarterReward);
		kvs.SetBool("Player.DailyR_ServerRewards", m_dr_serverRewardsActive);
		kvs.SetInt("Player.DailyR_LastRewardID", m_dr_indexOfLastReward);
		kvs.SetInt("Player.DailyR_LastRewardIDVIP", m_dr_indexOfLastReward_VIP);
		kvs.SetInt("Player.DailyR_NextQueryTime", m_dr_nextQueryTimeInSeconds);
		kvs.SetInt("Player.DailyR_NextConnectReminder", m_dr_nextConnectReminderTime);
		kvs.SetInt("Player.DailyR_DevTimeshift", m_dr_dev_timeshiftHours);
		
		kvs.SetBool("Android.HasEverCancelledGPGSLogin", m_hasEverCancelledGPGSLogin);

		kvs.SetInt("Player.OfferwallPendingGold", m_offerwallPendingGold);
	}

	public void SetLastSocialLoginType(string login)
	{
		m_lastSocialLoginType = login;
	}

	public string GetLastSocialLoginType()
	{
		return m_lastSocialLoginType;
	}

	public bool GetHasRecievedFacebookIncentive()
	{
		return m_hasRecievedFacebookIncentive;
	}


	/// <summary>
	/// One-way flag: nothing but Load can set it back to false. The same holds for the leaderboard
	/// and trophy setters below.
	/// </summary>
	public void SetHasRecievedFacebookIncentive()
	{
		m_hasRecievedFacebookIncentive = true;
	}

	public bool HasSyncedLeaderboards()
	{
		return m_hasSyncedLeaderboards;
	}

	public void SetHasSyncedLeaderboards()
	{
		m_hasSyncedLeaderboards = true;
	}

	public bool HasEverOwnedAPowerFist()
	{
		return m_hasEverOwnedAPowerFist;
	}
	
	public void SetHasEverOwnedAPowerFist()
	{
		m_hasEverOwnedAPowerFist = true;
	}

	public bool HasEverOwnedALightningCannon()
	{
		return m_hasEverOwnedALightningCannon;
	}
	
	public void SetHasEverOwnedALightningCannon()
	{
		m_hasEverOwnedALightningCannon = true;
	}

	public void SetHasEverCancelledGPGSLogin(bool cancelled)
	{
		m_hasEverCancelledGPGSLogin = cancelled;
	}

	public bool GetHasEverCancelledGPGSLogin()
	{
		return m_hasEverCancelledGPGSLogin;
	}

	public void ResetOfferwallPendingGold()
	{
		m_offerwallPendingGold = 0;
	}

	/// <summary>
	/// Adds the increment as given; the total is cleared only by ResetOfferwallPendingGold or
	/// replaced by Load.
	/// </summary>
	public void IncrementOfferwallPendingGold(int increment)
	{
		m_offerwallPendingGold += increment;
	}

	public int GetOfferwallPendingGold()
	{
		return m_offerwallPendingGold;
	}

	// -------------------------------
	
	public int DR_GetLastRewardDate_Starter()
	{
		return m_dr_dateLastStarterReward;
	}
	
	public void DR_SetLastRewardDate_Starter(int dayIndex)
	{
		m_dr_dateLastStarterReward = dayIndex;
	}
	
	public bool DR_GetServerRewardsActive()
	{
		return m_dr_serverRewardsActive;
	}
	
	public void DR_SetServerRewardsActive(bool value)
	{
		m_dr_serverRewardsActive = value;
	}

	public int DR_GetLastRewardIndex_Reg()
	{
		return m_dr_indexOfLastReward;
	}
	
	public void DR_SetLastRewardIndex_Reg(int dayIndex)
	{
		m_dr_indexOfLastReward = dayIndex;
	}
	
	public int DR_GetLastRewardIndex_VIP()
	{
		return m_dr_indexOfLastReward_VIP;
	}
	
	public void DR_SetLastRewardIndex_VIP(int dayIndex)
	{
		m_dr_indexOfLastReward_VIP = dayIndex;
	}
	
	public int DR_GetNextQueryTimeInSeconds()
	{
		return m_dr_nextQueryTimeInSeconds;
	}
	
	public void DR_SetNextQueryTimeInSeconds(int dateTimeInSeconds)
	{
		m_dr_nextQueryTimeInSeconds = dateTimeInSeconds;
	}

	public int DR_GetNextConnectReminderTime()
	{
		return m_dr_nextConnectReminderTime;
	}
	
	public void DR_SetNextConnectReminderTime(int timeInSeconds)
	{
		m_dr_nextConnectReminderTime = timeInSeconds;
	}

	public int DR_DEV_GetTimeshift()
	{
		return m_dr_dev_timeshiftHours;
	}
	
	public void DR_DEV_SetTimeshift(int timeshiftHours)
	{
		m_dr_dev_timeshiftHours = timeshiftHours;
	}
	// -------------------------------
	
	
	public void RecalcStats()
	{
		// Runs auto-repair first so elapsed repair time is credited and the integrity multiplier
		// is refreshed before the knight's stats are rebuilt.
		UpdateStructuralIntegrity(true);

		KnightState knightState = GameData.GetInstance().GetActiveKnightState();

		// Use active knight only for this function.
		knightState.RecalcStats( m_Stats );
		
		// Caches the active knight's gear score for GetGearScore; GetPlayerKnightGearScore instead
		// computes the main knight's score fresh on each call.
		m_iGearScore = knightState.CalcTotalGearScore();
	}
	
	public int GetPlayerKnightGearScore()
	{
		return GameData.GetInstance().GetMainKnightState().CalcTotalGearScore();
	}

	/// <summary>
	/// Adds the XP and detect levelup.
	/// returns TRUE if player has levelup.
	/// </summary>
	/// <returns><c>true</c>, if XP was added, <c>false</c> otherwise.</returns>
	/// <param name="iXP">Amount of XP to add</param>
	public bool AddXPAndCheckForLevelUp( int iXP )
	{
		// Converts level plus in-level XP to a cumulative total, adds iXP, caps the total at the
		// cumulative start of the level cap, looks up the matching level and recomputes in-level
		// XP. With tables where level 2 starts at 100 and level 3 at 250 with 150 to go, being
		// level 2 with 120 XP (220 total) and adding 50 gives 270, so the player becomes level 3
		// with 20 XP.
		bool bIsLevelUp = false;

		GameDataLevelling LevellingData = GameData.GetInstance().GetLevellingData ();
		
		int iCurXP = CalcCumulativeXP (m_iPlayerLevel, m_iLevelXP);
		int iNewXP = iCurXP + iXP;

		// The cap is the cumulative XP at the start of the cap level with 0 XP in it, so a player
		// at the cap keeps 0 in-level XP.
		int iMaxXP = CalcCumulativeXP (GameDataLevelling.GetPlayerLevelCap (), 0); 
		
		iNewXP = Mathf.Min( iMaxXP, iNewXP ); // Cap it at max XP for level cap

		int iOldLevel = m_iPlayerLevel;
		
		// New level?
		m_iPlayerLevel = CalcLevelFromCumulativeXP (iNewXP);
		// True on any change of level, including a drop if a negative iXP lowers the total.
		bIsLevelUp = iOldLevel != m_iPlayerLevel;

		PlayerLevelScaling ScalingDataThisLevel = LevellingData.GetPlayerScalingData (m_iPlayerLevel);
		m_iLevelXP = Mathf.Clamp (iNewXP - ScalingDataThisLevel.iCumulativeXPToThisLevel, 0, ScalingDataThisLevel.iXPToLevel);

		return bIsLevelUp;
	}

	/// <summary>
	/// Scans levels from 1 up and returns the first whose band [cumulative start, start +
	/// iXPToLevel) contains the total; the cap level also accepts anything above its start. A total
	/// of 270 with level 3 spanning [250, 400) returns 3, and a total below level 1's start falls
	/// through to 1.
	/// </summary>
	public int CalcLevelFromCumulativeXP( int iCumlXP )
	{
		GameDataLevelling LevellingData = GameData.GetInstance().GetLevellingData ();
		
		// Search all levels from first to last
		int iLevelCap = GameDataLevelling.GetPlayerLevelCap();
		
		for (int iLevel = 1; iLevel <= iLevelCap; iLevel++)
		{
			PlayerLevelScaling ScalingDataThisLevel = LevellingData.GetPlayerScalingData (iLevel);
			if (iCumlXP >= ScalingDataThisLevel.iCumulativeXPToThisLevel)
			{
				if( iCumlXP < ScalingDataThisLevel.iCumulativeXPToThisLevel + ScalingDataThisLevel.iXPToLevel || iLevel == iLevelCap )
				{
					return iLevel;
				}
			}
		}

		return 1;
	}

	public int GetTotalCumulativeXP()
	{
		return CalcCumulativeXP(m_iPlayerLevel, m_iLevelXP);
	}

	/// <summary>
	/// Cumulative XP is the start of the given level plus the XP inside it; iXP is not checked
	/// against the level's size.
	/// </summary>
	public int CalcCumulativeXP( int iLevel, int iXP )
	{
		GameDataLevelling LevellingData = GameData.GetInstance().GetLevellingData ();

		PlayerLevelScaling ScalingDataThisLevel = LevellingData.GetPlayerScalingData (iLevel);
		return ScalingDataThisLevel.iCumulativeXPToThisLevel + iXP;
	}
	
	public int GetXPInLevel( int iLevel )
	{
		GameDataLevelling LevellingData = GameData.GetInstance().GetLevellingData ();
		
		PlayerLevelScaling ScalingDataThisLevel = LevellingData.GetPlayerScalingData (iLevel);
		return ScalingDataThisLevel.iXPToLevel;
	}
	
	public PlayerStats GetStats()
	{
		return m_Stats;
    }

    public int GetCurrentLevel()
    {
        return m_iPlayerLevel;
    }

    public int GetCurrentXP()
    {
        return m_iLevelXP;
    }

    public int GetVIPLevel()
    {
        return m_iVIP;
    }

    public bool IsMaxVIPLevel()
    {
        // With five VIPBens entries the top tier is index 4.
        return m_iVIP == CoreValues.Get().VIPBens.Count - 1;
    }

    public bool GetNewVIP()
    {
        return m_bNewVIP;
    }

    /// <summary>
    /// Each loop pass compares against the next tier's UnlockAt from the current m_iVIP, which
    /// advances on every crossing, so one call can jump several tiers. With thresholds 100 and 300
    /// for tiers 1 and 2, going from 50 to 350 tokens raises VIP to 1 and then 2. Comparing with
    /// the pre-add count means only thresholds crossed by this call count. Each new tier unlocks
    /// the UnlockDefs whose m_vip equals it and calls BackEnd.UpdateVIPLevel.
    /// </summary>
    public void AddVIPTokens(int value)
    {
        int currentValue = m_iVIPTokens;
        // For a positive value the add is applied only when the sum fits in an int; otherwise
        // tokens stay unchanged and the tier check below finds nothing crossed.
        if (m_iVIPTokens <= int.MaxValue - value)
        {
            m_iVIPTokens += value;
        }

        UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
        List<VIPBen> vipBens =  CoreValues.Get().VIPBens;

        for (int i = m_iVIP; i < vipBens.Count - 1; ++i)
        {
            int nextVIPLevelTokens = vipBens[m_iVIP + 1].UnlockAt;
            if (currentValue < nextVIPLevelTokens && m_iVIPTokens >= nextVIPLevelTokens)
            {
                m_bNewVIP = true;
                m_iVIP++;

                // unlock all items for this vip level
                List<UnlockDef> UnlockDefList = unlockDefs.UnlockDefList.FindAll(x => x.m_vip == m_iVIP );
                for( int u = 0; u < UnlockDefList.Count; ++u )
                {
                    UnlockDefList[u].MarkAsUnlocked();
                }

                BackEnd.GetInstance().UpdateVIPLevel();
            }
        }
    }

    public int GetVIPTokens()
    {
        return m_iVIPTokens;
    }

    public void ClearNewVIP()
    {
        m_bNewVIP = false;
    }

	public int GetNumPatrolMedals()
    {
		// While fake counts are enabled the real count is hidden but still incremented by
		// IncPatrolMedals and saved.
		if ( m_useFakeMedalCounts )
		{
			return m_fakePatrolMedalCount;
		}

        return m_iNumPatrolMedals;
    }

    public void IncPatrolMedals()
    {
        m_iNumPatrolMedals++;
    }

	public bool GetDoneCrafting()
    {
        return m_bDoneCrafting;
    }

	public void SetDoneCrafting()
	{
		m_bDoneCrafting = true;
	}

	/// <summary>
	/// Set only by RecalcStats, so it reads 0 until the first recalculation; it is not saved.
	/// </summary>
	int m_iGearScore;

	public int GetGearScore()
	{
		return m_iGearScore;
	}

    public void SetCurrentLevel(int iLevel)
    {
        // Sets the level without checking it against the level cap and discards any XP earned
        // inside the previous level.
        m_iPlayerLevel = iLevel;
        m_iLevelXP = 0; // No xp
    }

    public void SetCurrentXP(int xp)
    {
        m_iLevelXP = xp;
    }

	// Currency

	public void AddCurrency(int quantity, ECurrencyType type = ECurrencyType.Soft)
	{
		// Any type other than Soft or Hard is silently ignored.
		if (type == ECurrencyType.Soft)
		{
			m_SoftCurrency += quantity;
		}
		else if (type == ECurrencyType.Hard)
		{
			m_HardCurrency += quantity;
		}
	}
	
	public void SubtractCurrency(int quantity, ECurrencyType type = ECurrencyType.Soft)
	{
		if (type == ECurrencyType.Soft)
		{
			m_SoftCurrency -= quantity;
			// Subtraction floors at 0 instead of failing, so a caller that must not overspend has
			// to check GetCurrency first.
			m_SoftCurrency = Mathf.Max(0, m_SoftCurrency);
		}
		else if (type == ECurrencyType.Hard)
		{
			m_HardCurrency -= quantity;
			m_HardCurrency = Mathf.Max(0, m_HardCurrency);
		}
	}
	
	public int GetCurrency(ECurrencyType type = ECurrencyType.Soft)
	{
		if (type == ECurrencyType.Soft)
		{
			return m_SoftCurrency;
		}
		else if (type == ECurrencyType.Hard)
		{
			return m_HardCurrency;
		}
		// Types other than Soft and Hard always read as 0.
		return 0;
	}

	public float GetLootDropPityTimer()
	{
		return m_LootDropPityTimer;
	}

	public void SetLootDropPityTimer(float time)
	{
		m_LootDropPityTimer = time;
	}

	public void SetKnightName(string name)
	{
		m_knightName = name;
	}

	public string GetKnightName()
	{
		return m_knightName;
	}

	public bool GetHasFirstTimeUseCarapaceDynamicTutBeenShown( )
	{
		return m_firstTimeCarapaceWeaponUseTutorialShown;
	}

	public void SetFirsttimeUseCarapaceDynamicTutShown( bool shown )
	{
		m_firstTimeCarapaceWeaponUseTutorialShown = shown;
	}


    public bool GetDoneNameEntry()
    {
        return m_bDoneNameEntry;
    }

    public void SetDoneNameEntry()
    {
        m_bDoneNameEntry = true;
    }
	
	
	/// <summary>
	/// Returns the fraction of damage that gets through, 1 minus the adjusted block value. With
	/// block 0.5, shield level 5 and attack level 8 the difference is -3, the scale 0.7, the block
	/// 0.35, and the result 0.65; at a difference of +4 the scale is 1.4, the block 0.7 and the
	/// result 0.3. Ten or more levels below the attack gives block 0 and full damage.
	/// </summary>
	public float GetShieldBlockDamageScale(int attackLevel)
	{
		float blockValue = m_Stats.m_fShieldBlockValue;
		
		int shieldDifference = m_Stats.m_iShieldBlockLevel - attackLevel;
		if (shieldDifference < 0) 
		{
			float shieldScale = 1.0f - (-shieldDifference/k_fLevelsUntilShieldIneffective);
			blockValue = Mathf.Clamp(shieldScale*blockValue, 0f, 1f);
		}
		else
		{
			float shieldScale = 1.0f + (shieldDifference/k_fLevelsUntilShieldTwiceAsEffective);
			blockValue = Mathf.Clamp(shieldScale*blockValue, 0f, 1f);
		}
		
		return 1f - blockValue;
    }

	/// <summary>
	/// Failure-tracking state lives only in memory and restarts with each session.
	/// </summary>
	int m_numConsecutiveFailuresOnSameMission = 0;
	int m_numConsecutiveFailuresSinceTimeStamp = 0;
	int m_lastFailedMissionIndex = -1;
	DateTime m_failureTimeStamp;
	ERepeatFailureCheck m_failureResult;
	/// <summary>
	/// A success clears both counters and the last mission but leaves m_failureResult as it was. A
	/// failure counts toward the same-mission streak only when the streak is empty or the mission
	/// matches the last failure; a different mission leaves the count unchanged and only moves the
	/// last-failed index. The time window is fixed at the first failure, not sliding: with a limit
	/// of 3 and a 10-minute window, failures at minutes 0, 2, 4 and 6 count 1 to 4, and the fourth
	/// exceeds the limit.
	/// </summary>
	public void UpdateFailureChecker(bool success)
	{
		if (success)
		{
			m_numConsecutiveFailuresOnSameMission = 0;
			m_numConsecutiveFailuresSinceTimeStamp = 0;
			m_lastFailedMissionIndex = -1;
		}
		else
		{
			int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
			if (m_numConsecutiveFailuresOnSameMission == 0 || m_lastFailedMissionIndex == missionIndex)
			{
				m_numConsecutiveFailuresOnSameMission++;
				// The same-mission check uses >= while the time-window check below uses >, so a
				// limit of 3 triggers on the third same-mission failure but the fourth windowed
				// one.
				if (m_numConsecutiveFailuresOnSameMission >= CoreValues.Get().ConsecutiveMissionFails_Limit) { m_failureResult = ERepeatFailureCheck.SameMission; }
			}
			m_lastFailedMissionIndex = missionIndex;
			
			if (m_numConsecutiveFailuresSinceTimeStamp == 0) 
			{ 
				m_numConsecutiveFailuresSinceTimeStamp = 1;
				m_failureTimeStamp = PTAntiCheatTime.GetDeviceDateTimeUTC();
			}
			else
			{
				TimeSpan ts = PTAntiCheatTime.GetDeviceDateTimeUTC() - m_failureTimeStamp;
				TimeSpan deltaTS = new TimeSpan(0,CoreValues.Get().TimeWindowMissionFails_TimeInMinutes,0);
				if (ts < deltaTS)
				{
					m_numConsecutiveFailuresSinceTimeStamp ++; 
					if (m_numConsecutiveFailuresSinceTimeStamp > CoreValues.Get().TimeWindowMissionFails_Limit)
					{ m_failureResult = ERepeatFailureCheck.TimeWindow; }
				}
				else
				{
					// A failure after the window has expired resets the count to 0 without
					// counting itself, so the next failure starts a new window.
					m_numConsecutiveFailuresSinceTimeStamp = 0;
				}
			}
		}
	}
	public ERepeatFailureCheck GetRepeatedFailureResult() { return m_failureResult; }

	float m_structuralIntegrityPreviewedReduction = 0f;
	/// <summary>
	/// The previewed reduction is subtracted here, so the threshold checks below see the preview,
	/// while repair cost, repair time and UpdateStructuralIntegrity read the raw field.
	/// </summary>
	public float GetStructuralIntegrity()
	{
		return Mathf.Clamp01(m_structuralIntegrity - m_structuralIntegrityPreviewedReduction);
	}
	
	/// <summary>
	/// The callback runs only when integrity meets the minimum; otherwise the repair dialog is
	/// queued and the callback is never invoked.
	/// </summary>
	public void DoIntegrityCheckForMissionStart(OnIntegrityCheckOKDelegate OnIntegrityCheckOK)
	{
		if( !IsStructuralIntegrityAboveMinimumAllowed() )
		{
			UIDialog_RepairKnight repairKnight = (UIDialog_RepairKnight)PTUIDialogManager.GetListedDialog("UIDialog_RepairKnight");
			PTUIDialogManager.QueueDialog(repairKnight, PTUIDialogManager.BackgroundMode.Blur);
		}
		else
		{
			OnIntegrityCheckOK();
		}
	}
	
	/// <summary>
	/// Stores the value without clamping and without refreshing the multiplier or notification
	/// latch.
	/// </summary>
	public void SetStructuralIntegrity( float value )
	{
		m_structuralIntegrity = value;
	}	

	/// <summary>
	/// The default of 1 always restores full integrity; the multiplier is not refreshed until the
	/// next UpdateStructuralIntegrity.
	/// </summary>
	public void InstantFixStructuralIntegrity(float integrityAmount = 1f)
	{
		m_structuralIntegrity += integrityAmount;
		m_structuralIntegrity = Mathf.Clamp( m_structuralIntegrity, 0f, 1f );
	}

    public void ResetPreviewedStructuralIntegrity()
    {
        m_structuralIntegrityPreviewedReduction = 0f; 
    }

    /// <summary>
    /// Reduction is a straight line from RAMINH at health MH to RAMAXH at full health. With MH 0.2,
    /// RAMINH 0.3 and RAMAXH 0.1, ending at health 0.6 gives 0.3 - 0.2 * 0.4 / 0.8 = 0.2. Health
    /// below MH extends the line past RAMINH. Preview mode stores the amount without touching saved
    /// integrity.
    /// </summary>
    public void ReduceStructuralIntegrity(float healthAtEndOfMission, bool onlyPreviewReduction = false)
	{
		// Clearing first means a locked feature or an active BoostKnight leaves no stale preview
		// behind.
		m_structuralIntegrityPreviewedReduction = 0f; 
		if (GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.IntegrityDegradation))
		{
			// Cant damage knight with active KB.
			if (GameData.GetInstance().GetConsumables().IsCurrentlyActive(EConsumable.BoostKnight))
			{
				return;
			}

			// Calculate damage and reduce knight structure.
			float _MH = CoreValues.Get().StrInt.MH;
			float _RAMINH = CoreValues.Get().StrInt.RAMINH;
			float _RAMAXH = CoreValues.Get().StrInt.RAMAXH;

			float structReduction = _RAMINH - (_RAMINH - _RAMAXH) * (healthAtEndOfMission - _MH) / (1f - _MH);
			if (onlyPreviewReduction)
			{
				m_structuralIntegrityPreviewedReduction = structReduction;
			}
			else
			{
				m_structuralIntegrity -= structReduction;
				if (m_structuralIntegrity < 0f)
					m_structuralIntegrity = 0f;

				// Passing false refreshes the multiplier and notification latch without crediting
				// elapsed repair time.
				UpdateStructuralIntegrity(false); 
			}
		}
	} 

	/// <summary>
	/// Latch that lets the device notification be scheduled once per drop below TFP and shows the
	/// in-game notice only after such a drop; it is not saved.
	/// </summary>
	bool m_integrityDroppedBelowNotificationLevel = false;
	/// <summary>
	/// Repair is credited only when more than one second has passed, so shorter gaps keep the old
	/// timestamp and accumulate; a clock that has gone backwards moves the timestamp forward
	/// without repairing. Below TFP the multiplier runs linearly from LM at 0 to 1 at TFP: with TFP
	/// 0.5 and LM 0.6, integrity 0.25 gives 0.8.
	/// </summary>
	public void UpdateStructuralIntegrity( bool autoRepair )
	{
		float TFP = CoreValues.Get().StrInt.TFP;
		float LM = CoreValues.Get().StrInt.LM;
		
		DateTime currentWallTime = PTAntiCheatTime.GetDeviceDateTimeUTC();
		if ( autoRepair )
		{
			TimeSpan timeSinceLastRepairTimeStamp = currentWallTime - m_lastStructuralIntegrityRepairTimeStamp;
			if (timeSinceLastRepairTimeStamp.TotalSeconds > 1)
			{
				RepairStructuralIntegrity((float) timeSinceLastRepairTimeStamp.TotalSeconds);
				m_lastStructuralIntegrityRepairTimeStamp = currentWallTime;
			}
			else if (timeSinceLastRepairTimeStamp.TotalSeconds < 0)
			{
				m_lastStructuralIntegrityRepairTimeStamp = currentWallTime;
			}
		}
		
		if (m_structuralIntegrity < TFP) { m_structuralIntegrityMultiplier = LM + (m_structuralIntegrity/TFP)*(1f-LM); }
		else { m_structuralIntegrityMultiplier = 1f; }
		
		if (!m_integrityDroppedBelowNotificationLevel && m_structuralIntegrity < TFP)
		{
			CreateDeviceRepairNotification();
			m_integrityDroppedBelowNotificationLevel = true;
		}
		
		// The exact comparison works because Clamp01 and Clamp return exactly 1 for any overshoot.
		if (m_structuralIntegrity == 1.0f)
		{
			if (m_integrityDroppedBelowNotificationLevel)
			{
				CreateInGameRepairNotification();
			}
			m_integrityDroppedBelowNotificationLevel = false;
		}
	}

	/// <summary>
	/// Any pending KnightRepair_Notification is cancelled before the new one is created for the
	/// projected completion time, so only one repair notification is pending at a time.
	/// </summary>
	public void CreateDeviceRepairNotification()
	{
		DateTime time = GetStructuralIntegrityRepairCompletion();
		
		string analyticsID = Analytics.GenerateID();
		string pn_origin = "Knight Repair";
		var infoDict = new Dictionary<string, string>();
		infoDict["KnightRepair_Notification"] = time.ToString ();
		PTAnalytics.GetInstance().AddAnalyticsToInfoDict(infoDict, pn_origin); 
		
		PTNotifications ptNotifications = PTNotifications.GetInstance();
		ptNotifications.CancelNotification("KnightRepair_Notification");
		GameData.GetInstance().GetNotifications().CreateNotification("repair", GameText.Get("STR_NOTIF_TITLE_REPAIRS"), GameText.Get("STR_REPAIR_NOTIFICATION_OS_TITLE"), GameText.Get("STR_NOTIFICATION_SLIDETO_REPAIR"), time, infoDict ); 
		PTAnalytics.GetInstance().RecordEvent_NotificationSentLocal( pn_origin, analyticsID );
	}
	
	/// <summary>
	/// Cancels the pending device notification and queues an in-app notice instead.
	/// </summary>
	public void CreateInGameRepairNotification()
	{
        PTNotifications ptNotifications = PTNotifications.GetInstance();
		ptNotifications.CancelNotification("KnightRepair_Notification");
		
        UINotificationSimple simpleNotification = (UINotificationSimple)PTUINotificationManager.GetListedNotification ("UISimpleNotification");
        simpleNotification.SetTitle(GameText.Get("STR_REPAIR_NOTIFICATION_TITLE"));
        simpleNotification.SetMessage(GameText.Get("STR_REPAIR_NOTIFICATION_SUBTEXT"));
        PTUINotificationData notificationData = new PTUINotificationData(simpleNotification);
        PTUINotificationManager.QueueEntry(notificationData );
	}
	
	/// <summary>
	/// Each hundredth of integrity takes RTPPP seconds at an RR of 1; with RTPPP 36 a full repair
	/// takes 3600 seconds, and RR scales the rate per VIP tier.
	/// </summary>
	float GetStructuralIntegrityRepairPerSecond()
	{
		float integrityPerSec = 1f / (100f * CoreValues.Get().StrInt.RTPPP); // Percentage of repair per second
		integrityPerSec *= CoreValues.Get().VIPBens[m_iVIP].RR;
		
		return integrityPerSec;
	}
	
	public void RepairStructuralIntegrity( float timeInSeconds )
	{
		float integrityPerSec = GetStructuralIntegrityRepairPerSecond (); // Percentage of repair per second
		m_structuralIntegrity += integrityPerSec * timeInSeconds;
		m_structuralIntegrity = Mathf.Clamp01( m_structuralIntegrity );
	}

	float m_structuralIntegrityMultiplier = 1f;
	/// <summary>
	/// An active periodic challenge bypasses integrity penalties entirely, as it also does in the
	/// threshold checks below.
	/// </summary>
	public float GetStructuralIntegrityMultiplier()
	{
        if( GameData.GetInstance().IsPeriodicChallengeActive())
        {
            return 1.0f;
        }

		return m_structuralIntegrityMultiplier;
	}

	public int GetStructuralIntegrityRepairCost()
	{
		// Cost scales with the missing hundredths of integrity and is truncated to an int: RCPPP 2
		// at integrity 0.75 gives 50. RCMin is returned even when integrity is full.
		int cost = (int)( CoreValues.Get().StrInt.RCPPP * (1-m_structuralIntegrity) * 100 );
		return Mathf.Max( cost, CoreValues.Get().StrInt.RCMin );
	}

	public TimeSpan GetStructuralIntegrityRepairTime()
	{
		float integrityPerSec = GetStructuralIntegrityRepairPerSecond (); // Percentage of repair per second
		float timeInSeconds = (1 - m_structuralIntegrity) / integrityPerSec;
		
		// percentage to deal with floating numbers accuracy. i.e. A number like 59.9999999 will give us 59 but could be confused with 60
		long ticks = 10000000L*(int)(timeInSeconds + .5f);
		TimeSpan ts = new TimeSpan(ticks);
		return ts;
	}
	
	public DateTime GetStructuralIntegrityRepairCompletion()
	{
		return PTAntiCheatTime.GetDeviceDateTimeUTC() + GetStructuralIntegrityRepairTime();
	}

	public TimeSpan GetStructuralIntegrityRepairTimeToMinimumPlayable()
	{
		float integrityPerSec = GetStructuralIntegrityRepairPerSecond (); // Percentage of repair per second
		// Measured from the previewed value, so the result is negative when integrity is already
		// above MH; an active periodic challenge replaces it with zero.
		float timeInSeconds = (CoreValues.Get().StrInt.MH - GetStructuralIntegrity()) / integrityPerSec;
		
		// percentage to deal with floating numbers accuracy. i.e. A number like 59.9999999 will give us 59 but could be confused with 60
		long ticks = 10000000L*(int)(timeInSeconds + .5f);
		TimeSpan ts = new TimeSpan(ticks);

        if (GameData.GetInstance().IsPeriodicChallengeActive())
        {
            return new TimeSpan(0); // 0 time to repair;
        }

		return ts;
	}

	public bool IsStructuralIntegrityBelowPenaltyThreshold()
	{
        if (GameData.GetInstance().IsPeriodicChallengeActive())
        {
            return false;
        }
        return GetStructuralIntegrity() < CoreValues.Get().StrInt.TFP;
	}   
	
	public bool IsStructuralIntegrityAboveMinimumAllowed()
	{
        if (GameData.GetInstance().IsPeriodicChallengeActive())
        {
            return true;
        }

		return GetStructuralIntegrity() >= CoreValues.Get().StrInt.MH;
	}   

	public bool IsStructuralIntegrityNearMinimumAllowed()
	{
        if (GameData.GetInstance().IsPeriodicChallengeActive())
        {
            return false;
        }

		// The warning threshold is the midpoint of MH and TFP, e.g. 0.35 for MH 0.2 and TFP 0.5.
		float TMH = (CoreValues.Get().StrInt.MH + CoreValues.Get().StrInt.TFP) * 0.5f;
		return GetStructuralIntegrity() < TMH;
	}   

	public bool HasUsedSupplyRunBefore()
	{
		return m_supplyRunUsedCount > 0;
	}

	/// <summary>
	/// Every restart counts as a use, which HasUsedSupplyRunBefore reports.
	/// </summary>
	public void RestartSupplyRunTimer( TimeSpan ts )
	{
		m_supplyRunUsedCount++;
		m_supplyRunTimer.Begin(ts);
	}

	public GameDataTimer GetSupplyRunTimer()
	{
		return m_supplyRunTimer;
	}

	public DateTime GetLastTimeSupplyRunReseted()
	{
		return m_lastTimeSupplyRunReseted;
	}

	public void SetLastTimeSupplyRunReseted(DateTime dateTime)
	{
		m_lastTimeSupplyRunReseted = dateTime;
	}

	public int GetSalvageSpinCostIndex()
	{
		return m_salvageSpinCostIndex;
	}

	public void SetSalvageSpinCostIndex(int costIndex)
	{
		m_salvageSpinCostIndex = costIndex;
	}

	public bool[] GetSupplyRunRewardCollected()
	{
		// Returns the live array, so a caller's writes change the state that Save persists.
		return m_supplyRunCollectedReward;
	}

	public int GetSupplyRunSeed()
	{
		return m_supplyRunSeed;
	}

	public void SetSupplyRunSeed(int seed)
	{
		m_supplyRunSeed = seed;
	}


	public bool IsPurchasedFirstPremiumCrate()
	{
		return m_purchasedFirstPremiumCrate;
	}

	public void SetPurchasedFirstPremiumCrate(bool purchased)
	{
		m_purchasedFirstPremiumCrate = purchased;
	}

	public string GetSupplyDropCratesToCollect()
	{
		return m_supplyDropCratesToCollect;
	}

	public void SetSupplyDropCratesToCollect(string str)
	{
		m_supplyDropCratesToCollect = str;
	}

	public void UseARevive()
	{
		m_revivesUsedCount++;
	}

	public bool HasUsedReviveBefore()
	{
		return m_revivesUsedCount > 0;
	}

	/// <summary>
	/// Fake counts are not saved; the campaign value is only exposed through
	/// GetFakeCampaignMedalCount, while the patrol value replaces the real count in
	/// GetNumPatrolMedals.
	/// </summary>
	bool m_useFakeMedalCounts = false;
	int m_fakeCampaignMedalCount = 0;
	int m_fakePatrolMedalCount = 0;
	public void SetUseFakeMedalCounts(bool useFakeMedalCounts, int fakeCampaignMedalCount = 0, int fakePatrolMedalCount = 0)
	{
		m_useFakeMedalCounts = useFakeMedalCounts;
		m_fakeCampaignMedalCount = fakeCampaignMedalCount;
		m_fakePatrolMedalCount = fakePatrolMedalCount;
	}

	public bool GetUseFakeMedalCount()
	{
		return m_useFakeMedalCounts;
	}

	public int GetFakeCampaignMedalCount()
	{
		return m_fakeCampaignMedalCount;
	}

	/// <summary>
	/// Callback type for DoIntegrityCheckForMissionStart, invoked only when integrity is high
	/// enough to start a mission.
	/// </summary>
	public delegate void OnIntegrityCheckOKDelegate();
}
