/*
 * Tracks the game's achievement list, turns gameplay events into counter increments or one-off
 * unlocks, and queues newly unlocked achievements so they are shown on screen one at a time. A
 * singleton component is created on first use and survives scene loads. Init registers the
 * achievements, their mappings to online IDs, and the load and save handlers with GameData. Each
 * frame, Update rebuilds the display queue and shows its head through the notification manager
 * unless the online service is authenticated and connected; it requests a save once the queue
 * drains and retries authentication while online notifications are pending. Binary unlocks flag a
 * sync, which SynchroniseOnlineIfRequired later pushes online.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GameSparks.Api.Messages;
using UnityEngine;

/*
 * Count based - i.e. reach a certain number of something
 * Binary - e.g. equip a weapon. It's a simple one off event
 */

public class AchievementManager : MonoBehaviour
{
	protected static TalroLor s_log = TalroLor.Create("AchievementManager");
	/// <summary>
	/// Set only inside GetInstance; the static helpers and the event handlers below all reach the
	/// manager through that accessor rather than through this field.
	/// </summary>
	private static AchievementManager s_instance = null;

	/// <summary>
	/// Seconds of accumulated frame time between authentication retries in Update; at a frame time
	/// of about 0.0167 s that is roughly every 600 qualifying frames.
	/// </summary>
	private const float TIME_RETRY_AUTHENTICATION = 10.0f;

	/// <summary>
	/// Holds a melee enemy together with a validity flag that starts true at construction and
	/// changes only through SetValidKill.
	/// </summary>
	public class ThermalCannonKillProgress
	{
		private AttackableObject	m_meleeEnemy;
		private bool				m_validKill;

		public ThermalCannonKillProgress( AttackableObject meleeEnemy )
		{
			m_meleeEnemy = meleeEnemy;
			m_validKill = true;
		}

		public AttackableObject GetMeleeEnemy()
		{
			return m_meleeEnemy;
		}

		public bool IsValidKill()
		{
			return m_validKill;
		}

		public void SetValidKill( bool validKill )
		{
			m_validKill = validKill;
		}
	}

	/// <summary>
	/// Filled in registration order by Add; lookups scan it linearly by GameID, and Add does not
	/// reject a repeated GameID, so GetAchievement returns the first match.
	/// </summary>
	private List<Achievement>	m_achievements = new List<Achievement>();
	/// <summary>
	/// Achievements that are unlocked but not yet shown; Update always takes index 0, so display
	/// follows insertion order.
	/// </summary>
	private List<Achievement>	m_newlyUnlockedAchievements = new List<Achievement>();
	/// <summary>
	/// The achievement currently on screen. While it is non-null nothing else is dequeued, and it
	/// is cleared once its HasUnlockBeenDisplayed becomes true.
	/// </summary>
	private Achievement			m_displayedAchievement;
	/// <summary>
	/// Starts true so the first SynchroniseOnlineIfRequired call can report online;
	/// FlagSynchronisationRequired sets it again on each new binary unlock.
	/// </summary>
	private bool                m_syncRequired = true;
	/// <summary>
	/// True only until the first sync performed by SynchroniseOnlineIfRequired, so that sync passes
	/// fullSync true and later ones pass false.
	/// </summary>
	private bool                m_fullSyncRequired = true;
	/// <summary>
	/// Persisted by Save and Load; SynchroniseOnline clears it, and while it is true and the device
	/// is online it drives the authentication retry timer in Update.
	/// </summary>
	private bool                m_pendingOnlineNotifications;
	/// <summary>
	/// Accumulates Time.deltaTime between retries and is zeroed when a retry is issued; it keeps
	/// its value when the retry conditions stop holding.
	/// </summary>
	private float				m_timerRetryAuthentication;

	/// <summary>
	/// Returns the live list, so a caller that modifies it changes the manager's own registry.
	/// </summary>
	public List<Achievement> Achievements
	{
		get{ return m_achievements; }
	}

	public bool PendingOnlineNotifications 
	{ 
		get { return m_pendingOnlineNotifications; } 
		set { m_pendingOnlineNotifications = value; } 
	}

	/// <summary>
	/// Creates a holder GameObject on first use and marks it DontDestroyOnLoad, so the same
	/// component and its achievement state persist across scene changes. Init is not called here,
	/// and lookups find nothing until Init has populated the list.
	/// </summary>
	public static AchievementManager GetInstance()
	{
		if (s_instance == null)
		{
			GameObject achievementManagerHolder = new GameObject("[AchievementManager]");
			GameObject.DontDestroyOnLoad(achievementManagerHolder);
			s_instance = achievementManagerHolder.AddComponent<AchievementManager>();	
		}
		return s_instance;
	}

	/// <summary>
	/// Precondition: strId must name a registered Achievement_Binary, because the as-cast yields
	/// null for a missing ID or a counter.
	/// </summary>
	public static void UnlockBinaryAchievement(string strId)
	{
		AchievementManager manager = AchievementManager.GetInstance();
		
		// Binary-type means we need to cast to the correct class first.
		Achievement_Binary giveAchievement = manager.GetAchievement(strId) as Achievement_Binary;
		giveAchievement.Unlock();
	}
	/// <summary>
	/// Precondition: strId must name a registered Achievement_Counter; incr defaults to 1 per call.
	/// </summary>
	public static void IncrementAchievement(string strId, int incr = 1)
	{
		AchievementManager manager = AchievementManager.GetInstance();
		
		// Counter-type means we need to cast to the correct class first.
		Achievement_Counter giveAchievement = manager.GetAchievement(strId) as Achievement_Counter;
		giveAchievement.Increment(incr);
	}

