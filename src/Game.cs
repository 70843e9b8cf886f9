/*
 * Drives one gameplay session as a singleton MonoBehaviour state machine. Awake prepares global
 * data, pools and an optional additive gameplay scene load. Update then holds in Init until that
 * load, the global scene, the HUD screen and patrol loading are all ready, and calls LateInit to
 * spawn the player, pick the start spline and decide whether a pre-mission screen runs. From
 * Active the session moves to Paused or Results on input or level end; UI screens report the
 * player's choice through ExitUI, and the Paused and Results updates act on it once screens and
 * fades finish. Static flags outlive the scene reload used for restarts, so a restart or revive
 * chosen on one run changes how the next run sets up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;

/// <summary>
/// Awake stores this component in s_Instance and OnDestroy clears it, so GetInstance returns null
/// before Awake and after destruction.
/// </summary>
public class Game : MonoBehaviour
{
    private static TalroLor s_Log = TalroLor.Create("Gameplay");

    public string m_LevelIdForTesting = string.Empty;       // To ensure Game can spawn with specified level when the game is running without FE (to allow testing directly from level scene)
    /// <summary>
    /// Used only in the no-FE path of Awake, where it is looked up on the level chosen by
    /// m_LevelIdForTesting.
    /// </summary>
    public string m_ChallengeIdForTesting = string.Empty;
    public int m_StartSplinePoint = 1;              // to start patrol mode at spline waypoint other than first
    /// <summary>
    /// Update switches on this every frame. Init runs until LateInit, Active runs the level, and
    /// PreMission, PreMissionTutorial, Paused and Results each have their own update that waits on
    /// input, UI or a fade.
    /// </summary>
    public enum EState
    {
        Init,
        PreMission,
        PreMissionTutorial,
        Active,
        Paused,
        Results,
        Exiting
    }

    public CameraManager m_CamMgr;

    /// <summary>
    /// Counts ready frames, not all frames: Update decrements it only once every load condition
    /// holds. With 1, the first ready frame drops it to 0 and the second ready frame calls
    /// LateInit.
    /// </summary>
    private int m_iInitDelay = 1; // give 2 frames at level start to ensure Plane is up to date, otherwise there might be Plane damages applied on level load

    private EState m_eState;
    private EExitUIType m_eExitUIType;
    private Player m_Player;
    private LevelManager m_LevelMgr;
    private HUD m_HUD;
    private TutorialHUD m_TutorialHUD;
    /// <summary>
    /// Frames left in Active before the loading screen is dismissed or the fade-in starts; set to 6
    /// on the frame LateInit runs.
    /// </summary>
    private int m_iScreenFadeDelay;
    private bool m_bRestartedFromCheckpoint;
    private bool m_bRunningWithoutFE;
    private PatrolManager m_PatrolManager;
    /// <summary>
    /// Set in LateInit and cleared on the fade-in frame that hands over to EnterPreMission.
    /// </summary>
    private bool m_triggerPreMissionScreen;
    private bool m_bSkipPreMissionFadeIn;
    private AsyncOperation m_asyncGameplayLoad;
    private bool m_preMissionPencilReminderVisible;
    private bool m_preMissionTouchReminderVisible;
    /// <summary>
    /// MaxValue keeps the elapsed-time test negative, so no reminder can be dismissed until one is
    /// shown and stamps the real time.
    /// </summary>
    private float m_preMissionTutDisplayTime = float.MaxValue;
    /// <summary>
    /// Measured in real seconds, because Time.timeScale is 0 while the reminders show.
    /// </summary>
    private float m_preMissionTutMinDisplay = 2f;
    /// <summary>
    /// Saved by EnterPaused and restored on resume, so a pause returns gameplay to whatever scale
    /// it had.
    /// </summary>
    private float m_timeScaleBeforePause = 1f;
    private PTAudioBank m_audioBankVO;
    /// <summary>
    /// Aborted in LateInit and in ExitUI on restart, revive or exit to the front end.
    /// </summary>
    private PTTutorial m_activeTutorial;

    private static Game s_Instance = null;
    /// <summary>
    /// Statics survive the scene reload used for restarts. UpdateResults sets this on Revive when a
    /// checkpoint exists, and Awake consumes and clears it.
    /// </summary>
    private static bool s_bRestartingFromCheckpoint = false;
    /// <summary>
    /// Set on Restart or Revive just before the reload. LateInit reads it to skip the pre-mission
    /// screen or its fade-in, then clears it.
    /// </summary>
    private static bool s_bRestartedMission = false;

    private int m_globalOutOfAmmoCounter; // total num times OnWeaponOutOfAmmo has been called through entire fight

    public static Game GetInstance()
    {
        return s_Instance;
    }

    private void Awake()
    {
        Global.SetInGame(true);
        PTAudio.MuteSoundEffects(true); // never play sfx before screen is visible
        PerformanceManager.Init();
        // The loading screen can be absent, so it is checked for null before its audio listener is
        // turned off.
        if (LoadingScreen.GetInstance() != null)
        {
            LoadingScreen.GetInstance().DisableAudioListener();
        }

        GameData gdata = GameData.GetInstance();
        if (gdata.GetSelectedLevel() == null)
        {
            // Game is running without FE screen, prep level for testing from game scene directly
            gdata.SetSelectedLevelByID(m_LevelIdForTesting);
            // The test level ID must match a level, because the selected level is dereferenced
            // right after it is set.
            gdata.SetSelectedChallenge(gdata.GetSelectedLevel().GetChallenge(m_ChallengeIdForTesting));
            m_bRunningWithoutFE = true;

            BackEnd.Init_NoFE();    // Some scenes rely on BackEnd being init'ed (like PTGlowMaterials)
        }
            
        if (!s_bRestartingFromCheckpoint)
        {
            // when restarting from checkpoint, consumables remain equipped
            gdata.GetConsumables().DisableAllConsumables();
        }    

        // Read here and used only for the gameplay scene name below.
        GameDataChallenge challenge = gdata.GetSelectedChallenge();

	    Global.Init();      // must be first thing that happens before anything that uses PTPoolManager or Prefabs (multiple scenes call this with the same effect)
        PTUIScreenManager.LoadScreenGroups(2, /*async*/ false);

	    m_PatrolManager = GameObject.FindObjectOfType<PatrolManager>();
	    if (m_PatrolManager != null) 
            m_PatrolManager.Init();

        // Load gameplay objects from current level
        m_asyncGameplayLoad = null;
        // A GameplayRoot already in the hierarchy means gameplay is present. Otherwise the
        // challenge's gameplay scene loads additively, and Update's Init state waits on this
        // operation.
        GameplayRoot root = GameObject.FindObjectOfType<GameplayRoot>();
        if (root == null) // when Level is loaded from test scene, gameplay is under "all" so no need to load it manually here
        {
            string gameplaySceneName = challenge.GetFullGameplaySceneName();
            // An empty scene name leaves m_asyncGameplayLoad null, so Init does not wait on any
            // load.
            if( !String.IsNullOrEmpty(gameplaySceneName) )
                m_asyncGameplayLoad = Application.LoadLevelAdditiveAsync( gameplaySceneName );
        }

	    s_Instance = this;

	    PTPoolManager.Init();

        // ScoreData is told first whether this is a checkpoint restart. The static is then copied
        // into a member and cleared, so it applies to this run only.
        ScoreData.GetInstance().OnLevelStarted(s_bRestartingFromCheckpoint);
        m_bRestartedFromCheckpoint = s_bRestartingFromCheckpoint;
        s_bRestartingFromCheckpoint = false;

        Analytics analytics = Analytics.GetCastedInstance();

        analytics.GetStatsTracker().OnLevelStarted();
        analytics.RecordEvent_MissionStarted();

        m_globalOutOfAmmoCounter = 0;
    }

    /// <summary>
    /// Runs once from Update when loading is done. The order is: post FX and pools, optional auto
    /// loadout, player spawn, one level-specific voice bank, HUD setup, start spline choice,
    /// LevelManager creation, then the pre-mission decision. The player must exist before the
    /// spline is set and before LevelManager receives it.
    /// </summary>
    private void LateInit()
    {
        m_CamMgr.InitPostFX();      // force PostFX on in case user changed device setting last gameplay, otherwise it will pop on mid-gameplay

        GlobalPrefabs.InitPools();

        // HACK: trying to improve performance by disabling self-shadowing on cutscene objects (since now these are just normal gameplay objects it can't be done when prefabs are created)
        DisableCutsceneObjectSelfShadowing();
        
        if (m_bRunningWithoutFE && GameData.GetInstance().AutoLoadoutEnabled)
        {
            // When game is running without FE, prepare best possible loadout
            GameData.GetInstance().ForceEquipRecommendedItemsForCurrentChallenge( /*dummy conversions if missing*/false);
        }

        // Spawned from Resources and renamed; m_Player holds its Player component for the rest of
        // the session.
        GameObject pPlayerResource = Resources.Load<GameObject>("Player/Player");
        GameObject pPlayerInstance = Instantiate(pPlayerResource) as GameObject;
        pPlayerInstance.name = "[Player]";
        m_Player = pPlayerInstance.GetComponent<Player>();
        m_Player.gameObject.SetActive(true);

        WargearManager.GetInstance().RefreshKnight();

        // At most one voice bank is loaded. The prologue is tested first, then the level IDs in
        // turn.
        if (GameData.GetInstance().GetSelectedChallenge().GetSpecialMissionType() == SpecialMissionType.Prologue)
        {
            m_audioBankVO = Resources.Load("Audio/AudioBanks/VO/VO_FD01_en_GB", typeof(PTAudioBank)) as PTAudioBank;
            if (m_audioBankVO != null)
            {
                PTAudio.GetInstance().LoadAudioBank(m_audioBankVO);
            }
        }
        else if (GameData.GetInstance().GetSelectedLevel().GetID() == "RS03")       // load RS03 VO for CS only since it's used later with higher priority (unload not needed since it's almost at end anyway)
        {
            m_audioBankVO = Resources.Load("Audio/AudioBanks/VO/VO_RS03_en_GB", typeof(PTAudioBank)) as PTAudioBank;
            if (m_audioBankVO != null)
            {
                PTAudio.GetInstance().LoadAudioBank(m_audioBankVO);
            }
        }
        else if (GameData.GetInstance().GetSelectedLevel().GetID() == "FD04")      // hack to load FD04 bank, which can't be loaded with all others since there would be a missing defined event
        {
            m_audioBankVO = Resources.Load("Audio/AudioBanks/VO/VO_FD04_en_GB", typeof(PTAudioBank)) as PTAudioBank;
            if (m_audioBankVO != null)
            {
                PTAudio.GetInstance().LoadAudioBank(m_audioBankVO);
                m_audioBankVO = null;   // unset the bank, so it's not unloaded immediatelly
            }
        }

        // Mutes sources tagged VO only when the saved voice volume is exactly 0.
        PTAudio.GetInstance().ToggleMuteTaggedAudioSources("VO", GameData.GetInstance().GetSettings().VOVolume == 0f);

	    // Update's Init check only proceeds once a HUD screen can be found, so this lookup has
	    // something to cast.
	    m_HUD = PTUIScreenManager.GetInstance().FindScreenByName("HUD") as HUD;
        m_HUD.LateInit();
        PTAudio.GetInstance().Play("HUD_Game_Begin", Vector3.zero, true);

        m_TutorialHUD = PTUIScreenManager.GetInstance().FindScreenByName("TutorialHUD") as TutorialHUD;
        m_TutorialHUD.LateInit();

        if (null != m_activeTutorial)
        {
            m_activeTutorial.OnAbort();
        }

        GameSpline pStartSpline = null;
        int iStartSplinePoint = 0;

        GameplayRoot root = GameObject.FindObjectOfType<GameplayRoot>();

        List<GameSpline> splines = null;

        // Patrol challenges take their splines from PatrolManager. Others collect every GameSpline
        // under the GameplayRoot, which must exist by now.
        if (GameData.GetInstance().GetSelectedChallenge().IsPatrol())
        {
            splines = FindPatrolGameSplines();
        }
        else
        {
            splines = FindGameSplines(root.gameObject);
        }

        // With a valid checkpoint, the spline is matched by name. The loop does not break, so the
        // last match wins; with no match, pStartSpline stays null when passed to SetGameSpline.
        if (ScoreData.GetInstance().HasValidCheckpoint())
        {
            // jump to current saved spline and waypoint
            pStartSpline = null;
            string sSplineName = ScoreData.GetInstance().GetCheckpointSplineName();
            for (int i = 0; i < splines.Count; i++)
            {
                if (splines[i].name == sSplineName)
                {
                    pStartSpline = splines[i];
                }
            }

            iStartSplinePoint = ScoreData.GetInstance().GetCheckpointSplinePoint();
        }
        else
        {
            // Without a checkpoint, the root's start spline is used from point 0.
            pStartSpline = root.StartGameSpline;
            iStartSplinePoint = 0;
        }

        m_Player.SetGameSpline(pStartSpline, true, iStartSplinePoint);

        m_LevelMgr = new LevelManager(m_Player);
        
        if( m_PatrolManager != null )
        {
            // Called with the chosen spline whether or not this run is a checkpoint restart.
            m_PatrolManager.OnRestartedFromCheckpoint( pStartSpline );
        }
        if( m_bRestartedFromCheckpoint )
	    {
		    ObjectiveManager.GetInstance().OnRestartFromCheckpoint();
	    }

        AttackableObjectManager.Init();     // umbrella that manages small gun targets somewhat more globally than AttackableObject does

        // Make sure that only HUD, tutorial and In Game background cameras are active for this first frame (so that PreMissionScreen can be rendered on its own below)
        PTUIScreenManager.EnableCameras(true, true, true, true);

        Shader.WarmupAllShaders();

        // Start from attract mode or standard loading
        m_triggerPreMissionScreen = true;

        // With consumables unlocked, pre-mission is skipped only on a checkpoint restart. With
        // them locked, any restart skips it too, and the prologue check below always skips it.
        // Example: consumables locked and s_bRestartedMission true gives false.
        if (GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Consumables))
        {
            if( m_bRestartedFromCheckpoint )
            {
                m_triggerPreMissionScreen = false;
            }
        }
        else
        {
            if (m_bRestartedFromCheckpoint)
            {
                m_triggerPreMissionScreen = false;
            }
            if (s_bRestartedMission)
            {
                m_triggerPreMissionScreen = false;
            }
        }
        if( GameData.GetInstance().GetSelectedChallenge().GetSpecialMissionType() == SpecialMissionType.Prologue )
        {
            // Skip premission UI for prologue
            m_triggerPreMissionScreen = false;
        }

        // True only when a restarted mission still shows pre-mission, which the branches above
        // allow only with consumables unlocked and no checkpoint restart. The screen then appears
        // without fading in.
        m_bSkipPreMissionFadeIn = s_bRestartedMission && m_triggerPreMissionScreen;
        s_bRestartedMission = false;

        // Without pre-mission, gameplay starts straight away. KickOffGameplay is only reached
        // through pre-mission, so its loot and save steps run here instead.
        if (!m_triggerPreMissionScreen)
        {
            InitLootDrops();
            GameData.GetInstance().RequestSaveGame();       // since a new loadout is now saved it's good to also update session ID to ensure that this is a saved save point if game crashes
            GameData.GetInstance().SaveGameIfRequired();
        }

        // hook up event for periodic challenge
        if (GameData.GetInstance().IsPeriodicChallengeActive())
        {
            OnPeriodicChallengeLevelLoaded();
        }
    }

    /// <summary>
    /// Clears receiveShadows on every renderer under the objects named [Cutscenes] and [Waves],
    /// when each exists.
    /// </summary>
    private void DisableCutsceneObjectSelfShadowing()
    {
        GameObject cutscenes = GameObject.Find("[Cutscenes]");
        if (cutscenes != null)
        {
            DisableSelfShadowingRecursively(cutscenes.transform);
        }
        cutscenes = GameObject.Find("[Waves]");
        if (cutscenes != null)
        {
            DisableSelfShadowingRecursively(cutscenes.transform);
        }
    }

    /// <summary>
    /// Visits t and all its descendants depth-first; t itself is included.
    /// </summary>
    private void DisableSelfShadowingRecursively(Transform t)
    {
        Renderer r = t.GetComponent<Renderer>();
        if (r != null)
        {
            r.receiveShadows = false;
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            DisableSelfShadowingRecursively(t.GetChild(i));
        }
    }

    private void InitLootDrops()
    {
        LootDrops.GetInstance().OnLevelStart(GameData.GetInstance().GetSelectedChallenge());       // Init Loot system knowing what boss and gimmicks are available in this level
    }

    /// <summary>
    /// Shared teardown before any return to the front end or scene reload. The exiting screen is
    /// unfrozen here because ExitUI froze it.
    /// </summary>
    private void BeforeExit()
    {
        m_HUD.Reset();
        m_TutorialHUD.Reset();
        UICurrencySpew.GetInstance().Reset();

        TouchKit.removeAllGestureRecognizers();

        PTUIScreenManager.GetInstance().FreezeExitingScreen(false);     // Unset Frozen state, so screen Depth and state can change
        InGameUIBackground.GetInstance().Reset();

        PTMusic.GetInstance().Reset();

        GetTutorialHUD().ToggleFullScreenVignette(false, string.Empty);
    }

    // called by OS on iOS when device suspends
    private void OnApplicationPause( bool paused )
    {
        // Only an Active game with a nonzero time scale and an enabled pause button is paused, and
        // with no fade, via EnterPaused(true).
        if( m_eState == EState.Active && paused )
        {
            // when not on iOS but still displaying the game, it should go to pause mode
            if( m_HUD != null && Time.timeScale > 0f && m_HUD.GetPauseButton().IsEnabled() )
            {
                EnterPaused(true);
            }
        }
    }

    /// <summary>
    /// Clears the managers, pools and registered splines so that a reloaded scene starts empty.
    /// </summary>
    private void OnDestroy()
    {
        AttackableObjectManager.Reset();
        SmallHumanoidManager.Reset();
        LootCrateManager.Reset();

        PTPoolManager.Flush();

        GameSpline.ClearSplines();

	    // Reads the static checkpoint flag, which UpdateResults sets on Revive before reloading
	    // the scene.
	    ObjectiveManager.GetInstance().Reset(s_bRestartingFromCheckpoint);

        s_Instance = null;
    }

    /// <summary>
    /// After the state switch, every state runs quest processing, the structural integrity update
    /// and the FPS sampler, including Init frames before LateInit.
    /// </summary>
    private void Update()
    {
        float fDt = Time.deltaTime;

        switch (m_eState)
        {
            case EState.Init:
                // A finished additive load is dropped, so the readiness test below treats it as
                // done.
                if (m_asyncGameplayLoad != null && m_asyncGameplayLoad.isDone)
                {
                    m_asyncGameplayLoad = null;
                }
                if ( ( m_asyncGameplayLoad == null ) && Global.IsGlobalSceneReady() && PTUIScreenManager.GetInstance().FindScreenByName("HUD") != null && PatrolManager.HasFinishedLoading() )
                {
					if( m_iInitDelay == 0 )
					{
						LateInit();
						m_eState = EState.Active;
						// Six Active frames later, the countdown below reaches 0 and starts the
						// fade.
						m_iScreenFadeDelay = 6;
					}
					else
					{
						m_iInitDelay--;
					}
                }

                break;

            case EState.Active:
                // Counts down once per Active frame. On the frame it hits 0, it dismisses the
                // loading screen or fades in, then either enters pre-mission or, when pre-mission
                // is not shown and the sfx volume is nonzero, unmutes the effects muted in Awake.
                if( m_iScreenFadeDelay > 0 )
                {
                    m_iScreenFadeDelay--;
                    if( m_iScreenFadeDelay == 0 )
                    {
                        // The prologue fades in over 0.2 seconds instead of 2.
                        float fadeDuration = 2f;
                        if (GameData.GetInstance().IsPrologueActive())
                        {
                            fadeDuration = 0.2f;
                        }
                        Analytics.GetCastedInstance().GetStatsTracker().OnMissionLoadingComplete();
                        if( LoadingScreen.GetInstance() != null )
                        {
                            // Dismiss is told whether the pre-mission screen follows.
                            LoadingScreen.GetInstance().Dismiss(m_triggerPreMissionScreen);
                        }
                        else
                        {
                            Global.StartScreenFade( ScreenFades.Direction.In, ScreenFades.Style.Default, fadeDuration, false );
                        }
                        if (m_triggerPreMissionScreen)
                        {
                            m_triggerPreMissionScreen = false;
                            EnterPreMission();
                        }
                        else if (GameData.GetInstance().GetSettings().SfxVolume != 0f)
                        {
                            PTAudio.MuteSoundEffects(false);
                        }
                    }
                }

                // Per-frame order: patrol, level, camera, attackables, score, then player data.
                // The level end check runs after all of them have processed this frame.
                if (m_PatrolManager != null)
                    m_PatrolManager.Process();

                m_LevelMgr.Process(fDt);
                m_CamMgr.Process(fDt);
                AttackableObjectManager.Process();
                ScoreData.GetInstance().Process(fDt);
                GameData.GetInstance().GetPlayerData().Process(fDt);

                // EnterResults changes the state immediately, but the rest of this case still
                // runs. PauseButtonPressed rechecks for Active, so the back button does nothing on
                // that frame.
                if (m_LevelMgr.HasLevelEnded())
                    EnterResults();

			    if( Global.BackButtonPressed() && m_HUD.PauseButtonEnabled() )
				    PauseButtonPressed();

                TutorialScreenManager.GetInstance().Update();

                break;

            case EState.Results:
                UpdateResults();
                break;

            case EState.Paused:
                UpdatePaused();
                break;

            case EState.PreMission:
                UpdatePreMission();
                break;

            case EState.PreMissionTutorial:
                UpdatePreMissionTutorial();

                break;

            case EState.Exiting:
                // Waits until no UI screen is active and no fade is running before leaving.
                if( !PTUIScreenManager.GetInstance().IsActive() && !Global.IsScreenFadeActive() )
                {
                    PatrolManager.OnLevelExit();
                    Global.ReturnToFrontEnd();
                }

                break;
        }

        GameData.GetInstance().GetQuestSystem().Process();
        GameData.GetInstance().GetPlayerData().UpdateStructuralIntegrity(true);

        UpdateAverageFPSCount();
    }

    /// <summary>
    /// Ignored outside Active, so presses during pre-mission, results or an existing pause do
    /// nothing.
    /// </summary>
    public void PauseButtonPressed()
    {
        if (m_eState == EState.Active)
        {
            PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Nav);
            EnterPaused();
        }
    }

	private void EnterPreMission()
	{
        Time.timeScale = 0f;        // when entering premission at the start of level Time.timeScale could already be set to some wrong value somehow if loading was done very quick (like when a local save was already present)
        InGameUIBackground.GetInstance().ShowImmediately();
        InGameUIBanners.GetInstance().SetBannerMode(InGameUIBanners.BannerMode.Off);

        // The fade-in is skipped only in the restart case worked out in LateInit.
        PTUIScreenManager.ActivateScreen("PreMission", m_bSkipPreMissionFadeIn ? PTUIScreenActivate.SkipFadeIn : PTUIScreenActivate.Normal, false, false);

		m_eState = EState.PreMission;
		// Cleared so that UpdatePreMission waits for the screen to report a choice through ExitUI.
		m_eExitUIType = EExitUIType.None;

        // A patrol challenge counts one attempt each time pre-mission is entered.
        IncreasePatrolAttemptCountIfNeeded();
	}

	private void UpdatePreMission()
	{
        // Any exit choice moves on, but only after the screen manager has no active screen.
        if( m_eExitUIType != EExitUIType.None && !PTUIScreenManager.GetInstance().IsActive() )
        {
            EnterPreMissionTutorial();
        }
    }
	
	private void EnterPreMissionTutorial()
	{
		m_eState = EState.PreMissionTutorial;
		m_eExitUIType = EExitUIType.None;

		// Called at once, so the reminder decision happens on the same frame as the state change.
		UpdatePreMissionTutorial();
	}
	
	private void UpdatePreMissionTutorial()
	{
		// Either mouse button counts as a touch, and holding one is enough once bCanDismiss turns
		// true.
		bool bTouch = Input.GetMouseButton(0) || Input.GetMouseButton(1);
		// Example: a reminder shown at 10.0 s of real time ignores a touch at 11.5 s and is
		// dismissed by one at 12.0 s or later.
		bool bCanDismiss = ( Time.realtimeSinceStartup - m_preMissionTutDisplayTime ) >= m_preMissionTutMinDisplay;
		if( m_preMissionPencilReminderVisible )
		{
			if( bTouch )
			{
				if( bCanDismiss )
				{
					m_preMissionPencilReminderVisible = false;
					GetInstance().GetTutorialHUD().TogglePencilControlsReminder(false);
					GameData.GetInstance().GetSettings().SeenTutorial_Cannon_Pencil = true;
					GameData.GetInstance().GetSettings().SeenTutorial_Zoom_Pencil = true;

					KickOffGameplay();
				}
			}
		}
		else if( m_preMissionTouchReminderVisible )
		{
			if( bTouch )
			{
                if( bCanDismiss )
				{
					m_preMissionTouchReminderVisible = false;
					GetInstance().GetTutorialHUD().ToggleBasicTouchControlsReminder(false);
					GameData.GetInstance().GetSettings().SeenTutorial_Cannon_TwoFingers = true;

					KickOffGameplay();
				}
			}
		}
		else
		{
			// Decides once which reminder to show, if any. Each shown reminder stamps the real
			// time used for the dismissal delay.
			bool bPencilAvailable = ForceTouchProcessor.IsPencilAvailable;
			bool bPencilInUse = ForceTouchProcessor.IsPencilInUse;
			
			GameDataSettings settings = GameData.GetInstance().GetSettings();
			bool bSeenTutPencil = settings.SeenTutorial_Cannon_Pencil && settings.SeenTutorial_Zoom_Pencil;
			bool bSeenTutTwoFingers = settings.SeenTutorial_Cannon_TwoFingers;
			bool bSeen3DTouchTut = settings.SeenTutorial_Cannon_3DTouch && settings.SeenTutorial_Zoom_3DTouch;
			
			// True only when both pencil tutorials were seen and neither the 3D Touch nor the
			// two-finger ones were.
			bool bNeverSeenPencilOrTwoFingers = bSeenTutPencil && !bSeen3DTouchTut && !bSeenTutTwoFingers;
			bool bSeenAnyCannonTut = settings.SeenTutorial_Cannon_3DTouch || settings.SeenTutorial_Cannon_Pencil || settings.SeenTutorial_Cannon_TwoFingers;
			
			// Players who have seen no cannon tutorial get no reminder and go straight to
			// gameplay. With a pencil available, in use and pencil tutorials unseen shows the
			// pencil reminder; not in use and the two-finger tutorial unseen shows the touch
			// reminder. Without a pencil, the touch reminder shows only when
			// bNeverSeenPencilOrTwoFingers holds.
			if ( bSeenAnyCannonTut && bPencilAvailable && bPencilInUse && !bSeenTutPencil )
			{
				GetInstance().GetTutorialHUD().TogglePencilControlsReminder(true);
				m_preMissionPencilReminderVisible = true;
				m_preMissionTutDisplayTime = Time.realtimeSinceStartup;
			}
			else if ( bSeenAnyCannonTut && bPencilAvailable && !bPencilInUse && !bSeenTutTwoFingers )
			{
				GetInstance().GetTutorialHUD().ToggleBasicTouchControlsReminder(true);
				m_preMissionTouchReminderVisible = true;
				m_preMissionTutDisplayTime = Time.realtimeSinceStartup;
			}
			else if ( bSeenAnyCannonTut && !bPencilAvailable && bNeverSeenPencilOrTwoFingers )
			{
				GetInstance().GetTutorialHUD().ToggleBasicTouchControlsReminder(true);
				m_preMissionTouchReminderVisible = true;
				m_preMissionTutDisplayTime = Time.realtimeSinceStartup;
			}
			else
			{
				KickOffGameplay();
			}
		}
	}
	
	/// <summary>
	/// Leaves pre-mission for gameplay. It sets Active, restores full time scale, starts loot
	/// drops, recalculates stats before giving the player its current level, and requests a save.
	/// </summary>
	private void KickOffGameplay()
	{
		m_eState = EState.Active;
        Time.timeScale = 1f;

        // HACK: gameplay starts here so assume all loot crates are destroyed from now on
        InitLootDrops();

        // make sure all is up to date if a special item over stats slashing is used
        GameData.GetInstance().GetPlayerData().RecalcStats();
        m_Player.SetLevel(GameData.GetInstance().GetPlayerData().GetCurrentLevel());

        // save any changes if not already done
        GameData.GetInstance().RequestSaveGame();
    }

    private void IncreasePatrolAttemptCountIfNeeded()
    {
        GameDataChallenge challenge = GameData.GetInstance().GetSelectedChallenge();
        // Only challenges of type GameDataPatrol have attempts; other challenges are left alone.
        GameDataPatrol patrol = challenge as GameDataPatrol;
        if (patrol != null)
        {
            patrol.IncreaseAttemptCount();
        }
    }

    /// <summary>
    /// Saves and zeroes the time scale, shows the background and pause menu, and tells audio and
    /// weapons to pause. The periodic challenge menu is used when one is active, and instant skips
    /// both fades.
    /// </summary>
    private void EnterPaused(bool instant = false)
    {
        m_timeScaleBeforePause = Time.timeScale;
        Time.timeScale = 0f;

        if( instant )
        {
            InGameUIBackground.GetInstance().ShowImmediately();
        }
        else
        {
            InGameUIBackground.GetInstance().FadeIn();
        }
        InGameUIBanners.GetInstance().SetBannerMode(InGameUIBanners.BannerMode.Off);
        if (GameData.GetInstance().IsPeriodicChallengeActive())
        {
            PTUIScreenManager.ActivateScreen("PeriodicChallengePauseMenu", instant ? PTUIScreenActivate.SkipFadeIn : PTUIScreenActivate.Normal, false, false);
        }
        else
        {
            PTUIScreenManager.ActivateScreen("PauseMenu", instant ? PTUIScreenActivate.SkipFadeIn : PTUIScreenActivate.Normal, false, false);
        }

        PTAudio.GetInstance().OnEnterPause();
        if( m_Player.m_PrimaryCannon != null )
        {
	        m_Player.m_PrimaryCannon.OnEnterPause();
        }
        m_Player.m_SmallGun.OnEnterPause();

        m_eState = EState.Paused;
        // Cleared so that UpdatePaused acts only on a choice made from this pause menu.
        m_eExitUIType = EExitUIType.None;
    }

    /// <summary>
    /// Resume waits for screens to close and then restores the saved time scale. Exit and Restart
    /// wait for the fade that ExitUI started.
    /// </summary>
    private void UpdatePaused()
    {
        if( m_eExitUIType == EExitUIType.Resume && !PTUIScreenManager.GetInstance().IsActive() )
        {
            m_eState = EState.Active;
            Time.timeScale = m_timeScaleBeforePause;
        }

	    if( m_eExitUIType == EExitUIType.ExitToFE && !Global.IsScreenFadeActive() )
	    {
		    BeforeExit();
            PTMusic.GetInstance().StopCurrentMusic(1f);
            Global.ReturnToFrontEnd();
	    }

        if (m_eExitUIType == EExitUIType.Restart && !Global.IsScreenFadeActive())
        {
            BeforeExit();
            // Set before the reload so that the next LateInit sees a restarted mission.
            s_bRestartedMission = true;
            Global.LoadScene(Global.GetCurrentScene());
        }
    }	

    /// <summary>
    /// Freezes time and pauses audio and weapons. It then either takes the prologue shortcut, or
    /// applies health loss or the periodic result, picks the result screen, and updates the failure
    /// checker after that screen is entered.
    /// </summary>
    private void EnterResults()
    {
        Time.timeScale = 0f;

        InGameUIBackground.GetInstance().FadeIn();

        bool bWinLevel = (m_LevelMgr.GetLevelOutcome() == LevelOutcome.Success);

        PTAudio.GetInstance().OnEnterPause();
        // Only a PlayerGatlingCannon component on the primary cannon gets OnEnterPause here.
        PlayerGatlingCannon pGatlingCannon = m_Player.m_PrimaryCannon.GetComponent<PlayerGatlingCannon>();
        if (pGatlingCannon != null)
        {
            pGatlingCannon.OnEnterPause();
        }
        m_Player.m_SmallGun.OnEnterPause();

        if (GameData.GetInstance().IsPrologueActive())
        {
            // shortcut the exit on results because this is a throw-away level
            GameData.GetInstance().EndLoadoutSwapState(bWinLevel);
            // Presets ExitToFE with a 2 second fade, so UpdateResults returns to the front end
            // once the fade ends and no results screen is shown.
            m_eExitUIType = EExitUIType.ExitToFE;
            Global.StartScreenFade(ScreenFades.Direction.Out, ScreenFades.Style.Default, 2f, false);

            // Analytics hack
            Analytics.GetCastedInstance().RecordEvent_MissionCompleted();
            Analytics.GetCastedInstance().RecordEvent_MissionBenchmark();
        }
        else
        {
            if( GameData.GetInstance().IsPeriodicChallengeActive() == false )
            {
                // Patrols HP loss is set on exit so that it can be skipped for failed patrols
                float fHP = Mathf.Clamp(m_Player.GetHP() / m_Player.GetInitialHP(), 0.0f, 1.0f);
                GameData.GetInstance().GetPlayerData().ReduceStructuralIntegrity(fHP, false);
            }
            else
            {
                GameData.GetInstance().GetActivePeriodicChallenge().OnChallengeEnded(bWinLevel);
            }

            bool bLevelledUp = ScoreData.GetInstance().GetResults().m_levelledUp;
            string nextScreen = string.Empty;

            if (bWinLevel)
            {
                // Periodic challenges use their own success and failure screens; all others use
                // ResultsScreen and FailureScreen.
                bool isPeriodic = GameData.GetInstance().GetSelectedChallenge().GetChallengeType() == EChallengeType.Periodic ? true : false;
                UICurrencyBar.GetInstance().LockDisplay(true, true, true);
                if(isPeriodic)          // Periodics may need special treatment in the future
                {
                    nextScreen =  "PeriodicChallengeResultsScreen";
                }
                else
                {
                    nextScreen = "ResultsScreen";
                }

                InGameUIBanners.GetInstance().SetBannerMode(InGameUIBanners.BannerMode.Success);

                Analytics.GetCastedInstance().RecordEvent_MissionCompleted();
                Analytics.GetCastedInstance().RecordEvent_MissionBenchmark();
            }
            else
            {
                bool isPeriodic = GameData.GetInstance().GetSelectedChallenge().GetChallengeType() == EChallengeType.Periodic ? true : false;
                if(isPeriodic)    // Periodics may need special treatment in the future
                {
                    nextScreen = "PeriodicChallengeFailureScreen";
                }
                else
                {
                    nextScreen = "FailureScreen";
                }

                InGameUIBanners.GetInstance().SetBannerMode(InGameUIBanners.BannerMode.Failure);

                Analytics.GetCastedInstance().RecordEvent_MissionFailed();
            }

            // The salvage screen gets first chance to show, and is given the screen that follows
            // it. When EnterSalvageScreen returns false, that screen is activated directly. On a
            // level-up, LevelUp comes first and is told which result screen follows.
            if (bLevelledUp == false)
            {
                // skip the LevelUp Screen
                if (UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(nextScreen) == false)
                {
                    PTUIScreenManager.ActivateScreen(nextScreen, PTUIScreenActivate.Normal, false, false);
                }
            }
            else
            {
                UIScreen_LevelUp.GetInstance().SetNextScreen(nextScreen);
                
                if (UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen("LevelUp") == false)
                {
                    PTUIScreenManager.ActivateScreen("LevelUp", PTUIScreenActivate.Normal, false, false);    // Use default LevelUp Screen, which has no background scripts (confusing things)
                }
            }

            m_eExitUIType = EExitUIType.None;
        }

        // perform failure reset AFTER results screen was entered, because some UI might be updated if it's failure reset that unlocked something
        GameData.GetInstance().GetPlayerData().UpdateFailureChecker(bWinLevel);

        m_eState = EState.Results;
    }

    /// <summary>
    /// Acts on the choice ExitUI stored, once the fade has ended. ExitToFE ends any loadout swap
    /// and returns to the front end. Restart and Revive reload the current scene.
    /// </summary>
    private void UpdateResults()
    {
        if (m_eExitUIType == EExitUIType.ExitToFE && !Global.IsScreenFadeActive())
        {
            if (GameData.GetInstance().IsLoadoutSwapActive())
            {
                bool bWinLevel = (m_LevelMgr.GetLevelOutcome() == LevelOutcome.Success);
                GameData.GetInstance().EndLoadoutSwapState(bWinLevel);
            }

            BeforeExit();
            Global.ReturnToFrontEnd();
        }

        if (m_eExitUIType == EExitUIType.Restart || m_eExitUIType == EExitUIType.Revive)
        {
            if (!Global.IsScreenFadeActive())
            {
                if (m_eExitUIType == EExitUIType.Revive)
                {
                    // A revive without a valid checkpoint reloads the same way as a plain restart.
                    s_bRestartingFromCheckpoint = ScoreData.GetInstance().HasValidCheckpoint();
                }
                BeforeExit();
                s_bRestartedMission = true;
                Global.LoadScene(Global.GetCurrentScene());
            }
        }
    }

    /// <summary>
    /// UI screens call this with the player's choice. It only stores the choice and starts the
    /// transitions; the Paused or Results update performs the actual exit once screens or the fade
    /// finish.
    /// </summary>
    public void ExitUI( EExitUIType eExitType )
    {
        m_eExitUIType = eExitType;

	    if( eExitType == EExitUIType.Resume )
	    {
            InGameUIBackground.GetInstance().FadeOut();

            PTUIScreenManager.ActivateScreen(string.Empty, PTUIScreenActivate.ExitUI, false, false);
	    }

	    if( eExitType == EExitUIType.Restart || eExitType == EExitUIType.Revive || eExitType == EExitUIType.ExitToFE )
	    {
            // For a periodic challenge exiting to the front end, the loadout swap is ended here
            // with the level outcome.
            if (GameData.GetInstance().IsPeriodicChallengeActive() && eExitType == EExitUIType.ExitToFE)
            {
                bool bWinLevel = (m_LevelMgr.GetLevelOutcome() == LevelOutcome.Success);
                GameData.GetInstance().EndLoadoutSwapState(bWinLevel);
            }

            PTTutorial activeTut = GetInstance().GetActivetutorial();
            if (null != activeTut)
            {
                activeTut.OnAbort();
            }

            // Restart and revive fade with poppingVeil set; exit to the front end does not.
            bool b = (eExitType == EExitUIType.Restart || eExitType == EExitUIType.Revive);

            PTUIScreenManager.GetInstance().FreezeExitingScreen(true);      // make screen 'Frozen' so that it doesn't change Depth right after deactivation
			PTUIScreenManager.ActivateScreen(string.Empty, PTUIScreenActivate.ExitUIWithoutFadeOut, false, false);

            Global.StartScreenFade(ScreenFades.Direction.Out, ScreenFades.Style.Default, 2f, /*poppingVeil*/b);
	    }
    }

    /// <summary>
    /// Collects every GameSpline on the root and its descendants, depth-first, each parent before
    /// its children.
    /// </summary>
    private List<GameSpline> FindGameSplines(GameObject gameplayRoot)
    {
	    List<GameSpline> splines = new List<GameSpline>();
	    FindGameSplinesRecursive(splines, gameplayRoot.transform);
        return splines;
    }

    private void FindGameSplinesRecursive(List<GameSpline> splines, Transform obj)
    {
	    GameSpline pGameSpline = obj.GetComponent<GameSpline>();
	    if( pGameSpline != null )
	    {
		    splines.Add(pGameSpline);
	    }
	    for( int i=0; i<obj.childCount; i++ )
	    {
		    FindGameSplinesRecursive(splines, obj.GetChild(i));
	    }
    }

    private List<GameSpline> FindPatrolGameSplines()
    {
        return PatrolManager.GetInstance().GetGameSplines();
    }

    public Player GetPlayer()
    {
        return m_Player;
    }

    public LevelManager GetLevelManager()
    {
        return m_LevelMgr;
    }

    public CameraManager GetCameraManager()
    {
        return m_CamMgr;
    }

    public HUD GetHUD()
    {
        return m_HUD;
    }

    public TutorialHUD GetTutorialHUD()
    {
        return m_TutorialHUD;
    }

    public PTAudioBank GetAudioBankVO()
    {
        return m_audioBankVO;
    }

    public bool IsInMeleeMode()
    {
        // False until LateInit has spawned the player.
        return m_Player != null && m_Player.IsInMeleeMode();
    }

    public EState GetState()
    {
        return m_eState;
    }

    public bool IsPaused()
    {
        // Results also counts as paused, since time is frozen there as well.
        bool isPaused = (m_eState == EState.Paused) || (m_eState == EState.Results);
        return isPaused;
    }

    public bool IsInActiveState()
    {
        return (m_eState == EState.Active);
    }

    public void SetActiveTutorial(PTTutorial tutorial)
    {
        m_activeTutorial = tutorial;
    }

    public PTTutorial GetActivetutorial()
    {
        return m_activeTutorial;
    }

    private void OnPeriodicChallengeLevelLoaded()
    {
        GameData.GetInstance().GetActivePeriodicChallenge().OnPeriodicChallengeLevelLoaded();
    }

    public void OnWeaponOutOfAmmo(SelectedWeaponType weaponType)
    {
        // Counts every call across the whole level; Awake resets the count to 0.
        m_globalOutOfAmmoCounter++;
        TutorialScreenManager.GetInstance().OnWeaponOutOfAmmo(weaponType);
    }

    public int GetOutOfAmmoCount()
    {
        return m_globalOutOfAmmoCounter;
    }

    /// <summary>
    /// Frames in one averaging window.
    /// </summary>
    private const int k_averageFPSNumFramesToTime = 100;
    private float m_averageFPSStartTime;
    private int m_averageFPSFrames;

    public void ResetAverageFPSCount()
    {
        m_averageFPSStartTime = RealTime.time;
        m_averageFPSFrames = 0;
    }

    /// <summary>
    /// Counts frames only while Active at a time scale of at least 1; any other frame restarts the
    /// window. After 100 counted frames, the average is frames over elapsed time. For example, 100
    /// frames in 2.5 s gives 40, which goes to the stats tracker before the window restarts.
    /// </summary>
    public void UpdateAverageFPSCount()
    {
        // reset if we're not actively in level or not in unpaused time
        if ( m_eState != EState.Active || UnityEngine.Time.timeScale < 1.0f )
        {
            ResetAverageFPSCount();
        }
        else
        {
            m_averageFPSFrames++;

            if ( m_averageFPSFrames >= k_averageFPSNumFramesToTime )
            {
                float timeTakenToRenderTargetFrames = RealTime.time - m_averageFPSStartTime;
                float averageFPS = k_averageFPSNumFramesToTime / timeTakenToRenderTargetFrames;

                Analytics.GetCastedInstance().GetStatsTracker().AddFramerateSample(averageFPS);

                ResetAverageFPSCount();
            }
        }
    }
}
