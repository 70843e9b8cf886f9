// The scene table: what each scene the game loads by name holds, read from the code. A scene's roots are
// the game's own classes that live there (the singletons whose Awake sets the instance others reach by
// GetInstance, and the scene's controller); Blanks are the serialized references the code reads without
// a null check, filled with a blank object of their type. No data: that comes from Resources/ (a
// blank's serialized values, such as a dialog definition's text ids, from Resources/SceneObjects).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		public sealed class Root
		{
			public string m_name;
			public string[] m_components;
			public string[] m_values = new string[0];
			public Root[] m_children = new Root[0];
			public bool m_active = true;
			public string m_tag;
		}

		// The scene a phone build starts with: Preloader and its OBBManager.
		public const string First = "Preloader";

		public const string HomeScreen = "Home";

		static Root R(string name, params string[] components)
		{
			Root r = new Root();
			r.m_name = name;
			r.m_components = components;
			return r;
		}

		static Root With(this Root r, params string[] values)
		{
			r.m_values = values;
			return r;
		}

		// An object the scene holds inactive (the code shows it with SetActive(true)).
		static Root HeldInactive(this Root r)
		{
			r.m_active = false;
			return r;
		}

		// An object the code finds by its tag.
		static Root Tagged(this Root r, string tag)
		{
			r.m_tag = tag;
			return r;
		}

		static Root Holding(this Root r, params Root[] children)
		{
			r.m_children = children;
			return r;
		}

		// The loading screen: BootScene holds it too (the only way on from BootScene is LoadingScreen's
		// Load, which loads the screen groups and then Global.GetNextScene(): the front end, or for a player
		// whose prologue is not done the prologue's level, which the preloader selects).
		// The dialog and notification managers come with it: each keeps only the first of itself across
		// loads (DontDestroyOnLoad; later copies stay unused), and the game reaches them from the first
		// loading screen on (its perf warning dialog; GameData's repair notification).
		static Root[] LoadingScreenRoots()
		{
			return new[]
			{
				R("LoadingScreen", "LoadingScreen").Holding(R("Content", "LoadingScreenContent")),
				R("PTUIDialogManager", "PTUIDialogManager"),
				R("PTUINotificationManager", "PTUINotificationManager"),
				ForceTouch(),
			};
		}

		// The boot scene, loaded once after the preloader: the loading screen, and the services the game
		// keeps from its start. BackEnd's Start takes the instance and keeps it across loads (Init_NoFE
		// makes one only on a start straight into a level); a copy in a scene loaded again, as the front
		// end is after each mission, would stay uninitialised and throw on the player's pause.
		// NotificationsManager keeps itself in its Start with no check for a copy either. PTAudio, which
		// keeps the first of itself as the instance and not its object, is on BackEnd's kept object: the
		// prologue's slideshow, from the first loading screen's Start, plays its sound bank through it, and
		// the game after. Its sounds by ID, each with its clips (blank art): the one a results total's tally
		// plays and drives without a check (a sound it does not hold plays nowhere).
		static Root[] BootRoots()
		{
			return LoadingScreenRoots().Concat(new[]
			{
				R("BackEnd", "BackEnd", "PTAudio").With("PTAudio.m_Sounds"),
				R("NotificationsManager", "NotificationsManager"),
			}).ToArray();
		}

		// ForceTouchProcessor's Awake makes it the instance, it does not keep itself across loads, and
		// the kept UI (PTUICommon.Update) and Analytics reach it every frame: every scene loaded
		// single holds one.
		static Root ForceTouch()
		{
			return R("ForceTouchProcessor", "ForceTouchProcessor");
		}

		// A level's environment scene: Game, the unit highlights a killed unit leaves, the camera manager
		// with the two cameras it finds by name (the default and the gun camera) and the main camera they
		// drive.
		static Root[] LevelEnvironment()
		{
			return new[]
			{
				R("Game", "Game"),
				R("UnitHighlightManager", "UnitHighlightManager"),
				R("Cameras", "CameraManager").Holding(
					R("DefaultCamera", "CameraDefault").With("CameraBase.m_CameraName=DefaultCamera"),
					R("GunCamera", "CameraGun").With("CameraBase.m_CameraName=GunCamera"),
					R("DeathCamera", "CameraDeath").With("CameraBase.m_CameraName=DeathCamera")),
				ForceTouch(),
			};
		}

		// A level's gameplay scene: its root and start spline. The level's authored layout (the spline's
		// shape, its waves and cutscenes) is not here: the start spline is a start point and an end point
		// whose actions end the level. The player walks by its animation's root motion, which blank art
		// lacks, so the end point lies a unit behind the start, where the player has passed it on arrival,
		// and its first action, a wait of 3 seconds, stands for the walk (the level is played, paused or
		// lost meanwhile); then its end-of-level action ends the mission.
		static Root[] LevelGameplay()
		{
			return new[]
			{
				R("Gameplay", "GameplayRoot").Holding(R("StartSpline", "GameSpline").With("GameSpline=" + Spline(k_endLevel))),
			};
		}

		// A patrol's environment scene: Game and its cameras, and the patrol manager with its sections (a
		// start, two middles, as a patrol may take two, and an end), which it strings together from the
		// patrol's seed, each section loading its own environment scene beside it. The manager comes
		// first: Game's Awake finds it.
		static Root[] PatrolEnvironment()
		{
			return new[] { R("Patrol", "PatrolManager") }.Concat(LevelEnvironment()).ToArray();
		}

		// A patrol section prefab: its gameplay variant (held inactive until chosen) with its start
		// spline (as a level's, its end point's wait standing for the walk through the section; the end
		// section's then ends the patrol), and the name of the environment scene it loads.
		static Root PatrolSection(string environment, string spline)
		{
			return R(environment, "PatrolSection").With("PatrolSection.m_environmentScene=" + environment).Holding(
				R("Gameplay", "PatrolGamePlay").HeldInactive().Holding(R("Spline", "GameSpline").With("GameSpline=" + spline)));
		}

		// A patrol section's environment scene: the root the section takes over, found by its tag.
		static Root[] PatrolSectionEnvironment()
		{
			return new[] { R("Tile").Tagged("PatrolModule") };
		}

		// A start point and an end point a unit behind it, the end point holding the given actions.
		static string Spline(string endActions)
		{
			return "{ \"m_fLength\": 1, \"m_iSubdivSteps\": 1, \"m_sSplineID\": \"Main\", "
				+ "\"m_ControlPoints\": [ { \"m_vPos\": { \"z\": 0 }, \"m_vDir\": { \"z\": 1 }, \"m_fDistance\": 0, \"m_iControlPoint\": 0 }, "
				+ "{ \"m_vPos\": { \"z\": -1 }, \"m_vDir\": { \"z\": 1 }, \"m_fDistance\": 1, \"m_iControlPoint\": 1, \"m_LevelActionList\": " + endActions + " } ], "
				+ "\"m_aPoints\": [ { \"m_vPos\": { \"z\": 0 }, \"m_vDir\": { \"z\": 1 }, \"m_fDistance\": 0, \"m_iControlPoint\": 0 }, "
				+ "{ \"m_vPos\": { \"z\": -1 }, \"m_vDir\": { \"z\": 1 }, \"m_fDistance\": 1, \"m_iControlPoint\": 1 } ] }";
		}

		const string k_walk = "{ \"m_LevelActions_Wait\": [ { \"Duration\": 3 } ], \"m_Types\": [ \"LevelAction_Wait\" ] }";
		const string k_endLevel = "{ \"m_LevelActions_Wait\": [ { \"Duration\": 3 } ], \"m_LevelActions_EndLevel\": [ { \"Delay\": 0 } ], "
			+ "\"m_Types\": [ \"LevelAction_Wait\", \"LevelAction_EndLevel\" ] }";

		// Scene name -> its root objects. The UIScreenGroup_* scenes are built from the registration
		// (ScreenGroups.Register): a PTUIScreenGroup root with a child per screen; the objects listed here
		// for them go under that root too, as the manager keeps a group alive by keeping its root.
		public static readonly Dictionary<string, Root[]> Roots = new Dictionary<string, Root[]>
		{
			{ "Preloader", new[] { R("Preloader", "Preloader", "OBBManager") } },
			{ "BootScene", BootRoots() },
			{ "LoadingScreen", LoadingScreenRoots() },
			{ "Global", new[] { R("[Global]", "Global"), R("GlobalPrefabs", "GlobalPrefabs"), R("BackEndDebug", "BackEndDebug") } },
			// DailyRewards' starter week: a day for each of its m_starterWeekDuration (7), the last a
			// milestone, each naming the reward sets of its reward and of its VIP reward. The supply run's
			// scanner lies outside the supply run (its screen's exit switches the supply run off), held
			// inactive until a scan switches it on.
			{ "FrontEnd", new[] { R("FrontEnd", "FrontEnd").With("FrontEnd.m_StartScreen=" + HomeScreen), R("DailyRewards", "DailyRewards").With("DailyRewards.m_starterWeekRewardsList"), ForceTouch(), R("KnightPhotoStanceCameraManager", "KnightPhotoStanceCameraManager"), R("SupplyRunScaner", "SupplyRunScaner").HeldInactive() } },
			// The levels: each environment scene holds Game and its cameras; Game.Awake loads the level's
			// gameplay scene ("<Env> - <Gameplay>", from the missions' data) beside it.
			{ "RS", LevelEnvironment() },
			{ "HB", LevelEnvironment() },
			{ "FD", LevelEnvironment() },
			{ "RS - RS01_Story", LevelGameplay() },
			{ "RS - RS01_Kill", LevelGameplay() },
			{ "RS - RS02_Story", LevelGameplay() },
			{ "RS - RS02_Time", LevelGameplay() },
			{ "RS - RS03_Story", LevelGameplay() },
			{ "HB - HB01_Story", LevelGameplay() },
			{ "HB - HB01_Kill", LevelGameplay() },
			{ "HB - HB02_Story", LevelGameplay() },
			{ "FD - FD01_Story", LevelGameplay() },
			{ "[RSPatrol]", PatrolEnvironment() },
			{ "[HBPatrol]", PatrolEnvironment() },
			{ "Patrol_Start", PatrolSectionEnvironment() },
			{ "Patrol_Middle1", PatrolSectionEnvironment() },
			{ "Patrol_Middle2", PatrolSectionEnvironment() },
			{ "Patrol_End", PatrolSectionEnvironment() },
			// The in-game screens' blurred background and their success or failure banners.
			{ "UIScreenGroup_InGameUI", new[] { R("InGameUIBackground", "InGameUIBackground").HeldInactive(), R("InGameUIBanners", "InGameUIBanners") } },
			{ "UIScreenGroup_SharedElements", new[]
				{
					R("UIActions", "UIActions", "UIActions_GameServices", "UIActions_Missions", "UIActions_Loyalty"),
					R("UICurrencyBar", "UICurrencyBar"),
					R("UICurrencySpew", "UICurrencySpew"),
					R("UISharedButtonBar", "UISharedButtonBar"),
					R("UIPurchaseHelper", "UIPurchaseHelper"),
				}
			},
			// The tutorial call-out an intervention popup opens and closes, over every screen.
			{ "UIScreenGroup_Dialogs", new[] { R("TutorialCallOut", "TutorialCallOut") } },
		};

		// The prefabs the game loads by name (Resources.Load), by path: made as a scene's objects are.
		public static readonly Dictionary<string, Root> Prefabs = new Dictionary<string, Root>
		{
			{ "Prefabs/UIComponents/StandardTooltip", R("StandardTooltip", "PTUIToolTipLayout") },
			{ "Player/Player", R("Player", "Player", "Rigidbody", "Animator", "MeleePlayer", "FootstepAudio") },
			{ "Player/Shell", R("Shell", "Projectile") },
			{ "Patrol/Start", PatrolSection("Patrol_Start", Spline(k_walk)) },
			{ "Patrol/Middle1", PatrolSection("Patrol_Middle1", Spline(k_walk)) },
			{ "Patrol/Middle2", PatrolSection("Patrol_Middle2", Spline(k_walk)) },
			{ "Patrol/End", PatrolSection("Patrol_End", Spline(k_endLevel)) },
		};

		// A screen's class is UIScreen_<name> but for these.
		public static readonly Dictionary<string, string> ScreenClasses = new Dictionary<string, string>
		{
			{ "Customise", "UIScreen_Customisation" },
			{ "HUD", "HUD" },
			{ "TutorialHUD", "TutorialHUD" },
			// The supply drops screen: UIScreen_SupplyDrops is an empty class; UIScreen_SupplyDrop has its job.
			{ "SupplyDrops", "UIScreen_SupplyDrop" },
		};

		// Component type -> the components its object holds besides (read with GetComponent and used
		// without a null check).
		public static readonly Dictionary<string, string[]> Holds = new Dictionary<string, string[]>
		{
			{ "PTUIScreenGroup", new[] { "CanvasScaler" } },
			{ "LoadingScreenContent", new[] { "Animation" } },
			{ "UIScreen_Home", new[] { "FrontEndPopupManager" } },
			{ "UINotification", new[] { "RectTransform" } },
			{ "PTUIScreen", new[] { "RectTransform" } },
			{ "UIScreen_Wargear", new[] { "ItemCompareLayout" } },
			{ "WargearItemInfoPanel", new[] { "CanvasGroup" } },
			{ "UIScrollRectFocus", new[] { "ScrollRect" } },
			{ "Crafting_PipelineButton", new[] { "PTUIScreenButton" } },
			{ "PTTweenImage", new[] { "Image" } },
			{ "PlayerGun", new[] { "AudioSource" } },
			{ "PTTweenLayout", new[] { "LayoutElement" } },
			{ "PTImageSheen", new[] { "Image" } },
			{ "UIScreen_CampaignMap", new[] { "PTUIIndexBasedSpriteToggler" } },
			// A chapter panel plays its unlock animation (Clips).
			{ "UICampaignChapterPanel", new[] { "Animation" } },
			// A mission button's title is its object's child: the button fades the title's parent in.
			{ "UICampaignMissionButton", new[] { "CanvasGroup", "PTTweenAlpha" } },
			{ "UIScreen_SupplyDrop", new[] { "PTUIIndexBasedSpriteToggler" } },
			{ "AnimatedCrate", new[] { "Animator" } },
			{ "OffCenterProjection", new[] { "Camera" } },
			// The repair dialog's integrity meter ("used from the repair knight dialog").
			{ "UIDialog_RepairKnight", new[] { "UIKnightIntegrityMeter" } },
			// The forge's ingredient slots are buttons; the photo capture and its overlay are cameras.
			{ "CraftingSlot", new[] { "PTUIScreenButton" } },
			{ "PTPhotoCapture", new[] { "Camera" } },
			{ "PTPhotoOverlayCapture", new[] { "Camera" } },
			// A forge advisor's action is a button (it lights it up).
			{ "Crafting_AdvisorAction", new[] { "UINavButton" } },
		};

		// Component type -> its serialized references that the code reads without a null check: "field"
		// gets a blank of the field's type (the owner's own component when its class requires one of
		// that type; else another object of the scene when it holds one of that type; an array, one
		// blank element, or N for "field[N]" where the code indexes it up to N - 1, each in a row object
		// of its own for "field[N]/row"), "field:Type" a blank GameObject holding that component
		// ("Type+Other" for both; for "field[N]:Type", each of the N), for a list the code searches by
		// name, "field:Type=name" a blank of that name in it, "field=parent" the object the owner sits
		// under, and "field[*]" every component of the array's or list's element type that the scene
		// holds; "...@other" makes the blank under the object of the owner's field other (a template
		// kept among its clones); "path=@prefab" sets the prefab of Prefabs at prefab, and
		// "path=&other" the object the owner's field other holds, along a path of fields ("field" set,
		// or added to a list; "field.member"; "field[i].member" in an array's or list's i-th plain
		// element).
		public static readonly Dictionary<string, string[]> Blanks = new Dictionary<string, string[]>
		{
			{ "Preloader", new[] { "m_OBBManager", "m_uiRootDownloadingOBB", "m_uiPermissionRequestBackground", "m_uiRootPermissionReRequest", "m_uiRootPermisionBlocked" } },
			{ "OBBManager", new[] { "m_LoadingOBBScreen" } },
			{ "LoadingScreen", new[] { "m_loadingCamera", "m_loadingScreenContent", "m_audioListener", "m_canvas", "m_skipToFEButton", "m_lowPerformanceWarningDialogDef" } },
			{ "LoadingScreenContent", new[] { "m_missionTitle", "m_missionTitleBanner", "m_buttonsWithVideoAd", "m_buttonsWithoutVideoAd", "m_videoAdButton", "m_bottomOfScreenTitle", "m_missionObjectives", "m_tipText", "m_tipBox", "m_missionImage", "m_loadingIcon", "m_leftAudioTransform", "m_rightAudioTransform", "m_audioBank" } },
			{ "Global", new[] { "m_ScreenFades", "m_gameScreenBlur", "m_uiScreenBlur" } },
			{ "BackEndDebug", new[] { "m_label" } },
			{ "ScreenFades", new[] { "m_StandardFadeQuad:MeshRenderer", "m_FE3DFadeQuad:MeshRenderer", "m_LoadingIndicatorRoot", "m_LoadingIndicatorCanvasGroup" } },
			{ "FrontEnd", new[] { "m_FE3DCamera", "m_FE3DCameraPositions", "m_KnightGroup", "m_KnightRoot:Animator", "m_KnightReflectionRoot:Animator", "m_KnightLocator_Main", "m_KnightLocator_OtherKnightProfile", "m_KnightLocator_EventKnight", "m_Environment", "m_Map", "m_supplyRun", "m_supplyDrop", "m_questsNPC", "m_photoCapture" } },
			{ "SupplyDrop", new[] { "m_cameraAnimObj:Animation", "m_cameraFollow", "m_crates[4]:SupplyDropCrate", "m_cameraGreenCrate", "m_cameraBlueCrate", "m_cameraPurpleCrate", "m_cameraVIPCrate" } },
			{ "UIScreen_Home", new[] { "m_supplyRunButton", "m_supplyRunTimer", "m_supplyRunNotifier", "m_dailyChallengeButton", "m_challengesNotifier", "m_questsButton", "m_multiplayerButton", "m_specialOfferPanel", "m_devMenuButton", "m_facebookButton", "m_facebookButtonTextA", "m_facebookButtonTextB", "m_confirmExitGameDialogDef" } },
			{ "FrontEndPopupManager", new[] { "m_newVersionAvailableDialogDef" } },
			{ "UINavButtonTimer", new[] { "m_root", "m_label", "m_glow", "m_glow2" } },
			{ "UINavButtonNotifier", new[] { "m_button:UINavButton", "m_root", "m_label", "m_glow", "m_spikes1", "m_spikes2" } },
			{ "UISpecialOfferPanel", new[] { "m_valuePackPanel", "m_currencyPackPanel", "m_supplyDropsPanel", "m_title", "m_videoAdButton", "m_offerwallAdButton" } },
			{ "UIShopPanel", new[] { "m_nameText", "m_priceText", "m_image" } },
			{ "UIShopPackPanel", new[] { "m_itemsCount", "m_percentagePanel", "m_percentageText" } },
			{ "UIAdButton", new[] { "m_videoImage", "m_timer", "m_button", "m_textLabel" } },
			{ "UIPlayerLevelDisplay", new[] { "m_levelText", "m_xpBar" } },
			{ "UICurrencySpewInstance", new[] { "m_Image" } },
			{ "MapElements", new[] { "m_grid", "m_mapCameraPositionObj" } },
			// The campaign map (its templates, chapter panels, mission buttons) and mission details screens.
			{ "UIScreen_CampaignMap", new[] { "m_screenGroup", "m_campaignPanel", "m_campaignButtonBar", "m_prevChapterButton", "m_nextChapterButton", "m_togglePatrolsButton", "m_missionButtonTemplate", "m_chapterPanelTemplate:UICampaignChapterPanel", "m_navigationDotTemplate:PTSpriteToggle", "m_togglePatrolsText", "m_patrolsNotifier", "m_patrolsTimer" } },
			{ "UICampaignMissionButton", new[] { "m_standardMissionRoot:CanvasRenderer", "m_patrolMissionRoot:CanvasRenderer", "m_patrolLockedGroup", "m_patrolUnlockedGroup", "m_patrolTitle", "m_patrolSubtitle", "m_patrolLockedMsg", "m_patrolTimer", "m_patrolScanNow", "m_button", "m_missionTitle", "m_newIndicatorPatrol", "m_newIndicatorCampaign", "m_primaryTweener:PTTweenAlpha", "m_rewardCountLabel", "m_crateIcon", "m_starsIcon", "m_lockedIcon", "m_challengeIconRoot", "m_startDot", "m_lineRoots[2]", "m_lineScaleables[2]", "m_attachPoints[2]" } },
			{ "UICampaignChapterPanel", new[] { "m_lockedDisplay:CanvasGroup", "m_stars", "m_patrols", "m_titlesContainer", "m_chapterNameText", "m_chapterTitleText", "m_unlockInstructionsText", "m_chapterDescriptionText", "m_unlockNowButtonText", "m_chapterLockedKeyArt", "m_chapterUnlockedBanner:PTTweenAlpha", "m_lockedStuff", "m_almostUnlockedStuff", "m_campaignStarsElements", "m_patrolMedalElements", "m_andObject", "m_campaignStarMeter", "m_patrolStarMeter", "m_campaignMedalCounterText", "m_patrolMedalCounterText", "m_campaignMedalCogRotTweener", "m_patrolMedalCogRotTweener", "m_campaignMedalCompletedSheen", "m_patrolMedalCompletedSheen" } },
			{ "UIScreen_MissionDetails", new[] { "m_missionDetailsPanel" } },
			// A holder for each challenge a mission has in the game's data (two at most).
			{ "UIMissionDetails", new[] { "m_mainDetailsPanel", "m_title", "m_challengeHolders[2]", "m_scorePanels", "m_leaderBoardPanel:LeaderboardPanel", "m_leaderBoardsButtonText", "m_leaderBoardsButton:UINavButton", "m_leaderBoardRoot", "m_missionDetailsRoot", "m_ObjectiveHeader", "m_ObjectiveInfo", "m_missionDescriptionScrollRect", "m_missionDescription", "m_missionImage", "m_missionRewardIdentifiedText", "m_starRewardRoot", "m_rewardDisplay", "m_bonusItemPanel", "m_bonusItemDisplay", "m_bonusItemChanceText", "m_readyButton", "m_deploymentButton", "m_backButton", "m_rescanPatrolButton:UINavButton", "m_rescanPatrolConfirmDialog" } },
			{ "UIMissionChallengeHolder", new[] { "m_challenge" } },
			// A challenge row's three medals.
			{ "UIMissionChallenge", new[] { "m_challengeName", "m_challengeIcon", "m_medalIcons[3]", "m_patrolIcon", "m_missionIcons", "m_button", "m_newIndicator", "m_selectedTweener:PTTweenSequencer", "m_mapLineRenderer", "m_mapLineEnd", "m_parentMissionDetails=parent" } },
			// A sprite for each of the icons' ids (MissionIcons.SpriteID).
			{ "MissionIcons", new[] { "m_sprites[12]" } },
			{ "LeaderboardPanel", new[] { "m_leaderboardEntry", "m_leaderboardEntryParent", "m_viewTabButtons[3]", "m_NoDataMessage", "m_ScrollRect", "m_Grid", "m_CanvasGroup" } },
			{ "SupplyRun", new[] { "m_scaner", "m_dropsites[1]:SupplyRunDropsite" } },
			{ "UICurrencyBar", new[] { "m_playerLevelDisplay", "m_hardCurrencyValue", "m_softCurrencyValue", "m_starCountValue", "m_patrolCountValue", "m_currencyPanelAlignObj", "m_shopButton", "m_shopButtonGlow", "m_VIPButton", "m_IntegrityButton:KnightRepairButton", "m_OptionsButton", "m_leftPanelOriginTransform", "m_mainBarSectionTransform", "m_currencyAlignXFromNumOreDigits[1]" } },
			{ "UICurrencySpew", new[] { "m_template", "m_root" } },
			// The levels: Game's camera manager, its cameras and main camera; the player prefab's parts.
			{ "Game", new[] { "m_CamMgr" } },
			{ "CameraManager", new[] { "m_MainCamera:OffCenterProjection", "m_Cameras[*]" } },
			{ "InGameUIBackground", new[] { "m_image" } },
			{ "InGameUIBanners", new[] { "m_root" } },
			{ "GameplayRoot", new[] { "StartGameSpline" } },
			{ "PatrolManager", new[] { "m_startSectionPrefabs=@Patrol/Start", "m_sectionPrefabs=@Patrol/Middle1", "m_sectionPrefabs=@Patrol/Middle2", "m_endSectionPrefabs2[0].m_moduleObject=@Patrol/End", "m_orkEnemyDef", "m_chaosEnemyDef" } },
			{ "PatrolSection", new[] { "m_gameplayVariants[*]" } },
			{ "PatrolGamePlay", new[] { "m_startSpline", "m_exitMarker", "m_entranceMarker" } },
			{ "PlayerGun", new[] { "m_MuzzleFlashLight", "AttackDefinition" } },
			{ "PlayerCannon", new[] { "m_ProjectilePrefab=@Player/Shell", "m_EndOfBarrel" } },
			{ "Projectile", new[] { "AttackDef" } },
			{ "HUD", new[] { "m_HUDRoot_Gameplay:CanvasGroup", "m_HUDRoot_Letterboxed:CanvasGroup", "m_HUDRoot_Dialogue:CanvasGroup", "m_CannonCooldowns", "m_CarapaceCooldowns", "m_StubberCooldowns", "m_ScoreboxRoot", "m_TimerRoot", "m_ShieldChargesRoot", "m_PlayerHealthRoot", "m_ShieldCooldown", "m_HealthBar", "m_EnemyHealthBar", "m_BuffBar", "m_FloatingHealthBars", "m_DialogPopups", "m_ThreatIndicatorParent", "m_CrosshairParent", "m_CombatTextParent", "m_ObjectivesRoot", "m_PauseBtn", "m_meleeWeaponsDisabled", "m_cutsceneWeaponsDisabled", "m_MeleeIndicatorsRoot", "m_WeaponButtonsRoot", "m_CanvasScaler", "m_CrosshairTemplates[4]:BaseCrosshair" } },
			{ "BaseCrosshair", new[] { "m_CanvasGroup" } },
			{ "HUDEnemyHealthBar", new[] { "m_barRoot", "m_iconOrk", "m_iconChaos", "m_iconNeutral", "m_barFill" } },
			{ "HUDFloatingHealthBars", new[] { "m_barTemplate", "m_activeBarParent" } },
			{ "HUDMissionDialog", new[] { "m_LeftMissionDialog", "m_RightMissionDialog", "m_BottomMissionDialog" } },
			{ "HUDPause", new[] { "m_button", "m_ButtonImage" } },
			{ "TutorialHUD", new[] { "m_MeleeBarInteraction", "m_fullscreenVignette:PTTweenAlpha" } },
			{ "UIScreen_PauseMenu", new[] { "m_cheatButtons", "m_missionName", "m_missionObjective", "m_SFXButtonText", "m_musicButtonText", "m_VOButtonText", "m_SFXButton", "m_MusicButton", "m_VOButton", "m_lootReviveNag" } },
			{ "HUDHealthBar", new[] { "m_healthBarShakeRoot", "m_barFill", "m_healthLossParticles" } },
			// The results screen: its three panel layouts and tally sequencers (each playing the tally's
			// lines of its layout in turn), each tally line, the five patrol rank images and three time
			// bonus colours it indexes, the three medals of a mission's stars.
			{ "UIScreen_ResultsScreen", new[] { "m_MissionTweenSequencer", "m_PatrolTweenSequencer", "m_SpecialTweenSequencer", "m_patrolMedalPanel", "m_missionMedalPanel", "m_specialMedalPanel", "m_title", "m_missionXPlabel", "m_specialMissionPic", "m_baseScoreTweener", "m_timeBonusTweener", "m_healthBonusTweener", "m_killsTweener", "m_totalScoreTweener", "m_rankImage", "m_rankImageList[5]", "m_rankBuddyMessage", "m_timeBonus", "m_timeBonusColors[3]", "m_patrolRankTweener", "m_patrolMedalTweener", "m_medalTweener", "m_medalInfoTextCycler", "m_missionXPTweener", "m_killXPTweener", "m_totalXPTweener", "m_medalRewardTweener", "m_salvagedOreTweener", "m_totalOreTweener", "m_restartButton", "m_continueButton", "m_boostSalvagedOre", "m_boostTotalXP" }
				.Concat(Sequence("m_MissionTweenSequencer", "m_baseScoreTweener", "m_timeBonusTweener", "m_healthBonusTweener", "m_killsTweener", "m_totalScoreTweener", "m_medalTweener", "m_missionXPTweener", "m_killXPTweener", "m_totalXPTweener", "m_medalRewardTweener", "m_salvagedOreTweener", "m_totalOreTweener"))
				.Concat(Sequence("m_PatrolTweenSequencer", "m_baseScoreTweener", "m_timeBonusTweener", "m_healthBonusTweener", "m_killsTweener", "m_totalScoreTweener", "m_patrolRankTweener", "m_patrolMedalTweener", "m_missionXPTweener", "m_killXPTweener", "m_totalXPTweener", "m_medalRewardTweener", "m_salvagedOreTweener", "m_totalOreTweener"))
				.Concat(Sequence("m_SpecialTweenSequencer", "m_baseScoreTweener", "m_timeBonusTweener", "m_healthBonusTweener", "m_killsTweener", "m_totalScoreTweener", "m_missionXPTweener", "m_killXPTweener", "m_totalXPTweener", "m_salvagedOreTweener", "m_totalOreTweener")).ToArray() },
			{ "ScoreLineTweener", new[] { "m_ScoreValue", "m_ScoreStat" } },
			// The level-up screen: the xp bar it animates, its two groups' tween sequences and its five rewards.
			{ "UIScreen_LevelUp", new[] { "m_playerLevelDisplay", "m_sparkles", "m_continueButton", "m_barGroupTweener:PTTweenSequencer", "m_rewardsGroupTweener:PTTweenSequencer", "m_rewardItemForge", "m_rewardItemHP", "m_rewardItemCustomisation", "m_rewardItemQuest", "m_rewardItemGold" } },
			{ "LevelUpRewardItem", new[] { "m_root", "m_tweener:LevelUpRewardTweener", "m_nameLabel" } },
			{ "LevelUpRewardTweener", new[] { "m_image", "m_text" } },
			{ "UIScreen_FailureScreen", new[] { "m_reasonLabel", "m_dialogueText", "m_dialogueImage", "m_videoAdButton", "m_reviveButton", "m_lostLootPanel", "m_dialoguePanel", "m_reviveInfoTextCycler", "m_restartButton", "m_abortButton", "m_lostLootDisplay", "m_lootReviveNag" } },
			// The lost crates' display: the crate template it copies a crate from, under the display.
			{ "LostLootDisplay", new[] { "m_itemTemplate" } },
			{ "LostLootItem", new[] { "m_Image" } },
			{ "ScoreTotalTweener", new[] { "m_ScoreValue" } },
			{ "ResultsScreenPatrolMedalTweener", new[] { "m_image", "m_text" } },
			{ "ResultsScreenMedalTweener", new[] { "m_medals[3]" } },
			{ "ResultsScreenMedal", new[] { "m_filledImage", "m_skull" } },
			{ "UIScreen_PreMission", new[] { "m_ConsumablesRoot", "m_ConsumablePanels[*]", "m_LoadingScreenContent", "m_InfoTextCycler", "m_buttonBlocker" } },
			{ "UIConsumablePanel", new[] { "m_button", "m_counter", "m_nameLabel", "m_panel", "m_plus", "m_plusBox", "m_activeBlessing", "m_inactiveBlessing", "m_sparkles", "m_smoke", "m_iconBounceRoot" } },
			{ "Player", new[] { "m_SmallGun", "m_PrimaryCannon", "m_Shield", "m_MeleeWeapon", "m_CarapaceWeapon", "m_CameraAnimator", "m_GunCameraAttachPoint", "m_UpperBody" } },
			{ "PTUIDialogManager", Listed(new[] { "m_backgroundBlur", "m_backgroundSolid", "m_defaultDialog" }, "m_externallyReferencedDialogs", null,
				"UIDialog_AdReward", "UIDialog_CurrencyMessage", "UIDialog_DailyRewards", "UIDialog_DEVSeededPatrolTest", "UIDialog_InsufficientConsumables",
				"UIDialog_InsufficientCurrency", "UIDialog_LastChanceDeal", "UIDialog_LootReviveNag", "UIDialog_PatrolRescan", "UIDialog_RepairKnight",
				"UIDialog_ReviewGame", "UIDialog_ServerRewardsPending", "UIDialog_ShopPackDetails", "UIDialog_SoftNotifications", "UIDialog_SpecialMission",
				"UIDialog_StoryPopup", "UIDialog_VIPBenefit")
				.Concat(Listed(new string[0], "m_externallyReferencedDialogDefs", "PTUIDialogDefinition",
				"DialogDef_GameCenterDisabled", "DialogDef_NoConnectionGeneric", "DialogDef_NoConnectionToFacebook", "DialogDef_OfferwallWarning")).ToArray() },
			{ "UIDialog_DailyRewards", new[] { "m_rewardTile_Today", "m_rewardTile_Tomorrow", "m_rewardTile_Milestone", "m_vipBanner", "m_rewardDotContainer", "m_leftDotBookend", "m_connectHintText", "m_devCancelButton", "m_claimButton", "m_claimWaitSpinner", "m_improveButton", "m_notNowButton", "m_neverButton", "m_connectButton", "m_connectTooltipObject", "m_subtitle", "m_rewardDotPrefab", "m_claimErrorDialogDef" } },
			{ "DailyRewardTile", new[] { "DayTextParent", "RewardView" } },
			{ "DailyRewardVIPBanner", new[] { "m_text_1", "m_text_2", "m_rewardViewer", "m_rewardParticles", "m_vipTooltip:PTUIToolTipNew_Simple", "m_sheener", "m_loyaltyIcon", "m_padlock", "m_blackBar" } },
			{ "PTUIToolTipLayout", new[] { "m_text" } },
			{ "UIRewardView", new[] { "m_currencyGroup", "m_consumableGroup", "m_itemGroup", "m_customisationGroup", "m_vipTokenGroup", "m_currencyIcon", "m_consumableIcon", "m_itemIconPlain", "m_itemIconMain", "m_itemIconGlow", "m_custThumbnail", "m_custColor" } },
			{ "PTTextStringID", new[] { "m_TMProObject" } },
			{ "PTUIDefaultDialog", new[] { "m_definition", "m_title", "m_message", "m_buttonAText", "m_buttonBText", "m_buttonCText", "m_buttonA", "m_buttonB", "m_buttonC" } },
			{ "PTUIDialogBoxBackground", new[] { "m_image" } },
			{ "PTUINotificationManager", Listed(new string[0], "m_externallyReferencedNotifications", "UINotificationSimple", "UISimpleNotification")
				.Concat(Listed(new string[0], "m_externallyReferencedNotifications", null,
				"UIQuestCompleteNotification", "UICraftingCompleteNotification", "UIScrapCompleteNotification", "UIAchievementNotification", "UIServerSettingsNotification")).ToArray() },
			{ "UIQuestCompleteNotification", new[] { "m_questNameLabel" } },
			{ "UICraftingCompleteNotification", new[] { "m_nameText", "m_iconBG", "m_icon" } },
			{ "UIScrapCompleteNotification", new[] { "m_currencyText" } },
			{ "UIAchievementNotification", new[] { "m_achievementTitle", "m_achievementDescription" } },
			{ "UINotificationSimple", new[] { "m_titleText", "m_messageText" } },
			{ "SupplyRunScaner", new[] { "m_up", "m_down", "m_left", "m_right" } },
			{ "UIScreen_EnterName", new[] { "m_hiddenElements", "m_buttonsFirstTime", "m_buttonsRename", "m_knightNameInput" } },
			// The first-time popup (the story popup dialog, its two character popups as its two-character layout reaches) and the tutorial call-out it closes.
			{ "UIDialog_StoryPopup", new[] { "m_dialogPopup[2]", "m_dialogPopupAdjuster[2]", "m_characterSprites[1]" } },
			{ "HUDMissionDialogPopup", new[] { "m_image", "m_text", "m_anim" } },
			{ "HUDMissionDialogPopupAdjuster", new[] { "m_line1", "m_line2", "m_dialogueBox" } },
			{ "TutorialCallOut", new[] { "m_arrow" } },
			{ "InterventionArrow", new[] { "m_spikes", "m_mask", "m_pointer" } },
			// A customisation list's rows tell the list they sit under of a tap (the first visit must change something).
			{ "UICustomisationListEntry", new[] { "m_parentList=parent" } },
			{ "KnightNameInput", new[] { "m_nameDisplayText" } },
			{ "PTAnimatingSprite", new[] { "m_sprites" } },
			{ "PTUIScreenGroup", new[] { "UICommon" } },
			{ "UIScreen_Settings", new[] { "m_musicSpriteToggle", "m_SFXSpriteToggle", "m_VOSpriteToggle", "m_DamageTextSpriteToggle", "m_playerIDText", "m_gameVersionText", "m_restorePurchaseBtn", "m_debugInfoText", "m_ReviewSystemNotAvailableDialogDef", "m_helpSatisfactionDialog" } },
			{ "PTSpriteToggle", new[] { "m_imageToToggle" } },
			{ "UIScreen_ViewKnight", new[] { "m_yourKnightRoot", "m_yourFriendsRoot", "m_socialInfo", "m_antisocialInfo", "m_statsPanel", "m_friendsListPanel", "m_inviteButton", "m_wargearButton", "m_craftingButton", "m_shareSnapshotButton", "m_craftingNotification", "m_customisingNotification", "m_fbButtonLoginBtn" } },
			{ "KnightProfileBasicInfo", new[] { "m_levelText", "m_gearScoreText" } },
			{ "KnightProfileStatsPanel", new[] { "m_statsContent", "m_statsHeaderTemplate", "m_statsRowTemplate" } },
			{ "Crafting_ItemsToCollectNotification", new[] { "m_craftingNotification" } },
			{ "Customise_NewItemsUnlocked", new[] { "m_customiseNotification" } },
			{ "UIScreen_Profile", new[] { "m_values1", "m_gearScoreText" } },
			{ "UIScreen_Credits", new[] { "m_creditsScroll" } },
			{ "PTUICreditsScroll", new[] { "m_scrollArea" } },
			{ "UIScreen_Quests", new[] { "m_questPanelTemplate" } },
			{ "UIQuestPanel", new[] { "m_inactiveLayout", "m_activeLayout", "m_questCompletedGroup", "m_questProgressGroup", "m_inactiveInfo", "m_questTimer", "m_questProgress", "m_questProgressBar", "m_questDescription", "m_reward", "m_debugSkipButton", "m_collectButton", "m_goToButton", "m_goToLabel", "m_separator" } },
			// The forge's slots, drag and completed item; friends; the knight photo; the review dialog;
			// the codex; the dev menus and their patrol seed dialog.
			{ "CraftingSlot", new[] { "m_lockIcon", "m_lid", "m_leftLid", "m_rightLid", "m_lidLock", "m_valve", "m_arrowIcon", "m_inProgressIcon", "m_removeButton", "m_iconBG", "m_icon", "m_gearScore", "m_parentScreen" } },
			{ "PTUIDraggable", new[] { "m_screenGroup", "m_canvasGroup" } },
			{ "DraggableInventoryItem", new[] { "m_gearScoreLabel", "m_iconBackground", "m_icon" } },
			{ "Crafting_CompletedItem", new[] { "m_itemInfo" } },
			{ "ItemInfoPanel", new[] { "Frame", "BodyText" } },
			{ "FriendsListPanel", new[] { "m_listEntryTemplate:FriendsListEntry", "m_youHaveNoFriends", "m_tapFriendToolTip", "m_profileErrorDialogDef" } },
			{ "UIScreen_KnightPhoto", new[] { "m_photoFlash", "m_photoFlashObject", "m_takePhotoRoots", "m_sharingPanelRoots", "m_captureDisplay", "m_zoomSlider", "m_rollSlider", "m_cameraPanWidget", "m_poseLabel", "m_sharingPanelNormal", "m_sharingPanelPleaseWait", "m_saveSuccessDialog", "m_postToFBConfirmDialog", "m_postToFBSuccessDialog", "m_postFailDialog" } },
			{ "PTPhotoCapture", new[] { "m_mtlSetAlpha", "m_overlayCapture", "m_knightPhotoOverlay" } },
			{ "PTPhotoOverlayCapture", new[] { "m_overlayRoot" } },
			{ "KnightPhotoOverlay", new[] { "m_knightName", "m_knightLevel", "m_knightGearRating" } },
			// A stance for each of the photo screen's six poses.
			{ "KnightPhotoStanceCameraManager", new[] { "m_nearPosObj", "m_farPosObj", "m_pivotPosObj", "m_stances[6]" } },
			{ "UIDialog_ReviewGame", new[] { "m_leftKnightImg", "m_middleKnightImg", "m_righttKnightImg", "m_rateNeverButton" } },
			// The codex's entry template is the first child of the entries' parent (the screen skips it).
			{ "UIScreen_Codex", new[] { "m_progressText", "m_progressBar", "m_contentText", "m_contentImage", "m_scrollRect", "m_codexEntryParent:GridLayoutGroup", "m_codexEntryTemplate:UICodexEntry@m_codexEntryParent" } },
			{ "UICodexEntry", new[] { "m_text", "m_backgroundRect", "m_newMarker" } },
			{ "UIScreen_DevMenu", new[] { "m_lockToggleText", "m_autoLoadoutButtonText", "m_wargearCheatsButtonText", "m_interventionsButtonText", "m_qualityButton", "m_resolutionButton", "m_bloomButton", "m_lutButton", "m_fakeMissionsButtonText", "m_languageText", "m_hideHUDButtonText", "m_showFPSButtonText", "m_unlockXMissionsText", "m_showTouchesButtonText", "m_showGameplaySafezoneText", "m_meleeDebugButtonText", "m_togglePatrolUnitDespawnDebugButtonText", "m_toggleAdDebugText", "m_debugAdvertsDialogDef", "m_localNotificationDialogDef", "m_abTestOutput", "m_incrFakeCampaignMedalBtn", "m_incrFakePatrolMedalBtn" } },
			{ "UIScreen_DevMissions", new[] { "m_LevelListEntryTemplate" } },
			// A level row's three stars.
			{ "LevelListEntry", new[] { "m_IDLabel", "m_NameLabel", "m_ChalIDLabel", "m_ChalNameLabel", "m_ChalDescLabel", "m_ChalButtonLabel", "m_EnemyLevelLabel", "m_totalScoreLabel", "m_stars[3]" } },
			{ "UIScreen_DevLoot", new[] { "m_ListEntryTemplate" } },
			{ "DevLootItemListEntry", new[] { "m_NameLabel", "m_SlotLabel", "m_TemplateLabel" } },
			{ "UIDialog_DEVSeededPatrolTest", new[] { "m_patrolEnvText", "m_SeedDisplayText", "m_PeriodicChallengeIDDisplayText", "m_ProgressionLevelText", "m_patrolModeBtnText" } },
			{ "QuestsNPC", new[] { "m_model:Animation" } },
			// The benefits table: a row for each VIP level above none (Resources/CoreValues.xml's VIPBens).
			{ "UIScreen_VIP", new[] { "m_title", "m_message", "m_collected", "m_yesButton", "m_noButton", "m_okButton", "m_benefitsLists[3]" } },
			{ "VIPBenefitsList", new[] { "m_title", "m_requires", "m_benefits[6]", "m_vipIconBG", "m_highlightingColors[2]" } },
			{ "UIScreen_Shop", new[] { "m_valuePacksGrid", "m_supplyDropsGrid", "m_hardCurrencyGrid", "m_softCurrencyGrid", "m_freeGoldButton", "m_backButtonRectTransform", "m_barRectTransform", "m_packsNavButton", "m_packsPanelButton", "m_disableValuePackPanel", "m_disableSupplyDropPanel", "m_disableSupplyDropMessage", "m_supplyDropNavButton", "m_supplyDropPanelButton" } },
			{ "UIScreen_Wargear", new[] { "m_inventoryItemWindow", "m_inventoryItemList", "m_slotButtonHolder", "NoItemsMessage", "EquippedItemPanel", "ComparisonItemPanel", "ComparisonCancelButton:Button", "m_draggableItem", "m_itemDropArea", "m_itemDropTutorialBoundary", "m_itemDropTutorialFinger", "m_advisorWindow", "m_repaintButton", "m_inventoryPanel", "m_inventoryPanelTitleText", "m_overallGearScoreText", "m_craftingNotification", "m_customisingNotification", "m_enterMissionButton", "m_enterMissionButtonText", "m_backButton", "m_customisationButton", "m_craftingButton", "m_autoEquipButton", "m_deploymentBar", "m_slotsPanelRect", "m_requirementsPanel", "m_newCarapaceWeaponCallout", "m_destroyItemChecker", "m_warnLoadoutDialog", "m_warnLoadoutWithAutoEquipDialog", "m_warnLoadoutManualEquipDialog", "m_warnAlreadyEquippedDialog" } },
			// A slot's requirements: an icon and gear score for each sub-type of the slot that a mission names,
			// at most the cannon's four, an "or" between them.
			{ "WargearRequirements", new[] { "m_iconBackgrounds[4]", "m_icons[4]", "m_orSeparators[3]", "m_gearScores[4]", "m_requiresText" } },
			// Deploy mode's hotlinks, shown in place of the list when no item can meet a mission's requirement:
			// the forge advisor's actions, as on the forge's message area.
			{ "WargearAdvisorHotlinks", new[] { "m_actionsScrollArea", "m_actionsList", "m_actionsTemplate:Crafting_AdvisorAction" } },
			{ "InventoryItemList", new[] { "m_entryPrefab", "m_content", "m_scrollRect" } },
			{ "ItemCompareLayout", new[] { "m_equippedInfoPanel", "m_comparingInfoPanel", "m_equipButton" } },
			{ "UIScreen_SocialLogin", new[] { "m_FBConnectRoot", "m_FBConnectedRoot", "m_FBMessage", "m_GCConnectRoot", "m_GCConnectedRoot", "m_GCMessage", "m_GPGSConnectRoot", "m_GPGSConnectedRoot", "m_GPGSMessage", "m_ContinueButton:UINavButton", "m_FBRoot", "m_GCRoot", "m_GPGSRoot", "m_goToGCDialogDef", "m_failedToConnectDialogDef" } },
			{ "WargearItemInfoPanel", new[] { "Frame", "BodyText" } },
			{ "InventoryItemListEntry", new[] { "NameLabel", "MainButton:Image", "ScrapButton" } },
			{ "DestroyItemChecker", new[] { "m_lastSlotItemDialogDef", "m_warningLastSubTypeDialogDef" } },
			{ "UIScreen_Customisation", new[] { "m_tabs", "m_slotBar", "m_selectedSlotLabel", "m_liveriesRoot", "m_customisationRoot", "m_customisationRootSimple", "m_randomizeButton", "m_cancelButton", "m_finishedButton", "m_unlockButton", "m_unlockButtonText", "m_toggleLiveriesButtonText", "m_toggleModeButtonText", "m_bonusStatPanel", "m_bonusStatInfo", "m_liveryList", "m_primaryColorList", "m_simpleColorList", "m_trimColorList", "m_emblemList", "m_detailColorList", "m_detailPatternList", "m_detailLayoutList", "m_buttonThumbnailMainColor", "m_buttonThumbnailDetailColor", "m_buttonThumbnailTrimColor", "m_buttonThumbnailEmblemImage", "m_buttonThumbnailPatternImage", "m_buttonThumbnailLayoutImage", "m_cantUnlockDialogDefinition", "m_fullKnightWarningDialogDefinition", "m_randomiseConfirmDialogDefinition", "m_youMustChangeSomethingDialogDefinition", "m_cancelConfirmDialog", "m_debugTexture" } },
			// The tab strip's buttons: the customisation screen sets tabs 4 and 5 by index.
			{ "UITabButtons", new[] { "m_tabs[6]" } },
			{ "UIPaintColorList", new[] { "m_template:UIPaintColor", "m_scrollRectFocus" } },
			{ "UICustomisationTextureList", new[] { "m_template:UICustomisationTexture", "m_scrollRectFocus" } },
			{ "UICustomisationLiveryList", new[] { "m_template:UICustomisationLivery", "m_scrollRectFocus" } },
			{ "UIPaintColor", new[] { "m_paint", "m_frame", "m_lock", "m_lockDarkeningQuad", "m_none", "m_newUnlock" } },
			{ "UICustomisationTexture", new[] { "m_thumb", "m_frame", "m_lock", "m_lockDarkeningQuad", "m_newUnlock" } },
			{ "UICustomisationLivery", new[] { "m_thumb", "m_frame", "m_lock", "m_nameLabel", "m_lockedText", "m_playerNameLabel", "m_GroupStandard", "m_GroupCustomisable", "m_newUnlock" } },
			{ "ScrollRect", new[] { "m_Content" } },
			{ "UICustomisationPaintButtonThumbnail", new[] { "m_none" } },
			{ "UICustomisationImageButtonThumbnail", new[] { "m_thumb", "m_none" } },
			{ "UIScreen_Crafting", new[] { "m_messageArea", "m_forgingRightPanel", "m_pipesRoot", "m_castRoot", "m_lockedPipeline", "m_unlockedPipeline", "m_pipelineSelectionArea", "m_sourceItemsArea", "m_upgradesArea", "m_upgradesRoot", "m_upgradesToggleButton", "m_supplyDropButton", "m_doneButton", "m_upgradesToggleButtonText", "m_unlockSlotDialogDef", "m_unlockVIPSlotDialogDef", "m_destroyItemChecker", "m_draggableItem", "m_itemDropArea", "m_itemDropAreaTutorialObject", "m_tutorialDragAnimation", "m_titleText", "m_subtitleText" } },
			{ "Crafting_MessageArea", new[] { "m_messageText", "m_actionsAreaParent", "m_actionsList", "m_actionsTemplate:Crafting_AdvisorAction" } },
			{ "Crafting_AdvisorAction", new[] { "m_actionTextTop", "m_actionTextBottom", "m_itemIconBG", "m_itemIcon", "m_otherIcon" } },
			{ "Crafting_LockedPipeline", new[] { "m_lockedPipelineButtonText", "m_slotsParent", "m_parentScreen" } },
			{ "Crafting_UnlockedPipeline", new[] { "m_templatesPanel:UIScrollRectFocus", "m_templatesPanelLowestGearScore", "m_templatesButtonPrefab", "m_templatesList", "m_pipelineHeadingText", "m_pipelineSubHeadingText", "m_slotsParent", "m_commonElements", "m_autoFillSlotButton", "m_hardCurrencyButton", "m_hardCurrencyButtonText", "m_softCurrencyButton", "m_softCurrencyButtonText", "m_skipCraftingCurrencyButton", "m_skipCraftingCurrencyButtonText", "m_PreCraftingPanel", "m_InProgressPanel", "m_completedPanel", "m_collectButton", "m_collectAndEquipButton", "m_pipesRoot", "m_castRoot", "m_qualityChance", "m_chanceBars[5]/row", "m_minGearScore", "m_targetItemIconBG", "m_targetItemIcon", "m_completedItemHolder", "m_parentScreen", "m_cappedItemTooltip" } },
			{ "CraftingTemplate", new[] { "m_iconImageBG", "m_iconImage", "m_lockedImage", "m_button", "m_typeText", "m_equippedItemIconBG", "m_equippedItemIcon", "m_gearScoreText" } },
			{ "Crafting_UpgradesArea", new[] { "m_leftItemStats", "m_rightItemStats", "m_selectAnItemText", "m_itemName", "m_itemIconBG", "m_itemIconFG", "m_itemTitleElements", "m_arrows", "m_upgradeButton", "m_upgradeButtonText", "m_upgradeButtonProgressBar", "m_doneButtonText", "m_preUpgradeElements", "m_postUpgradeElements", "m_parentScreen", "m_noItemsForUpgradeText", "m_inventoryCanvasGroup", "m_buttonBarCanvasGroup" } },
			{ "UpgradingItemStats", new[] { "m_titleText", "m_gearScoreText", "m_upgradeDots", "m_statsText", "m_questionMark", "m_missionReqText", "m_obscuringElement", "m_glowTweener:PTTweenAlpha", "m_scaleTweener:PTTweenScale" } },
			// The forge's four pipeline buttons: the selection area refreshes buttons 0 to 3.
			{ "Crafting_PipelineSelectionArea", new[] { "m_pipelineButtons[4]", "m_parentScreen" } },
			{ "Crafting_PipelineButton", new[] { "m_availableText", "m_lockedText", "m_inProgressText", "m_itemIconBG", "m_itemIcon", "m_timeRemainingText", "m_completedText", "m_selected", "m_parentArea=parent" } },
			{ "Crafting_SourceArea", new[] { "m_sourceItemsPanel", "m_noItemsText", "m_parentScreen", "m_inventoryItemList" } },
			// The six reward slots (the screen's NUMBER_REWARDS; it indexes them by the player's six
			// collected flags, and slots 2 and 3 by number).
			{ "UIScreen_SupplyRun", new[] { "m_backButton", "m_freeButton", "m_videoAdButton", "m_buyButton", "m_timer", "m_rewardsPanel", "m_noRewardsText", "m_costText", "m_subtitlePanel", "m_rewards[6]", "m_map:UISupplyRunLocatorManager", "m_devButton" } },
			{ "UISupplyRunReward", new[] { "m_chanceText" } },
			// Salvage crates, deals, supply drops, the supply run's sites, VIP, repair and the shortfall dialogs.
			{ "UIScreen_OpenSalvage", new[] { "m_titleText", "m_continueButton", "m_itemListEntryTemplate:WargearItemListEntry+LootItemListEntry", "m_rewardListEntryTemplate:RewardItemListEntry+LootItemListEntry", "m_openingCratePanel", "m_listParent", "m_crateSceneRoot", "m_crateSpawningParent", "m_crateCamera", "m_crateCameraOffsetProjection", "m_cratePrefab:AnimatedCrate", "m_scrollRectFocus", "m_selectedItemInfo", "m_lootBoosterPanel", "m_lootBoosterTweener", "m_fastForwardIcon" } },
			{ "OpeningCratePanel", new[] { "m_barFill" } },
			{ "ResultsBoosterTweener", new[] { "m_image" } },
			{ "AnimatedCrate", new[] { "m_crateBase", "m_crateShadow:MeshRenderer", "m_crateSetups[1]", "m_sharedTintableMtl", "m_sharedGlowMtl", "m_iconWargearBase", "m_iconWargearCutout", "m_iconOre", "m_iconGold", "m_iconConsumable", "m_iconCustomisation" } },
			{ "UIScreen_Deal", new[] { "m_title", "m_bannerImage", "m_revives", "m_vipTokens", "m_vipTokensImages[6]", "m_reviveImages[2]", "m_currency", "m_softCurrencyIcon", "m_hardCurrencyIcon", "m_pricePanel", "m_percentageText", "m_newPriceText", "m_oldPriceText", "m_itemsCount", "m_itemsCountAndLivery", "m_itemTemplate", "m_timer" } },
			{ "UIDialog_ShopPackDetails", new[] { "m_packPanel", "m_limitedPackPanel", "m_descriptionText", "m_testInterstitialButton" } },
			{ "UIScreen_SupplyDrop", new[] { "m_titleLabel", "m_subtitleLabel", "m_randomCratesLabel", "m_cratesX1Cost", "m_cratesX1Button", "m_cratesX3Cost", "m_cratesX3Button", "m_crateImage", "m_nextButton", "m_previousButton", "m_backButton", "m_navigationDotTemplate:PTSpriteToggle+Image", "m_buttonBar", "m_cratePanel", "m_customisationIcon", "m_swipeArea" } },
			{ "SupplyDropCrate", new[] { "m_doorUpper:Animation", "m_doorLower:Animation", "m_crate:Animation", "m_glow:Animation" } },
			{ "SupplyRunDropsite", new[] { "m_locaterInner", "m_locaterOutter", "m_launchPod" } },
			{ "UISupplyRunLocatorManager", new[] { "m_locators[1]:UISupplyRunLocator" } },
			{ "UISupplyRunLocator", new[] { "m_titleText" } },
			// A sprite for each of the six benefits a VIP level lists.
			{ "UIDialog_VIPBenefit", new[] { "m_titleText", "m_descriptionText", "m_sprites[6]", "m_icon" } },
			{ "UIDialog_RepairKnight", new[] { "m_repairEnabled", "m_repairDisabled", "m_videoAdButton", "m_title", "m_integrityPercentage", "m_combatEffectiveness", "m_repairTime", "m_repairCost" } },
			{ "UIKnightIntegrityMeter", new[] { "m_outerImage", "m_innerImage", "m_glowImage", "m_integrityColors[4]" } },
			{ "KnightRepairButton", new[] { "m_borderBG", "m_border", "m_fill", "m_invertedFill", "m_divisions[2]", "m_colours[2]" } },
			{ "UIDialog_InsufficientCurrency", new[] { "m_panel01", "m_panel02", "m_warningText", "m_shopButton" } },
			{ "UIDialog_InsufficientConsumables", new[] { "m_panel01", "m_panel02", "m_panel03", "m_InfoLabel" } },
			{ "UIDialog_PatrolRescan", new[] { "m_currencyLabel", "m_videoAdButton" } },
			{ "UIDialog_LootReviveNag", new[] { "m_textMessage1", "m_textMessage2", "m_lostLootDisplay" } },
			// The two tab button sets (Packs, Soft and Hard currency buttons, indexed by the screen's
			// constants) and the six sparkle prefabs of each currency, one per pack size.
			{ "UIScreen_ShopPackDetails", new[] { "m_currencyPanel:UIShopCurrencyPanel", "m_packPanel:UIShopPackPanel", "m_limitedPackPanel:UIShopPackPanel", "m_scrollView:ScrollRect", "m_scrollPanel", "m_softCurrencySparkles[6]", "m_hardCurrencySparkles[6]", "m_buttonSet1[3]:PTUIScreenButton", "m_buttonSet2[3]:PTUIScreenButton", "m_supplyDropButton" } },
			// The game's services: the purchase helper's dialogs.
			{ "UIPurchaseHelper", new[] { "m_Purchasing", "m_CouldntStartPurchase", "m_CouldntConnectToStore", "m_NoInternet", "m_RestoreItemFail", "m_RestoreProcessFail", "m_Restoring" } },
			// The front end's actions: the spend confirmation and the inventory cap warning.
			{ "UIActions", new[] { "m_spendCurrencyDialogDef", "m_inventoryCapDialogDef" } },
			{ "PTUICommon", new[] { "m_UIBackgroundCamera", "m_UIMainCamera", "m_UIDialogCamera", "m_EventSystem:EventSystem", "m_PCInput" } },
		};

		// The blanks a list the code searches by name holds: "field:Type=name" for each name, the type
		// being the name itself when type is null (a dialog's class is named as its object).
		static string[] Listed(string[] blanks, string field, string type, params string[] names)
		{
			List<string> specs = new List<string>(blanks);
			foreach (string name in names)
			{
				specs.Add(field + ":" + (type ?? name) + "=" + name);
			}
			return specs.ToArray();
		}

		// A tally sequencer's entries, the owner's tweeners given, in turn.
		static string[] Sequence(string sequencer, params string[] tweeners)
		{
			List<string> specs = new List<string>();
			for (int i = 0; i < tweeners.Length; i++)
			{
				specs.Add(sequencer + ".m_tweenerSequence[" + i + "].tweener=&" + tweeners[i]);
			}
			return specs.ToArray();
		}

		// Component types whose objects the scene holds inactive: the code shows them with
		// SetActive(true) (dialogs when opened, notifications when shown, a list's rows made from its
		// template when the list is filled).
		public static readonly string[] Inactive = { "PTUIDialogBase", "PTUINotification", "UICustomisationListEntry", "BaseCrosshair" };

		// Component type -> the values the scene sets on each of its objects that the code needs ("field=value",
		// "Type.field=value" on its object's component of that type; "Type.field[]" for a blank array's
		// elements, the i-th value on the i-th element's object):
		// Home shows the currency bar (whose integrity button opens the repair dialog); the scanner's turn
		// (degrees a second) that ends its scan; the one drop site's ID and its locator's; a loot crate's
		// animator runs on unscaled time (the salvage screen opens crates in a level with the game paused).
		public static readonly Dictionary<string, string[]> Values = new Dictionary<string, string[]>
		{
			{ "AnimatedCrate", new[] { "Animator.m_UpdateMode=UnscaledTime" } },
			{ "UIScreen_Home", new[] { "UsesCurrencyBar=true" } },
			{ "SupplyRunScaner", new[] { "m_rotSpeed=180" } },
			// Wargear's requirements panel grows in (its share a second) as a slot's item falls short of the
			// mission's requirement; at none it never shows.
			{ "UIScreen_Wargear", new[] { "m_inventoryHeightChangeSpeed=4" } },
			// A results total's one-shot at its pulse, which stops its looping tally sound and hands the source
			// back to PTAudio (an ID PTAudio does not hold plays nowhere); with none the loop dies with the
			// screen and the next results' low-pass sweep reads the destroyed source.
			{ "ScoreTotalTweener", new[] { "m_audioID=InGameUI_Popup_Total" } },
			// The forge's four line buttons, each on its own line.
			{ "Crafting_PipelineSelectionArea.m_pipelineButtons[]", new[] { "Crafting_PipelineButton.m_pipelineIndex=0", "Crafting_PipelineButton.m_pipelineIndex=1", "Crafting_PipelineButton.m_pipelineIndex=2", "Crafting_PipelineButton.m_pipelineIndex=3" } },
			// The forge's upgrade button's progress bar (its only fill tween): its curve, the tween's value from 0
			// to 1; the upgrade ends when it reaches 1.
			{ "PTTweenFillImage", new[] { "curve={ \"m_Keys\": [ { \"m_Time\": 0, \"m_Value\": 0, \"m_OutTangent\": 1 }, { \"m_Time\": 1, \"m_Value\": 1, \"m_InTangent\": 1 } ] }" } },
			// A pack panel's saving: the text id the deal screen formats the same saving with.
			{ "UIShopPackPanel", new[] { "m_percentageStringID" } },
			{ "SupplyRunDropsite", new[] { "m_ID=1" } },
			{ "UISupplyRunLocator", new[] { "m_ID=1" } },
		};

		// Component type -> the clips its object's Animation holds, which the code plays by name.
		public static readonly Dictionary<string, string[]> Clips = new Dictionary<string, string[]>
		{
			{ "UICampaignChapterPanel", new[] { "ChapterUnlock" } },
		};

		// Component type -> the values a scene sets on it that follow the game's data (Resources/), set as
		// the scene is made.
		public static readonly Dictionary<string, Action<Component>> FromData = new Dictionary<string, Action<Component>>
		{
			{ "MapElements", MapChapters },
			// The template of the map's mission buttons is laid out on a mission (it reads it as it
			// wakes): the campaign's first.
			{ "UICampaignMissionButton", c => SceneBuilder.SetValues(c.gameObject, new[] { "UICampaignMissionButton.m_missionID=" + GameData.GetInstance().GetChapter(1).GetLevelID(0) }) },
		};

		// The front end's map: a root for each chapter after the prologue, then the patrols' root (the
		// last), each holding a MissionModel for each of the chapter's missions, named by its ID (the
		// model takes its mission index from it as it wakes).
		static void MapChapters(Component map)
		{
			GameData data = GameData.GetInstance();
			List<GameObject> chapters = new List<GameObject>();
			for (int i = 1; i < data.GetNumChapters(); i++)
			{
				chapters.Add(MapChapter(data.GetChapter(i), map.transform));
			}
			chapters.Add(MapChapter(data.GetPatrols(), map.transform));
			((MapElements)map).m_chapters = chapters.ToArray();
		}

		static GameObject MapChapter(GameDataChapter chapter, Transform map)
		{
			GameObject root = new GameObject(chapter.GetID());
			root.transform.SetParent(map, false);
			for (int i = 0; i < chapter.GetNumLevels(); i++)
			{
				string id = chapter.GetLevelID(i);
				GameObject model = new GameObject(id);
				model.transform.SetParent(root.transform, false);
				model.AddComponent<MissionModel>();
				SceneBuilder.SetValues(model, new[] { "MissionModel.m_missionID=" + id });
			}
			return root;
		}

		// Component type, or "Type.field" for a blank (each element's, for an array), -> children the code
		// finds by name or by index: "name", a path "name/name", "name:Type" holding that component (its
		// blanks filled), "name:Type.field=value" with that scene value.
		public static readonly Dictionary<string, string[]> Children = new Dictionary<string, string[]>
		{
			{ "LoadingScreenContent", new[] { "ContinueButtonGroup" } },
			// The drop pod the supply run's sounds play from; an icon of each item a deal lists.
			{ "SupplyRunDropsite", new[] { "Launch_POD/DA_Droppod_Decorative" } },
			{ "UIScreen_Deal.m_itemTemplate", new[] { "Icon:RawImage" } },
			// A challenge row's medal: its lit star over the unlit one.
			{ "UIMissionChallenge.m_medalIcons", new[] { "Lit/Star:Image" } },
			// FrontEnd.ChangeCamera throws when no camera position has the name; the names the code
			// passes, and "Default", UIFrontEndScreen's scene camera unless the scene sets another.
			{ "FrontEnd.m_FE3DCameraPositions", new[] { "Default", "FEScreen_Home", "FEScreen_NameKnight", "FEScreen_EventDetails", "FEScreen_EventsOverview", "FEScreen_MissionDetails", "FEScreen_Shop", "FEScreen_ViewKnight", "ItemSlot_None", "ItemSlot_Helm", "ItemSlot_Chest", "ItemSlot_Pauldrons", "ItemSlot_Legs", "ItemSlot_Carapace", "ItemSlot_Shield", "FEScreen_KnightPhoto_Zoomed", "FEScreen_KnightPhoto_ZoomedPivot" } },
			// The pre-mission screen's panels, one for each boost a mission can use.
			{ "UIScreen_PreMission.m_ConsumablesRoot", new[] { "XP:UIConsumablePanel.m_consumableType=BoostXP", "Loot:UIConsumablePanel.m_consumableType=BoostLoot", "Currency:UIConsumablePanel.m_consumableType=BoostCurrency", "Knight:UIConsumablePanel.m_consumableType=BoostKnight" } },
			// The forge's ingredient slots, one for each of the core values' six crafting slots.
			{ "Crafting_UnlockedPipeline.m_slotsParent", new[] { "Slot0:CraftingSlot.m_slotIndex=0", "Slot1:CraftingSlot.m_slotIndex=1", "Slot2:CraftingSlot.m_slotIndex=2", "Slot3:CraftingSlot.m_slotIndex=3", "Slot4:CraftingSlot.m_slotIndex=4", "Slot5:CraftingSlot.m_slotIndex=5" } },
			// The dev menu's FPS and touch displays, which it finds under the global object by name.
			{ "Global", new[] { "Debug_PerformanceCanvas", "Debug_MultiTouchDisplay" } },
			// The anchors each photo stance holds.
			{ "KnightPhotoStanceCameraManager.m_stances", new[] { "NearPos", "FarPos", "Pivot" } },
		};
	}
}