	/// <summary>
	/// Compares GameID with string equality in registration order and returns null when nothing
	/// matches.
	/// </summary>
	public Achievement GetAchievement(string strId)
	{
		for (int i=0; i<m_achievements.Count; ++i)
		{
			Achievement cheeve = m_achievements[i];
			if (cheeve.GameID == strId)
			{
				return cheeve;
			}
		}
		return null;
	}

	/// <summary>
	/// Keeps the order of stringIds and drops IDs that match nothing, so the result can be shorter
	/// than the input; for example, three IDs with one unknown give a two-element array.
	/// </summary>
	public Achievement[] GetAchievements(string[] stringIds)
	{
		List<Achievement> achievementsFound = new List<Achievement>();
		foreach (string strId in stringIds)
		{
			Achievement cheeve = GetAchievement(strId);
			if (cheeve != null)
			{
				achievementsFound.Add(cheeve);
			}
		}
		return achievementsFound.ToArray();
	}

	/// <summary>
	/// Appends without replacing an entry that has the same GameID, and queues the achievement for
	/// display if it arrives already unlocked but not yet shown. Returns the new list size, e.g. 1
	/// after the first Add.
	/// </summary>
	public int Add( Achievement cheeve )
	{
		Achievement existingCheeve = GetAchievement (cheeve.GameID);

		m_achievements.Add( cheeve );

		if( cheeve.IsUnlocked && !cheeve.HasUnlockBeenDisplayed)
		{
			m_newlyUnlockedAchievements.Add(cheeve);
		}

		return m_achievements.Count;
	}
	/// <summary>
	/// Empties the display queue before resetting each achievement so no stale entry is shown
	/// later; m_displayedAchievement is left untouched.
	/// </summary>
	public void ResetAchievements()
	{
		m_newlyUnlockedAchievements.Clear();

		foreach (Achievement cheeve in m_achievements)
		{
			cheeve.Reset();
		}
	}
	public void Update()
	{
		// Ensure that our newly unlocked achievements list has all the things
		for( int achievementIndex=0; achievementIndex<m_achievements.Count; ++achievementIndex )
		{
			Achievement cheeve = m_achievements[achievementIndex];
			if( !cheeve.IsUnlocked )
			{
				continue;
			}
			if( cheeve.HasUnlockBeenDisplayed )
			{
				continue;
			}
			// Skipping the entry on screen keeps it from being queued a second time while it is
			// still displayed.
			if( cheeve == m_displayedAchievement )
			{
				continue;
			}
			// Prevents duplicates of entries already queued by Add or Load.
			if (m_newlyUnlockedAchievements.Contains(cheeve))
			{
				continue;
			}
			
			m_newlyUnlockedAchievements.Add(cheeve);
		}

		// If we've just finished displaying an achievement, then we need to serialise our saved game (to store the fact we've shown this achievement for)
		// next time we run
		if( m_displayedAchievement != null )
		{
			if( m_displayedAchievement.HasUnlockBeenDisplayed )
			{
				// The save is requested only when nothing else is waiting, so a burst of unlocks
				// triggers one save after the last one is shown rather than one per achievement.
				if( m_newlyUnlockedAchievements.Count == 0 )
				{
					GameData gameData = GameData.GetInstance();
					gameData.RequestSaveGame();
				}
				m_displayedAchievement = null;
			}
		}

		// If there's another newly unlocked achievement waiting to be displayed, show it
		if( m_displayedAchievement == null )
		{
			if( m_newlyUnlockedAchievements.Count > 0 )
			{
				// Reads the head without removing it; the head is removed only when the
				// notification template exists, so if the lookup fails the same achievement stays
				// queued and stays the displayed one.
				m_displayedAchievement = m_newlyUnlockedAchievements[0];

				PTUINotification notification = PTUINotificationManager.GetListedNotification("UIAchievementNotification");
				if( notification != null )
				{
					// if GPGServices is authenticated and we are connected to the internet, achievements are already displayed via the Service-API
					bool gpgAuthenticated = PTGPGServicesManager.GetInstance().IsAuthenticated();

					// The in-game notification is queued only when the service is unauthenticated
					// or there is no connection; in every case where the template exists, the head
					// is still dequeued and the analytics event still recorded.
					if(!gpgAuthenticated || !PTInternet.IsConnected())
					{
						UIAchievementNotificationData achievementData = new UIAchievementNotificationData( notification, m_displayedAchievement );
						PTUINotificationManager.QueueEntry( achievementData );
					}
					
					m_newlyUnlockedAchievements.RemoveAt(0);

					// record analytic event
					Analytics.GetCastedInstance().RecordEvent_Achievement(GameText.Get( m_displayedAchievement.Name), m_displayedAchievement.GameID);
				}
			}
		}

		// Handle retrying the authentication if we have previously indicated that authentication failed, but are connected to the internet
		bool gpgInitialised2 = PTGPGServicesManager.GetInstance().IsInitialized();
		bool gpgAuthenticated2 = PTGPGServicesManager.GetInstance().IsAuthenticated();
		// A retry needs notifications pending, a connection, and a service that is initialised but
		// not authenticated; Authenticate is called with false on each retry.
		if( m_pendingOnlineNotifications && PTInternet.IsConnected() )	
		{
			if (gpgInitialised2 && !gpgAuthenticated2)
			{
				m_timerRetryAuthentication += Time.deltaTime;
				// The test is strictly greater than 10 s; at 0.02 s per frame, for example, the
				// retry fires after about 501 qualifying frames.
				if( m_timerRetryAuthentication > TIME_RETRY_AUTHENTICATION )
				{
					m_timerRetryAuthentication = 0.0f;
					PTGPGServicesManager.GetInstance().Authenticate(false);
				}
			}
		}
	}

