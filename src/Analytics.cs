/*
 * Gathers game, player and device state into parameter dictionaries and sends them as named
 * DeltaDNA events, and starts AppsFlyer with the same user ID. Each public RecordEvent_ method
 * builds a fresh Dictionary<string, object>, adds its own keys, then appends shared blocks through
 * AddDefaultParameters, AddPlayerEquippedWargear, AddPatrolSeed, AddObjectiveProgress and
 * AddMissionStats before passing it to m_deltaDNAAnalytics. The DeltaDNA user ID goes through the
 * save-game Load and Save handlers, so registration and a load must happen before Init for a
 * stored ID to be reused. A local notification opened before Init is held and reported when Init
 * runs. Pause and resume timestamps decide whether DeltaDNA starts a new session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using DeltaDNA;


/// <summary>
/// The single instance lives in the base class's s_instance field; CreateInstance and
/// GetCastedInstance create it on demand, and GetCastedInstance casts it back to this type.
/// </summary>
public class Analytics : PTAnalytics
{
	/// <summary>
	/// RecordEvent_Support sends the member name through ToString as supportType, so renaming a
	/// member changes the reported value.
	/// </summary>
	public enum ESupportType
	{
		FAQ,
		Email
	}

	/// <summary>
	/// RecordEvent_OfferwallState sends the member name through ToString as offerwallType.
	/// </summary>
	public enum EOfferwallType
	{
		View,
		Reward
	}

	/// <summary>
	/// Init passes these four values together to the DeltaDNA wrapper in the order live key, dev
	/// key, engage URL, collect URL.
	/// </summary>
	private const string DDNA_ENVIRONMENT_KEY_DEV = "DDNA_DEV_ENVIRONMENT_KEY_PLACEHOLDER";
	private const string DDNA_ENVIRONMENT_KEY_LIVE = "DDNA_LIVE_ENVIRONMENT_KEY_PLACEHOLDER";
	private const string DDNA_COLLECT_URL = "http://collectACCOUNT_PLACEHOLDER.deltadna.net/collect/api";
	private const string DDNA_ENGAGE_URL = "http://engageACCOUNT_PLACEHOLDER.deltadna.net";

	/// <summary>
	/// Init passes these to the AppsFlyer wrapper together with the DeltaDNA user ID, so both
	/// services see the same user.
	/// </summary>
	private const string APPSFLYER_SDK_KEY = "APPSFLYER_SDK_KEY_PLACEHOLDER";
	private const string APPSFLYER_APP_ID = "APPSFLYER_APP_ID_PLACEHOLDER";

	/// <summary>
	/// AddAnalyticsToInfoDict writes these keys into notification user-info dictionaries, and
	/// RecordEvent_NotificationOpenedLocal reads them back. Both sides must use the same strings,
	/// or an opened notification returns early and is never reported.
	/// </summary>
	private const string NOTIFICATION_NAME_DICT_KEY = "NotificationName";
	private const string NOTIFICATION_ID_DICT_KEY = "NotificationID";

	private PTAnalyticsDeltaDNA m_deltaDNAAnalytics;
	private PTAnalyticsAppsFlyer m_appsFlyer;

	/// <summary>
	/// Supplies generated mission, front-end and tutorial IDs plus the per-mission counters and
	/// timers read by the event builders. GetStatsTracker exposes it.
	/// </summary>
	private AnalyticsStatsTracker m_statsTracker;
	/// <summary>
	/// Initialised at construction, so a resume with no recorded pause measures the gap from when
	/// this object was created.
	/// </summary>
	private System.DateTime m_lastApplicationPausedTimeStamp = System.DateTime.UtcNow;

	/// <summary>
	/// Set by OnLocalNotificationOpened and consumed then cleared by Init. Null means no opened
	/// notification is waiting to be reported.
	/// </summary>
	private IDictionary<string, string> m_notificationOpenedDict;

	/// <summary>
	/// Null until Load restores it from the save or Init reads the ID the SDK generated. Init
	/// chooses between reusing and generating by checking this field for null or empty.
	/// </summary>
	private string m_deltaDnaUserId;

	/// <summary>
	/// Only creates the wrappers and the stats tracker. Neither SDK is started until Init runs.
	/// </summary>
	public Analytics()
	{
		m_deltaDNAAnalytics = new PTAnalyticsDeltaDNA();
		m_appsFlyer = new PTAnalyticsAppsFlyer();
		m_statsTracker = new AnalyticsStatsTracker();
	}

	/// <summary>
	/// After this, every save calls Save and every load calls Load. Registering before the first
	/// load lets Init reuse a stored user ID.
	/// </summary>
	public void RegisterSaveGameHandler()
	{
		GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
	}

	/// <summary>
	/// Does nothing if an instance already exists, so repeated calls keep the first object and its
	/// state.
	/// </summary>
	public static void CreateInstance()
	{
		if (s_instance == null)
		{
			s_instance = new Analytics();
		}
	}

	/// <summary>
	/// Runs base.Init first. It then starts DeltaDNA, starts AppsFlyer with the resulting user ID,
	/// refreshes IAP A/B data, and finally reports any notification that opened the app before this
	/// point.
	/// </summary>
	public override void Init()
	{
		base.Init();

		// A stored ID means this install already has a DeltaDNA identity, and passing it keeps
		// events from different launches under one user.
		if (!string.IsNullOrEmpty(m_deltaDnaUserId))
		{
			m_deltaDNAAnalytics.Init(DDNA_ENVIRONMENT_KEY_LIVE, DDNA_ENVIRONMENT_KEY_DEV, DDNA_ENGAGE_URL, DDNA_COLLECT_URL, m_deltaDnaUserId);
		}
		else
		{
			// No stored ID, so the SDK is asked to generate one. The generated ID is read back
			// from the DDNA singleton and a save is requested, so the next launch takes the branch
			// above with the same ID.
			m_deltaDNAAnalytics.Init(DDNA_ENVIRONMENT_KEY_LIVE, DDNA_ENVIRONMENT_KEY_DEV, DDNA_ENGAGE_URL, DDNA_COLLECT_URL, DDNA.AUTO_GENERATED_USER_ID);
			m_deltaDnaUserId = Singleton<DDNA>.Instance.UserID;
			GameData.GetInstance().RequestSaveGame();
		}

		// Takes the ID from the wrapper rather than from m_deltaDnaUserId. Both branches above
		// pass through here, so AppsFlyer is always started after DeltaDNA.
		m_appsFlyer.Init(APPSFLYER_SDK_KEY, APPSFLYER_APP_ID, m_deltaDNAAnalytics.GetUserID());
		ABTesting.GetInstance().RefreshIAPs();

		// The notification is only reported here, after DeltaDNA is running. Clearing the field
		// prevents a second report if Init is called again.
		if (m_notificationOpenedDict != null)
		{
			RecordEvent_NotificationOpenedLocal(m_notificationOpenedDict);
			m_notificationOpenedDict = null;
		}
	}

	/// <summary>
	/// Writes nothing while the ID is still null. An early save before Init therefore leaves the
	/// key absent, and Load falls back to its default.
	/// </summary>
	public void Save(PTKeyValueStore kvs)
	{
		if (m_deltaDnaUserId != null)
		{
			kvs.SetString("Analytics.DeltaDNAUserID", m_deltaDnaUserId);
		}
	}

	/// <summary>
	/// Passes the current field as the default, so a save without the key leaves the in-memory
	/// value unchanged (null on a fresh install).
	/// </summary>
	public void Load(PTKeyValueStore kvs)
	{
		m_deltaDnaUserId = kvs.GetString("Analytics.DeltaDNAUserID", m_deltaDnaUserId);
	}

	/// <summary>
	/// Besides the shared blocks, this is the only mission event that reports userXP. isTutorial is
	/// a literal false here. Dictionary.Add throws ArgumentException on a duplicate key, so every
	/// helper appended below must add keys the caller has not already set.
	/// </summary>
	public void RecordEvent_MissionStarted()
	{
		GameData gameData = GameData.GetInstance();
		GameDataPlayer playerData = gameData.GetPlayerData();
		string missionName = GetCurrentMissionName();
		string missionID = m_statsTracker.GetGeneratedMissionID();
		string patrolEnvID = m_statsTracker.GetPatrolEnvironmentID();
		string furthestLevelIDCompleted = GameDataUnlocking.GetLevelIDFurthestCompleted();
		int userXP = playerData.GetCurrentXP();

		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("isTutorial", false);
		eventParams.Add("missionName", missionName);
		eventParams.Add("missionID", missionID);
		eventParams.Add("userXP", userXP);
		eventParams.Add("furthestCompleted", furthestLevelIDCompleted);

		// The tracker returns an empty ID outside patrol environments, so the patrolEnv key
		// appears only when there is one.
		if (!string.IsNullOrEmpty(patrolEnvID))
		{
			eventParams.Add("patrolEnv", patrolEnvID);
		}
		AddPlayerEquippedWargear(eventParams);
		AddDefaultParameters(eventParams);
		AddPatrolSeed(eventParams);

		m_deltaDNAAnalytics.RecordEvent("missionStarted", eventParams);
	}

	/// <summary>
	/// Reports the furthest spline point the player reached. The failed objective's progress and
	/// the end-of-mission stats come from the helpers at the end of the method.
	/// </summary>
	public void RecordEvent_MissionFailed()
	{
		Player player = Game.GetInstance().GetPlayer();
		string missionName = GetCurrentMissionName();
		string missionID = m_statsTracker.GetGeneratedMissionID();
		string patrolEnvID = m_statsTracker.GetPatrolEnvironmentID();
		string furthestLevelIDCompleted = GameDataUnlocking.GetLevelIDFurthestCompleted();
		int lastSplinePoint = player.GetFurthestSplinePointPassed();

		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("isTutorial", false);
		eventParams.Add("missionName", missionName);
		eventParams.Add("missionID", missionID);
		eventParams.Add("lastSplinePoint", lastSplinePoint);
		eventParams.Add("furthestCompleted", furthestLevelIDCompleted);

		if (!string.IsNullOrEmpty(patrolEnvID))
		{
			eventParams.Add("patrolEnv", patrolEnvID);
		}
		AddPlayerEquippedWargear(eventParams);
		AddDefaultParameters(eventParams);
		AddPatrolSeed(eventParams);
		AddObjectiveProgress(eventParams);
		AddMissionStats(eventParams);

		m_deltaDNAAnalytics.RecordEvent("missionFailed", eventParams);
	}

	/// <summary>
	/// Unlike the failed and abandoned events, no objective progress is added, since a completed
	/// mission has no failed objective to report.
	/// </summary>
	public void RecordEvent_MissionCompleted()
	{
		string missionName = GetCurrentMissionName();
		string missionID = m_statsTracker.GetGeneratedMissionID();
		string patrolEnvID = m_statsTracker.GetPatrolEnvironmentID();
		string furthestLevelIDCompleted = GameDataUnlocking.GetLevelIDFurthestCompleted();

		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("isTutorial", false);
		eventParams.Add("missionName", missionName);
		eventParams.Add("missionID", missionID);
		eventParams.Add("furthestCompleted", furthestLevelIDCompleted);

		if (!string.IsNullOrEmpty(patrolEnvID))
		{
			eventParams.Add("patrolEnv", patrolEnvID);
		}
		AddPlayerEquippedWargear(eventParams);
		AddDefaultParameters(eventParams);
		AddPatrolSeed(eventParams);
		AddMissionStats(eventParams);

		m_deltaDNAAnalytics.RecordEvent("missionCompleted", eventParams);
	}

	/// <summary>
	/// Carries no default parameters and no wargear, only mission identity plus device, settings
	/// and performance data. The float measurements are multiplied by 1000 and truncated to int.
	/// For example, an average of 29.9876 becomes 29987, and a loading time of 1.2345 becomes 1234.
	/// </summary>
	public void RecordEvent_MissionBenchmark()
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		string missionName = GetCurrentMissionName();
		string missionID = m_statsTracker.GetGeneratedMissionID();
		string patrolEnvID = m_statsTracker.GetPatrolEnvironmentID();

		eventParams.Add("missionName", missionName);
		eventParams.Add("missionID", missionID);

		if (!string.IsNullOrEmpty(patrolEnvID))
		{
			eventParams.Add("patrolEnv", patrolEnvID);
		}
		AddPatrolSeed(eventParams);

		eventParams.Add("deviceName", DeltaDNA.ClientInfo.DeviceName);
		eventParams.Add("deviceType", DeltaDNA.ClientInfo.DeviceType);
		eventParams.Add("hardwareVersion", DeltaDNA.ClientInfo.DeviceModel);
		eventParams.Add("operatingSystem", DeltaDNA.ClientInfo.OperatingSystem);
		eventParams.Add("operatingSystemVersion", DeltaDNA.ClientInfo.OperatingSystemVersion);
		eventParams.Add("manufacturer", DeltaDNA.ClientInfo.Manufacturer);
		eventParams.Add("timezoneOffset", DeltaDNA.ClientInfo.TimezoneOffset);
		eventParams.Add("userLanguage", DeltaDNA.ClientInfo.LanguageCode);
		eventParams.Add("graphicsDeviceName", SystemInfo.graphicsDeviceName);
		eventParams.Add("graphicsDeviceVendor", SystemInfo.graphicsDeviceVendor);
		eventParams.Add("systemMemorySize", SystemInfo.systemMemorySize);
		eventParams.Add("processorCount", SystemInfo.processorCount);
		eventParams.Add("resolutionX", Screen.width);
		eventParams.Add("resolutionY", Screen.height);
		eventParams.Add("qualitySetting", PerformanceManager.UserQualityLevel.ToString());
		eventParams.Add("resolutionSetting", PerformanceManager.UserResolutionLevel.ToString());
		// The 30 FPS cap preference is sent as 1 or 0 instead of a bool.
		eventParams.Add("fpsCapSetting", PerformanceManager.UserLimitTo30FPS ? 1 : 0);
		eventParams.Add("averageFPS", (int)(m_statsTracker.GetAvgFramerateDuringMission() * 1000));
		eventParams.Add("minFPS", (int)(m_statsTracker.GetMinFramerateDuringMission() * 1000));
		eventParams.Add("maxFPS", (int)(m_statsTracker.GetMaxFramerateDuringMission() * 1000));
		eventParams.Add("missionLoadingTime", (int)(m_statsTracker.GetMissionLoadingTime() * 1000));

		m_deltaDNAAnalytics.RecordEvent("missionBenchmark", eventParams);
	}

	/// <summary>
	/// Same payload as missionFailed except that no isTutorial key is sent.
	/// </summary>
	public void RecordEvent_MissionAbandoned()
	{
		Player player = Game.GetInstance().GetPlayer();
		string missionName = GetCurrentMissionName();
		string missionID = m_statsTracker.GetGeneratedMissionID();
		string patrolEnvID = m_statsTracker.GetPatrolEnvironmentID();
		string furthestLevelIDCompleted = GameDataUnlocking.GetLevelIDFurthestCompleted();
		int lastSplinePoint = player.GetFurthestSplinePointPassed();

		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("missionName", missionName);
		eventParams.Add("missionID", missionID);
		eventParams.Add("lastSplinePoint", lastSplinePoint);
		eventParams.Add("furthestCompleted", furthestLevelIDCompleted);

		if (!string.IsNullOrEmpty(patrolEnvID))
		{
			eventParams.Add("patrolEnv", patrolEnvID);
		}
		AddPlayerEquippedWargear(eventParams);
		AddDefaultParameters(eventParams);
		AddPatrolSeed(eventParams);
		AddObjectiveProgress(eventParams);
		AddMissionStats(eventParams);

		m_deltaDNAAnalytics.RecordEvent("missionAbandoned", eventParams);
	}

	/// <summary>
	/// checkpointID comes from the stats tracker, which must have been told about the checkpoint
	/// before this call.
	/// </summary>
	public void RecordEvent_MissionCheckpoint()
	{
		string missionName = GetCurrentMissionName();
		string missionID = m_statsTracker.GetGeneratedMissionID();
		string patrolEnvID = m_statsTracker.GetPatrolEnvironmentID();
		string furthestLevelIDCompleted = GameDataUnlocking.GetLevelIDFurthestCompleted();
		int checkpointID = m_statsTracker.GetCheckpointID();

		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("missionName", missionName);
		eventParams.Add("missionID", missionID);
		eventParams.Add("checkpointID", checkpointID);
		eventParams.Add("furthestCompleted", furthestLevelIDCompleted);

		if (!string.IsNullOrEmpty(patrolEnvID))
		{
			eventParams.Add("patrolEnv", patrolEnvID);
		}
		AddPlayerEquippedWargear(eventParams);
		AddDefaultParameters(eventParams);
		AddPatrolSeed(eventParams);
		AddObjectiveProgress(eventParams);
		AddMissionStats(eventParams);

		m_deltaDNAAnalytics.RecordEvent("missionCheckpoint", eventParams);
	}

	/// <summary>
	/// Sends only the tracker's current front-end ID and the default parameters.
	/// </summary>
	public void RecordEvent_FrontEnd()
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("frontEndID", m_statsTracker.GetGeneratedFrontEndID());

		AddDefaultParameters(eventParams);

		m_deltaDNAAnalytics.RecordEvent("frontEnd", eventParams);
	}

	/// <summary>
	/// Health and the gun's capacity, attack rate and reload rate are cast from float to int, which
	/// truncates them (12.7 becomes 12). timeSinceLastOverheat comes from the tracker.
	/// </summary>
	public void RecordEvent_Overheat()
	{
		GameData gameData = GameData.GetInstance();
		Player player = Game.GetInstance().GetPlayer();
		Inventory inventory = gameData.GetInventory();

		string missionName = GetCurrentMissionName();
		string missionID = m_statsTracker.GetGeneratedMissionID();
		int playersHealth = (int)player.GetHP();
		int lastSplinePoint = player.GetFurthestSplinePointPassed();
		int timeSinceLastOverheat = m_statsTracker.GetTimeSinceLastOverheat();

		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("missionName", missionName);
		eventParams.Add("missionID", missionID);
		eventParams.Add("lastSplinePoint", lastSplinePoint);
		eventParams.Add("userHealth", playersHealth);
		eventParams.Add("timeSinceLastOverheat", timeSinceLastOverheat);

		// The four gun keys are sent only when something is equipped in the Weapon_Gun slot. This
		// method does not call AddPlayerEquippedWargear, which also writes itemSlotWeaponGun, so
		// the key is not added twice.
		InventoryItem cannon = inventory.GetEquippedItem(ItemSlot.Weapon_Gun);
		if (cannon != null)
		{
			ItemStats itemStats = cannon.GetStats();

			string cannonName = "None";
			int cannonCapacity = (int)itemStats.m_fWeaponCapacity;
			int cannonAttackRate = (int)itemStats.m_fAttackRate;
			int cannonReloadRate = (int)itemStats.m_fReloadRate;

			cannonName = cannon.GetFullStrNameById();
			eventParams.Add("itemSlotWeaponGun", cannonName);
			eventParams.Add("weaponGunCapacity", cannonCapacity);
			eventParams.Add("weaponGunAttackRate", cannonAttackRate);
			eventParams.Add("weaponGunReloadRate", cannonReloadRate);
		}

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("overheat", eventParams);
	}

	/// <summary>
	/// Base-class button presses are reported as uiInteraction events.
	/// </summary>
	public override void RecordEvent_ButtonPress(string buttonID)
	{
		RecordEvent_UIInteraction(buttonID);
	}

	/// <summary>
	/// Which mission keys are added depends on context. In a mission, with a selected level and no
	/// FrontEnd instance, the mission name, ID and patrol seed are sent. In the front end, the
	/// front-end ID is sent. With no selected level outside the front end, neither is sent.
	/// </summary>
	public void RecordEvent_UIInteraction(string buttonID)
	{
		GameData gameData = GameData.GetInstance();
		PTUIScreenManager screenManager = PTUIScreenManager.GetInstance();

		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		string screenName = string.Empty;
		string furthestLevelIDCompleted = GameDataUnlocking.GetLevelIDFurthestCompleted();

		// activeUIScreen stays an empty string when no screen is current, so the key is always
		// present.
		if (screenManager.GetCurrentScreen() != null)
		{
			screenName = screenManager.GetCurrentScreen().ScreenName;
		}

		eventParams.Add("activeUIScreen", screenName);
		eventParams.Add("uiButton", buttonID);
		eventParams.Add("furthestCompleted", furthestLevelIDCompleted);

		// Mission Stuff
		GameDataLevel level = gameData.GetSelectedLevel();
		bool isInFrontEnd = FrontEnd.GetInstance() != null;

		if (level != null && isInFrontEnd == false)
		{
			string missionName = GetCurrentMissionName();
			string missionID = m_statsTracker.GetGeneratedMissionID();

			eventParams.Add("missionName", missionName);
			eventParams.Add("missionID", missionID);
			AddPatrolSeed(eventParams);
		}
		else if (isInFrontEnd)
		{
			eventParams.Add("frontEndID", m_statsTracker.GetGeneratedFrontEndID());
		}

		// Dialog stuff
		PTUIDialogBase dialog = PTUIDialogManager.GetActiveDialog();

		// activeUIDialog is present only while a dialog is active, and holds that dialog's object
		// name.
		if (dialog != null)
		{
			eventParams.Add("activeUIDialog", dialog.name);
		}

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("uiInteraction", eventParams);
	}

	/// <summary>
	/// The event-specific data travels in the transaction object, which the wrapper's
	/// RecordEvent_Transaction adds. Only the default parameters are built here.
	/// </summary>
	public void RecordEvent_Transaction(PTDeltaDNATransaction transaction)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent_Transaction("transaction", eventParams, transaction);
	}

	/// <summary>
	/// Adds the tutorial duration from the tracker before the shared tutorial keys are appended.
	/// </summary>
	public void RecordEvent_Tutorial(string tutorialName)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		int tutorialTimeTaken = m_statsTracker.GetTutorialTimeInSeconds();
		eventParams.Add("tutorialTimeTaken", tutorialTimeTaken);

		RecordEvent_TutorialBase(eventParams, "tutorial", tutorialName);
	}

	public void RecordEvent_TutorialStarted(string tutorialName)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		RecordEvent_TutorialBase(eventParams, "tutorialStarted", tutorialName);
	}

	/// <summary>
	/// The reason key is sent only when a non-empty reason is given. The default empty string omits
	/// it.
	/// </summary>
	public void RecordEvent_TutorialAborted(string tutorialName, string tutorialAbandonReason = "")
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		if(string.IsNullOrEmpty(tutorialAbandonReason) == false)
		{
			eventParams.Add("tutorialAbandonReason", tutorialAbandonReason);
		}

		RecordEvent_TutorialBase(eventParams, "tutorialAborted", tutorialName);
	}

	/// <summary>
	/// Appends mission and tutorial identity plus the default parameters to a dictionary the caller
	/// has already started, and sends it under the given event name. Callers must not add any of
	/// these keys themselves.
	/// </summary>
	private void RecordEvent_TutorialBase(Dictionary<string, object> eventParams, string eventName, string tutorialName)
	{
		string missionName = GetCurrentMissionName();
		string missionID = m_statsTracker.GetGeneratedMissionID();

		eventParams.Add("missionName", missionName);
		eventParams.Add("missionID", missionID);
		eventParams.Add("tutorialName", tutorialName);
		eventParams.Add("tutorialID", m_statsTracker.GetGeneratedTutorialID());

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent(eventName, eventParams);
	}

	/// <summary>
	/// socialEventID comes from GenerateID, so it combines the DeltaDNA user ID with the device's
	/// current UTC time.
	/// </summary>
	public void RecordEvent_SocialConnect(PTAnalyticsDeltaDNA.ESocialPlatform socialPlatform, string socialAlias, string userID)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		eventParams.Add("socialEventID", GenerateID());
		eventParams.Add("socialPlatform", socialPlatform.ToString());
		eventParams.Add("socialAlias", socialAlias);
		eventParams.Add("connectedUserID", userID);

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("socialConnect", eventParams);
	}

	public void RecordEvent_GameSparksConnect(string gamesparksLoginType, string gamesparksID)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		eventParams.Add("gamesparksLoginType", gamesparksLoginType);
		eventParams.Add("gamesparksID", gamesparksID);

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("gamesparks", eventParams);
	}

	/// <summary>
	/// The friend count defaults to 1. The screenshot share below passes 0, which leaves
	/// socialNumber out of the event.
	/// </summary>
	public void RecordEvent_FacebookInviteFriends(string socialResult, int socialNumber = 1)
	{
		RecordEvent_Social(PTAnalyticsDeltaDNA.ESocialPlatform.FACEBOOK, "Invite", socialResult, socialNumber);
	}

	public void RecordEvent_FacebookShareKnightScreenshot(string socialResult)
	{
		RecordEvent_Social(PTAnalyticsDeltaDNA.ESocialPlatform.FACEBOOK, "Share", socialResult, 0);
	}

	/// <summary>
	/// socialPosition is the active dialog's object name when a dialog is open. Otherwise it is the
	/// GameObject name of the current screen.
	/// </summary>
	public void RecordEvent_Social(PTAnalyticsDeltaDNA.ESocialPlatform socialPlatform, string socialType, string socialResult, int socialNumber = 0)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		// Get the position
		string socialPosition = string.Empty;

		PTUIDialogBase dialog = PTUIDialogManager.GetActiveDialog();
		if (dialog != null)
		{
			socialPosition = dialog.name;
		}
		else
		{
			socialPosition = PTUIScreenManager.GetInstance().GetCurrentScreen().gameObject.name;
		}

		eventParams.Add("socialEventID", GenerateID());
		eventParams.Add("socialPlatform", socialPlatform.ToString());
		eventParams.Add("socialType", socialType);
		eventParams.Add("socialResult", socialResult);
		eventParams.Add("socialPosition", socialPosition);

		// A zero count is treated as "not applicable" and the key is omitted.
		if (socialNumber != 0)
		{
			eventParams.Add("socialNumber", socialNumber);
		}

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("social", eventParams);
	}

	/// <summary>
	/// The reward's fields are added by the wrapper's AddReward before the default parameters.
	/// </summary>
	public void RecordEvent_SocialReward(PTAnalyticsDeltaDNA.ESocialPlatform socialPlatform, PTDeltaDNAReward reward)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		eventParams.Add("socialEventID", GenerateID());
		eventParams.Add("socialPlatform", socialPlatform.ToString());
		m_deltaDNAAnalytics.AddReward(eventParams, reward);

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("socialReward", eventParams);
	}

	public override void RecordEvent_InviteSent(string uniqueTrackingID, EInviteType inviteType, long[] recipientID)
	{
	}

	public override void RecordEvent_InviteReceived()
	{
	}

	/// <summary>
	/// Forwards the caller's option and action strings unchanged, plus the default parameters.
	/// </summary>
	public void RecordEvent_Options(string option, string action)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		eventParams.Add("option", option);
		eventParams.Add("action", action);

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("options", eventParams);
	}

	/// <summary>
	/// Sent as gamePaused with the paused flag. Both durations come from the tracker, so the
	/// tracker's pause bookkeeping decides what timeSinceLastPause measures.
	/// </summary>
	public void RecordEvent_ApplicationPaused(bool paused)
	{
		PTUIScreenManager screenManager = PTUIScreenManager.GetInstance();

		int timeSincePause = m_statsTracker.GetTimeSinceLastPause();
		int timeSinceStart = m_statsTracker.GetTimeSinceAppStart();

		string screenName = string.Empty;
		if (screenManager.GetCurrentScreen() != null)
		{
			screenName = screenManager.GetCurrentScreen().GetName();
		}

		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		eventParams.Add("paused", paused);
		eventParams.Add("timeSinceLastPause", timeSincePause);
		eventParams.Add("timeSinceAppStart", timeSinceStart);
		eventParams.Add("activeUIScreen", screenName);

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("gamePaused", eventParams);
	}

	/// <summary>
	/// Sent as gameEnded with the same two durations as the pause event but no screen name.
	/// </summary>
	public void RecordEvent_ApplicationQuit()
	{
		int timeSincePause = m_statsTracker.GetTimeSinceLastPause();
		int timeSinceStart = m_statsTracker.GetTimeSinceAppStart();

		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		eventParams.Add("timeSinceLastPause", timeSincePause);
		eventParams.Add("timeSinceAppStart", timeSinceStart);

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("gameEnded", eventParams);
	}

	/// <summary>
	/// Reads the stock count and toggle state of five consumables. BoostKnight is reported under
	/// the Power key names. The patrol seed and wargear are appended after the default parameters.
	/// </summary>
	public void RecordEvent_BlessingUsed()
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		GameData gameData = GameData.GetInstance();
		GameDataConsumables consumables = gameData.GetConsumables();

		string missionName = GetCurrentMissionName();
		string missionID = m_statsTracker.GetGeneratedMissionID();
		string furthestLevelIDCompleted = GameDataUnlocking.GetLevelIDFurthestCompleted();

		int xpBonusCount = consumables.Get(EConsumable.BoostXP).GetCount();
		int lootBonusCount = consumables.Get(EConsumable.BoostLoot).GetCount();
		int currencyBonusCount = consumables.Get(EConsumable.BoostCurrency).GetCount();
		int knightBonusCount = consumables.Get(EConsumable.BoostKnight).GetCount();
		int reviveCount = consumables.Get(EConsumable.Revive).GetCount();
		bool xpBonusActive = consumables.Get(EConsumable.BoostXP).IsToggledOn();
		bool lootBonusActive = consumables.Get(EConsumable.BoostLoot).IsToggledOn();
		bool currencyBonusActive = consumables.Get(EConsumable.BoostCurrency).IsToggledOn();
		bool knightBonusActive = consumables.Get(EConsumable.BoostKnight).IsToggledOn();
		bool revieveActive = consumables.Get(EConsumable.Revive).IsToggledOn();

		eventParams.Add("missionName", missionName);
		eventParams.Add("missionID", missionID);
		eventParams.Add("countXPBonus", xpBonusCount);
		eventParams.Add("countLootBonus", lootBonusCount);
		eventParams.Add("countCurrencyBonus", currencyBonusCount);
		eventParams.Add("countPowerBonus", knightBonusCount);
		eventParams.Add("countRevive", reviveCount);
		eventParams.Add("activeXPBonus", xpBonusActive);
		eventParams.Add("activeLootBonus", lootBonusActive);
		eventParams.Add("activeCurrencyBonus", currencyBonusActive);
		eventParams.Add("activePowerBonus", knightBonusActive);
		eventParams.Add("activeRevive", revieveActive);
		eventParams.Add("furthestCompleted", furthestLevelIDCompleted);

		AddDefaultParameters(eventParams);
		AddPatrolSeed(eventParams);
		AddPlayerEquippedWargear(eventParams);
		m_deltaDNAAnalytics.RecordEvent("blessingUsed", eventParams);
	}

	/// <summary>
	/// The level number is embedded in text, so level 12 is sent as "New Level: 12".
	/// </summary>
	public void RecordEvent_LevelUp(int level)
	{
		string missionName = GetCurrentMissionName();
		string missionID = m_statsTracker.GetGeneratedMissionID();
		string furthestLevelIDCompleted = GameDataUnlocking.GetLevelIDFurthestCompleted();

		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		eventParams.Add("missionName", missionName);
		eventParams.Add("missionID", missionID);
		eventParams.Add("levelUpName", "New Level: " + level);
		eventParams.Add("furthestCompleted", furthestLevelIDCompleted);

		AddDefaultParameters(eventParams);
		AddPatrolSeed(eventParams);
		AddPlayerEquippedWargear(eventParams);

		m_deltaDNAAnalytics.RecordEvent("levelUp", eventParams);
	}

	public void RecordEvent_Achievement(string achievementName, string achievementID)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		eventParams.Add("achievementName", achievementName);
		eventParams.Add("achievementID", achievementID);

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("achievement", eventParams);
	}

	/// <summary>
	/// Each fixed customisation slot is sent only when it has a value. Paint colours are then
	/// gathered from the knight's slots.
	/// </summary>
	public void RecordEvent_Customisation(KnightState knightState)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		// Get the values
		string layout = knightState.CurrentPatternLayout;
		string trimColor = knightState.CurrentTrimColor;
		string pattern = knightState.CurrentPattern;
		string emblem = knightState.CurrentEmblem;
		string livery = knightState.CurrentSpecialLivery;

		// Fixed slots
		if (string.IsNullOrEmpty(layout) == false) eventParams.Add("layout", layout);
		if (string.IsNullOrEmpty(trimColor) == false) eventParams.Add("trim", trimColor);
		if (string.IsNullOrEmpty(pattern) == false) eventParams.Add("pattern", pattern);
		if (string.IsNullOrEmpty(emblem) == false) eventParams.Add("emblem", emblem);
		if (string.IsNullOrEmpty(livery) == false) eventParams.Add("livery", livery);

		// Paint
		List<string> paintColors = new List<string>();
		List<KnightStateSlot> slots = knightState.GetSlots();

		// Keeps the first occurrence of each non-empty primary colour, in slot order, so repeated
		// colours are reported once.
		for (int i = 0; i < slots.Count; i++)
		{
			string primaryColor = slots[i].PrimaryColor;
			if (string.IsNullOrEmpty(primaryColor) == false && paintColors.Contains(primaryColor) == false)
			{
				paintColors.Add(primaryColor);
			}
		}

		// Numbers the distinct colours from 1. For slots coloured Red, Blue, Red and empty, this
		// sends paint1=Red and paint2=Blue.
		for (int i = 0; i < paintColors.Count; i++)
		{
			int paintNum = i + 1;
			eventParams.Add("paint" + paintNum, paintColors[i]);
		}

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("customisation", eventParams);
	}

	/// <summary>
	/// Slot, subtype and quality are sent as enum names, and the rating is the item's calculated
	/// gear score.
	/// </summary>
	public void RecordEvent_WargearUpdated(InventoryItem item)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		string itemSlotStr = item.GetSlot().ToString();
		string itemNameStr = item.GetFullStrNameById();
		string itemSubtypeStr = item.GetSubType().ToString();
		string itemQualityStr = item.GetQuality().ToString();
		int itemWargearRating = item.CalcGearScore();

		eventParams.Add("itemSlot", itemSlotStr);
		eventParams.Add("itemName", itemNameStr);
		eventParams.Add("itemSubtype", itemSubtypeStr);
		eventParams.Add("itemQuality", itemQualityStr);
		eventParams.Add("itemWargearRating", itemWargearRating);

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("wargearUpdated", eventParams);
	}

	/// <summary>
	/// Forwards the new knight name unchanged, plus the default parameters.
	/// </summary>
	public void RecordEvent_NameUpdated(string newName)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("knightName", newName);

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("nameUpdated", eventParams);
	}

	/// <summary>
	/// Selects the questActivated event name in RecordEvent_Quest.
	/// </summary>
	public void RecordEvent_QuestActivated(QuestSlot questSlot)
	{
		RecordEvent_Quest(questSlot, true, false);
	}

	/// <summary>
	/// Selects the questCompleted event name in RecordEvent_Quest.
	/// </summary>
	public void RecordEvent_QuestCompleted(QuestSlot questSlot)
	{
		RecordEvent_Quest(questSlot, false, true);
	}

	/// <summary>
	/// Each call gets a fresh questID from GenerateID. The event name depends on the flags:
	/// activated wins if both are true, and if both are false the dictionary is built but nothing
	/// is sent.
	/// </summary>
	private void RecordEvent_Quest(QuestSlot questSlot, bool activated, bool completed)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		QuestTypeBase quest = questSlot.GetQuest();

		eventParams.Add("questID", GenerateID());
		eventParams.Add("questName", quest.GetQuestDefID());
		eventParams.Add("questType", questSlot.GetQuestSlotType().ToString());
		eventParams.Add("questCount", quest.GetTargetCount());

		AddDefaultParameters(eventParams);

		if (activated)
		{
			m_deltaDNAAnalytics.RecordEvent("questActivated", eventParams);
		}
		else if (completed)
		{
			m_deltaDNAAnalytics.RecordEvent("questCompleted", eventParams);
		}
	}

	/// <summary>
	/// The stats tracker times the advert from start to finish or close. RecordEvent_AdFinished
	/// later reads that time as supersonicAdActiveTime.
	/// </summary>
	public override void OnVideoAdvertStarted()
	{
		m_statsTracker.OnVideoAdvertStarted();
	}

	public override void OnVideoAdvertFinished()
	{
		m_statsTracker.OnVideoAdvertFinished();
	}

	public override void OnVideoAdvertClosed()
	{
		m_statsTracker.OnVideoAdvertClosed();
	}

	/// <summary>
	/// Thin wrapper that fixes the ad type to Video.
	/// </summary>
	public void RecordEvent_AdVideoStarted(string adPoint, string missionName = "")
	{
		RecordEvent_AdStarted("Video", adPoint, missionName);
	}

	/// <summary>
	/// Thin wrapper that fixes the ad type to Interstitial.
	/// </summary>
	public void RecordEvent_AdInterstitialStarted(string adPoint, string missionName = "")
	{
		RecordEvent_AdStarted("Interstitial", adPoint, missionName);
	}

	/// <summary>
	/// Shared body for both ad types. missionName is sent only when non-empty, and activeUIScreen
	/// only when a screen is current.
	/// </summary>
	private void RecordEvent_AdStarted(string adType, string adPoint, string missionName = "")
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		string supersonicSdkVersion = "6.4.1";

		eventParams.Add("supersonicAdType", adType);
		eventParams.Add("supersonicAdPoint", adPoint);
		eventParams.Add("supersonicSdkVersion", supersonicSdkVersion);

		if (string.IsNullOrEmpty(missionName) == false)
		{
			eventParams.Add("missionName", missionName);
		}

		if (PTUIScreenManager.GetInstance().GetCurrentScreen() != null)
		{
			eventParams.Add("activeUIScreen", PTUIScreenManager.GetInstance().GetCurrentScreen().ScreenName);
		}

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("supersonicAdShow", eventParams);
	}

	public void RecordEvent_AdVideoFinished(string adPoint, bool adRewarded, string missionName = "")
	{
		RecordEvent_AdFinished("Video", adPoint, adRewarded, missionName);
	}

	public void RecordEvent_AdInterstitialFinished(string adPoint, bool adRewarded, string missionName = "")
	{
		RecordEvent_AdFinished("Interstitial", adPoint, adRewarded, missionName);
	}

	/// <summary>
	/// Reads the watched time from the tracker, which depends on the advert callbacks above having
	/// been called for this advert. The optional keys follow the same rules as the start event.
	/// </summary>
	private void RecordEvent_AdFinished(string adType, string adPoint, bool adRewarded, string missionName = "")
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		int timeWatchingVideoInSec = m_statsTracker.GetVideoAdvertWatchedTimeInSeconds();
		string supersonicSdkVersion = "6.4.1";

		eventParams.Add("supersonicAdType", adType);
		eventParams.Add("supersonicAdPoint", adPoint);
		eventParams.Add("supersonicSdkVersion", supersonicSdkVersion);
		eventParams.Add("supersonicAdRewarded", adRewarded);
		eventParams.Add("supersonicAdActiveTime", timeWatchingVideoInSec);

		if (string.IsNullOrEmpty(missionName) == false)
		{
			eventParams.Add("missionName", missionName);
		}

		if (PTUIScreenManager.GetInstance().GetCurrentScreen() != null)
		{
			eventParams.Add("activeUIScreen", PTUIScreenManager.GetInstance().GetCurrentScreen().ScreenName);
		}

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("supersonicAdClosed", eventParams);
	}

	/// <summary>
	/// Reports the caller's challenge, reward tier and leaderboard position values unchanged, plus
	/// the default parameters.
	/// </summary>
	public void RecordEvent_ChallengeEnded(string eventID, string challengeID, int rewardTier, string gamesparksID, int userPosition)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		eventParams.Add("challengeEventID", eventID);
		eventParams.Add("challengeID", challengeID);
		eventParams.Add("rewardTier", rewardTier);
		eventParams.Add("gamesparksID", gamesparksID);
		eventParams.Add("userPosition", userPosition);

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("challengeEnded", eventParams);
	}

	/// <summary>
	/// A null item is sent as the literal text "null", so the purchaseItem key is present in every
	/// event.
	/// </summary>
	public void RecordEvent_PurchaseStarted(PTIAPItem item, PTIAPs.ERestoringState state) 
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		if (item == null) 
		{
			eventParams.Add("purchaseItem", "null");
		}
		else 
		{
			eventParams.Add("purchaseItem", item.StoreConnectID);
		}

		eventParams.Add("restoreState", state.ToString());

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("purchaseStarted", eventParams);
	}

	/// <summary>
	/// Same null handling as purchaseStarted, so the start and end events carry matching keys.
	/// </summary>
	public void RecordEvent_PurchaseEnded(PTIAPItem item, PTIAPs.ERestoringState state)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		if (item == null)
		{
			eventParams.Add("purchaseItem", "null");
		}
		else
		{
			eventParams.Add("purchaseItem", item.StoreConnectID);
		}

		eventParams.Add("restoreState", state.ToString());

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("purchaseEnded", eventParams);
	}

	/// <summary>
	/// Sends only the support type, result and a GenerateID ticket ID, without the default
	/// parameters.
	/// </summary>
	public void RecordEvent_Support(ESupportType supportType, string supportResult)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("supportType", supportType.ToString());
		eventParams.Add("supportResult", supportResult);
		eventParams.Add("ticketID", GenerateID());

		m_deltaDNAAnalytics.RecordEvent("support", eventParams);
	}

	/// <summary>
	/// The base class handles the intervention first, then the DeltaDNA event is recorded.
	/// </summary>
	public override void RecordEvent_Intervention(string interventionID)
	{
		base.RecordEvent_Intervention(interventionID);

		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("interventionID", interventionID);

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("intervention", eventParams);
	}

	/// <summary>
	/// Base handling first, then a shared interventionDeal event with state DealExpired.
	/// </summary>
	public override void RecordEvent_InterventionDealExpired(string dealName)
	{
		base.RecordEvent_InterventionDealExpired(dealName);
		RecordEvent_InterventionDeal(dealName, "DealExpired");
	}

	/// <summary>
	/// Base handling first, then a shared interventionDeal event with state DealActivated.
	/// </summary>
	public override void RecordEvent_InterventionDealActivated(string dealName)
	{
		base.RecordEvent_InterventionDealActivated(dealName);
		RecordEvent_InterventionDeal(dealName, "DealActivated");
	}

	/// <summary>
	/// The dealState text tells the two callers apart within a single event name.
	/// </summary>
	private void RecordEvent_InterventionDeal(string dealName, string dealState)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("dealName", dealName);
		eventParams.Add("dealState", dealState);

		AddDefaultParameters(eventParams);
		m_deltaDNAAnalytics.RecordEvent("interventionDeal", eventParams);
	}

	/// <summary>
	/// Reports only notifications whose user info carries both keys written by
	/// AddAnalyticsToInfoDict. Otherwise it returns after the base call and sends nothing. Default
	/// parameters are left out of this event.
	/// </summary>
	public override void RecordEvent_NotificationOpenedLocal(IDictionary<string, string> userInfoDictionary)
	{
		base.RecordEvent_NotificationOpenedLocal(userInfoDictionary);

		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("notificationLaunch", true);

		string notificationID = null;
		string notificationName = null;
		bool containsID = userInfoDictionary.TryGetValue(NOTIFICATION_ID_DICT_KEY, out notificationID);
		bool containsName = userInfoDictionary.TryGetValue(NOTIFICATION_NAME_DICT_KEY, out notificationName);

		if (containsID == false || containsName == false)
		{
			return;
		}

		RecordEvent_Notification(eventParams, "notificationOpened", notificationID, notificationName, "Local", false);
	}

	/// <summary>
	/// Stores the dictionary for Init to report. If Init has already run, it stays stored until the
	/// next Init call.
	/// </summary>
	public override void OnLocalNotificationOpened(IDictionary<string, string> userInfoDictionary)
	{
		base.OnLocalNotificationOpened(userInfoDictionary);
		m_notificationOpenedDict = userInfoDictionary;
	}

	/// <summary>
	/// Unlike the opened event, the sent event includes the default parameters.
	/// </summary>
	public override void RecordEvent_NotificationSentLocal(string notificationName, string notificationID)
	{
		base.RecordEvent_NotificationSentLocal(notificationName, notificationID);

		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		RecordEvent_Notification(eventParams, "notificationSent", notificationID, notificationName, "Local", true);
	}

	/// <summary>
	/// The generated ID string goes into notificationGUID, while notificationId is a literal 0 for
	/// every notification.
	/// </summary>
	private void RecordEvent_Notification(Dictionary<string, object> eventParams, string notificationEventName, string notificationID, string notificationName, string notificationType, bool includeDeaultParameters = true)
	{
		eventParams.Add("notificationId", 0);
		eventParams.Add("notificationGUID", notificationID);
		eventParams.Add("notificationName", notificationName);
		eventParams.Add("notificationType", notificationType);

		if (includeDeaultParameters)
		{
			AddDefaultParameters(eventParams);
		}

		m_deltaDNAAnalytics.RecordEvent(notificationEventName, eventParams);
	}

	/// <summary>
	/// The default parameters are added before the offerwall keys here. offerwallLocation is
	/// omitted when empty, and offerGoldValue is omitted when zero.
	/// </summary>
	public void RecordEvent_OfferwallState(EOfferwallType offerwallType, string offerwallLocation, int offerGoldValue, int offerwallVisitsCount, int offerwallSuccessCount)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();

		AddDefaultParameters(eventParams);
		eventParams.Add("offerwallType", offerwallType.ToString());

		if (string.IsNullOrEmpty(offerwallLocation) == false)
		{
			eventParams.Add("offerwallLocation", offerwallLocation);
		}

		if (offerGoldValue != 0)
		{
			eventParams.Add("offerGoldValue", offerGoldValue);
		}

		eventParams.Add("offerwallVisitsCount", offerwallVisitsCount);
		eventParams.Add("offerwallSuccessCount", offerwallSuccessCount);

		m_deltaDNAAnalytics.RecordEvent("offerwallState", eventParams);
	}

	/// <summary>
	/// Appends player, economy, progression, cheat-detection and device-setting values to every
	/// event that calls it. Structural integrity is taken as a fraction, multiplied by 100 and
	/// truncated, so 0.756 is sent as 75.
	/// </summary>
	private void AddDefaultParameters(Dictionary<string, object> eventParams)
	{
		GameData gameData = GameData.GetInstance();
		GameDataPlayer playerData = gameData.GetPlayerData();

		string platform = m_deltaDNAAnalytics.GetPlatform();
		string sdkVersion = m_deltaDNAAnalytics.GetSDKVersion();
		int moneyBalance = playerData.GetCurrency(ECurrencyType.Soft);
		int creditsBalance = playerData.GetCurrency(ECurrencyType.Hard);
		int wargearRating = playerData.GetGearScore();
		int stars = GameDataUnlocking.GetCurrentTotalStars();
		int patrolMedals = playerData.GetNumPatrolMedals();
		int loyaltyTokens = playerData.GetVIPTokens();
		int integrityPercentage = (int)(playerData.GetStructuralIntegrity() * 100);
		int inventoryCount = gameData.GetInventory().GetNumNonCrates();
		int userLevel = playerData.GetCurrentLevel();

		int hardCheatFlags, softCheatFlags, revenueCheatFlags, jailbreakCheatFlags;
		// The four cheat flag values are out parameters filled by the cheat detector and are sent
		// whether or not the player is flagged.
		bool isCheater = CheatDetectionUtil.GetInstance().IsPlayerACheater(out hardCheatFlags, out softCheatFlags, out revenueCheatFlags, out jailbreakCheatFlags);

		int forceTouchEnabled = ForceTouchProcessor.ForceTouchActive ? 1 : 0;

		eventParams.Add("platform", platform);
		eventParams.Add("sdkVersion", sdkVersion);
		eventParams.Add("softCurrencyBalance", moneyBalance);
		eventParams.Add("hardCurrencyBalance", creditsBalance);
		eventParams.Add("wargearRating", wargearRating);
		eventParams.Add("cheater", isCheater);
		eventParams.Add("cheatHard", hardCheatFlags);
		eventParams.Add("cheatSoft", softCheatFlags);
		eventParams.Add("cheatRevenueValid", revenueCheatFlags);
		eventParams.Add("cheatJailbreak", jailbreakCheatFlags);
		eventParams.Add("medalsCampaign", stars);
		eventParams.Add("medalsPatrol", patrolMedals);
		eventParams.Add("loyaltyTokens", loyaltyTokens);
		eventParams.Add("integrity", integrityPercentage);
		eventParams.Add("inventoryCount", inventoryCount);
		eventParams.Add("forceTouchEnabled", forceTouchEnabled);
		eventParams.Add("userLevel", userLevel);
	}

	/// <summary>
	/// Walks ItemSlot in declaration order, skips None, and stores one name per slot, or "None"
	/// when the slot is empty. The fixed key names below pair with array positions, so ItemSlot
	/// must declare ten slots besides None, in exactly the order the keys are listed.
	/// </summary>
	private void AddPlayerEquippedWargear(Dictionary<string, object> eventParams)
	{
		GameData gameData = GameData.GetInstance();
		Inventory inventory = gameData.GetInventory();

		string[] equipmentArray = new string[10];

		int slotIndex = 0;
		foreach (ItemSlot itemSlot in Enum.GetValues(typeof(ItemSlot)))
		{
			if (itemSlot == ItemSlot.None)
			{
				continue;
			}

			InventoryItem equippedItem = inventory.GetEquippedItem(itemSlot);
			if (equippedItem != null)
			{
				equipmentArray[slotIndex] = equippedItem.GetFullStrNameById();
			}
			else
			{
				equipmentArray[slotIndex] = "None";
			}
			slotIndex++;
		}

		eventParams.Add("itemSlotHelm", equipmentArray[0]);
		eventParams.Add("itemSlotCarapace", equipmentArray[1]);
		eventParams.Add("itemSlotPauldrons", equipmentArray[2]);
		eventParams.Add("itemSlotChest", equipmentArray[3]);
		eventParams.Add("itemSlotLegs", equipmentArray[4]);
		eventParams.Add("itemSlotShield", equipmentArray[5]);
		eventParams.Add("itemSlotWeaponGun", equipmentArray[6]);
		eventParams.Add("itemSlotWeaponCannon", equipmentArray[7]);
		eventParams.Add("itemSlotWeaponCarapace", equipmentArray[8]);
		eventParams.Add("itemSlotWeaponMelee", equipmentArray[9]);
	}

	/// <summary>
	/// Does nothing when no PatrolManager exists.
	/// </summary>
	private void AddPatrolSeed(Dictionary<string, object> eventParams)
	{
		PatrolManager patrolManager = PatrolManager.GetInstance();
		if (patrolManager == null)
		{
			return;
		}

		GameData gameData = GameData.GetInstance();
		GameDataLevel level = gameData.GetSelectedLevel();
		GameDataPeriodicChallengeBase periodicChallenge = gameData.GetActivePeriodicChallenge();

		// Adds the seed when the selected level's first challenge is a patrol, or when the active
		// periodic challenge can be entered. The || stops after the first test when it is true.
		if (level.GetChallenge(0).IsPatrol() || periodicChallenge.IsChallengeEnterable())
		{
			int patrolSeed = patrolManager.Seed;
			eventParams.Add("patrolSeed", patrolSeed);
		}
	}

	/// <summary>
	/// Reports progress only for the first failed objective. The break stops a second failed
	/// objective from adding the same key, which Dictionary.Add would reject.
	/// </summary>
	private void AddObjectiveProgress(Dictionary<string, object> eventParams)
	{
		ObjectiveManager objectiveManager = ObjectiveManager.GetInstance();
		List<Objective> objectives = objectiveManager.GetAllObjectives();

		for (int i = 0; i < objectives.Count; i++)
		{
			if (objectives[i].IsFailed())
			{
				int progressPercentage = objectives[i].GetProgressPercentage();
				eventParams.Add("objectiveProgress", progressPercentage);
				break;
			}
		}
	}

	/// <summary>
	/// Combines ScoreData, the player's health and the tracker's counters. Elapsed time and health
	/// are truncated to int.
	/// </summary>
	private void AddMissionStats(Dictionary<string, object> eventParams)
	{
		ScoreData scoreData = ScoreData.GetInstance();
		Player player = Game.GetInstance().GetPlayer();

		int timetaken = (int)(scoreData.GetElapsedTime());
		int playersHealth = (int)player.GetHP();
		int missesCount = scoreData.GetNumberMisses();
		int score = scoreData.GetScore();
		int shieldUses = m_statsTracker.GetShieldUses();
		int cannonUses = m_statsTracker.GetCannonUses();
		int cannonUsesDT = m_statsTracker.GetCannonUsesDualTouch();
		int cannonUsesFT = m_statsTracker.GetCannonUsesForceTouch();
		int carapaceUses = m_statsTracker.GetCarapaceUses();
		int overheatCount = m_statsTracker.GetOverheats();
		int killCount = m_statsTracker.GetKills();
		int destructibleCount = m_statsTracker.GetDestructibles();
		int comboHighMultiplier = scoreData.GetHighestReachedMultiplier();

		eventParams.Add("timeTaken", timetaken);
		eventParams.Add("userHealth", playersHealth);
		eventParams.Add("missesCount", missesCount);
		eventParams.Add("userScore", score);
		eventParams.Add("shieldUses", shieldUses);
		eventParams.Add("cannonUses", cannonUses);
		eventParams.Add("cannonUsesDualTouch", cannonUsesDT);
		eventParams.Add("cannonUsesForceTouch", cannonUsesFT);
		eventParams.Add("carapaceUses", carapaceUses);
		eventParams.Add("overheatCount", overheatCount);
		eventParams.Add("killCount", killCount);
		eventParams.Add("destructibleCount", destructibleCount);
		eventParams.Add("highestMultiplier", comboHighMultiplier);
	}

	public AnalyticsStatsTracker GetStatsTracker()
	{
		return m_statsTracker;
	}

	/// <summary>
	/// Joins the DeltaDNA user ID and the device UTC time, using DateTime.ToString's
	/// culture-dependent default format. Two calls within the clock's displayed resolution, for
	/// example the same second, return the same ID.
	/// </summary>
	public static string GenerateID()
	{
		return (Singleton<DDNA>.Instance.UserID + "_" + PTAntiCheatTime.GetDeviceDateTimeUTC().ToString());
	}

	/// <summary>
	/// Sets the notification name key and a fresh generated ID, overwriting any existing values.
	/// RecordEvent_NotificationOpenedLocal later requires both keys to be present.
	/// </summary>
	public override void AddAnalyticsToInfoDict(IDictionary<string, string> userInfoDictionary, string notificationName)
	{
		base.AddAnalyticsToInfoDict(userInfoDictionary, notificationName);

		if (userInfoDictionary.ContainsKey(NOTIFICATION_NAME_DICT_KEY) == false)
		{
			userInfoDictionary.Add(NOTIFICATION_NAME_DICT_KEY, notificationName);
		}
		else
		{
			userInfoDictionary[NOTIFICATION_NAME_DICT_KEY] = notificationName;
		}

		if (userInfoDictionary.ContainsKey(NOTIFICATION_ID_DICT_KEY) == false)
		{
			userInfoDictionary.Add(NOTIFICATION_ID_DICT_KEY, GenerateID());
		}
		else
		{
			userInfoDictionary[NOTIFICATION_ID_DICT_KEY] = GenerateID();
		}
	}

	/// <summary>
	/// Creates the instance if none exists. The cast throws InvalidCastException if s_instance
	/// holds another PTAnalytics subclass.
	/// </summary>
	public static Analytics GetCastedInstance()
	{
		if (PTAnalytics.s_instance == null)
		{
			CreateInstance();
		}

		return (Analytics)(PTAnalytics.s_instance);
	}

	/// <summary>
	/// Records the pause time with the anti-cheat device clock. OnApplicationResume compares
	/// against this timestamp.
	/// </summary>
	public void OnApplicationPaused()
	{
		GetStatsTracker().OnApplicationPause();
		m_lastApplicationPausedTimeStamp = PTAntiCheatTime.GetDeviceDateTimeUTC();
	}

	/// <summary>
	/// Starts a new DeltaDNA session only when the time away strictly exceeds the configured number
	/// of minutes. With a threshold of 30, a 45-minute pause starts a new session, while a
	/// 10-minute pause continues the old one.
	/// </summary>
	public void OnApplicationResume()
	{
		GetStatsTracker().OnApplicationResume();

		if (PTAntiCheatTime.GetDeviceDateTimeUTC().Subtract(m_lastApplicationPausedTimeStamp).TotalMinutes > CoreValues.Get().Analytics.MinutesUntilNewSessionAfterResume)
		{
			DDNA.Instance.NewSession();
		}
	}

	/// <summary>
	/// The null check lets quit run even if the DeltaDNA instance was never created.
	/// </summary>
	public void OnApplicationQuit()
	{
		if (null != DDNA.Instance)
		{
			DDNA.Instance.StopSDK();
		}
	}

	/// <summary>
	/// Returns an empty string in the front end or with no selected level, and the leaderboard ID
	/// during an active periodic challenge. Otherwise it returns the level and challenge IDs, so
	/// level L3 with challenge C1 gives "[L3], C1".
	/// </summary>
	public static string GetCurrentMissionName()
	{
		GameData gameData = GameData.GetInstance();
		GameDataLevel level = gameData.GetSelectedLevel();
		bool isInFrontEnd = FrontEnd.GetInstance() != null;

		if (isInFrontEnd || level == null)
		{
			return string.Empty;
		}
		else if(gameData.IsPeriodicChallengeActive())
		{
			GameDataPeriodicChallengeBase challenge = gameData.GetActivePeriodicChallenge();
			return challenge.LeaderboardID;
		}
		else
		{
			return "[" + gameData.GetSelectedLevel().GetID() + "], " + gameData.GetSelectedChallenge().GetID();
		}
	}
}
