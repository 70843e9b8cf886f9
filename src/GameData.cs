/*
 * Holds the game's single shared data object: it builds chapters, levels, feature and item-subtype
 * unlock points, loading tips and patrol environments from XML, then applies the player's progress
 * from a key-value save store. The constructor runs in a fixed order: assign the singleton, create
 * default sub-objects and save handlers, parse the XML, resolve chapter level IDs to indices, and
 * finally load. Loading and saving both run the registered handlers in registration order, then
 * each level's Load or Save, then this class's own keys. The prologue and periodic challenges swap
 * in a temporary active knight until EndLoadoutSwapState restores the main one.
 */
using System.Xml;
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameData
{
    /// <summary>
    /// Name handed to a new PTCloudSaveKeyValueStore on every LoadGame, so all loads and saves in
    /// this class go to this one store.
    /// </summary>
    public const string c_filename = "savedata.dat";

    /// <summary>
    /// Written as "SaveVersion" on every save. On load, any stored value other than this one,
    /// including the -1 default used when the key is absent, makes OnLoadSuccess call ClearAll, so
    /// raising it discards all existing progress.
    /// </summary>
    private const int SAVEDATA_VERSION = 15;

    /// <summary>
    /// Sentinel meaning no periodic-challenge test seed is set; EndLoadoutSwapState puts the seed
    /// back to this value when a periodic challenge ends.
    /// </summary>
    public const int NO_PC_TEST_SEED = -1;

    /// <summary>
    /// Debug toggles saved under "Debug." keys. OnLoadSuccess reads them but then forces several
    /// back to false, so only some of them survive a reload.
    /// </summary>
    public bool AutoLoadoutEnabled;
    public bool WargearCheatButtonsEnabled;
    public bool InterventionsDisabled;
    public bool FakeMissionsEnabled;
    public bool MeleeDebugTextEnabled;
    public bool PatrolUnitDespawnAssertEnabled;
    /// <summary>
    /// HideHUD and ShowFPS are never written to or read from the save store, so they only last for
    /// the current run.
    /// </summary>
    public bool HideHUD;
    public bool ShowFPS;
    public bool ShowGameplaySafezone;
    /// <summary>
    /// Set by BeginPrologue and cleared only by EndLoadoutSwapState; while it is true, a second
    /// BeginPrologue call does nothing.
    /// </summary>
    private bool m_prologueActive;
    private bool m_periodicChallengeActive;
    /// <summary>
    /// Persisted under "HaveBeenInFrontEnd"; once SetBeenInFrontEnd sets it, nothing in this class
    /// clears it.
    /// </summary>
    private bool m_haveBeenInFrontEnd;
    /// <summary>
    /// Persisted under "Patrol.InitialPatrolSetupCount"; it only ever increases through
    /// IncreaseAmountOfInitialPatrolsSetup.
    /// </summary>
    private int m_initialPatrolSetupCount;
    /// <summary>
    /// True while the prologue or a periodic challenge has replaced the main knight;
    /// EndLoadoutSwapState only restores state when this is set.
    /// </summary>
    private bool m_loadoutSwapStateActive;
    /// <summary>
    /// Indexed by enum value and sized by NumOf. Each entry holds the index of the level that
    /// unlocks it. Entries with no Access node stay at the array default of 0, and an UnlockAt ID
    /// that matches no level stores -1, which IsAccessibleByLevel treats as locked.
    /// </summary>
    private int[] m_featureUnlocksAt;
    private int[] m_itemSubTypeUnlocksAt;
    /// <summary>
    /// One-shot flag: SetJustPlayedPatrol raises it and TestJustPlayedPatrol clears it on the first
    /// read.
    /// </summary>
    private bool m_justPlayedPatrol;

    /// <summary>
    /// Assigned at the very start of the constructor, so GetInstance calls made during construction
    /// return this partly built object instead of creating another.
    /// </summary>
    private static GameData s_instance = null;

    /// <summary>
    /// Holds only the non-patrol chapters. Index 0 is treated as the tutorial/prologue chapter:
    /// most suggestion methods start at 1, and GetNumAvailableCampaignMapChapters subtracts it.
    /// </summary>
    private List<GameDataChapter> m_chapters = new List<GameDataChapter>();
    /// <summary>
    /// The XML order of Level nodes fixes each level's index. That index is shared by chapter level
    /// indices, the unlock arrays, GetLevel and every suggestion method's return value.
    /// </summary>
    private List<GameDataLevel> m_levels = new List<GameDataLevel>();

    /// <summary>
    /// Filled in XML order, and each environment is given its position as its index, so GetIndex
    /// matches the list position used by GetPatrolEnvironment.
    /// </summary>
    private List<GameDataPatrolEnvironment> m_patrolEnvironments = new List<GameDataPatrolEnvironment>();

    private GameDataLevel m_selectedLevel;
    private GameDataChallenge m_selectedChallenge;

    /// <summary>
    /// Set to the last chapter whose IsPatrolChapter is true; any earlier patrol chapter is
    /// overwritten and dropped.
    /// </summary>
    private GameDataChapter m_patrolChapter;

    // Not serialised by the game data class
    private GameDataLevelling m_levellingData;
    private GameDataPlayer m_playerData;
    private GameDataStatTracker m_statTracker;
    private GameDataWargear m_wargearData;
    private GameDataCrafting m_craftingData;
    /// <summary>
    /// Set by BeginPeriodicChallenge or SetActivePeriodicChallenge; EndLoadoutSwapState does not
    /// clear it.
    /// </summary>
    private GameDataPeriodicChallengeBase m_activePeriodicChallenge;
    private PeriodicChallengeCollection m_periodicChallengeCollection;
    private GameDataConsumables m_consumablesData;
    private GameDataTutorials m_tutorialsData;
    private GameDataFailureTips m_failureTips;
    private GameDataNotifications m_notifications;
    private GameDataAdvertising m_advertisingData;
    private ScoreDefs m_scoreDefs;
    private UnlockDefs m_unlockDefs;

    private Inventory m_inventory;
    private ItemGenerator m_itemGenerator;
    /// <summary>
    /// m_mainKnightState is the player's own knight. m_activeKnightState points at it except
    /// between BeginPrologue or BeginPeriodicChallenge and EndLoadoutSwapState.
    /// </summary>
    private KnightState m_mainKnightState;
    private KnightState m_activeKnightState;

    private RewardSystem m_rewardSystem;
    private QuestSystem m_questSystem;

    private GameDataSettings m_settings;

    private List<GameDataLoadingTip> m_loadingTips = new List<GameDataLoadingTip>();

    /// <summary>
    /// Replaced with a new store on every LoadGame and null before the first one, which is why
    /// ShouldShowOneTimeToolTip checks it.
    /// </summary>
    private PTCloudSaveKeyValueStore m_saveData;
    private bool m_loadedOK = false;
    /// <summary>
    /// Set by LoadGame from its parameter and read by OnLoadSuccess to decide whether to wipe the
    /// store and reset quests.
    /// </summary>
    private bool m_resetGameData = false;

    /// <summary>
    /// Dirty flag: RequestSaveGame sets it, and SaveGameNow clears it at the end of a save.
    /// </summary>
    private bool m_bNeedsToSave = false;

    // This is used to notify the player that new features have been
    // since they last played (initial purchased/downloaded version),
    private bool m_displayNewFeatures = false;

    private int m_periodicChallengeTestSeed = NO_PC_TEST_SEED;

    /// <summary>
    /// Starts at a fixed early time, so the first NewVersionNotificationRequired check passes the
    /// time window. It is not persisted, so the throttle starts over on each launch.
    /// </summary>
    private System.DateTime m_lastNewVersionNotificationTime = new System.DateTime(2000, 01, 01);

    // The data for the IAP products
    private FreebladeIAPs m_FreebladeIAPs;

    /// <summary>
    /// Run in registration order against the store on every load and save. CreateDefault clears
    /// both lists, and RegisterSaveGameHandlers refuses nulls and duplicates.
    /// </summary>
    private List<System.Action<PTKeyValueStore>> m_loadHandlers = new List<System.Action<PTKeyValueStore>>();
    private List<System.Action<PTKeyValueStore>> m_saveHandlers = new List<System.Action<PTKeyValueStore>>();

    #region IAP

    /// <summary>
    /// Null until the constructor has loaded and initialised the IAP data.
    /// </summary>
    public FreebladeIAPs IAPCollection { get { return m_FreebladeIAPs; } }

    #endregion


    /// <summary>
    /// Construction order matters: CreateDefault must come before LoadXml, because LoadXml writes
    /// into the unlock arrays that CreateDefault allocates. SetUpChapters needs the parsed levels,
    /// and LoadGame runs last so every handler and level already exists when save data is applied.
    /// </summary>
    public GameData()
    {
        // Always finish assigning the singleton's instance first, so any newly created MonoBehaviour
        // scripts can refer back to this class safely.
        s_instance = this;

        GameText.Initialise();

        // Level data needed by the quests.
        PTXmlResourceContainer.Load("QuestsData");
        // QuestsData is initialised before CreateDefault, because CreateDefault builds the
        // QuestSystem.
        QuestsData.Init();
       
        CreateDefault();

        PTXmlResourceContainer.Load("CoreValues");
        // CoreValues is initialised before LoadXml and the loading of save data, and is used later
        // for scrap rates and the enemy level offset.
        CoreValues.Init();

        LoadXml();        
        SetUpChapters();

        PTXmlResourceContainer.Load("InterventionData");
        PTInterventionSystem.Init((InterventionData)PTXmlResources.Instance.Find("InterventionData"));

        PTXmlResourceContainer.Load("InappPurchases");
        m_FreebladeIAPs = (FreebladeIAPs)PTXmlResources.Instance.Find("InAppPurchases");
        m_FreebladeIAPs.Initialise();

        AchievementManager.GetInstance().Init();
        LeaderboardManager.GetInstance().Init();
        ABTesting.GetInstance().Init();

        PTXmlResourceContainer.Load("ScoreDefs");
        m_scoreDefs = (ScoreDefs)PTXmlResources.Instance.Find("ScoreDefs");

        PTXmlResourceContainer.Load("UnlockDefs");
        m_unlockDefs = (UnlockDefs)PTXmlResources.Instance.Find("UnlockDefs");

        PTXmlResourceContainer.Load("CodexData");

        PTXmlResourceContainer.Load("SupplyDropsData");
        SupplyDropsData.Init();

        PTXmlResourceContainer.Load("AdvertisingData");
        AdvertisingData.Init();

        // Logic that requires parts of save data to already exists, under the assumption that the local save data was loaded and now all handlers will have already done something.
        LoadGame();
    }

    /// <summary>
    /// Creates the object lazily on the first call. Because the constructor assigns s_instance
    /// first, nested GetInstance calls made during construction return the same instance.
    /// </summary>
    public static GameData GetInstance()
    {
        if (s_instance == null)
        {
            s_instance = new GameData();
        }
        return s_instance;
    }

    /// <summary>
    /// Lets callers check for the instance without triggering the full constructor.
    /// </summary>
    public static bool IsInitialised()
    {
        return (s_instance != null);
    }

    // Creates a default save game in case the player doesn't have a save yet
    void CreateDefault()
    {        
        // Clearing these lists lets ResetToDefaults rebuild everything without duplicate chapters,
        // levels, tips or handlers. The arrays and sub-objects below are replaced, not reset.
        m_chapters.Clear();
        m_levels.Clear();
        m_patrolEnvironments.Clear();
        m_loadingTips.Clear();
        m_loadHandlers.Clear();
        m_saveHandlers.Clear();


        // These two handler pairs are registered first, so they run before any later-registered
        // handler on both load and save.
        RegisterSaveGameHandlers(PTFacebookInterface.GetInstance().Load, PTFacebookInterface.GetInstance().Save);
        RegisterSaveGameHandlers(PTIAPs.GetInstance().Load, PTIAPs.GetInstance().Save);

        m_itemGenerator = new ItemGenerator();
        m_inventory = new Inventory();

        m_mainKnightState = new KnightState();
        // The active knight starts as the main knight; BeginPrologue and BeginPeriodicChallenge
        // replace it later.
        m_activeKnightState = m_mainKnightState;

        m_levellingData = new GameDataLevelling();
        m_playerData = new GameDataPlayer();
        m_wargearData = new GameDataWargear();
        m_statTracker = new GameDataStatTracker();
        m_craftingData = new GameDataCrafting();
        m_settings = new GameDataSettings();
        m_periodicChallengeCollection = new PeriodicChallengeCollection();
        m_consumablesData = new GameDataConsumables();
        m_tutorialsData = new GameDataTutorials();
        m_failureTips = new GameDataFailureTips();
        m_notifications = new GameDataNotifications();
        m_advertisingData = new GameDataAdvertising();
        m_rewardSystem = new RewardSystem();
        m_questSystem = new QuestSystem();

        // Allocated here rather than in LoadXml, so a feature or subtype with no Access node keeps
        // the value 0.
        m_featureUnlocksAt = new int[(int)FeatureAccess.NumOf];
        m_itemSubTypeUnlocksAt = new int[(int)ItemSubType.NumOf];

        Analytics.GetCastedInstance().RegisterSaveGameHandler();
    }

    /// <summary>
    /// Creates a new store each time, so anything set on the old store and not yet saved is
    /// dropped. OnLoadSuccess runs whether or not Load succeeded.
    /// </summary>
    public void LoadGame(bool resetGameData = false)
    {            
        m_saveData = new PTCloudSaveKeyValueStore(c_filename);
        m_loadedOK = m_saveData.Load();
        m_resetGameData = resetGameData;
        OnLoadSuccess();        
    }

    /// <summary>
    /// When switching to cloud data, the store's contents are applied again through OnLoadSuccess,
    /// and the front end is refreshed only if those singletons exist. The save happens in both
    /// cases, so the choice is written straight away.
    /// </summary>
    public void OnSetUseCloudData(bool useCloudData)
    {
        m_saveData.SetUseCloudData(useCloudData);

        if (useCloudData)
        {
            OnLoadSuccess();
            if (FrontEnd.GetInstance() != null)
            {
                PTUIScreenManager.ActivateScreen("Home");
                WargearManager.GetInstance().RefreshKnight();
            }
            if (BackEnd.GetInstance() != null)
            {
                BackEnd.GetInstance().UpdateBackEndSupported(false);
            }
        }

        SaveGameNow();
    }

    /// <summary>
    /// Applies the store to everything registered. The version check and optional wipe come before
    /// any handler runs, so handlers then read from an empty store and fall back to their defaults.
    /// </summary>
    void OnLoadSuccess()
    {
        int CurrentVersionInt = PTVersionNumber.GetCurrentVersionNumber().ToInt();
        int PreviousVersionInt = m_saveData.GetInt("FeaturesVersion", 0);

        // Example: stored 0 (no key, a fresh install) with current 120 gives no flag; stored 110
        // with current 120 sets m_displayNewFeatures.
        if (PreviousVersionInt < CurrentVersionInt && PreviousVersionInt != 0 /* No notifications for fresh installs or old version players when they next play, i.e. they already know about the content */)
        {
            m_displayNewFeatures = true;
        }

        // The -1 default means a store with no "SaveVersion" key is also wiped.
        int fileSaveVersion = m_saveData.GetInt("SaveVersion", -1);
        if (fileSaveVersion != SAVEDATA_VERSION)
        {
            m_saveData.ClearAll();
        }
        // This is a second wipe requested by ResetToDefaults; it also resets quests, which keep
        // state outside the store.
        if (m_resetGameData)
        {
            m_saveData.ClearAll();
            m_questSystem.ResetToInitialState();
        }
        
        // Handlers run before the levels load, in the order they were registered.
        foreach (var loadDelegate in m_loadHandlers)
            loadDelegate(m_saveData);

        m_initialPatrolSetupCount = m_saveData.GetInt("Patrol.InitialPatrolSetupCount", 0);

        foreach (GameDataLevel aLevel in m_levels)
        {
            aLevel.Load(m_saveData);
        }

        if (!m_loadedOK)
        {
            // Currently CreateDefault runs anyway first, so this is basically a NO-OP apart from some possible debug output.
        }

        // Each flag defaults to false when its key is missing.
        m_haveBeenInFrontEnd = m_saveData.GetBool("HaveBeenInFrontEnd", false);
        AutoLoadoutEnabled = m_saveData.GetBool("Debug.AutoLoadoutEnabled", false);
        WargearCheatButtonsEnabled = m_saveData.GetBool("Debug.WargearCheatButtonsEnabled", false);
        InterventionsDisabled = m_saveData.GetBool("Debug.InterventionsDisabled", false);
        FakeMissionsEnabled = m_saveData.GetBool("Debug.FakeMissionsEnabled", false);
        MeleeDebugTextEnabled = m_saveData.GetBool("Debug.MeleeDebugTextEnabled", false);
        PatrolUnitDespawnAssertEnabled = m_saveData.GetBool("Debug.PatrolUnitDespawnAssertEnabled", false);
        ShowGameplaySafezone = m_saveData.GetBool("Debug.ShowGameplaySafezone", false);
        BackEndDebug.ShowBackEndDebug = m_saveData.GetBool("Debug.ShowBackEndDebug", false);

        // The logic below forces these to be off - otherwise it is by default too easy to accidentally have them turned on and never notice
        AutoLoadoutEnabled = false;
        // MeleeDebugTextEnabled and PatrolUnitDespawnAssertEnabled are not forced off here, so
        // they are the only loaded debug toggles that keep their saved value.
        WargearCheatButtonsEnabled = false;
        InterventionsDisabled = false;
        FakeMissionsEnabled = false;
        BackEndDebug.ShowBackEndDebug = false;
        ShowGameplaySafezone = false;

        // Chapter 0 is unlocked on every load, so the first chapter is always reachable even on a
        // wiped save.
        GameDataUnlocking.UnlockChapter(0);
        // GetInstance() returns this same object here, because s_instance was assigned at the
        // start of the constructor.
        GetInstance().GetCraftingData().UnlockCurrentlySelectedPipeline();

        WargearDatabase.GetInstance().UpdateItemSubTypeUnlocking();
    }

    /// <summary>
    /// Only marks the data dirty; the actual write happens when something calls SaveGameIfRequired
    /// or SaveGameNow.
    /// </summary>
    public void RequestSaveGame()
    {
        m_bNeedsToSave = true;
    }

    /// <summary>
    /// Returns true only when a save was actually written, which also clears the dirty flag.
    /// </summary>
    public bool SaveGameIfRequired()
    {
        if (m_bNeedsToSave)
        {
            SaveGameNow();
            return true;
        }
        return false;
    }

    public void SaveGameNow()
    {
        float startTimeCheck = Time.realtimeSinceStartup;
        float currTime = 0.0f;

        MonoBehaviour.print("Saving game...");

        // The version keys are written before the handlers, so a handler that reads them during
        // the save sees the current values.
        m_saveData.SetGUIDIfUnset();
        m_saveData.SetSaveInfo(DateTime.Now, SystemInfo.deviceModel);
        m_saveData.SetInt("SaveVersion", SAVEDATA_VERSION);
        m_saveData.SetInt("FeaturesVersion", PTVersionNumber.GetCurrentVersionNumber().ToInt());

        // The save handlers run first, then every level, then this class's own keys; this mirrors
        // the order used by OnLoadSuccess.
        foreach (var saveDelegate in m_saveHandlers)
            saveDelegate(m_saveData);        

        // Record time taken to perform all of that:
        currTime = Time.realtimeSinceStartup - startTimeCheck;

        foreach (GameDataLevel aLevel in m_levels)
        {
            aLevel.Save(m_saveData);
        }

        // Record time taken to perform all of that:
        currTime = Time.realtimeSinceStartup - startTimeCheck;

        m_saveData.SetInt("Patrol.InitialPatrolSetupCount", m_initialPatrolSetupCount);
        m_saveData.SetBool("HaveBeenInFrontEnd", m_haveBeenInFrontEnd);
        m_saveData.SetBool("Debug.AutoLoadoutEnabled", AutoLoadoutEnabled);
        m_saveData.SetBool("Debug.WargearCheatButtonsEnabled", WargearCheatButtonsEnabled);
        m_saveData.SetBool("Debug.InterventionsDisabled", InterventionsDisabled);
        m_saveData.SetBool("Debug.FakeMissionsEnabled", FakeMissionsEnabled);
        m_saveData.SetBool("Debug.ShowBackEndDebug", BackEndDebug.ShowBackEndDebug);
        m_saveData.SetBool("Debug.MeleeDebugTextEnabled", MeleeDebugTextEnabled);
        m_saveData.SetBool("Debug.PatrolUnitDespawnAssertEnabled", PatrolUnitDespawnAssertEnabled);
        m_saveData.SetBool("Debug.ShowGameplaySafezone", ShowGameplaySafezone);

        // Record time taken to perform all of that:
        currTime = Time.realtimeSinceStartup - startTimeCheck;

        // The store is flushed to the cloud only once chapter 1 is unlocked (IsPrologueDone);
        // before that the save goes to the store without that flush.
        Boolean flushToCloudIfPossible = IsPrologueDone();

        m_saveData.Save(flushToCloudIfPossible);

        currTime = Time.realtimeSinceStartup - startTimeCheck;

        // Cleared only after the store's Save call, so any save request made while saving is
        // absorbed by this save.
        m_bNeedsToSave = false;
    }

    public int GetSaveVersion()
    {
        return SAVEDATA_VERSION;
    }

    /// <summary>
    /// The load and save handlers are checked on their own, so either may be null. Contains uses
    /// delegate equality (same target and method), so registering the same instance methods again
    /// has no effect.
    /// </summary>
    public void RegisterSaveGameHandlers(Action<PTKeyValueStore> loadHandler, Action<PTKeyValueStore> saveHandler)
    {
        if (loadHandler != null && !m_loadHandlers.Contains(loadHandler))
            m_loadHandlers.Add(loadHandler);

        if (saveHandler != null && !m_saveHandlers.Contains(saveHandler))
            m_saveHandlers.Add(saveHandler);
    }

    void LoadXml()
    {
        // Uses the locally cached copy of the "GameData" document if there is one, and the bundled
        // resource otherwise.
        XmlDocument dat = ServerFileLocalCacheManager.GetXMLDocumentFromLocalCacheIfExistsOrResourceIfNot("GameData");
        XmlNode rootNode = dat.SelectSingleNode("GameData");
        // With no root node, the lists stay empty and the unlock arrays stay all zeros.
        if (rootNode == null)
        {
            // Older deployments had no game level data as this is a new addition, so no work is done in this case...
            return;
        }

        XmlNodeList chapters = rootNode.SelectNodes("Chapter");
        foreach (XmlNode chapterNode in chapters)
        {
            GameDataChapter chapter = new GameDataChapter(chapterNode as XmlElement);
            // The patrol chapter is kept apart from m_chapters, so chapter indices and counts
            // cover campaign chapters only.
            if (chapter.IsPatrolChapter())
            {
                m_patrolChapter = chapter;
            }
            else
            {
                m_chapters.Add(chapter);
            }
            
        }


        XmlNodeList levels = rootNode.SelectNodes("Level");
        foreach (XmlNode levelNode in levels)
        {
            GameDataLevel level = new GameDataLevel(levelNode as XmlElement);
            m_levels.Add(level);
        }

        // Access nodes are parsed after all Level nodes because UnlockAt holds a level ID that is
        // resolved through m_levels. If a node has both attributes, Feature wins. Enum.Parse
        // throws on a name that matches no enum member.
        XmlNodeList accessList = rootNode.SelectNodes("Access");
        foreach (XmlNode accessNode in accessList)
        {
            XmlAttribute attr = accessNode.Attributes["Feature"];
            XmlAttribute attrS = accessNode.Attributes["ItemSubType"];
            if (attr != null)
            {
                FeatureAccess featureAccess = (FeatureAccess)Enum.Parse(typeof(FeatureAccess), attr.Value);
                XmlAttribute attrU = accessNode.Attributes["UnlockAt"];
                if (attrU != null)
                {
                    // GetLevelIndexByID gives -1 for an unknown level ID, which leaves this
                    // feature permanently locked.
                    m_featureUnlocksAt[(int)featureAccess] = GetLevelIndexByID(attrU.Value);
                }
            }
            else if (attrS != null)
            {
                ItemSubType itemSubType = (ItemSubType)Enum.Parse(typeof(ItemSubType), attrS.Value);
                XmlAttribute attrU = accessNode.Attributes["UnlockAt"];
                if (attrU != null)
                {
                    m_itemSubTypeUnlocksAt[(int)itemSubType] = GetLevelIndexByID(attrU.Value);
                }
            }
        }

        // Each LoadingTip node is expected to carry StringID and UnlockAt; the ForceTouchTip and
        // PencilTip sub-tips are optional and passed as null when absent.
        XmlNodeList loadingTips = rootNode.SelectNodes("LoadingTip");
        foreach (XmlNode loadingTipNode in loadingTips)
        {
            XmlAttribute stringIDAttr = loadingTipNode.Attributes["StringID"];
            XmlAttribute unlockAtAttr = loadingTipNode.Attributes["UnlockAt"];
            XmlAttribute subTipAttr = loadingTipNode.Attributes["SubTip"];
            XmlAttribute forceTouchSubTipAttr = loadingTipNode.Attributes["ForceTouchTip"];
            XmlAttribute pencilSubTipAttr = loadingTipNode.Attributes["PencilTip"];
            // Only the exact value "1" marks a sub-tip; sub-tips are left out of
            // GetRandomLoadingTip.
            bool isSubTip = subTipAttr != null && subTipAttr.Value.Equals("1");
            string pencilTipID = pencilSubTipAttr == null ? null : pencilSubTipAttr.Value;
            string forceTouchTipID = forceTouchSubTipAttr == null ? null : forceTouchSubTipAttr.Value;
            GameDataLoadingTip newTip = new GameDataLoadingTip(stringIDAttr.Value, unlockAtAttr.Value, isSubTip);
            newTip.SetSubTip(GameDataLoadingTip.SubTipEnum.ForceTouch, forceTouchTipID);
            newTip.SetSubTip(GameDataLoadingTip.SubTipEnum.Pencil, pencilTipID);
            m_loadingTips.Add(newTip);
        }

        XmlNodeList patrolEnvironments = rootNode.SelectNodes("PatrolEnvironment");
        int environmentIndex = 0;
        foreach (XmlNode patrolEnvironmentNode in patrolEnvironments)
        {
            // The index comes from the node's position, so the first PatrolEnvironment gets 0, the
            // next 1, and so on.
            GameDataPatrolEnvironment newEnv = new GameDataPatrolEnvironment(patrolEnvironmentNode as XmlElement, environmentIndex++);
            m_patrolEnvironments.Add(newEnv);
        }
    }

    /// <summary>
    /// Must run after LoadXml. The patrol chapter is wired last and the same way as the campaign
    /// chapters.
    /// </summary>
    void SetUpChapters()
    {
        for (int i = 0; i < m_chapters.Count; i++)
        {
            SetUpChapterLevels(m_chapters[i]);
        }

        SetUpChapterLevels(m_patrolChapter);
    }

    /// <summary>
    /// Resolves each of the chapter's level IDs to its m_levels index; an ID with no matching level
    /// is stored as -1.
    /// </summary>
    void SetUpChapterLevels(GameDataChapter chapter)
    {
        // Store the index numbers corresponding to each level in the chapter
        for (int l = 0; l < chapter.GetNumLevels(); l++)
        {
            // Get the level's ID
            string strID = chapter.GetLevelID(l);

            // Look up the level's index number
            int iIndex = GetLevelIndexByID(strID);

            // Store it in the chapter object
            chapter.SetLevelIndex(l, iIndex);
        }
    }

    public void SetSelectedLevel(GameDataLevel level)
    {
        m_selectedLevel = level;
    }

    /// <summary>
    /// Linear search that selects the first level with a matching ID; it returns false and leaves
    /// the selection unchanged when none matches.
    /// </summary>
    public bool SetSelectedLevelByID(string strID)
    {
        for (int i = 0; i < m_levels.Count; i++)
        {
            if (m_levels[i].GetID() == strID)
            {
                SetSelectedLevel(m_levels[i]);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Does nothing if the prologue is already active, so repeated calls cannot stack knight
    /// states.
    /// </summary>
    public void BeginPrologue()
    {
        if (!m_prologueActive)
        {
            m_prologueActive = true;
            m_loadoutSwapStateActive = true;

            // Force prologue level.
            m_selectedLevel = m_levels[GetLevelIndexByID("FD01")];
            // Both the level and its "Story" challenge are forced, whatever the player had
            // selected before.
            m_selectedChallenge = m_selectedLevel.GetChallenge("Story");

            // Stop quest points being added during the prologue.
            GetInstance().GetQuestSystem().SetActive(false);

            // A new KnightState is built so the main knight's equipment and colours stay
            // untouched; EndLoadoutSwapState switches back to the main knight.
            m_activeKnightState = new KnightState();
            m_activeKnightState.Level = 40;

            // The wargear manager receives the temporary knight before LoadDefaultInventory fills
            // it, and receives it again below once the livery is applied.
            WargearManager.GetInstance().SetKnightState(m_activeKnightState);

            m_inventory.LoadDefaultInventory("prologue", m_activeKnightState);

            // This has to be called after LoadDefaultInventory() as that sets the colours
            // based on the player's saved custom colours
            m_activeKnightState.ApplySpecialLivery("LP7");
               
            WargearManager.GetInstance().SetKnightState(m_activeKnightState);

            WargearManager.GetInstance().RefreshKnight();
        }
    }

    /// <summary>
    /// The active periodic challenge is replaced on every call, but the knight, level and challenge
    /// setup runs only if no periodic challenge is already active.
    /// </summary>
    public void BeginPeriodicChallenge(GameDataPeriodicChallengeBase selectedPeriodicChallenge)
    {
        SetActivePeriodicChallenge(selectedPeriodicChallenge);

        if (!m_periodicChallengeActive)
        {
            m_loadoutSwapStateActive = true;
            m_periodicChallengeActive = true;

            m_activeKnightState = selectedPeriodicChallenge.GetKnightState();

            WargearManager.GetInstance().SetKnightState(m_activeKnightState);            
            WargearManager.GetInstance().RefreshKnight();

            // Do mission overrides
            GameDataLevel periodicChallengeLevel = GetLevelByID("DC01");

            // Every periodic challenge reuses the level "DC01". Its environment, loading image,
            // description and post-FX are overridden from the challenge's environment scene, and
            // matching patrol environments supply the image and post-FX.
            string overrideEnvironment = selectedPeriodicChallenge.GetEnvironment();
            periodicChallengeLevel.OverrideEnvironment(overrideEnvironment, GetLoadingImgNameForPatrolEnv(overrideEnvironment), selectedPeriodicChallenge.GetFormattedEventDescription(), GetPostFXIDForPatrolEnv(overrideEnvironment));
            Global.SetNextScene(overrideEnvironment);

            SetSelectedLevel(periodicChallengeLevel);
            GameDataChallenge challenge = periodicChallengeLevel.GetChallenges()[0];
            // Example: challenge Level 5 with an EnemyLevelOffset of 2 gives 7, but 5 when the
            // player's knight is used. A result below 1 is raised to 1.
            if (selectedPeriodicChallenge.GetChallengeData().m_ChallengeKnight.UsePlayerKnight)
            {
                challenge.SetTemporaryEnemyLevel(Mathf.Max(1, selectedPeriodicChallenge.Level));
            }
            else
            {
                challenge.SetTemporaryEnemyLevel(Mathf.Max(1, selectedPeriodicChallenge.Level + CoreValues.Get().EnemyLevelOffset));
            }
            
            // The first challenge of the level is selected; RestoreEnemyLevel in
            // EndLoadoutSwapState undoes the temporary enemy level set above.
            SetSelectedChallenge(challenge);
            challenge.ClearNewlyUnlocked();
        }
    }

    /// <summary>
    /// Falls back to a fixed image name when no patrol environment has this scene.
    /// </summary>
    private string GetLoadingImgNameForPatrolEnv(string patrolEnvironment)
    {
        foreach (GameDataPatrolEnvironment env in m_patrolEnvironments)
        {
            if(env.GetEnvScene().Equals(patrolEnvironment))
            { 
                return env.GetLoadingImage();
            }
        }

        return "relicspur_loading";
    }

    /// <summary>
    /// Falls back to a fixed post-FX ID when no patrol environment has this scene.
    /// </summary>
    private string GetPostFXIDForPatrolEnv(string patrolEnvironment)
    {
        foreach (GameDataPatrolEnvironment env in m_patrolEnvironments)
        {
            if (env.GetEnvScene().Equals(patrolEnvironment))
            {
                return env.GetPostFXConfigID();
            }
        }

        return "RS_Patrol";
    }

    public void SetPeriodicChallengeTestSeed(int debugSeed)
    {
        m_periodicChallengeTestSeed = debugSeed;
    }

    public int GetPeriodicChallengeTestSeed()
    {
        return m_periodicChallengeTestSeed;
    }

    /// <summary>
    /// Re-enables quests and restores the main knight. The prologue branch is checked first, so a
    /// periodic challenge's enemy level and test seed are reset only when the prologue is not
    /// active.
    /// </summary>
    public void EndLoadoutSwapState(bool success)
    {
        if (m_loadoutSwapStateActive)
        {
            GetQuestSystem().SetActive(true);
            m_activeKnightState = m_mainKnightState;
            WargearManager.GetInstance().SetKnightState(m_activeKnightState);

            if (m_prologueActive)
            {
                m_prologueActive = false;
            }
            else if (m_periodicChallengeActive)
            {
                GetSelectedChallenge().RestoreEnemyLevel();
                m_periodicChallengeTestSeed = NO_PC_TEST_SEED;
                m_periodicChallengeActive = false;
            }

            m_loadoutSwapStateActive = false;
        }
    }

    public bool IsLoadoutSwapActive()
    {
        return m_loadoutSwapStateActive;
    }

    public bool IsPeriodicChallengeActive()
    {
        return m_periodicChallengeActive;
    }

    public bool IsPrologueActive()
    {
        return m_prologueActive;
    }

    /// <summary>
    /// The prologue counts as done once chapter 1 is unlocked; the animate output is ignored.
    /// </summary>
    public bool IsPrologueDone()
    {
        bool animate = false;

        return GameDataUnlocking.GetChapterUnlocked(1, ref animate);
    }

    public bool HaveBeenInFrontEnd()
    {
        return m_haveBeenInFrontEnd;
    }

    public void SetBeenInFrontEnd()
    {
        m_haveBeenInFrontEnd = true;
    }

    public void IncreaseAmountOfInitialPatrolsSetup()
    {
        m_initialPatrolSetupCount++;
    }

    public int GetAmountOfInitialPatrolsSetup()
    {
        return m_initialPatrolSetupCount;
    }

    /// <summary>
    /// Returns true only the first time it is asked for a given key, then marks the key as shown
    /// and requests a save. Example: key "Map" is stored as "OneTimeToolTip.Map". It returns false
    /// when no store exists yet.
    /// </summary>
    public bool ShouldShowOneTimeToolTip(string key)
    {
        if (m_saveData == null)
        {
            return false;
        }
        string SAVEKEY = "OneTimeToolTip." + key;
        Boolean value = m_saveData.GetBool(SAVEKEY, false);
        if (!value)
        {
            m_saveData.SetBool(SAVEKEY, true);
            RequestSaveGame();
            return true;
        }
        return false;
    }

    public void ForceEquipRecommendedItemsForCurrentChallenge(bool refreshPlayer = false)
    {
        int enemyLevel;
		// m_selectedChallenge must already be set, because both its entry conditions and its enemy
		// level drive the loadout.
		GameDataLevelEntryConditions entryConditions = m_selectedChallenge.GetEntryConditions();

		enemyLevel = m_selectedChallenge.GetEnemyLevel();
		
		// Bump up player level to match targetted mission 
        GameData.GetInstance().GetPlayerData().SetCurrentLevel(enemyLevel);

        // Slots are numbered from 1 to Weapon_Melee inclusive; value 0 is None.
        for (int i = 1; i <= (int)ItemSlot.Weapon_Melee; i++)
        {
            // Each slot from 1 up to Weapon_Melee gets a Superior item whose level matches the
            // enemy level.
            ItemSlot slot = (ItemSlot)i;
            int targetItemLevel = enemyLevel;
            ItemQuality targetItemQuality = ItemQuality.Superior;
            ItemSubType itemSubType = ItemSubType.None;		

            // For weapon slots, the listed subtype is the fallback passed to the entry conditions,
            // which may choose another; other slots keep None.
            if( slot == ItemSlot.Weapon_Gun )
                itemSubType = entryConditions.GetSubTypeForAutoLoadout(slot, ItemSubType.Stubber );
            else if( slot == ItemSlot.Weapon_Cannon )
                itemSubType = entryConditions.GetSubTypeForAutoLoadout(slot, ItemSubType.BattleCannon );
            else if( slot == ItemSlot.Weapon_Carapace )
                itemSubType = entryConditions.GetSubTypeForAutoLoadout(slot, ItemSubType.MissileLauncher );
            else if( slot == ItemSlot.Weapon_Melee )
                itemSubType = entryConditions.GetSubTypeForAutoLoadout(slot, ItemSubType.Chainsword );

            // A null result leaves whatever is already in the slot.
            InventoryItem item = m_itemGenerator.GenerateItem(slot, targetItemQuality, targetItemLevel, itemSubType, null);
            if (item != null)
            {
                GameData.GetInstance().GetInventory().ReplaceItem(slot, item);
            }

            if( slot == ItemSlot.Weapon_Carapace )
            {
                // When previewing missions in chapter 1 or higher, we don't want to use the newly generated carapace item
                // since it's comparatively weak. Instead use what's currently in the slot. Slightly dirty way of doing it
                // but it'll have to do unless fully generic solutions come along.
                GameDataLevel currentLevel = GetSelectedLevel();

                // Only levels of m_chapters[1] unequip the generated carapace weapon; every other
                // level keeps it.
                if( m_chapters[1].ContainsLevel(currentLevel.GetID()) )
                {
                    GameData.GetInstance().GetInventory().UnEquipItem(slot);
                }
            }

        }

        // The saved customisation is reapplied and the stats recalculated after all slots have
        // been replaced.
        m_wargearData.ReapplyCurrentCustomisation();
        GameData.GetInstance().GetPlayerData().RecalcStats();            
    }
	
	/// <summary>
	/// Example: gear score 50 with ScrapS 0.3 gives 15 soft currency. The product is truncated and
	/// then raised to at least 1. The currency type is returned through the ref parameter, and the
	/// item is removed after it is paid out.
	/// </summary>
	public int ScrapItemForCurrency(InventoryItem item, ref ECurrencyType currencyType)
    {
        int amount = 0;

        float gearScore = item.CalcGearScore();

        if (item.GeneratedHardCurrency())
        {
            currencyType = ECurrencyType.Hard;
            amount = (int)(gearScore * CoreValues.Get().ScrapH);
        }
        else
        {
            currencyType = ECurrencyType.Soft;
            amount = (int)(gearScore * CoreValues.Get().ScrapS);
        }

        amount = Math.Max(1, amount);
        GetPlayerData().AddCurrency(amount, currencyType);
        GetInventory().RemoveItem(item);

        return amount;
    }

    /// <summary>
    /// Repeats the constructor's build steps without reloading XML resources, resets achievements
    /// and interventions, then calls LoadGame(true) so the store is wiped and quests are reset.
    /// </summary>
    public void ResetToDefaults()
    {
        CreateDefault();
        LoadXml();
        SetUpChapters();

        AchievementManager.GetInstance().ResetAchievements();
        PTInterventionSystem.ResetToInitialState();

        // Ensure we create a fresh save
        LoadGame(true);
    }

    // Utility functions    
    public bool IsReviveAllowed()
    {
        // No revives during a periodic challenge; otherwise a revive needs a valid checkpoint.
        if ( GetInstance().IsPeriodicChallengeActive() )
        {
            return false;
        }

        return ScoreData.GetInstance().HasValidCheckpoint();
    }

    public bool AreLootDropsAllowed()
    {
        // The checks stop at the first refusal: feature lock, periodic challenge, then inventory
        // limit. Only after all three pass does the selected challenge decide.
        if (!GetInstance().IsFeatureUnlocked(FeatureAccess.LootDrops))
        {
            return false;
        }

        if ( GetInstance().IsPeriodicChallengeActive() )
        {
            return false;
        }

        // The check relies on LimitStatus ordering: UltraHard and every status declared after it
        // block drops.
        if(m_inventory.GetLimitStatus() >= Inventory.LimitStatus.UltraHard)
        {
            return false;
        }

        // Drops are allowed if the challenge allows them before the first checkpoint, or if a
        // revive would be allowed.
        return m_selectedChallenge.CanDropLootBeforeFirstCheckpoint() || IsReviveAllowed(); 
    }

    public GameDataPlayer GetPlayerData()
    {
        return m_playerData;
    }

    public GameDataWargear GetWargearData()
    {
        return m_wargearData;
    }

    public GameDataLevelling GetLevellingData()
    {
        return m_levellingData;
    }

    public ItemGenerator GetItemGenerator()
    {
        return m_itemGenerator;
    }

    public ScoreDefs GetScoreDefs()
    {
        return m_scoreDefs;
    }

    public UnlockDefs GetUnlockDefs()
    {
        return m_unlockDefs;
    }

    public GameDataStatTracker GetStatTracker()
    {
        return m_statTracker;
    }

    public GameDataSettings GetSettings()
    {
        return m_settings;
    }

    public GameDataCrafting GetCraftingData()
    {
        return m_craftingData;
    }

    public RewardSystem GetRewardSystem()
    {
        return m_rewardSystem;
    }

    public QuestSystem GetQuestSystem()
    {
        return m_questSystem;
    }

    public GameDataConsumables GetConsumables()
    {
        return m_consumablesData;
    }

    public GameDataTutorials GetTutorials()
    {
        return m_tutorialsData;
    }

    public GameDataFailureTips GetFailureTips()
    {
        return m_failureTips;
    }

    public GameDataNotifications GetNotifications()
    {
        return m_notifications;
    }

    public GameDataAdvertising GetAdvertisingData()
    {
        return m_advertisingData;
    }

    public bool GetDisplayNewFeatures()
    {
        return m_displayNewFeatures;
    }

    public void ClearDisplayNewFeatures()
    {
        m_displayNewFeatures = false;
    }

    /// <summary>
    /// Returns the current store, which LoadGame replaces; callers should not keep this reference
    /// across a reload.
    /// </summary>
    public PTCloudSaveKeyValueStore GetSaveData()
    {
        return m_saveData;
    }

    public KnightState GetMainKnightState()
    {
        return m_mainKnightState;
    }

    public KnightState GetActiveKnightState()
    {
        return m_activeKnightState;
    }

    /// <summary>
    /// Passing null restores the main knight. The wargear manager is updated only when
    /// refreshFEKnight is true.
    /// </summary>
    public void SetActiveKnightState(KnightState ks = null, bool refreshFEKnight = false)
    {
        if (ks == null)
        {
            m_activeKnightState = m_mainKnightState;
        }
        else
        {
            m_activeKnightState = ks;
        }

        if (refreshFEKnight)
        {
            WargearManager.GetInstance().SetKnightState(m_activeKnightState);
            WargearManager.GetInstance().RefreshKnight();
        }
    }

    public GameDataPeriodicChallengeBase GetActivePeriodicChallenge()
    {
        return m_activePeriodicChallenge;
    }

    public void SetActivePeriodicChallenge(GameDataPeriodicChallengeBase pc)
    {
        m_activePeriodicChallenge = pc;
    }

    public PeriodicChallengeCollection GetPeriodicChallengeCollection()
    {
        return m_periodicChallengeCollection;
    }

    /// <summary>
    /// Counts campaign chapters only; the patrol chapter is not in m_chapters.
    /// </summary>
    public int GetNumChapters()
    {
        return m_chapters.Count;
    }

    public GameDataChapter GetChapter(int iIdx)
    {
        return m_chapters[iIdx];
    }

    public GameDataChapter GetPatrols()
    {
        return m_patrolChapter;
    }

    public int GetNumLevels()
    {
        return m_levels.Count;
    }

    public GameDataLevel GetLevel(int iIdx)
    {
        return m_levels[iIdx];
    }

    public List<GameDataLevel> GetLevels()
    {
        return m_levels;
    }

    public GameDataLevel GetSelectedLevel()
    {
        return m_selectedLevel;
    }

    public GameDataChallenge GetSelectedChallenge()
    {
        return m_selectedChallenge;
    }

    public Inventory GetInventory()
    {
        return m_inventory;
    }

    public void SetSelectedChallenge(GameDataChallenge chal)
    {
        m_selectedChallenge = chal;
    }

    public int GetNumAvailableChapters()
    {
        int cnt = 0;
        for (int i = 0; i < m_chapters.Count; ++i)
        {
            if (m_chapters[i].IsAvailable())
            {
                ++cnt;
            }
        }
        return cnt;
    }

    public int GetNumAvailablePatrols()
    {
        // The patrol chapter counts as at most one chapter.
        return m_patrolChapter.IsAvailable() ? 1 : 0;
    }

    public int GetNumAvailableCampaignMapChapters()
    {
        // Our first chapter (0th) is not used - it is actually the tutorial/prologue chapter.
        int cnt = GetNumAvailableChapters() - 1;
        
        // Example: four available chapters including the tutorial plus an available patrol chapter
        // give 4 - 1 + 1 = 4.
        cnt += GetNumAvailablePatrols();

        return cnt;
    }

    // Returns -1 for invalid ID.
    public int GetLevelIndexByID(string strID)
    {
        // Linear scan that returns the first level with a matching ID, so a duplicated ID resolves
        // to the earliest level.
        for (int i = 0; i < m_levels.Count; i++)
        {
            if (m_levels[i].GetID() == strID)
            {
                return i;
            }
        }

        return -1;
    }

    public int GetChapterIndexByID(string strID)
    {
        // FindIndex returns -1 when no chapter matches, and the patrol chapter is never found
        // here.
        int i = m_chapters.FindIndex(x => x.GetID() == strID);
        return i;
    }

    // Note that the index returned is a chapter number and *not* the chapter's index in the allChapters list
    public int GetChapterFromLevel(int missionIndex)
    {
        // Example: with m_chapters[0..3] and the patrol chapter all available, campaign chapters
        // 1..3 map to numbers 0..2 and the patrol chapter to 4 - 1 = 3. Levels found only in
        // chapter 0 give -1.
        if (m_patrolChapter.ContainsLevel(missionIndex))
        {
            return GetNumAvailableCampaignMapChapters() - 1;
        }

        for (int i = 1; i < m_chapters.Count; i++)
        {
            if (m_chapters[i].ContainsLevel(missionIndex))
            {
                return i - 1;
            }
        }

        return -1;
    }

    public int GetChapterIndexFromLevel(int missionIndex)
    {
        // Unlike GetChapterFromLevel, this returns the raw m_chapters index, including 0, and -1
        // for patrol-only levels.
        for (int i = 0; i < m_chapters.Count; i++)
        {
            if (m_chapters[i].ContainsLevel(missionIndex))
            {
                return i;
            }
        }

        return -1;
    }

    // Returns null for invalid ID.
    public GameDataLevel GetLevelByID(string id)
    {
        // Goes through the index lookup, so the first matching level is returned.
        int idx = GetLevelIndexByID(id);
        if (idx >= 0)
        {
            return GetLevel(idx);
        }

        return null;
    }

    public int GetFeatureUnlockAt(FeatureAccess feature)
    {
        // Returns the raw level index, which is 0 when no Access node set it and -1 for an unknown
        // UnlockAt ID.
        return m_featureUnlocksAt[(int)feature];
    }

    public bool IsFeatureUnlocked(FeatureAccess feature)
    {
        return IsAccessibleByLevel(m_featureUnlocksAt[(int)feature]);
    }

    public int GetItemSubTypeUnlocked(ItemSubType subType)
    {
        return m_itemSubTypeUnlocksAt[(int)subType];
    }
    
    public bool IsItemSubTypeUnlocked(ItemSubType subType)
    {
        return IsAccessibleByLevel(m_itemSubTypeUnlocksAt[(int)subType]);
    }

    /// <summary>
    /// PowerFist and LightningCannon also need the player to have owned one before; other subtypes
    /// follow their level unlock alone.
    /// </summary>
    public bool IsItemSubTypeUnlockedForCrafting(ItemSubType subType)
    {
        if( subType == ItemSubType.PowerFist && !m_playerData.HasEverOwnedAPowerFist() )
        {
            return false;
        }
        else if( subType == ItemSubType.LightningCannon && !m_playerData.HasEverOwnedALightningCannon() )
        {
            return false;
        }
        else
        {
            return IsItemSubTypeUnlocked(subType);
        }
    }

    /// <summary>
    /// Member names must match the XML Feature attribute text for Enum.Parse. NumOf must stay last
    /// because it sizes m_featureUnlocksAt.
    /// </summary>
    public enum FeatureAccess
    {
        Customisation = 0,
        Wargear,
        BackOutOfMissionDetails,
        DetailedEquip,
        Crafting,
        FullCrafting,
        OtherWargearButtons,
        CraftingUpgrade,
        SupplyRun,
        Scrapping,
        Quests,
        DailyChallenge,
        Patrols,
        Codex,
        Consumables,
        IntegrityDegradation,
        News,
        SubMissionsSlot1,
        SubMissionsSlot2,
        SubMissionsSlot3,
        SubMissionsSlot4,
        Multiplayer,
        SpecialOfferPanel,
        Leaderboards,
        LootDrops,
        HomeFacebookButton,
        DailyRewards,        
        NumOf
    };
    
    private bool IsAccessibleByLevel(int levelIndex)
    {
        // A negative index (an unknown UnlockAt ID) is always locked; otherwise the level's unlock
        // state decides, and its animate output is dropped.
        bool enabled = false;
        if (levelIndex >= 0)
        {
            bool anim = false;
            enabled = GameDataUnlocking.GetLevelUnlocked(levelIndex, ref anim);
        }
        return enabled;
    }
    
    void UpdateLoadingTipUnlocks()
    {
        for (int i = 0; i < m_loadingTips.Count; ++i)
        {
            m_loadingTips[i].TryUnlock();
        }
    }

    // Helper functions for the loading screen
    public string GetRandomLoadingTip()
    {
        // Unlocks are rechecked on every call, so tips unlocked since the last loading screen can
        // be picked. Sub-tips are left out.
        UpdateLoadingTipUnlocks();
        List<GameDataLoadingTip> validTips = m_loadingTips.FindAll(x => x.IsUnlocked() && !x.m_isSubTip);
        // The int overload of Random.Range excludes its upper bound, so the index falls in
        // 0..Count-1.
        int randomTipIndex = UnityEngine.Random.Range(0, validTips.Count);
        return GameText.Get(validTips[randomTipIndex].GetTipStringID());
    }

    public string GetSubTipForOverride(GameDataLoadingTip.SubTipEnum subtip, string overrideTipID)
    {
        // Uses the first tip whose string ID matches; returns null when none matches.
        List<GameDataLoadingTip> matches = m_loadingTips.FindAll(x => x.GetTipStringID().Equals(overrideTipID));
        if (matches.Count == 0)
        {
            return null;
        }
        return matches[0].GetSubTip(subtip);
    }

    // Patrol Environment Getters
    public GameDataPatrolEnvironment GetPatrolEnvironment(int environmentIndex)
    {
        // Out-of-range indices are clamped: -3 becomes 0, and an index past the end becomes the
        // last environment.
        environmentIndex = Mathf.Clamp(environmentIndex, 0, m_patrolEnvironments.Count - 1);
        return m_patrolEnvironments[environmentIndex];
    }

    public int GetRandomUnusedPatrolEnvironment(bool playerHasAlreadyPlayedEnv)
    {
        // An environment always has to be unused. If the player has already played an environment,
        // it must also have a cleared objective according to CompletedObjectiveInEnv.
        List<GameDataPatrolEnvironment> validEnvs = m_patrolEnvironments.FindAll(
        x =>
        (!playerHasAlreadyPlayedEnv && !x.GetUsed())
        || (playerHasAlreadyPlayedEnv && CompletedObjectiveInEnv(x.GetEnvID()) && !x.GetUsed())
        );

        int randomTipIndex = UnityEngine.Random.Range(0, validEnvs.Count);
        // Returns the environment's stored index, not its position in the filtered list.
        return validEnvs[randomTipIndex].GetIndex();
    }

    bool CompletedObjectiveInEnv(string envID)
    {
        bool result = false;
        
        // Each environment ID is tied to one level whose cleared challenges count as its
        // objective; "DM" uses "HH11". Any other ID gives false.
        switch (envID)
        {
            case "RS":
                result = GetLevelByID("RS01").IsAnyChallengeCleared();
                break;
            case "HB":
                result = GetLevelByID("HB01").IsAnyChallengeCleared();
                break;
            case "HH":
                result = GetLevelByID("HH01").IsAnyChallengeCleared();
                break;
            case "DM":
                result = GetLevelByID("HH11").IsAnyChallengeCleared();
                break;
        }

        return result;
    }

    public int GetPatrolEnvironmentFromEnvID(string envID)
    {
        foreach (GameDataPatrolEnvironment patrolEnv in m_patrolEnvironments)
        {
            if (patrolEnv.GetEnvID() == envID)
            {
                return patrolEnv.GetIndex();
            }
        }

        // An unknown envID gives 0, which is the first environment's index.
        return 0;
    }

    public void SetJustPlayedPatrol()
    {
        m_justPlayedPatrol = true;
    }
    
    /// <summary>
    /// Test-and-clear: only the first call after SetJustPlayedPatrol returns true.
    /// </summary>
    public bool TestJustPlayedPatrol()
    {
        if(m_justPlayedPatrol)
        {
            m_justPlayedPatrol = false;
            return true;
        }

        return false;
    }

    public void DoPatrolSoftNotificationIfNeeded()
    {
        // After a patrol, if no patrol is unlocked and recharged, a Patrol soft notification is
        // requested.
        if (TestJustPlayedPatrol())
        {
            int numPatrolsAvailable = 0;
            GameDataChapter patrols = GetPatrols();
            int numLevels = patrols.GetNumLevels();
            for (int levelId = 0; levelId < numLevels; ++levelId)
            {
                GameDataLevel missionListLevel = GetLevel(patrols.GetLevelIndex(levelId));
                // Levels whose first challenge is not a GameDataPatrol give null and are not
                // counted.
                GameDataPatrol missionListChallenge = missionListLevel.GetChallenge(0) as GameDataPatrol;
                if (missionListChallenge != null && missionListChallenge.GetUnlocked() && missionListChallenge.HasRecharged())
                {
                    numPatrolsAvailable++;
                }
            }

            if(numPatrolsAvailable == 0)
            {
                GetNotifications().DoSoftNotificationRequest(GameDataNotifications.SoftNotificationMessage.Patrol);
            }
        }
    }

    public bool NewVersionNotificationRequired()
    {
        PTVersionNumber latestAvailableVersionAccordingToServerSettings = ServerSettingsInterface.GetInstance().GetVersionNumber("LatestVersion", new PTVersionNumber(0, 0, 0, 0, false));
        // Both conditions are required: a newer server version and more than 4 hours since
        // NewVersionNotificationDone. Example: last done at 10:00 means true only after 14:00 UTC.
        if(latestAvailableVersionAccordingToServerSettings > PTVersionNumber.GetCurrentVersionNumber() &&
            PTAntiCheatTime.GetDeviceDateTimeUTC() > m_lastNewVersionNotificationTime + new System.TimeSpan(4, 0, 0))
        {
            return true;
        }

        return false;
    }

    public void NewVersionNotificationDone()
    {
        m_lastNewVersionNotificationTime = PTAntiCheatTime.GetDeviceDateTimeUTC();
    }

    public bool AnyObjectiveUnlocked()
    {
        for (int i = 0; i < m_levels.Count; i++)
        {
            // Starts at challenge 1, so each level's first challenge is never counted as an
            // objective.
            for (int j = 1; j < m_levels[i].GetChallenges().Count; j++)
            {
                if (m_levels[i].GetChallenge(j).GetUnlocked())
                {
                    return true;
                }
            }
        }

        return false;
    }

    // Returns -1 if nothing suitable found
    public int SuggestMission(bool includePatrols, bool includeChapters)
    {
        // Uses no enemy-type filters.
        return SuggestMission(includePatrols, includeChapters, false, false, false, false);
    }

    /// <summary>
    /// An available patrol is returned before any chapter mission. Each include flag here is a
    /// filter that requires the level to have that trait, not an extra source of missions.
    /// </summary>
    public int SuggestMission(bool includePatrols, bool includeChapters, bool includeOrks, bool includeChaos, bool includeVehicles, bool includeMeleeEnemies)
    {
        int result = -1;

        if (includePatrols)
        {
            result = SuggestPatrolMission();
            if (result != -1)
            {
                return result;
            }
        }

        if (includeChapters)
        {
            // Get an unlocked mission with the lowest star count
            int lowestStars = Int32.MaxValue;
            // Among unlocked levels that pass the filters, the one with the fewest current stars
            // wins. The comparison is strict, so ties keep the earliest level in chapter order.
            for (int i = 1; i < m_chapters.Count; i++) // Start at 1 to skip over Tutorial mission
            {
                GameDataChapter aChap = m_chapters[i];
                if (!aChap.IsAvailable())
                {
                    continue;
                }

                for (int l = 0; l < aChap.GetNumLevels(); l++)
                {
                    int iMissionIndex = aChap.GetLevelIndex(l);

                    GameDataLevel aLevel = GameData.GetInstance().GetLevel(iMissionIndex);
                    if (aLevel != null)
                    {
                        if (!aLevel.GetUnlocked())
                        {
                            continue;
                        }

                        // Check the level has enough stars to go before unlock
                        int currentStars = aLevel.GetCurrentStars();

                        if (includeOrks && !aLevel.GetIsOrks())
                        {
                            continue;
                        }

                        if (includeChaos && !aLevel.GetIsChaos())
                        {
                            continue;
                        }

                        if (includeVehicles && !aLevel.GetIsVehicles())
                        {
                            continue;
                        }

                        if (includeMeleeEnemies && !aLevel.GetIsMeleeEnemies())
                        {
                            continue;
                        }

                        if (currentStars < lowestStars)
                        {
                            lowestStars = currentStars;
                            result = iMissionIndex;
                        }
                    }
                }
            }
        }

        return result;
    }
	
	/// <summary>
	/// maxStars 0 means no cap. Otherwise levels with stars at or above it are skipped; example:
	/// maxStars 3 keeps only levels with 0 to 2 stars.
	/// </summary>
	public GameDataLevel SuggestChapterMission(int maxStars = 0)
    {
        GameDataLevel result = null;

        // Get an unlocked mission with the lowest star count
        int lowestStars = Int32.MaxValue;
        for (int i = 1; i < m_chapters.Count; i++) // Start at 1 to skip over Tutorial mission
        {
            GameDataChapter aChap = m_chapters[i];
            if (!aChap.IsAvailable())
            {
                continue;
            }

            for (int l = 0; l < aChap.GetNumLevels(); l++)
            {
                int iMissionIndex = aChap.GetLevelIndex(l);

                GameDataLevel aLevel = GameData.GetInstance().GetLevel(iMissionIndex);
                if (aLevel != null)
                {
                    if (!aLevel.GetUnlocked() || ((aLevel.GetCurrentStars() >= maxStars) && (maxStars != 0)))
                    {
                        continue;
                    }

                    // Check the level has enough stars to go before unlock
                    int currentStars = aLevel.GetCurrentStars();

                    // Strict comparison, so among equal star counts the first level found is
                    // returned.
                    if (currentStars < lowestStars)
                    {
                        lowestStars = currentStars;
                        result = aLevel;
                    }
                }
            }
        }

        return result;
    }

    // Returns -1 if nothing suitable found
    public int SuggestPatrolMission()
    {
        // Returns the first patrol level, in chapter order, whose patrol challenge is unlocked and
        // recharged; returns -1 when the Patrols feature is locked.
        if (GetInstance().IsFeatureUnlocked(FeatureAccess.Patrols))
        {
            GameDataChapter patrols = GetInstance().GetPatrols();
            for (int l = 0; l < patrols.GetNumLevels(); l++)
            {
                int iMissionIndex = patrols.GetLevelIndex(l);
                GameDataLevel missionListLevel = GetInstance().GetLevel(iMissionIndex);
                GameDataPatrol missionListChallenge = missionListLevel.GetChallenge(0) as GameDataPatrol;
                if (missionListChallenge != null && missionListChallenge.GetUnlocked() && missionListChallenge.HasRecharged())
                {
                    return iMissionIndex;
                }
            }
        }
        return -1;
    }

    // Returns level index.
    public int SuggestUnplayedMissionIndex()
    {
        // Starts at chapter 0, so tutorial levels are included. It judges a level by the best
        // stars of its first challenge, whereas SuggestUnplayedMission starts at 1 and uses the
        // level's current stars.
        for (int i = 0; i < m_chapters.Count; i++)
        {
            GameDataChapter aChap = m_chapters[i];
            if (!aChap.IsAvailable())
            {
                continue;
            }

            for (int l = 0; l < aChap.GetNumLevels(); l++)
            {
                int iMissionIndex = aChap.GetLevelIndex(l);
                GameDataLevel aLevel = GameData.GetInstance().GetLevel(iMissionIndex);
                if (aLevel != null)
                {
                    if (!aLevel.GetUnlocked())
                    {
                        continue;
                    }

                    int currentStars = aLevel.GetChallenge(0).GetBestStars();
                    if (currentStars == 0)
                    {
                        return iMissionIndex;
                    }
                }
            }

        }
        return -1;
    }

    // Returns GameDataLevel 
    public GameDataLevel SuggestUnplayedMission()
    {
        // Returns the first unlocked level outside chapter 0 that has zero current stars, or null.
        for (int i = 1; i < m_chapters.Count; i++)
        {
            GameDataChapter aChap = m_chapters[i];
            if (!aChap.IsAvailable())
            {
                continue;
            }

            for (int l = 0; l < aChap.GetNumLevels(); l++)
            {
                int iMissionIndex = aChap.GetLevelIndex(l);
                GameDataLevel aLevel = GameData.GetInstance().GetLevel(iMissionIndex);
                if (aLevel != null)
                {
                    if (!aLevel.GetUnlocked())
                    {
                        continue;
                    }

                    int currentStars = aLevel.GetCurrentStars();
                    if (currentStars == 0)
                    {
                        return aLevel;
                    }
                }
            }

        }
        return null;
    }
    
    // Returns level index
    public int SuggestMissionWithPreferredItem(ItemSubType itemSubtype)
    {
        // Both values start at Int32.MaxValue, so the first unlocked level always becomes the
        // candidate.
        int index = -1;
        int lowestStars = Int32.MaxValue;
        int lowestGs = Int32.MaxValue;
        for (int i = 1; i < m_chapters.Count; i++) // Start at 1 to skip over Tutorial mission
        {
            GameDataChapter aChap = m_chapters[i];
            if (!aChap.IsAvailable())
            {
                continue;
            }

            for (int l = 0; l < aChap.GetNumLevels(); l++)
            {
                int iMissionIndex = aChap.GetLevelIndex(l);

                GameDataLevel aLevel = GameData.GetInstance().GetLevel(iMissionIndex);
                if (aLevel != null)
                {
                    if (!aLevel.GetUnlocked())
                    {
                        continue;
                    }

                    // Check the level has enough stars to go before unlock
                    int currentStars = aLevel.GetChallenge(0).GetBestStars();

                    GameDataLevelEntryConditions levelConds = aLevel.GetChallenge(0).GetEntryConditions();
                    int recommendedItemScore = 0;

                    if (levelConds != null)
                    {
                        ItemSlotCondition cond = levelConds.GetSubTypeCondition(itemSubtype);

                        if (cond != null)
                        {
                            recommendedItemScore = cond.m_gearScore;
                        }                        
                    }
                    
                    // A level replaces the candidate only if it has both fewer stars and a lower
                    // recommended gear score. Example: a candidate with 2 stars and score 40 is
                    // replaced by 1 star and score 30, but not by 1 star and score 50.
                    if (currentStars < lowestStars && recommendedItemScore < lowestGs)
                    {
                        lowestStars = currentStars;
                        lowestGs = recommendedItemScore;
                        index = iMissionIndex;
                    }
                }
            }

        }

        return index;
    }

    // Returns level index.
    public int SuggestUnplayedObjective()
    {
        // Find first unlocked unplayed objective in all missions
        for (int i = 0; i < m_chapters.Count; i++)
        {
            // Scans from chapter 0 and returns the level index of the first unlocked challenge,
            // including each level's first one, that has zero best stars.
            GameDataChapter aChap = m_chapters[i];
            if (!aChap.IsAvailable())
            {
                continue;
            }

            for (int l = 0; l < aChap.GetNumLevels(); l++)
            {
                int iMissionIndex = aChap.GetLevelIndex(l);

                GameDataLevel aLevel = GameData.GetInstance().GetLevel(iMissionIndex);
                if (aLevel != null)
                {
                    if (!aLevel.GetUnlocked())
                    {
                        continue;
                    }

                    // Loop though challenges 
                    for (int c = 0; c < aLevel.GetChallenges().Count; c++)
                    {
                        // Only unlocked challenges are considered, so a level is returned only for
                        // one of its playable challenges.
                        GameDataChallenge aChal = aLevel.GetChallenge(c);
                        if (aChal.GetUnlocked())
                        {
                            int currentStars = aChal.GetBestStars();
                            if (currentStars == 0)
                            {
                                return iMissionIndex;
                            }
                        }
                    }
                }
            }
        }

        return -1;
    }
}