	/// <summary>
	/// Null when no achievement is currently being shown.
	/// </summary>
	public Achievement GetDisplayedAchievementUnlock()
	{
		return m_displayedAchievement;
	}

	/// <summary>
	/// Registered with GameData in Init. Each achievement writes its own keys into the same store,
	/// then the pending flag is written under its own key.
	/// </summary>
	protected void Save(PTKeyValueStore kvs)
	{
		foreach (Achievement cheeve in m_achievements)
		{
			cheeve.Save(kvs);
		}

		kvs.SetBool("Achievements.PendingOnlineNotifications", m_pendingOnlineNotifications);
	}

	/// <summary>
	/// Reads the pending flag, defaulting to false when absent, then loads each achievement and
	/// queues any that come back unlocked but not yet shown. Only achievements already in the list
	/// are loaded, so they must be registered before a load reaches them.
	/// </summary>
	public void Load(PTKeyValueStore kvs)
	{
		m_pendingOnlineNotifications = kvs.GetBool("Achievements.PendingOnlineNotifications", false);
		foreach (Achievement cheeve in m_achievements)
		{
			cheeve.Load(kvs);
			if (cheeve.IsUnlocked)
			{
				if (!cheeve.HasUnlockBeenDisplayed)
				{
					m_newlyUnlockedAchievements.Add(cheeve);
				}
			}
		}
	}

	/// <summary>
	/// Keeps the first mapping for a key and ignores later ones, so the same pair can be added
	/// repeatedly without a duplicate Add on the mapping.
	/// </summary>
	public static void AddAchievementMapping(string strAchievementId, string strID)
	{
		if (!Achievement.AchievementMapping.ContainsKey(strAchievementId))
		{
			Achievement.AchievementMapping.Add(strAchievementId, strID);
		}
	}

