/*
 * Game-specific layer over the shared daily rewards manager. It answers the base class's questions
 * about connectivity, the online service, server settings, feature unlocks and VIP status, keeps
 * reward progress in the player save data, and grants claimed rewards. Showing the dialog is
 * deferred: TryShowDailyRewardsDialog only records a request, and Update shows it once the Home
 * screen has settled or the VIP screen is leaving, or drops it if the player has moved elsewhere.
 * Init and Refresh cancel any pending request before the base class runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class DailyRewards : PTDailyRewardsManager
{
	/// <summary>
	/// Handles a pending show request each frame, then runs the base update.
	/// </summary>
	protected override void Update()
	{
		if ( m_waitingToShowDialog )
		{
			PTUIScreen currentScreen = PTUIScreenManager.GetInstance().GetCurrentScreen();
			bool isHomeScreenActive = currentScreen != null && currentScreen.GetName() == "Home";
			bool isDissappearingVIPScreenActive = VIPScreenOutgoing();
			
			// Being on neither the Home screen nor the VIP transition cancels the request rather
			// than showing it later.
			if ( isHomeScreenActive == false && isDissappearingVIPScreenActive == false )
			{
				m_waitingToShowDialog = false;
			}
			else if ( isDissappearingVIPScreenActive || ( isHomeScreenActive && SatSafelyOnCurrentScreen() ) )
			{
				m_createdDialog = (UIDialog_DailyRewards)PTUIDialogManager.GetListedDialog( "UIDialog_DailyRewards" );

				// A populated dialog means an earlier show is still in progress. The flag stays
				// set, so this check repeats every frame until the dialog is no longer populated
				// or the screen changes.
				if ((m_createdDialog as UIDialog_DailyRewards).IsPopulated) // Already populated due to multiple try show call.
				{
					// NOTE: Right now, the daily rewards can only be queued once since we have no clear rule about whether to use a new dialog object or to have multiple try show calls relate to the same dialog.
				}
				else
				{
					// claimed compares the saved and server indices: saved 4 with server 4 gives
					// true, saved 3 with server 4 gives false.
					m_waitingToShowDialog = false;

					// Make sure the rewards are not given out again if we connected again on an already claimed reward.
					bool claimed = SaveGame_GetIndexOfLastReward() >= m_latestServerData.IndexOfCurrentReward;
					m_createdDialog.SetupAndQueueDialog( m_dialogDisplayMode, m_latestServerData, IsPlayerVIP(), claimed );
				}
			}
		}

		base.Update();
	}

	/// <summary>
	/// Only the first instance becomes the static one; later instances still run base Awake but do
	/// not replace it.
	/// </summary>
	protected override void Awake()
	{
		if ( s_instance == null )
		{
			s_instance = this;
		}
		
		base.Awake();
	}
	
	protected override void Init()
	{
		m_waitingToShowDialog = false;

		base.Init();
	}


	protected override void Refresh( bool ignoreCooldown = false )
	{
		m_waitingToShowDialog = false;

		base.Refresh( ignoreCooldown );
	}

	protected override bool IsInternetConnected()
	{
		return PTInternet.IsConnected();
	}
	
	protected override bool IsOnlineServiceLoggedIn()
	{
		return BackEnd.GetInstance().IsGameSparksLoggedIn;
	}
	
	protected override bool IsOnlineServiceAvailable( out PTDailyRewardsManager.OnlineServiceErrorTypes errorType )
	{
		// Active returns at once. Every other status maps to an error kind, and any status not
		// listed is reported as Unknown.
		GameSparksActivationStatus gsStatus = GSManager.ActivationStatus;

		if ( gsStatus == GameSparksActivationStatus.Active )
		{
			errorType = OnlineServiceErrorTypes.NoError;
			return true;
		}

		switch ( gsStatus )
		{
			case GameSparksActivationStatus.Active: errorType = OnlineServiceErrorTypes.NoError; break;
			case GameSparksActivationStatus.Blocked_FromCurrencyCheating: errorType = OnlineServiceErrorTypes.CheaterOrBanned; break;
			case GameSparksActivationStatus.Blocked_FromJailBreakCheating: errorType = OnlineServiceErrorTypes.CheaterOrBanned; break;
			case GameSparksActivationStatus.Blocked_FromReceiptValidationCheating: errorType = OnlineServiceErrorTypes.CheaterOrBanned; break;
			case GameSparksActivationStatus.Blocked_FromBeingBanned: errorType = OnlineServiceErrorTypes.CheaterOrBanned; break;
			case GameSparksActivationStatus.Blocked_FromServerSettings: errorType = OnlineServiceErrorTypes.ServiceDisabled; break;
			case GameSparksActivationStatus.Blocked_ServerMaintenance: errorType = OnlineServiceErrorTypes.ServiceDisabled; break;
			case GameSparksActivationStatus.Blocked_ClientTooOld: errorType = OnlineServiceErrorTypes.ClientUpgradeRequired; break;
			case GameSparksActivationStatus.Blocked_FromProgress: errorType = OnlineServiceErrorTypes.GameProgressRequired; break;
			case GameSparksActivationStatus.Blocked_InvalidVersionOrNoServerSettings: errorType = OnlineServiceErrorTypes.OtherError; break;
			case GameSparksActivationStatus.Blocked_ByNewerServerSettingsVersion: errorType = OnlineServiceErrorTypes.OtherError; break;
			case GameSparksActivationStatus.Blocked_FromUsingCachedServerSettings: errorType = OnlineServiceErrorTypes.OtherError; break;
			default: errorType = OnlineServiceErrorTypes.Unknown; break;
		}

		return false;
	}

	protected override bool FeatureEnabledInServerSettings()
	{
		// False when there is no settings instance or the key is absent.
		return ServerSettingsInterface.GetInstance() != null && ( ServerSettingsInterface.GetInstance().GetBool( "DailyRewards.Enabled", false ) );
	}

	protected override bool IsDaiyRewardsFeatureUnlocked()
	{
		return GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.DailyRewards );
	}

	/// <summary>
	/// Any VIP level above 0 counts.
	/// </summary>
	protected override bool IsPlayerVIP()
	{
		return GameData.GetInstance().GetPlayerData().GetVIPLevel() > 0;
	}
	
	/// <summary>
	/// Rewards are granted before the dialog closes, and the dialog is closed even when nothing was
	/// granted.
	/// </summary>
	protected override void CloseDialogAndGiveRewards( string regularRewardID, string vipRewardID, int rewardIndexForAnalytics )
	{
		List<string> rewardIDs = new List<string>();
		// Null and empty IDs are both skipped, and the regular reward is placed before the VIP
		// one.
		bool validRegular = string.IsNullOrEmpty( regularRewardID ) == false;
		bool validVIP = string.IsNullOrEmpty( vipRewardID ) == false;

		if ( validRegular )
		{
			rewardIDs.Add( regularRewardID );
		}

		if ( validVIP )
		{
			rewardIDs.Add( vipRewardID );
		}
		
	
		if ( rewardIDs.Count > 0 )
		{
			// Give out rewards.
			RewardSystem rewardSys = GameData.GetInstance().GetRewardSystem();
			int currentPlayerLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
			
			List<RewardInstance> rewardInstances = new List<RewardInstance>();
			
			for ( int i=0; i<rewardIDs.Count; ++i)
			{
				string rewardID = rewardIDs[i];

				if ( rewardID != string.Empty )
				{
					// Instances are built for the player's current level; a null instance is
					// skipped without error.
					RewardInstance curReward = rewardSys.CreateRewardInstance( rewardID, string.Empty, currentPlayerLevel, false /* not a selection */ );

					if ( curReward != null )
					{
						curReward.Award( ItemCrateType.DailyReward );
						rewardInstances.Add( curReward );
					}
				}
			}

			// Go to salvage screen.
			if ( rewardInstances.Count > 0 )
			{
				// Reached only when at least one reward was created; the salvage screen is entered
				// with the current screen's name.
				string curScreenName = PTUIScreenManager.GetInstance().GetCurrentScreen().GetName();
				UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen( curScreenName, null, curScreenName );

				// Analytics.
				PTDeltaDNAProducts rewards = AnalyticsHelper.CreateProducts( rewardInstances );
				// The tag shows which IDs were non-empty, not which rewards were created: index 3
				// with both gives DlyRtn_D_3_reg_vip, and with only VIP gives DlyRtn_D_3_vip.
				string versionString = string.Format( "DlyRtn_D_{0}{1}{2}", rewardIndexForAnalytics.ToString(), !validRegular ? string.Empty : "_reg", !validVIP ? string.Empty : "_vip" );
				PTDeltaDNATransaction transaction = AnalyticsHelper.CreateReceiveTransaction( "Daily Retention", versionString, rewards );
				Analytics.GetCastedInstance().RecordEvent_Transaction( transaction );
			}
		}
		
		if ( m_createdDialog != null )
		{
			m_createdDialog.Close();
			m_createdDialog = null;
		}
	}
	
	/// <summary>
	/// Connectivity or server failures close the dialog with a claim error message; other aborts
	/// just close it. Without a dialog nothing happens.
	/// </summary>
	protected override void AbortClaimAndCloseDialog( PTDailyRewardsManager.ClaimRewardErrorTypes abortType )
	{
		if ( m_createdDialog != null )
		{
			if ( abortType == PTDailyRewardsManager.ClaimRewardErrorTypes.ConnectivityOrServer )
			{
				m_createdDialog.CloseAndShowClaimErroMsg();
			}
			else
			{
				m_createdDialog.Close();
			}

			m_createdDialog = null;
		}
	}

	/// <summary>
	/// Only records the request for Update to act on; a second call before then replaces the
	/// display mode.
	/// </summary>
	protected override void TryShowDailyRewardsDialog( UIDialog_DailyRewards.DisplayModes displayMode )
	{
		m_dialogDisplayMode = displayMode;
		m_waitingToShowDialog = true;
	}

	/// <summary>
	/// These save accessors forward to the player data, which keeps the regular and VIP reward
	/// indices separately.
	/// </summary>
	protected override bool SaveGame_GetServerRewardsActive()
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		return player.DR_GetServerRewardsActive();
	}
	
	protected override void SaveGame_SetServerRewardsActive( bool value )
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		player.DR_SetServerRewardsActive( value );
	}
	
	protected override int SaveGame_GetIndexOfLastReward()
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		return player.DR_GetLastRewardIndex_Reg();
	}
	
	protected override void SaveGame_SetIndexOfLastReward( int dayIndex )
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		player.DR_SetLastRewardIndex_Reg( dayIndex );
	}
	
	protected override int SaveGame_GetIndexOfLastVIPReward()
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		return player.DR_GetLastRewardIndex_VIP();
	}
	
	protected override void SaveGame_SetIndexOfLastVIPReward( int dayIndex )
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		player.DR_SetLastRewardIndex_VIP( dayIndex );
	}
	
	protected override int SaveGame_GetNextQueryTime()
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		return player.DR_GetNextQueryTimeInSeconds();
	}
	
	protected override void SaveGame_SetNextQueryTime( int secondsSinceEpoch )
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		player.DR_SetNextQueryTimeInSeconds( secondsSinceEpoch );
	}

	protected override int SaveGame_GetNextConnectReminderTime()
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		return player.DR_GetNextConnectReminderTime();
	}

	protected override void SaveGame_SetNextConnectReminderTime( int timeInSeconds )
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		player.DR_SetNextConnectReminderTime( timeInSeconds );
	}
	
	protected override int SaveGame_DEV_GetTimeshift()
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		return player.DR_DEV_GetTimeshift();
	}
	
	protected override void SaveGame_DEV_SetTimeshift( int timeshiftHours )
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		player.DR_DEV_SetTimeshift( timeshiftHours );
	}


	#region Helpers
	
	/// <summary>
	/// True only when no dialog is queued or active and the current screen exists in the Active
	/// state.
	/// </summary>
	private bool SatSafelyOnCurrentScreen()
	{
		// We need to know that we are safely on the Home screen for certain, not in any transition or otherwise causing a dialog to disappear immediately.
		
		// Make sure we don't have any dialog around or about to be shown.
		if ( PTUIDialogManager.IsDialogQueued() || PTUIDialogManager.IsDialogActive() )
		{
			return false;
		}
		
		// Make sure the screen is active and not outgoing.
		PTUIScreenManager uiManager = PTUIScreenManager.GetInstance();
		PTUIScreen screen = uiManager.GetCurrentScreen();
		bool visibleAndFullyOpened = screen != null && screen.GetState() == PTUIScreenState.Active;

		return visibleAndFullyOpened;
	}


	/// <summary>
	/// True while the VIP screen is leaving, and also afterward while the previous screen name is
	/// still VIP. A return from VIP therefore counts even after the transition ends.
	/// </summary>
	private bool VIPScreenOutgoing()
	{
		PTUIScreenManager uiManager = PTUIScreenManager.GetInstance();
		PTUIScreen outgoingScreen = uiManager.GetOutgoingScreen();
		
		bool isVIPScreenOutgoing = outgoingScreen != null && outgoingScreen.GetName() == "VIP";
		bool wasVIPScreenPreviouslyActive = uiManager.GetPreviousScreenName() == "VIP";

		return isVIPScreenOutgoing || wasVIPScreenPreviouslyActive;
	}
	
	
	#endregion
	
	/// <summary>
	/// Null until an instance has run Awake.
	/// </summary>
	public static DailyRewards GetInstance()
	{
		return s_instance;
	}
	
	/// <summary>
	/// Public wrapper that lets other classes call the protected connectivity check.
	/// </summary>
	public bool IsInternetConnected_()
	{
		return IsInternetConnected();
	}
	
	#region General Data
	public bool DEV_PretendVIPLevel1;
	public bool DEV_SimulateConnectivity;
	public ConnectivityEmulationState DEV_ConnectivityState = new ConnectivityEmulationState();
	#endregion

	#region Private Data
	/// <summary>
	/// Set by TryShowDailyRewardsDialog and cleared by Update, Init and Refresh.
	/// </summary>
	private bool m_waitingToShowDialog;
	private UIDialog_DailyRewards.DisplayModes m_dialogDisplayMode;
	/// <summary>
	/// The dialog being shown; set to null after claiming or aborting closes it.
	/// </summary>
	private UIDialog_DailyRewards m_createdDialog;
	private static DailyRewards s_instance;
	#endregion
	
	#region Embedded Types
	/// <summary>
	/// Serializable so it can be stored as a field value, as DEV_ConnectivityState does.
	/// </summary>
	[Serializable]
	public class ConnectivityEmulationState
	{
		public bool InternetConnected;
		public bool GS_LoggedIn;
		public GameSparksActivationStatus GS_NotLoggedInStatus;
	}
	#endregion
}
