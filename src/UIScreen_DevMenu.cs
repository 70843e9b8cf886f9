/*
 * Developer menu screen whose public methods are button handlers that flip debug flags, grant
 * currency and items, reset or unlock progress, change performance settings and test adverts,
 * notifications and back-end calls. Most toggles follow one pattern: invert a value held by
 * GameData or PerformanceManager, rewrite the matching label through a private Update method, and
 * often request a save. Enter refreshes the labels, the A/B test log and the fake medal state each
 * time the screen opens. Process runs every step to advance the quality-button debounce counter
 * and show the current language. Fake medal counts live in fields here and are pushed to the
 * player data after every change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UIScreen_DevMenu : UIScreen
{
    [SerializeField]
    private TextMeshProUGUI m_lockToggleText;

    [SerializeField]
    private TextMeshProUGUI m_autoLoadoutButtonText;
    [SerializeField]
    private TextMeshProUGUI m_wargearCheatsButtonText;
    [SerializeField]
    private TextMeshProUGUI m_interventionsButtonText;
    [SerializeField]
    private TextMeshProUGUI m_qualityButton;
    [SerializeField]
    private TextMeshProUGUI m_resolutionButton;
    [SerializeField]
    private TextMeshProUGUI m_bloomButton;
    [SerializeField]
    private TextMeshProUGUI m_lutButton;

    [SerializeField]
    private TextMeshProUGUI m_fakeMissionsButtonText;
    [SerializeField]
    private TextMeshProUGUI m_languageText;
    [SerializeField]
    private TextMeshProUGUI m_hideHUDButtonText;
    [SerializeField]
    private TextMeshProUGUI m_showFPSButtonText;
    [SerializeField]
    private TextMeshProUGUI m_unlockXMissionsText; //used to dynamically show how many missions it will unlock
    [SerializeField]
    private TextMeshProUGUI m_showTouchesButtonText;
    [SerializeField]
    private TextMeshProUGUI m_showGameplaySafezoneText;
    [SerializeField]
    private TextMeshProUGUI m_meleeDebugButtonText;
    [SerializeField]
    private TextMeshProUGUI m_togglePatrolUnitDespawnDebugButtonText;

    [SerializeField]
    private PTTextMeshPro m_toggleAdDebugText;
    /// <summary>
    /// Dialog definition reused for every advert provider change; SetDebugAdProvider fills it in
    /// before each request.
    /// </summary>
    [SerializeField]
    private PTUIDialogDefinition m_debugAdvertsDialogDef;
    /// <summary>
    /// Reused by CreateLocalNotification, which sets its message each time before requesting it.
    /// </summary>
    [SerializeField]
    private PTUIDialogDefinition m_localNotificationDialogDef;

    [SerializeField] private TMPro.TextMeshProUGUI m_abTestOutput;

    [SerializeField] private PTUIScreenButton m_incrFakeCampaignMedalBtn;
    [SerializeField] private PTUIScreenButton m_incrFakePatrolMedalBtn;
    /// <summary>
    /// Counts Process steps since the last accepted quality press. QualityButtonPressed acts only
    /// once the count exceeds 15 and then resets it to 0, so presses within 16 steps of an accepted
    /// one are ignored.
    /// </summary>
    private int m_iQualityButtonBodge = 0; //HACK TO STOP QUALITY CIRCLING

    /// <summary>
    /// Local on/off state for the multi-touch display. It is never read back from the display
    /// object, so it starts OFF each time this component is created.
    /// </summary>
    private bool m_showingTouches = false;

    /// <summary>
    /// Mirror of the player data's fake medal settings. UpdateFakeMedal loads it, and
    /// SetUseFakeMedalCounts writes it back after every change so both sides hold the same values.
    /// </summary>
    private bool m_fakeMedalCounts = false;
    private int m_fakeCampaignMedalCount = 0;
    private int m_fakePatrolMedalCount = 0;

    /// <summary>
    /// Static, so the chosen count survives leaving and re-entering the screen. It starts at 1 and
    /// changes only through the increase and decrease handlers.
    /// </summary>
    private static int m_unlockMissionCount = 1;

    /// <summary>
    /// Labels are refreshed on every entry because the flags they show may have been changed
    /// elsewhere since the last visit.
    /// </summary>
    public override void Enter()
    {
        base.Enter();
        UpdateButtonText();
        UpdateABText();
        UpdateFakeMedal();
    }
    
    /// <summary>
    /// Rebuilds most toggle labels from current state; it is called on Enter and after resets or
    /// quality changes that can alter several values at once. The weapon lock, show FPS and show
    /// touches labels are set only by their own handlers.
    /// </summary>
    private void UpdateButtonText()
    {
        UpdateAutoLoadoutButton();
        UpdateWargearCheatsButton();
        UpdateQualityButton(PerformanceManager.GetPerformanceLevel());
        UpdateResolutionButton(PerformanceManager.GetOutputResolution());
        UpdateInterventionsButton();
        UpdateFakeMissionsButton();
        UpdateHideHUDButton();
        UpdateUnlockXMissionButton();
        UpdateMeleeDebugButton();
        UpdatePatrolUnitDespawnAssert();
        UpdateGameplaySafeZoneButton();
        UpdateBloomButton();
        UpdateLUTButton();
        UpdateAdDebugButton();
    }

    /// <summary>
    /// Runs each step: advances the quality debounce counter and rewrites the language label as
    /// "language [culture]".
    /// </summary>
    public override void Process(float ftimeStep)
    {
        m_iQualityButtonBodge++;
        m_languageText.text = PTLanguages.GetCurrentLanguage() + " [" + PTLanguages.GetCurrentCulture() + "]";
    }

    public void DevFEButtonPressed()
    {
        PTUIScreenManager.ActivateScreen("DevMissions", PTUIScreenActivate.Normal,false,false);
    }
    
    public void RealFEButtonPressed()
    {
        PTUIScreenManager.ActivateScreen("Home", PTUIScreenActivate.Normal,false,false);
    }

    public void ResetAchievements()
    {
        AchievementManager.GetInstance().ResetAchievements();
    }

    /// <summary>
    /// Flips the static ControlToggle on PlayerCarapaceWeapon. The label is written only here, so
    /// it keeps its scene text until the first press.
    /// </summary>
    public void ToggleWeaponControl()
    {
        PlayerCarapaceWeapon.ControlToggle = !PlayerCarapaceWeapon.ControlToggle;

        if (PlayerCarapaceWeapon.ControlToggle)
            m_lockToggleText.text = "Type Locking: Enabled";
        else
            m_lockToggleText.text = "Type Locking: Disabled";
    }

    private void UpdateAutoLoadoutButton()
    {
        bool bautoLoadoutEnabled = GameData.GetInstance().AutoLoadoutEnabled;
        m_autoLoadoutButtonText.text = bautoLoadoutEnabled ? "Auto Loadout: ON" : "Auto Loadout: OFF";
    }

    /// <summary>
    /// Reads, inverts and writes AutoLoadoutEnabled, then refreshes the label. Unlike several
    /// toggles here, it requests no save.
    /// </summary>
    public void AutoLoadoutToggle()
    {
        bool bautoLoadoutEnabled = GameData.GetInstance().AutoLoadoutEnabled;
        GameData.GetInstance().AutoLoadoutEnabled = !bautoLoadoutEnabled;

        UpdateAutoLoadoutButton();
    }

    private void UpdateWargearCheatsButton()
    {
        bool bWargearCheatButtonEnabled = GameData.GetInstance().WargearCheatButtonsEnabled;
        m_wargearCheatsButtonText.text = bWargearCheatButtonEnabled ? "WARGEAR CHEATS: ON" : "WARGEAR CHEATS: OFF";
    }

    public void WargearCheatsToggle()
    {
        bool bWargearCheatButtonEnabled = GameData.GetInstance().WargearCheatButtonsEnabled;
        GameData.GetInstance().WargearCheatButtonsEnabled = !bWargearCheatButtonEnabled;

        UpdateWargearCheatsButton();
        // The save is requested after the flag changes so the new value is persisted.
        GameData.GetInstance().RequestSaveGame();
    }

    public void AddSoftCurrency(int currency)
    {
        GameData.GetInstance().GetPlayerData().AddCurrency(currency, ECurrencyType.Soft);
        GameData.GetInstance().RequestSaveGame();
    }

    public void AddHardCurrency(int currency)
    {
        GameData.GetInstance().GetPlayerData().AddCurrency(currency, ECurrencyType.Hard);
        GameData.GetInstance().RequestSaveGame();
    }

    /// <summary>
    /// Casts 0 to 4 to EConsumable and adds the same amount of each, so only the first five enum
    /// values receive anything.
    /// </summary>
    public void AddConsumables()
    {
        for( int i = 0; i < 5; ++i )
        {
            GameData.GetInstance().GetConsumables().AddConsumables( (EConsumable)i, 9001);
        }
    }

    /// <summary>
    /// Order matters here. Defaults are restored and saved first, and then the knight, back-end
    /// support state and labels are rebuilt from the reset data. Only after that does it move to
    /// the name entry screen with the knight view camera.
    /// </summary>
    public void ResetGameData()
    {
        GameData.GetInstance().ResetToDefaults();
        GameData.GetInstance().RequestSaveGame();
        WargearManager.GetInstance().RefreshKnight();
        BackEnd.GetInstance().UpdateBackEndSupported(false, false);
        UpdateButtonText();
        UIActions.GetInstance().GoToScreen("EnterName");
        FrontEnd.GetInstance().ChangeCamera("FEScreen_ViewKnight", true);
    }

    /// <summary>
    /// Same sequence as ResetGameData, except that InterventionsDisabled is set after the reset and
    /// before the save, so the saved defaults keep interventions off.
    /// </summary>
    public void ResetGameData_NoInterventions()
    {
        GameData.GetInstance().ResetToDefaults();

        GameData.GetInstance().InterventionsDisabled = true;
        UpdateInterventionsButton();

        GameData.GetInstance().RequestSaveGame();
        WargearManager.GetInstance().RefreshKnight();
        BackEnd.GetInstance().UpdateBackEndSupported(false, false);
        UpdateButtonText();
        UIActions.GetInstance().GoToScreen("EnterName");
        FrontEnd.GetInstance().ChangeCamera("FEScreen_ViewKnight", true);
    }

    /// <summary>
    /// Cycles Low, Medium, High, Higher, Ultra and back to Low; any other level passes through
    /// unchanged. Wargear is reinitialised after the settings are applied, and then all labels are
    /// refreshed.
    /// </summary>
    public void QualityButtonPressed()
    {
        //BODGE - stop multiple presses registering
        if (m_iQualityButtonBodge > 15)
        {
            m_iQualityButtonBodge = 0;

            EPerformanceLevel eNewRes = PerformanceManager.GetPerformanceLevel();
            if (eNewRes == EPerformanceLevel.Low)
                eNewRes = EPerformanceLevel.Medium;
           else if (eNewRes == EPerformanceLevel.Medium)
                eNewRes = EPerformanceLevel.High;
            else if (eNewRes == EPerformanceLevel.High)
                eNewRes = EPerformanceLevel.Higher;
            else if (eNewRes == EPerformanceLevel.Higher)
                eNewRes = EPerformanceLevel.Ultra;
            else if (eNewRes == EPerformanceLevel.Ultra)
                eNewRes = EPerformanceLevel.Low;

            PerformanceManager.SetPerformanceLevel(eNewRes);
            PerformanceManager.ApplyPerformanceSettings();
            
            WargearManager.GetInstance().Reinit();

            UpdateButtonText();
        }
    }
    public void ResolutionButtonPressed()
    {
        EUserResolutionLevels eCurResolution = PerformanceManager.GetOutputResolution();
        // Half wraps round to Full. Any other value moves to the enum value numbered one higher.
        EUserResolutionLevels eNewResolution = (eCurResolution == EUserResolutionLevels.Half) ? EUserResolutionLevels.Full : (eCurResolution + 1);

        PerformanceManager.SetOutputResolution(eNewResolution);
        PerformanceManager.ApplyPerformanceSettings();
        UpdateResolutionButton(eNewResolution);
    }

    public void ToggleBloom()
    {
        // Uses the same getter argument as UpdateBloomButton, so the toggle inverts exactly the
        // value the label shows.
        bool bBloomEnabled = PerformanceManager.BloomEnabled(false);
        PerformanceManager.SetBloomEnabled(!bBloomEnabled);
        UpdateBloomButton();
    }

    public void ToggleLUT()
    {
        bool bLUTEnabled = PerformanceManager.ColorGradingEnabled(false);
        PerformanceManager.SetColorGradingEnabled(!bLUTEnabled);
        UpdateLUTButton();
    }

    /// <summary>
    /// Flips the static ShowBackEndDebug flag. No label is updated and nothing is saved.
    /// </summary>
    public void ToggleDevText()
    {
        bool bShow = BackEndDebug.ShowBackEndDebug;
        BackEndDebug.ShowBackEndDebug = !bShow;
    }

    /// <summary>
    /// Starts the prologue from a fresh profile: it resets and saves data, selects mission 0 and
    /// challenge 0, begins the prologue and leaves the front end.
    /// </summary>
    public void PlayPrologue()
    {
        GameData.GetInstance().ResetToDefaults();
        GameData.GetInstance().RequestSaveGame();
        UIActions_Missions.GetInstance().SetCurrentMission(0);
        UIActions_Missions.GetInstance().SetSelectedChallengeIndex(0);
        GameData.GetInstance().BeginPrologue();
        FrontEnd.GetInstance().ExitFE();
    }

    private void UpdateQualityButton(EPerformanceLevel ePerf)
    {
        m_qualityButton.text = "Perf: " + ePerf.ToString();
    }

    private void UpdateResolutionButton(EUserResolutionLevels eRes)
    {
        m_resolutionButton.text = "Resolution: " + eRes.ToString() + "\n";
    }

    private void UpdateBloomButton()
    {
        m_bloomButton.text = "Allow Bloom: " + (PerformanceManager.BloomEnabled(false) ? "YES" : "NO");
    }

    private void UpdateLUTButton()
    {
        m_lutButton.text = "Allow Color LUT: " + (PerformanceManager.ColorGradingEnabled(false) ? "YES" : "NO");
    }

    /// <summary>
    /// The label reflects the debug flag stored in the advertising data, which ToggleAdvertsDebug
    /// saves.
    /// </summary>
    void UpdateAdDebugButton()
    {
        GameDataAdvertising adsData = GameData.GetInstance().GetAdvertisingData();

        m_toggleAdDebugText.text = "Adverts Debug: " + (adsData.IsDebug() ? "On" : "Off");
    }

    /// <summary>
    /// Shows the A/B testing debug log as text. It is read only on Enter.
    /// </summary>
    private void UpdateABText()
    {
        m_abTestOutput.text = ABTesting.GetInstance().DEBUG_GetLog();
    }

    /// <summary>
    /// Loads the fake medal state from the player data, makes the increment buttons interactable
    /// only when fake counts are on, and then writes the same values straight back. The patrol
    /// count is seeded from GetNumPatrolMedals, while the campaign count comes from
    /// GetFakeCampaignMedalCount.
    /// </summary>
    private void UpdateFakeMedal()
    {
        m_fakeMedalCounts = GameData.GetInstance().GetPlayerData().GetUseFakeMedalCount();
        m_fakeCampaignMedalCount = GameData.GetInstance().GetPlayerData().GetFakeCampaignMedalCount();
        m_fakePatrolMedalCount = GameData.GetInstance().GetPlayerData().GetNumPatrolMedals();
        m_incrFakeCampaignMedalBtn.SetInteractable(m_fakeMedalCounts);
        m_incrFakePatrolMedalBtn.SetInteractable(m_fakeMedalCounts);
        GameData.GetInstance().GetPlayerData().SetUseFakeMedalCounts(m_fakeMedalCounts, m_fakeCampaignMedalCount, m_fakePatrolMedalCount);
    }

    public void UnlockAllCustomisation()
    {
        GameData.GetInstance().GetUnlockDefs().UnlockAll();
    }

    /// <summary>
    /// Saves after relabelling so the flag persists; ResetGameData_NoInterventions sets this same
    /// flag.
    /// </summary>
    public void ToggleInterventions()
    {
        GameData.GetInstance().InterventionsDisabled = !GameData.GetInstance().InterventionsDisabled;
        UpdateInterventionsButton();
        GameData.GetInstance().RequestSaveGame();
    }
    private void UpdateInterventionsButton()
    {
        bool interventionsDisabled = GameData.GetInstance().InterventionsDisabled;
        m_interventionsButtonText.text = interventionsDisabled ? "Interventions: OFF" : "Interventions: ON";
    }
    
    public void ToggleHideHUD()
    {
        GameData.GetInstance().HideHUD = !GameData.GetInstance().HideHUD;
        UpdateHideHUDButton();
        GameData.GetInstance().RequestSaveGame();
    }
    private void UpdateHideHUDButton()
    {
        bool hideHUD = GameData.GetInstance().HideHUD;
        m_hideHUDButtonText.text = hideHUD ? "HUD: HIDDEN" : "HUD: ON";
    }

    public void ToggleMeleeDebug()
    {
        GameData.GetInstance().MeleeDebugTextEnabled = !GameData.GetInstance().MeleeDebugTextEnabled;
        UpdateMeleeDebugButton();
    }
    /// <summary>
    /// The local holds MeleeDebugTextEnabled, so true shows ON.
    /// </summary>
    private void UpdateMeleeDebugButton()
    {
        bool meleeDebugDisabled = GameData.GetInstance().MeleeDebugTextEnabled;
        m_meleeDebugButtonText.text = meleeDebugDisabled ? "Melee Debug Text: ON" : "Melee Debug Text: OFF";
    }

    public void TogglePatrolUnitDespawnAssert()
    {
        GameData.GetInstance().PatrolUnitDespawnAssertEnabled = !GameData.GetInstance().PatrolUnitDespawnAssertEnabled;
        UpdatePatrolUnitDespawnAssert();
    }
    private void UpdatePatrolUnitDespawnAssert()
    {
        bool patrolUnitDespawnAssert = GameData.GetInstance().PatrolUnitDespawnAssertEnabled;
        m_togglePatrolUnitDespawnDebugButtonText.text = patrolUnitDespawnAssert ? "Toggle Patrol Unit Despawn: ON" : "Toggle Patrol Unit Despawn: OFF";
    }

    public void ToggleShowFPS()
    {
        GameData.GetInstance().ShowFPS = !GameData.GetInstance().ShowFPS;
        UpdateShowFPSButton();
        GameData.GetInstance().RequestSaveGame();
    }
    /// <summary>
    /// Besides setting the label, this activates or deactivates the Debug_PerformanceCanvas object
    /// under the [Global] root to match ShowFPS.
    /// </summary>
    private void UpdateShowFPSButton()
    {
        bool showFPS = GameData.GetInstance().ShowFPS;
        m_showFPSButtonText.text = showFPS ? "Show FPS: ON" : "Show FPS: OFF";
        GameObject debugPerfCanvas = FindGlobalGameObjectByName("Debug_PerformanceCanvas");
        debugPerfCanvas.SetActive(showFPS);
    }
    
    public void ToggleFakeMissions()
    {
        GameData.GetInstance().FakeMissionsEnabled = !GameData.GetInstance().FakeMissionsEnabled;
        UpdateFakeMissionsButton();
        GameData.GetInstance().RequestSaveGame();
    }
    private void UpdateFakeMissionsButton()
    {
        bool fakeMissions = GameData.GetInstance().FakeMissionsEnabled;
        m_fakeMissionsButtonText.text = fakeMissions ? "FAKE MISSIONS (ON)" : "FAKE MISSIONS (OFF)";
    }

    /// <summary>
    /// Public so the count buttons can refresh it. It shows the static count; for example, two
    /// increases from the starting 1 give "Unlock 3 Missions".
    /// </summary>
    public void UpdateUnlockXMissionButton()
    {
        m_unlockXMissionsText.text = "Unlock " + m_unlockMissionCount + " Missions";
    }

    /// <summary>
    /// The state lives only in m_showingTouches. The Debug_MultiTouchDisplay object under [Global]
    /// is set active to match, and the label follows.
    /// </summary>
    public void ShowTouchesToggle()
    {
        GameObject debugToucher = FindGlobalGameObjectByName("Debug_MultiTouchDisplay");
        m_showingTouches = !m_showingTouches;
        debugToucher.SetActive(m_showingTouches);
        m_showTouchesButtonText.text = m_showingTouches ? "Show Touches: ON" : "Show Touches: OFF";
    }
    
    public void ShowGameplaySafeZoneToggle()
    {
        GameData.GetInstance().ShowGameplaySafezone = !GameData.GetInstance().ShowGameplaySafezone;
        UpdateGameplaySafeZoneButton();
        GameData.GetInstance().RequestSaveGame();
    }
    private void UpdateGameplaySafeZoneButton()
    {
        bool showGameplaySafezone = GameData.GetInstance().ShowGameplaySafezone;
        m_showGameplaySafezoneText.text = showGameplaySafezone ? "Show Gameplay Safezone In HUD: ON": "Show Gameplay Safezone In HUD: OFF";
    }

    public void RefreshSocialFriendList()
    {
        BackEnd.GetInstance().TestGetFriends();
    }

    public void OpenPatrolSeedTestDialogBtnPressed()
    {
        UIDialog_DEVSeededPatrolTest dialog = (UIDialog_DEVSeededPatrolTest)PTUIDialogManager.GetListedDialog("UIDialog_DEVSeededPatrolTest");
        UIActions.GetInstance().RequestDialog(dialog);
    }

    public void UnlockAllMissions()
    {
        GameDataUnlocking.UnlockAllMissions();
    }

    public void UnlockAllChallenges()
    {
        GameDataUnlocking.UnlockAllChallenges();
    }

    /// <summary>
    /// Unlocks the first m_unlockMissionCount missions in order and recomputes challenge unlocks.
    /// Back-end support is updated one second later through a coroutine.
    /// </summary>
    public void UnlockXAmountMissions()
    {
        GameDataUnlocking.UnlockMissionsInOrder(m_unlockMissionCount, true);
        GameDataUnlocking.UpdateChallengeUnlocking();
        StartCoroutine(DelayedUpdateBackEndSupported());
    }

    /// <summary>
    /// Waits one second of scaled time before calling UpdateBackEndSupported. It runs on this
    /// component, so it stops if the component's GameObject is deactivated or destroyed first.
    /// </summary>
    private IEnumerator DelayedUpdateBackEndSupported()
    {
        yield return new WaitForSeconds(1f);
        BackEnd.GetInstance().UpdateBackEndSupported(false, false);
    }

    /// <summary>
    /// Each change relabels the unlock button immediately.
    /// </summary>
    public void IncreaseUnlockMissionCount()
    {
        m_unlockMissionCount++;
        UpdateUnlockXMissionButton();
    }

    public void DecreaseUnlockMissionCount()
    {
        m_unlockMissionCount--;
        UpdateUnlockXMissionButton();
    }

    public void MarkTestEventCompleted()
    {
        BackEnd.GetInstance().MarkTestEventCompleted();
    }

    public void RequestGSForPendingRewards()
    {
        ServerRewardManager.GetInstance().RefreshServerRewards();
    }

    /// <summary>
    /// Inverts and saves the advertising debug flag, then relabels.
    /// </summary>
    public void ToggleAdvertsDebug()
    {
        GameDataAdvertising adsData = GameData.GetInstance().GetAdvertisingData();
        adsData.SetIsDebug( !adsData.IsDebug() );
        GameData.GetInstance().RequestSaveGame();

        UpdateAdDebugButton();
    }

    public void SetDefaultAds()
    {
        SetDebugAdProvider("Default");
    }

    public void SetSupersonicAds()
    {
        SetDebugAdProvider("Supersonic");
    }

    public void SetAppLovinAds()
    {
        SetDebugAdProvider("AppLovin");
    }
    public void SetChartboostAds()
    {
        SetDebugAdProvider("Chartboost");
    }

    public void SetUnityAdsAds()
    {
        SetDebugAdProvider("UnityAds");
    }
    public void SetAdColonyAds()
    {
        SetDebugAdProvider("AdColony");
    }
    public void SetVungleAds()
    {
        SetDebugAdProvider("Vungle");
    }
    public void SetNoAds()
    {
        SetDebugAdProvider("NoAds");
    }
    

    /// <summary>
    /// Shared by all the provider buttons. It stores the provider name in the advertising data and
    /// saves, then fills the serialized dialog definition with the default dialog and a message
    /// that a relaunch is needed, and requests that dialog.
    /// </summary>
    private void SetDebugAdProvider(string adProvider)
    {
        GameDataAdvertising adsData = GameData.GetInstance().GetAdvertisingData();
        adsData.SetDebugAdProvider(adProvider);
        GameData.GetInstance().RequestSaveGame();

        PTUIDefaultDialog dialog = PTUIDialogManager.GetDefaultDialog();
        m_debugAdvertsDialogDef.SetDialog(dialog);
        m_debugAdvertsDialogDef.SetExtendedMessage("In order to test different advert providers you need to relaunch the app. Press Continue to quit this app.");
        UIActions.GetInstance().RequestDialog(m_debugAdvertsDialogDef);
    }

    public void DisplayRewardedVideoAdvert()
    {
        PTAdvertisingRewardedVideo.DisplayVideoAdvert(null);
    }

    public void DisplayOfferwall()
    {
        PTAdvertisingOfferwall.DisplayOfferwall();
    }
    
    /// <summary>
    /// Looks the debug UI up in the scene on each press and does nothing if none exists.
    /// </summary>
    public void ToggleDailyRewardsDebugUI()
    {
        PTDailyRewardsDebugUI debugUI = GameObject.FindObjectOfType<PTDailyRewardsDebugUI>();
        if( debugUI == null )
            return;

        debugUI.ToggleVisible();
    }

    public void ExitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// Schedules a test notification 10 seconds from now, first cancelling one under the
    /// Test_Notification key. The fire time and the analytics fields go into its extra info. A
    /// dialog then reports the delay, built from the same secTimer so the two always agree.
    /// </summary>
    public void CreateLocalNotification()
    {
        int secTimer = 10;

        DateTime fireTime = DateTime.Now.AddSeconds(secTimer);
        
        Dictionary<string, string> additionalInfo = new Dictionary<string, string>();
        additionalInfo["Test_Notification"] = fireTime.ToString();
        PTAnalytics.GetInstance().AddAnalyticsToInfoDict(additionalInfo, "TestNotification");

        PTNotifications ptNotifications = PTNotifications.GetInstance();
        ptNotifications.CancelNotification("Test_Notification", fireTime.ToString());
        GameData.GetInstance().GetNotifications().CreateNotification("test", "TEST NOTIFICATION TITLE",
            "This is a test notification with a longer than average message. Will it display sensibly on Android this time? Will it be expandable, or limited to two lines, or still truncated to a single line???...",
            "test the thing", fireTime, additionalInfo, GameDataNotifications.SoftNotificationMessage.None);

        //Custom dialog to let the player know its all happening
        PTUIDefaultDialog dialog = PTUIDialogManager.GetDefaultDialog();
        m_localNotificationDialogDef.SetDialog(dialog);
        m_localNotificationDialogDef.SetExtendedMessage( string.Format( "Local notification will be shown in {0} secs.", secTimer.ToString() ) );
        UIActions.GetInstance().RequestDialog(m_localNotificationDialogDef);
    }

    /// <summary>
    /// Searches only below the root object named "[Global]", recursing through its children, and
    /// returns whatever SceneUtil finds.
    /// </summary>
    private GameObject FindGlobalGameObjectByName(string gameObjectName)
    {
        GameObject globalGO = GameObject.Find("[Global]");
        GameObject desiredObj = SceneUtil.FindChildGameObjectRecursive(globalGO, gameObjectName);
        return desiredObj;
    }
    
    /// <summary>
    /// Turning fake counts off zeroes both counts, so switching them back on starts from 0. The
    /// increment buttons are interactable only while fake counts are on.
    /// </summary>
    public void ToggleFakeMedalCounts()
    {
        m_fakeMedalCounts = !m_fakeMedalCounts;
        if (!m_fakeMedalCounts)
        {
            m_fakeCampaignMedalCount = 0;
            m_fakePatrolMedalCount = 0;
        }
        m_incrFakeCampaignMedalBtn.SetInteractable(m_fakeMedalCounts);
        m_incrFakePatrolMedalBtn.SetInteractable(m_fakeMedalCounts);
        GameData.GetInstance().GetPlayerData().SetUseFakeMedalCounts(m_fakeMedalCounts, m_fakeCampaignMedalCount, m_fakePatrolMedalCount);
    }

    /// <summary>
    /// Each press adds one and pushes all three values to the player data together.
    /// </summary>
    public void IncreaseFakeCampaignMedalCount()
    {
        ++m_fakeCampaignMedalCount;
        GameData.GetInstance().GetPlayerData().SetUseFakeMedalCounts(m_fakeMedalCounts, m_fakeCampaignMedalCount, m_fakePatrolMedalCount);
    }
    
    public void IncreaseFakePatrolMedalCount()
    {
        ++m_fakePatrolMedalCount;
        GameData.GetInstance().GetPlayerData().SetUseFakeMedalCounts(m_fakeMedalCounts, m_fakeCampaignMedalCount, m_fakePatrolMedalCount);
    }

}