	/// <summary>
	/// Registers the save handlers first, then every achievement, then each GameID's online ID
	/// mapping. The GameID strings here are the ones the event handlers below look up by literal,
	/// so renaming one here means changing it there too.
	/// </summary>
	public void Init()
	{
		GameData gameData = GameData.GetInstance();
		gameData.RegisterSaveGameHandlers( Load, Save );

		// Hooking achievements up to the manager
		// --------------------------------------
		Add( new Achievement_Counter( "Achievement_KillOrk1", "STR_ACHI_NAME_1", "STR_ACHI_DESC_1", "STR_ACHI_UNLOCK_1", 5, true, 250 ) );
		// The Ork and Chaos tiers are grouped by these IDs in UpdateKillsAchievements, which
		// passes each group a running total.
		Add( new Achievement_Counter( "Achievement_KillOrk2", "STR_ACHI_NAME_2", "STR_ACHI_DESC_2", "STR_ACHI_UNLOCK_2", 10, true, 1000 ) );
		Add( new Achievement_Counter( "Achievement_KillOrk3", "STR_ACHI_NAME_3", "STR_ACHI_DESC_3", "STR_ACHI_UNLOCK_3", 25, true, 5000 ) );
		
		Add( new Achievement_Counter( "Achievement_KillChaos1", "STR_ACHI_NAME_4", "STR_ACHI_DESC_4", "STR_ACHI_UNLOCK_4", 5, true, 250 ) );
		Add( new Achievement_Counter( "Achievement_KillChaos2", "STR_ACHI_NAME_5", "STR_ACHI_DESC_5", "STR_ACHI_UNLOCK_5", 10, true, 1000 ) );
		Add( new Achievement_Counter( "Achievement_KillChaos3", "STR_ACHI_NAME_6", "STR_ACHI_DESC_6", "STR_ACHI_UNLOCK_6", 25, true, 5000 ) );

		Add( new Achievement_Binary ( "Achievement_EquipWargear", "STR_ACHI_NAME_8", "STR_ACHI_DESC_8", "STR_ACHI_UNLOCK_8", 5));
		Add( new Achievement_Binary ( "Achievement_EquipMasterworkWargear", "STR_ACHI_NAME_9", "STR_ACHI_DESC_9", "STR_ACHI_UNLOCK_9", 15));
		Add( new Achievement_Binary ( "Achievement_iLevelCheck", "STR_ACHI_NAME_10", "STR_ACHI_DESC_10", "STR_ACHI_UNLOCK_10", 30));
		
		Add( new Achievement_Binary ( "Achievement_Crafting1", "STR_ACHI_NAME_11", "STR_ACHI_DESC_11", "STR_ACHI_UNLOCK_11", 5));
		Add( new Achievement_Counter( "Achievement_Crafting2", "STR_ACHI_NAME_12", "STR_ACHI_DESC_12", "STR_ACHI_UNLOCK_12", 15, true, 50 ) );
		Add( new Achievement_Binary ( "Achievement_CraftingLucky", "STR_ACHI_NAME_13", "STR_ACHI_DESC_13", "STR_ACHI_UNLOCK_13", 15));

		Add( new Achievement_Binary ( "Achievement_ThreeStars", "STR_ACHI_NAME_14", "STR_ACHI_DESC_14", "STR_ACHI_UNLOCK_14", 15));
		Add( new Achievement_Binary ( "Achievement_CompletePrologue", "STR_ACHI_NAME_15", "STR_ACHI_DESC_15", "STR_ACHI_UNLOCK_15", 5));
		// Chapter IDs follow the pattern Achievement_CompleteChapterN, which OnMissionCompleted
		// builds by concatenation, so the numeric suffix must match the chapter number.
		Add( new Achievement_Binary ( "Achievement_CompleteChapter1", "STR_ACHI_NAME_16", "STR_ACHI_DESC_16", "STR_ACHI_UNLOCK_16", 5));
		Add( new Achievement_Binary ( "Achievement_CompleteChapter2", "STR_ACHI_NAME_17", "STR_ACHI_DESC_17", "STR_ACHI_UNLOCK_17", 5));
		Add( new Achievement_Binary ( "Achievement_CompleteChapter3", "STR_ACHI_NAME_18", "STR_ACHI_DESC_18", "STR_ACHI_UNLOCK_18", 10));
		Add( new Achievement_Binary ( "Achievement_CompleteChapter4", "STR_ACHI_NAME_19", "STR_ACHI_DESC_19", "STR_ACHI_UNLOCK_19", 10));
		Add( new Achievement_Binary ( "Achievement_CompleteChapter5", "STR_ACHI_NAME_20", "STR_ACHI_DESC_20", "STR_ACHI_UNLOCK_20", 10));
		Add( new Achievement_Binary ( "Achievement_CompleteChapter6", "STR_ACHI_NAME_21", "STR_ACHI_DESC_21", "STR_ACHI_UNLOCK_21", 10));
		Add( new Achievement_Binary ( "Achievement_CompleteChapter7", "STR_ACHI_NAME_22", "STR_ACHI_DESC_22", "STR_ACHI_UNLOCK_22", 10));
		Add( new Achievement_Binary ( "Achievement_CompleteChapter8", "STR_ACHI_NAME_23", "STR_ACHI_DESC_23", "STR_ACHI_UNLOCK_23", 15));
		Add( new Achievement_Binary ( "Achievement_CompleteChapter9", "STR_ACHI_NAME_24", "STR_ACHI_DESC_24", "STR_ACHI_UNLOCK_24", 15));
		Add( new Achievement_Binary ( "Achievement_CompleteChapter10", "STR_ACHI_NAME_25", "STR_ACHI_DESC_25", "STR_ACHI_UNLOCK_25", 15));
		Add( new Achievement_Binary ( "Achievement_CompleteChapter11", "STR_ACHI_NAME_26", "STR_ACHI_DESC_26", "STR_ACHI_UNLOCK_26", 30));
		
		// Combo1 is unlocked by OnCombo, and Combo2 is counted by OnMassacre.
		Add( new Achievement_Binary ( "Achievement_Combo1", "STR_ACHI_NAME_28", "STR_ACHI_DESC_28", "STR_ACHI_UNLOCK_28", 5));
		Add( new Achievement_Counter( "Achievement_Combo2", "STR_ACHI_NAME_29", "STR_ACHI_DESC_29", "STR_ACHI_UNLOCK_29", 10, true, 20 ) );
		
		Add( new Achievement_Binary ( "Achievement_MasterStubber", "STR_ACHI_NAME_31", "STR_ACHI_DESC_31", "STR_ACHI_UNLOCK_31", 10));
		Add( new Achievement_Counter( "Achievement_MasterMeltaGun", "STR_ACHI_NAME_32", "STR_ACHI_DESC_32", "STR_ACHI_UNLOCK_32", 10, true, 100 ) );
		Add( new Achievement_Binary ( "Achievement_MasterBattleCannon", "STR_ACHI_NAME_33", "STR_ACHI_DESC_33", "STR_ACHI_UNLOCK_33", 10));
		Add( new Achievement_Counter( "Achievement_MasterAutoCannon", "STR_ACHI_NAME_38", "STR_ACHI_DESC_38", "STR_ACHI_UNLOCK_38", 10, true, 100 ) );
				
		// Level1 through Level6 are selected by OnNewLevelReached's thresholds of 5, 10, 20, 30,
		// 40 and 50.
		Add( new Achievement_Binary ( "Achievement_Level1", "STR_ACHI_NAME_40", "STR_ACHI_DESC_40", "STR_ACHI_UNLOCK_40", 5));
		Add( new Achievement_Binary ( "Achievement_Level2", "STR_ACHI_NAME_41", "STR_ACHI_DESC_41", "STR_ACHI_UNLOCK_41", 5));
		Add( new Achievement_Binary ( "Achievement_Level3", "STR_ACHI_NAME_42", "STR_ACHI_DESC_42", "STR_ACHI_UNLOCK_42", 10));
		Add( new Achievement_Binary ( "Achievement_Level4", "STR_ACHI_NAME_43", "STR_ACHI_DESC_43", "STR_ACHI_UNLOCK_43", 10));
		Add( new Achievement_Binary ( "Achievement_Level5", "STR_ACHI_NAME_44", "STR_ACHI_DESC_44", "STR_ACHI_UNLOCK_44", 15));
		Add( new Achievement_Binary ( "Achievement_Level6", "STR_ACHI_NAME_45", "STR_ACHI_DESC_45", "STR_ACHI_UNLOCK_45", 30));
		
		// Both patrol counters get 1 per patrol completion through ProcessCountAchievements.
		Add( new Achievement_Counter( "Achievement_Patrol1", "STR_ACHI_NAME_49", "STR_ACHI_DESC_49", "STR_ACHI_UNLOCK_49", 5, true, 5 ) );
		Add( new Achievement_Counter( "Achievement_Patrol2", "STR_ACHI_NAME_50", "STR_ACHI_DESC_50", "STR_ACHI_UNLOCK_50", 15, true, 100 ) );
		Add( new Achievement_Binary ( "Achievement_PatrolLegendary", "STR_ACHI_NAME_51", "STR_ACHI_DESC_51", "STR_ACHI_UNLOCK_51", 15));
		
		// Both quest counters get 1 per quest completion through ProcessCountAchievements.
		Add( new Achievement_Counter( "Achievement_Quests1", "STR_ACHI_NAME_52", "STR_ACHI_DESC_52", "STR_ACHI_UNLOCK_52", 5, true, 10 ) );
		Add( new Achievement_Counter( "Achievement_Quests2", "STR_ACHI_NAME_53", "STR_ACHI_DESC_53", "STR_ACHI_UNLOCK_53", 15, true, 150 ) );
		Add( new Achievement_Binary ( "Achievement_GotGauntlet", "STR_ACHI_NAME_54", "STR_ACHI_DESC_54", "STR_ACHI_UNLOCK_54", 10));

		// Each of the 43 registered GameIDs gets exactly one mapping here; the keys must match the
		// Add calls character for character.
		AddAchievementMapping("Achievement_KillOrk1", "GPG_ACHIEVEMENT_ID_01");
		AddAchievementMapping("Achievement_KillOrk2", "GPG_ACHIEVEMENT_ID_02");
		AddAchievementMapping("Achievement_KillOrk3", "GPG_ACHIEVEMENT_ID_03");
		
		AddAchievementMapping("Achievement_KillChaos1", "GPG_ACHIEVEMENT_ID_04");
		AddAchievementMapping("Achievement_KillChaos2", "GPG_ACHIEVEMENT_ID_05");
		AddAchievementMapping("Achievement_KillChaos3", "GPG_ACHIEVEMENT_ID_06");

		AddAchievementMapping("Achievement_EquipWargear", "GPG_ACHIEVEMENT_ID_07");
		AddAchievementMapping("Achievement_EquipMasterworkWargear", "GPG_ACHIEVEMENT_ID_08");
		AddAchievementMapping("Achievement_iLevelCheck", "GPG_ACHIEVEMENT_ID_09");
		
		AddAchievementMapping("Achievement_Crafting1", "GPG_ACHIEVEMENT_ID_10");
		AddAchievementMapping("Achievement_Crafting2", "GPG_ACHIEVEMENT_ID_11");
		AddAchievementMapping("Achievement_CraftingLucky", "GPG_ACHIEVEMENT_ID_12");

		AddAchievementMapping("Achievement_ThreeStars", "GPG_ACHIEVEMENT_ID_13");
		AddAchievementMapping("Achievement_CompletePrologue", "GPG_ACHIEVEMENT_ID_14");
		AddAchievementMapping("Achievement_CompleteChapter1", "GPG_ACHIEVEMENT_ID_15");
		AddAchievementMapping("Achievement_CompleteChapter2", "GPG_ACHIEVEMENT_ID_16");
		AddAchievementMapping("Achievement_CompleteChapter3", "GPG_ACHIEVEMENT_ID_17");
		AddAchievementMapping("Achievement_CompleteChapter4", "GPG_ACHIEVEMENT_ID_18");
		AddAchievementMapping("Achievement_CompleteChapter5", "GPG_ACHIEVEMENT_ID_19");
		AddAchievementMapping("Achievement_CompleteChapter6", "GPG_ACHIEVEMENT_ID_20");
		AddAchievementMapping("Achievement_CompleteChapter7", "GPG_ACHIEVEMENT_ID_21");
		AddAchievementMapping("Achievement_CompleteChapter8", "GPG_ACHIEVEMENT_ID_22");
		AddAchievementMapping("Achievement_CompleteChapter9", "GPG_ACHIEVEMENT_ID_23");
		AddAchievementMapping("Achievement_CompleteChapter10", "GPG_ACHIEVEMENT_ID_24");
		AddAchievementMapping("Achievement_CompleteChapter11", "GPG_ACHIEVEMENT_ID_25");

		AddAchievementMapping("Achievement_Combo1", "GPG_ACHIEVEMENT_ID_26");
		AddAchievementMapping("Achievement_Combo2", "GPG_ACHIEVEMENT_ID_27");

		AddAchievementMapping("Achievement_MasterStubber", "GPG_ACHIEVEMENT_ID_28");
		AddAchievementMapping("Achievement_MasterMeltaGun", "GPG_ACHIEVEMENT_ID_29");
		AddAchievementMapping("Achievement_MasterBattleCannon", "GPG_ACHIEVEMENT_ID_30");
		AddAchievementMapping("Achievement_MasterAutoCannon", "GPG_ACHIEVEMENT_ID_31");

		AddAchievementMapping("Achievement_Level1", "GPG_ACHIEVEMENT_ID_32");
		AddAchievementMapping("Achievement_Level2", "GPG_ACHIEVEMENT_ID_33");
		AddAchievementMapping("Achievement_Level3", "GPG_ACHIEVEMENT_ID_34");
		AddAchievementMapping("Achievement_Level4", "GPG_ACHIEVEMENT_ID_35");
		AddAchievementMapping("Achievement_Level5", "GPG_ACHIEVEMENT_ID_36");
		AddAchievementMapping("Achievement_Level6", "GPG_ACHIEVEMENT_ID_37");

		AddAchievementMapping("Achievement_Patrol1", "GPG_ACHIEVEMENT_ID_38");
		AddAchievementMapping("Achievement_Patrol2", "GPG_ACHIEVEMENT_ID_39");
		AddAchievementMapping("Achievement_PatrolLegendary", "GPG_ACHIEVEMENT_ID_40");

		AddAchievementMapping("Achievement_Quests1", "GPG_ACHIEVEMENT_ID_41");
		AddAchievementMapping("Achievement_Quests2", "GPG_ACHIEVEMENT_ID_42");
		AddAchievementMapping("Achievement_GotGauntlet", "GPG_ACHIEVEMENT_ID_43");
	}

	public static void ShowAchievements ()
	{
		PTGPGServicesManager.GetInstance().ShowAchievements();
	}

	/// <summary>
	/// Sums every stat whose key contains Ork, or otherwise Chaos, so a key containing both counts
	/// only as Ork. Each total is truncated to int; for example, Ork stats 3.0 and 4.0 with Chaos
	/// 2.5 pass 7 and 2 to the tier processing and report totalKills 9.
	/// </summary>
	public void UpdateKillsAchievements( SortedDictionary<string, double> stats, out int totalKills )
	{
		double killsOrks = 0;
		double killsChaos = 0;
		foreach (KeyValuePair<string, double> entry in stats)
		{
			if (entry.Key.Contains("Ork"))
			{
				killsOrks += entry.Value;
			}
			else if (entry.Key.Contains("Chaos"))
			{
				killsChaos += entry.Value;
			}
		}

		// Process Ork kills
		if (killsOrks > 0)
		{
			// A zero total skips the tier update entirely, but totalKills is still set below.
			string[] orkAchievementIDs = {"Achievement_KillOrk1", "Achievement_KillOrk2", "Achievement_KillOrk3"};
			ProcessKillAchievements(orkAchievementIDs, (int)killsOrks);
		}

		if (killsChaos > 0)
		{
			string[] chaosAchievementIDs = {"Achievement_KillChaos1", "Achievement_KillChaos2", "Achievement_KillChaos3"};
			ProcessKillAchievements(chaosAchievementIDs, (int)killsChaos);
		}
		
		totalKills = (int)(killsOrks+killsChaos);
	}

	/// <summary>
	/// Treats newCount as an absolute total. Each locked tier is incremented by newCount minus its
	/// current Counter, e.g. Counter 3 and newCount 7 give Increment(4), and tiers already unlocked
	/// are skipped.
	/// </summary>
	void ProcessKillAchievements(string[] achievementNames, int newCount)
	{
		int achievementIncrement = 0;
		
		Achievement[] achievements = AchievementManager.GetInstance().GetAchievements(achievementNames);
		foreach (Achievement achiev in achievements)
		{
			Achievement_Counter killsAchievement = achiev as Achievement_Counter;
			if (killsAchievement.IsUnlocked)
			{
				continue;
			}
			
			achievementIncrement = newCount - killsAchievement.Counter;
			
			killsAchievement.Increment(achievementIncrement);
		}
	}

	/// <summary>
	/// Returns early on a null attackInfo, and only AttackSource.Player kills get past the switch.
	/// The vehicle branches are exclusive, so a listed tank can count only toward MeltaGun and an
	/// air or hover vehicle only toward AutoCannon. The stubber check then runs separately for any
	/// non-scenery kill.
	/// </summary>
	public void OnAttackableKilled( AttackInfo attackInfo, AttackableObject attackable )
	{
		//
		// incrementally count up upon each vehicle kill 
		//
		if (attackInfo == null)
		{
			return;
		}

		// Only kills made by the player count. Every other source is ignored.
		switch (attackInfo.Source)
		{
			case AttackSource.Player:
			{
				// Tanks are matched by exact ScoreDefID strings, so these three IDs must stay in
				// step with the score definitions.
				if ((attackable.ScoreDefID == "OrkBurstaTank") || (attackable.ScoreDefID == "OrkBlastaTank") || (attackable.ScoreDefID == "ChaosPredator"))
				{
					if (attackInfo.Type == AttackType.MeltaGun)
					{
						Achievement_Counter giveAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_MasterMeltaGun") as Achievement_Counter;
						if (!giveAchievement.IsUnlocked)
						{
							giveAchievement.Increment(1);
						}
					}
				}
				else if ((attackable is AttackableAirVehicle) || (attackable is AttackableHoverVehicle))
				{
					if (attackInfo.Type == AttackType.AutoCannon)
					{
						Achievement_Counter giveAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_MasterAutoCannon") as Achievement_Counter;
						if (!giveAchievement.IsUnlocked)
						{
							giveAchievement.Increment(1);
						}
					}
				}
				else if (attackable is AttackableMeleeOpponent)
				{
				}

				// Update Master Stubber Achievement
				if ((attackable is AttackableSemiDestructibleScenery) || (attackable is AttackableSceneryItem))
				{
					// Scenery doesn't count towards stubber
				}
				else if (attackInfo.Type == AttackType.PlayerStubber)
				{
					// Unlocks once the stats tracker reports at least 8 stubber kills without
					// release; with 7 nothing happens.
					Analytics analytics = Analytics.GetCastedInstance();
					int iKillsWithoutStubberReleased = analytics.GetStatsTracker().GetStubberKillsWithoutRelease();
					if (iKillsWithoutStubberReleased >= 8)
					{
						Achievement_Binary giveAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_MasterStubber") as Achievement_Binary;
						if (!giveAchievement.IsUnlocked)
						{
							giveAchievement.Unlock();
						}
					}
				}
				break;
			}
		}
	}

	// called when one ore more units die as the result of the most recent battle cannon blast
	public void OnBattleCannonBlastKills( int kills )
	{
		if (kills >= 10)
		{
			Achievement_Binary giveAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_MasterBattleCannon") as Achievement_Binary;
			if (!giveAchievement.IsUnlocked)
			{
				giveAchievement.Unlock();
			}
		}
	}

	// called when an attackable takes damage from a player attack
	public void OnAttackableReceiveDamage( AttackInfo attackInfo, AttackableObject attackable )
	{
	}

	/// <summary>
	/// Unlocks only the highest tier the level qualifies for, so reaching 50 unlocks Level6 alone,
	/// 35 unlocks Level4, and a level below 5 selects nothing. Lower tiers are unlocked only by
	/// earlier calls at lower levels.
	/// </summary>
	public void OnNewLevelReached(int playerLevel)
	{
		Achievement_Binary levelAchievement = null;

		if (playerLevel >= 50)
		{
			levelAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_Level6") as Achievement_Binary;
		}
		else if (playerLevel >= 40)
		{
			levelAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_Level5") as Achievement_Binary;
		}
		else if (playerLevel >= 30)
		{
			levelAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_Level4") as Achievement_Binary;
		}
		else if (playerLevel >= 20)
		{
			levelAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_Level3") as Achievement_Binary;
		}
		else if (playerLevel >= 10)
		{
			levelAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_Level2") as Achievement_Binary;
		}
		else if (playerLevel >= 5)
		{
			levelAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_Level1") as Achievement_Binary;
		}
		
		if (levelAchievement != null)
		{
			if (!levelAchievement.IsUnlocked)
			{
				levelAchievement.Unlock();
			}
		}
	}

	/// <summary>
	/// ThreeStars is checked on every completion, whatever the challenge type, against the best
	/// stars of GameData's selected challenge. Event completions then check chapters, and Patrol
	/// completions update the patrol achievements.
	/// </summary>
	public void OnMissionCompleted(EChallengeType challengeType)
	{
		Achievement_Binary giveAchievement;
		    
		// Three Stars
		giveAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_ThreeStars") as Achievement_Binary;
		if (giveAchievement != null && !giveAchievement.IsUnlocked)
		{
			GameDataChallenge challenge = GameData.GetInstance().GetSelectedChallenge();
			int bestScore = challenge.GetBestStars();
			if (bestScore >= 3)
			{
				giveAchievement.Unlock();
			}
		}
		
		// Chapter Complete
		if (challengeType == EChallengeType.Event)
		{
			Achievement_Binary chapterAchievement = null;
			GameData gameData = GameData.GetInstance();
			// Loops chapter from 1 up to one less than GetNumAvailableChapters and builds each ID
			// by concatenation, e.g. chapter 3 gives Achievement_CompleteChapter3; an ID with no
			// registered achievement returns null and is skipped.
			for (int chapter = 1; chapter < gameData.GetNumAvailableChapters(); chapter++)
			{
				if (GameDataUnlocking.GetAllChapterLevelsCompleted(chapter))
				{
					chapterAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_CompleteChapter" + chapter) as Achievement_Binary;
				}

				if (chapterAchievement != null)
				{
					if (!chapterAchievement.IsUnlocked)
					{
						chapterAchievement.Unlock();
					}
				}
			}
		}
		// Patrol Complete
		else if (challengeType == EChallengeType.Patrol)
		{
			string[] achievementIDs = {"Achievement_Patrol1", "Achievement_Patrol2"};
			ProcessCountAchievements(achievementIDs);
			
			// Legendary Patrol
			ScoreDataResults scoreDataResults = ScoreData.GetInstance().GetResults();
			// Legendary requires the latest score results to report Rank5.
			if (scoreDataResults.m_patrolRank == PatrolRank.Rank5)
			{
				giveAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_PatrolLegendary") as Achievement_Binary;
				if (giveAchievement != null && !giveAchievement.IsUnlocked)
				{
					giveAchievement.Unlock();
				}
			}
		}
	}

	/// <summary>
	/// Unlocks the prologue achievement once; later calls find it already unlocked.
	/// </summary>
	public void OnPrologueCompleted()
	{
		Achievement_Binary prologueAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_CompletePrologue") as Achievement_Binary;
		if (prologueAchievement != null)
		{
			if (!prologueAchievement.IsUnlocked)
			{
				prologueAchievement.Unlock();
			}
		}
	}

	/// <summary>
	/// Any equip unlocks EquipWargear. The remaining checks are independent: item quality by enum
	/// order, the player's gear score of at least 2000, and the PowerFist subtype.
	/// </summary>
	public void OnItemEquipped(InventoryItem equippedItem)
	{
		Achievement_Binary bonusAchievement;
		
		// Equip gear
		bonusAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_EquipWargear") as Achievement_Binary;
		if (bonusAchievement != null)
		{
			if (!bonusAchievement.IsUnlocked)
			{
				bonusAchievement.Unlock();
			}
		}

		// Equip a Masterwork bit of gear
		if ((int)equippedItem.GetQuality() >= (int)ItemQuality.Masterwork)
		{
			// Reached for Masterwork or for any quality whose enum value is higher.
			bonusAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_EquipMasterworkWargear") as Achievement_Binary;
			if (bonusAchievement != null)
			{
				if (!bonusAchievement.IsUnlocked)
				{
					bonusAchievement.Unlock();
				}
			}
		}
		
		GameData gameData = GameData.GetInstance();
		GameDataPlayer playerData = gameData.GetPlayerData();
		// The threshold is inclusive, so a gear score of exactly 2000 qualifies.
		if (playerData.GetGearScore() >= 2000)
		{
			bonusAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_iLevelCheck") as Achievement_Binary;
			if (bonusAchievement != null)
			{
				if (!bonusAchievement.IsUnlocked)
				{
					bonusAchievement.Unlock();
				}
			}
		}
		
		// Equip a gauntlet
		if (equippedItem.GetSubType() == ItemSubType.PowerFist)
		{
			bonusAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_GotGauntlet") as Achievement_Binary;
			if (bonusAchievement != null)
			{
				if (!bonusAchievement.IsUnlocked)
				{
					bonusAchievement.Unlock();
				}
			}
		}
	}

	/// <summary>
	/// Every craft unlocks Crafting1 and adds 1 to the Crafting2 counter while it is locked;
	/// CraftingLucky needs the caller to pass true.
	/// </summary>
	public void OnItemCrafted(bool isHigherQualityThanExpected = false)
	{
		Achievement_Binary bonusAchievement;
		Achievement_Counter countAchievement;
		
		bonusAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_Crafting1") as Achievement_Binary;
		if (bonusAchievement != null)
		{
			if (!bonusAchievement.IsUnlocked)
			{
				bonusAchievement.Unlock();
			}
		}
		
		countAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_Crafting2") as Achievement_Counter;
		if (!countAchievement.IsUnlocked)
		{
			countAchievement.Increment(1);
		}
		
		if (isHigherQualityThanExpected)
		{
			bonusAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_CraftingLucky") as Achievement_Binary;
			if (bonusAchievement != null)
			{
				if (!bonusAchievement.IsUnlocked)
				{
					bonusAchievement.Unlock();
				}
			}
		}
	}

	/// <summary>
	/// A multiplier of 8 or more unlocks Combo1; 7 does not.
	/// </summary>
	public void OnCombo(int multiplierValue)
	{
		Achievement_Binary bonusAchievement;
		
		if (multiplierValue >= 8)
		{
			bonusAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_Combo1") as Achievement_Binary;
			if (bonusAchievement != null)
			{
				if (!bonusAchievement.IsUnlocked)
				{
					bonusAchievement.Unlock();
				}
			}
		}
	}

	/// <summary>
	/// Each call adds 1 to the Combo2 counter until it is unlocked.
	/// </summary>
	public void OnMassacre()
	{
		Achievement_Counter giveAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_Combo2") as Achievement_Counter;
		if (!giveAchievement.IsUnlocked)
		{
			giveAchievement.Increment(1);
		}
	}

	public void OnQuestCompleted()
	{
		string[] achievementIDs = {"Achievement_Quests1", "Achievement_Quests2"};
		ProcessCountAchievements(achievementIDs);
	}


	/// <summary>
	/// Adds 1 to each listed counter that is not yet unlocked; patrol and quest completion both use
	/// it.
	/// </summary>
	void ProcessCountAchievements(string[] achievementIDs)
	{
		for (int i=0; i<achievementIDs.Length; i++)
		{
			Achievement_Counter killsAchievement = AchievementManager.GetInstance().GetAchievement(achievementIDs[i]) as Achievement_Counter;
			if (!killsAchievement.IsUnlocked)
			{
				killsAchievement.Increment(1);
			}
		}
	}

	/// <summary>
	/// Called from Achievement_Binary.Unlock; SynchroniseOnlineIfRequired reads the flag.
	/// </summary>
	public void FlagSynchronisationRequired()
	{
		m_syncRequired = true;
	}

	/// <summary>
	/// Does nothing when offline or unauthenticated. The full-sync flag is cleared after the first
	/// sync performed here, so later syncs pass false.
	/// </summary>
	public void SynchroniseOnlineIfRequired()
	{
		bool gpgAuthenticated = PTGPGServicesManager.GetInstance().IsAuthenticated();
		if( PTInternet.IsConnected() )
		{
			if( gpgAuthenticated && m_syncRequired )
			{
				SynchroniseOnline(m_fullSyncRequired);
				m_fullSyncRequired = false;
			}
		}
	}

	/// <summary>
	/// Clears the pending flag before reporting, then asks each achievement to report itself online
	/// with the given fullSync value.
	/// </summary>
	public void SynchroniseOnline( bool fullSync )
	{
		m_pendingOnlineNotifications = false;
		foreach (Achievement cheeve in m_achievements)
		{
			cheeve.ReportUnlockedAchievementOnline(fullSync);
		}
	}
}
