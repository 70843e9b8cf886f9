/*
 * Singleton with static lists that owns every loaded PTUIScreen and moves between screens one at a
 * time. Screen groups are registered by scene name with usage flags and screen names, and their
 * scenes are loaded additively. Each group's Awake calls OnScreenGroupLoaded, which adds and
 * initialises its screens. ActivateScreen only records a target and marks the current screen
 * ExitPending. Update then runs the change: begin exit, wait for the fade, exit, enter the target,
 * and later unload the old group if it has no usage flags. An unloaded target starts an async
 * group load, and the activation finishes when that load completes. Back navigation uses a map
 * from each screen name to the screen it was entered from.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PTUIScreenManager : MonoBehaviour 
{
	public const string CRAFTING_SCREEN_ID = "Crafting";
	public const string SUPPLY_DROPS_SCREEN_ID = "SupplyDrops";
	public const string WARGEAR_SCREEN_ID = "Wargear";
	public const string HOME_SCREEN_ID = "Home";
	public const string OPEN_SALVAGE_SCREEN_ID = "OpenSalvage";
	public const string SOCIAL_LOGIN_SCREEN_ID = "SocialLogin";
	public const string VIP_SCREEN_ID = "VIP";

	private static TalroLor 			s_Log = TalroLor.Create("UIScreenManager");

	private static PTUIScreenManager	s_Instance = null;
	private static PTUICommon			s_UICommon = null;

	/// <summary>
	/// Entries are never removed from this list; a null groupRoot marks a registered group that is
	/// not loaded.
	/// </summary>
	private static List<PTUIScreenGroupEntry> 	s_ScreenGroups = new List<PTUIScreenGroupEntry>();
	/// <summary>
	/// This flat list is searched by FindScreenByName, so if two screens share a name the first one
	/// is found.
	/// </summary>
	private static List<PTUIScreen>				s_Screens = new List<PTUIScreen>();

	private PTUIScreen			m_CurrentScreen;
	/// <summary>
	/// This is the target screen. Update keeps transitioning while it differs from m_CurrentScreen.
	/// </summary>
	private PTUIScreen			m_UpcomingScreen;
	/// <summary>
	/// Set to the screen being left, and cleared once the current screen is Active again.
	/// </summary>
	private PTUIScreen			m_OutgoingScreen;
	private PTUIScreenActivate	m_ActivateType;
	/// <summary>
	/// Names the screen that has exited, so Update can check whether its group should be unloaded.
	/// </summary>
	private string				m_ScreenToUnload;
	/// <summary>
	/// While this is true an ExitPending screen does not begin its exit and a fading screen is not
	/// finished, so the transition holds.
	/// </summary>
	private bool 				m_bFreezeExitingScreen;
	private bool				m_bReEntry;
	private bool				m_goingBack;
	private string				m_prevScreenName = string.Empty;
	/// <summary>
	/// Maps a screen name to the screen name it was entered from. A later forward entry overwrites
	/// the earlier one.
	/// </summary>
	private Dictionary<string, string> m_backScreenNames = new Dictionary<string, string>();
	
	private string 				m_strScreenGroupLoadingScreen;
	private PTUIScreenActivate	m_eScreenGroupLoadingActivate;
	private float 				m_fScreenGroupLoadingTimer;
	private AsyncOperation 		m_AsyncLoadingOp;
	
	/// <summary>
	/// Counts the frames Update skips after an async load, so the time step can settle.
	/// </summary>
	private int					m_delayToStabiliseTimestep = 0;
	private const int			k_iFramesToStabiliseTimestep = 2;
	private static string		s_strScreensLoaded = string.Empty;
	/// <summary>
	/// Once any group load has been requested, OnScreenGroupLoaded stops loading parent scenes.
	/// </summary>
	private static bool 		s_bDontLoadParentScene = false;

	//==================================================================================================
	public static void 	CreateInstanceIfRequired()
	{
		if (s_Instance == null)
		{
			GameObject instanceObj = new GameObject("[UIScreenManager]");
			// DontDestroyOnLoad lets the manager and everything parented under it, such as the
			// shared common object and adopted groups, survive scene changes.
			DontDestroyOnLoad(instanceObj);
			s_Instance = instanceObj.AddComponent<PTUIScreenManager>();

			// Force registration of screen groups
			ScreenGroups.Register();
		}
	}

	//==================================================================================================
	public static void RegisterScreenGroup(string strScene, int iUsageFlags, string[] astrScreenNames, bool withinAnotherScene = false)
	{
		CreateInstanceIfRequired();

		// Re-registering the same scene overwrites its flags and names but keeps any loaded root
		// and screens.
		PTUIScreenGroupEntry sge = GetScreenGroupEntry(strScene);
		sge.iUsageFlags = iUsageFlags;
		sge.astrScreens = astrScreenNames;
		sge.withinAnotherScene = withinAnotherScene;
	}

	//==================================================================================================
	public static bool LoadScreenGroups(int iUsageFlags, bool oneAtATime = false)
	{
		CreateInstanceIfRequired();
		
		// Groups sharing no flag with the request are unloaded first, then matching groups that
		// are not loaded are loaded. For example, with a FrontEnd group (1) and a Game group (2),
		// a request for 2 unloads FrontEnd and loads Game.
		UnloadScreenGroups(iUsageFlags);
		
		int iCount = s_ScreenGroups.Count;
		for (int i = 0; i < iCount; ++i)
		{
			if (s_ScreenGroups[i].groupRoot == null && (s_ScreenGroups[i].iUsageFlags & iUsageFlags) > 0)
			{
				// Groups marked withinAnotherScene are not loaded here, but they still set the
				// parent-scene flag. With oneAtATime the method returns false right after starting
				// one load; otherwise it returns true.
				if (!s_ScreenGroups[i].withinAnotherScene)
				{
					System.GC.Collect();
					Application.LoadLevelAdditive(s_ScreenGroups[i].strSceneName);
					if(oneAtATime) 
					{
						s_bDontLoadParentScene = true;
						return false;
					}
				}
				s_bDontLoadParentScene = true;
			}
		}
		return true;
	}

	//==================================================================================================
	public static IEnumerator LoadScreenGroupsAsync(int iUsageFlags)
	{
		CreateInstanceIfRequired();
		
		UnloadScreenGroups(iUsageFlags);
		
		int iCount = s_ScreenGroups.Count;
		for (int i = 0; i < iCount; ++i)
		{
			if (s_ScreenGroups[i].groupRoot == null && (s_ScreenGroups[i].iUsageFlags & iUsageFlags) > 0)
			{
				// Yielding the operation makes the coroutine wait for each load before starting
				// the next. withinAnotherScene is not checked on this path.
				yield return Application.LoadLevelAdditiveAsync(s_ScreenGroups[i].strSceneName);
				s_bDontLoadParentScene = true;
			}
		}
	}

	//==================================================================================================
	public static void UnloadScreenGroups(int iUsageFlagsToKeep)
	{
		int iCount = s_ScreenGroups.Count;
		for (int i = 0; i < iCount; ++i)
		{
			// Only loaded groups whose flags share no bit with the kept flags are unloaded, so a
			// group with flags 0 is always unloaded here. Screens are deinitialised and dropped
			// from s_Screens before the root is destroyed, so FindScreenByName stops returning
			// them.
			if (s_ScreenGroups[i].groupRoot != null && (s_ScreenGroups[i].iUsageFlags & iUsageFlagsToKeep) == 0)
			{
				// Deinit screens
				int iNumScreens = s_ScreenGroups[i].loadedScreens.Count;
				for (int j = 0; j < iNumScreens; ++j)
				{
					s_ScreenGroups[i].loadedScreens[j].Deinit();
					s_Screens.Remove( s_ScreenGroups[i].loadedScreens[j] );
				}

				// Nuke scene
				GameObject.Destroy(s_ScreenGroups[i].groupRoot.gameObject);
				// The entry is kept with a null root so the group can be loaded again later.
				s_ScreenGroups[i].groupRoot = null;
				s_ScreenGroups[i].loadedScreens.Clear();
				System.GC.Collect();
			}
		}
	}

	//==================================================================================================
	private static void UnloadScreenGroup(PTUIScreenGroupEntry group)
	{
		// This repeats the same teardown for a single group and is used when an exited screen's
		// on-demand group is released.
		if(group != null)
		{
			// Deinit screens
			int iNumScreens = group.loadedScreens.Count;
			for (int j = 0; j < iNumScreens; ++j)
			{
				group.loadedScreens[j].Deinit();
				s_Screens.Remove( group.loadedScreens[j] );
			}
			
			// Nuke scene
			GameObject.Destroy(group.groupRoot.gameObject);
			group.groupRoot = null;
			group.loadedScreens.Clear();
		}
	}

	//==================================================================================================
	public static void EnableCameras(bool bInGame, bool bBack, bool bMain, bool bDialog)
	{
		// Nothing happens until a common object has been adopted by OnScreenGroupLoaded.
		if (s_UICommon != null)
		{
			s_UICommon.m_UIBackgroundCamera.enabled = bBack;
			s_UICommon.m_UIMainCamera.enabled = bMain;
			s_UICommon.m_UIDialogCamera.enabled = bDialog;
		}
	}

	//==================================================================================================
	public static void OnScreenGroupLoaded(PTUIScreenGroup group)
	{
		bool bKeepCommon = false;

		CreateInstanceIfRequired();

		// The group is matched by scene name; an unregistered scene gets a new entry with flags 0.
		PTUIScreenGroupEntry sge = GetScreenGroupEntry(group.GetSceneName());
		sge.groupRoot = group;

		// The string is rebuilt as a comma-separated list of this group's screen names only.
		s_strScreensLoaded = string.Empty;
		AddAndInitChildScreens(group.transform, sge);

		PTUICommon otherCommon = group.UICommon;
		// The first group loaded supplies the shared common object, which is moved under the
		// manager and has its event system switched on. Later groups retarget their canvas and
		// have their own copy destroyed at once, in this same frame.
		if (s_UICommon == null)
		{
			s_UICommon = otherCommon;
			s_UICommon.transform.SetParent( s_Instance.transform, false );
			s_UICommon.m_EventSystem.SetActive(true);
			bKeepCommon = true;
		}
		else
		{
			// Already have common objects so fix canvases and delete the ones from the other scene
			group.FixCanvasCameras(s_UICommon);
			DestroyImmediate(otherCommon.gameObject);
		}
		// Parenting under the manager keeps the group alive across scene loads, and
		// worldPositionStays is true.
		group.gameObject.transform.SetParent( s_Instance.transform, true ); // Keep scene active
		
		// A parent scene is loaded only by the group that supplied the common object, and only
		// before any LoadScreenGroups request. An empty or already current ParentScene is skipped.
		if (bKeepCommon && !s_bDontLoadParentScene)
		{
			// Load parent scene
			string strParentScene = group.ParentScene;
			if (strParentScene != string.Empty && strParentScene != Global.GetCurrentScene())
			{
				Global.SetCurrentScene(strParentScene);
				Application.LoadLevelAdditive(strParentScene);
			}
		}
	}

	//==================================================================================================
	private bool LoadScreenGroupByScreenNameAsync(string strName)
	{
		// The first group that lists the name is loaded; the method does not check whether that
		// group is already loaded. The stabilise delay is also armed here for after the load.
		int iCount = s_ScreenGroups.Count;
		for (int i = 0; i < iCount; ++i)
		{
			if (s_ScreenGroups[i].astrScreens != null)
			{
				int iNumScreens = s_ScreenGroups[i].astrScreens.Length;
				for (int j = 0; j < iNumScreens; ++j)
				{
					if (s_ScreenGroups[i].astrScreens[j] == strName)
					{
						m_AsyncLoadingOp = Application.LoadLevelAdditiveAsync(s_ScreenGroups[i].strSceneName);
						m_delayToStabiliseTimestep = k_iFramesToStabiliseTimestep;
						return true;
					}
				}
			}
		}
		return false;
	}

	//==================================================================================================
	private static bool UnloadScreenOnExitIfRequired(string strName)
	{
		// Returns true whenever the name belongs to a registered group, whether or not anything
		// was unloaded. An unload happens only for a group with flags 0 that holds just this one
		// loaded screen. A false result leaves m_ScreenToUnload set, so Update tries again every
		// frame.
		int iCount = s_ScreenGroups.Count;
		for (int i = 0; i < iCount; ++i)
		{
			if (s_ScreenGroups[i].astrScreens != null)
			{
				int iNumScreens = s_ScreenGroups[i].astrScreens.Length;
				for (int j = 0; j < iNumScreens; ++j)
				{
					if (s_ScreenGroups[i].astrScreens[j] == strName)
					{

						// Check if needed after this screen has exited
						PTUIScreenGroupEntry sge = s_ScreenGroups[i];
						var screenCount = sge.loadedScreens.Count;
						if(sge.iUsageFlags == 0 && (screenCount == 1))
						{
							UnloadScreenGroup(sge);
						}
						return true;
					}
				}
			}
		}
		return false;
	}

	//==================================================================================================
	private static PTUIScreenGroupEntry GetScreenGroupEntry(string strSceneName)
	{
		int iCount = s_ScreenGroups.Count;
		for (int i = 0; i < iCount; ++i)
		{
			if (s_ScreenGroups[i].strSceneName == strSceneName)
			{
				return s_ScreenGroups[i];
			}
		}

		// Creates and registers an entry for an unknown scene, with flags 0 and no screen names.
		PTUIScreenGroupEntry sge = new PTUIScreenGroupEntry();
		sge.strSceneName = strSceneName;
		s_ScreenGroups.Add(sge);	
		return sge;
	}

	//==================================================================================================
	private static void AddAndInitChildScreens(Transform t, PTUIScreenGroupEntry sge)
	{
		// The recursion stops at a PTUIScreen, so screens nested inside another screen are not
		// registered. InternalInit hides each screen it registers.
		PTUIScreen screen = t.GetComponent<PTUIScreen>();
		if (screen != null)
		{
			s_Screens.Add(screen);
			sge.loadedScreens.Add(screen);
			s_strScreensLoaded = (s_strScreensLoaded == string.Empty) ? screen.ScreenName : s_strScreensLoaded + "," +  screen.ScreenName;
			screen.InternalInit();
		}
		else
		{
			int count = t.childCount;
			for (int i = 0; i < count; ++i)
			{
				AddAndInitChildScreens(t.GetChild(i), sge);
			}
		}
	}

	//==================================================================================================
	void Update()
	{
		float fFrameTime	= RealTime.deltaTime;

		// Are we loading a scene?
		if (m_AsyncLoadingOp != null)
		{
			m_fScreenGroupLoadingTimer += Time.deltaTime;
			if (m_AsyncLoadingOp.isDone)
			{
				// Wait for step to complete, and collect garbage after stepping
				// to ensure the game may be finely stable when load and unloading
				// the scenes
				if (m_delayToStabiliseTimestep>0) 
				{
					if (m_delayToStabiliseTimestep==k_iFramesToStabiliseTimestep)
						System.GC.Collect();
					m_delayToStabiliseTimestep--;
					return;
				}
				
				PTUIScreen targetScreen = FindScreenByName(m_strScreenGroupLoadingScreen);
				if (targetScreen)
				{
					m_AsyncLoadingOp = null;
					m_fScreenGroupLoadingTimer = 0;
					// This calls the PTUIScreen overload directly, so the intervention checks in
					// ActivateScreen are not run for loaded screens.
					InternalActivateScreen(targetScreen, m_eScreenGroupLoadingActivate);
				}
			}
			return;
		}
		
		// wait a couple of frames to stabilize time step
		if (m_delayToStabiliseTimestep>0) 
		{
			m_delayToStabiliseTimestep--;
			return;
		}

		// Unload screen after it has completed exiting
		if ( m_ScreenToUnload != null && 
			(m_CurrentScreen == null || m_CurrentScreen.GetState() == PTUIScreenState.Active))
		{
			if (UnloadScreenOnExitIfRequired( m_ScreenToUnload ))
			{
				System.GC.Collect();
				m_ScreenToUnload = null;
			}
		}

		// Process current screen
		if (m_CurrentScreen != null)
		{
			m_CurrentScreen.InternalProcess(fFrameTime);
			
			// If we're active again (maybe some bizarre spam clicking), clear old "target screen"
			if (m_CurrentScreen.GetState() == PTUIScreenState.Active)
			{
				m_OutgoingScreen = null;
			}
		}

		// If we've targeted a different screen or re-enter is allowed
		if (m_UpcomingScreen != m_CurrentScreen || m_bReEntry)
		{
			// m_prevScreenName and m_OutgoingScreen are rewritten on every frame of the
			// transition.
			m_prevScreenName = (m_CurrentScreen != null) ? m_CurrentScreen.GetName() : string.Empty;
			m_OutgoingScreen = m_CurrentScreen;

			// Cause exiting to begin and task next screen with taking over after it's done (if possible)
			if (m_CurrentScreen != null)
			{
				// An Active screen begins its exit even while frozen. An ExitPending screen begins
				// its exit only when not frozen.
				if (m_CurrentScreen.GetState() == PTUIScreenState.Active || (m_CurrentScreen.GetState() == PTUIScreenState.ExitPending && !m_bFreezeExitingScreen))
				{
					if (m_UpcomingScreen != null)
					{
						m_UpcomingScreen.BeginEnter();
					}
					m_CurrentScreen.InternalBeginExit(m_ActivateType, m_UpcomingScreen);
				}
				else if ( !m_CurrentScreen.IsFading() && !m_bFreezeExitingScreen )
				{
					m_ScreenToUnload = m_CurrentScreen.GetName();
					m_CurrentScreen.InternalExit(m_ActivateType);
					m_CurrentScreen = null;
				}
			}

			// If there is no current screen then take over as the next screen 
			if (m_CurrentScreen == null && m_UpcomingScreen != null)
			{
				// Clearing the flag stops a re-entered screen from being exited again on the next
				// frame.
				m_bReEntry = false;
				m_CurrentScreen = m_UpcomingScreen;
				m_CurrentScreen.InternalEnter(m_ActivateType);
				
				if (m_CurrentScreen != null)
				{
					// After entering, any running intervention is ended and the ScreenEntry
					// trigger and completion checks run for the new screen.
					PTInterventionSystem.EndIntervention();
					PTInterventionSystem.CheckTriggers(m_CurrentScreen.ScreenName, PTUIInterventionTriggerPoint.ScreenEntry);
					PTInterventionSystem.CheckCompletion(m_CurrentScreen.ScreenName, PTUIInterventionTriggerPoint.ScreenEntry, string.Empty);
				}
			}
		}
	}

	//==================================================================================================
	public static void ActivateScreen(string strScreen, PTUIScreenActivate eActivateType = PTUIScreenActivate.Normal, bool allowReEntry = false, bool goingBack = false)
	{
		CreateInstanceIfRequired();

		string prevScreen = string.Empty;
		if (s_Instance.GetCurrentScreen() != null)
		{
			prevScreen = s_Instance.GetCurrentScreen().GetName();
		}

		bool bInterventionTriggered;
		// If the intervention system handles this activation, the screen change is skipped, but
		// the completion check below still runs with the previous screen name.
		PTInterventionSystem.CheckTriggers(strScreen, PTUIInterventionTriggerPoint.ScreenActivation, out bInterventionTriggered);

		if (!bInterventionTriggered)
		{
			// This overload takes goingBack before allowReEntry, the reverse of the public
			// signature.
			s_Instance.InternalActivateScreen(strScreen, eActivateType, goingBack, allowReEntry);
		}

		PTInterventionSystem.CheckCompletion(strScreen, PTUIInterventionTriggerPoint.ScreenActivation, prevScreen);
	}

	//==================================================================================================
	public static void GoBackToPreviousScreen(PTUIScreenActivate eActivateType = PTUIScreenActivate.Normal, bool allowReEntry = false)
	{
		if (s_Instance.m_CurrentScreen != null)
		{
			// Uses the back map. A missing entry logs a warning and the empty result is passed on
			// as the screen name.
			string strScreen = GetInstance().GetBackScreen(s_Instance.m_CurrentScreen);
			GoBackToScreen(strScreen, eActivateType, allowReEntry);
		}
	}

	//==================================================================================================
	public static void GoBackToScreen(string strScreen, PTUIScreenActivate eActivateType = PTUIScreenActivate.Normal, bool allowReEntry = false)
	{
		ActivateScreen(strScreen, eActivateType, allowReEntry, true);
	}

	//==================================================================================================
	private void InternalActivateScreen(string strScreen, PTUIScreenActivate eActivateType, bool goingBack = false, bool allowReEntry = false)
	{
		PTUIScreen targetScreen = null;
		// These flags are set even when the call is then ignored because a load is pending.
		m_bReEntry = allowReEntry;
		m_goingBack = goingBack;

		// If we're loading a scene just ignore further activations
		if (m_AsyncLoadingOp != null)
		{
			return;
		}

		// Search for this screen
		if (eActivateType != PTUIScreenActivate.ExitUI && eActivateType != PTUIScreenActivate.ExitUIWithoutFadeOut)
		{
			targetScreen = FindScreenByName(strScreen);
			
			// Screen not loaded so look for group
			if (targetScreen == null)
			{
				// When a group is found, the name and activation type are stored so that Update
				// can finish the activation once the load completes.
				if (LoadScreenGroupByScreenNameAsync(strScreen))
				{
					if (m_AsyncLoadingOp == null)
						return;
					m_strScreenGroupLoadingScreen = strScreen;
					m_eScreenGroupLoadingActivate = eActivateType;
					m_fScreenGroupLoadingTimer = 0;
				}
			}
		}
		
		// ExitUI clears the target and fades out normally. ExitUIWithoutFadeOut maps to
		// SkipFadeOut, so BeginExit resets the tweeners instead of playing them.
		if (eActivateType == PTUIScreenActivate.ExitUI)
		{
			m_UpcomingScreen = null;
			eActivateType = PTUIScreenActivate.Normal;
			m_ActivateType = eActivateType;
		}
		if (eActivateType == PTUIScreenActivate.ExitUIWithoutFadeOut)
		{
			m_UpcomingScreen = null;
			eActivateType = PTUIScreenActivate.SkipFadeOut;
			m_ActivateType = eActivateType;
		}
		
		if (targetScreen != null)
		{
			InternalActivateScreen(targetScreen, eActivateType);
		}
	}

	//==================================================================================================
	private void InternalActivateScreen(PTUIScreen targetScreen, PTUIScreenActivate eActivateType)
	{
		// Targetting different screen or re-entering the same screen
		if (targetScreen != m_CurrentScreen || m_bReEntry)
		{
			m_ActivateType = eActivateType;
			m_UpcomingScreen = targetScreen;
			
			// If we already have a screen on the go then exit it
			if (m_CurrentScreen != null)
			{
				// A back link is recorded only for forward navigation, from the upcoming screen to
				// the current one. Going back or re-entering leaves the map unchanged.
				if(m_UpcomingScreen != null && !m_goingBack && !m_bReEntry)
				{
					GetInstance().SetBackScreen(m_UpcomingScreen, m_CurrentScreen.GetName());
				}

				// Only an Active screen is marked ExitPending, and Update begins its exit on the
				// next frame. A screen that is already fading is left as it is.
				if(m_CurrentScreen.GetState() == PTUIScreenState.Active)
				{
					m_CurrentScreen.SetState( PTUIScreenState.ExitPending );
				}
			}
		}
	}

	//==================================================================================================
	public void SetBackScreen(PTUIScreen screen, string backScreen)
	{
		SetBackScreen(screen.GetName(), backScreen);
	}
	public void SetBackScreen(string screen, string backScreen)
	{
		m_backScreenNames[screen] = backScreen;
	}

	//==================================================================================================
	public string GetBackScreen(PTUIScreen screen, bool assert = true)
	{
		return GetBackScreen(screen.GetName(), assert);
	}
	public string GetBackScreen(string screen, bool assert = true)
	{
		string backScreen;
		// A missing entry returns an empty string and logs a warning only when assert is true.
		if(m_backScreenNames.TryGetValue(screen, out backScreen))
			return backScreen;

		if(assert)
		{
			s_Log.Write( "Unable to find back screen for screen:" + screen, PTLogLevel.Warning );
		}
		return string.Empty;
	}

	//==================================================================================================
	public PTUIScreen GetCurrentScreen()
	{
		return m_CurrentScreen;
	}
	
	//==================================================================================================
	public PTUIScreen GetNextScreen()
	{
		return m_UpcomingScreen;
	}

	//==================================================================================================
	public PTUIScreen GetOutgoingScreen()
	{
		return m_OutgoingScreen;
	}

	//==================================================================================================
	public string GetPreviousScreenName()
	{
		return m_prevScreenName;
	}

	//==================================================================================================
	public static PTUIScreenManager GetInstance()
	{
		CreateInstanceIfRequired();
		return s_Instance;
	}

	//==================================================================================================
	public bool IsActive()
	{
		// True while a screen is shown or about to be shown.
		return (m_CurrentScreen != null) || (m_UpcomingScreen != null);
	}

	//==================================================================================================
	public void FreezeExitingScreen(bool bFreeze)
	{
		// Exit begins only when the freeze changes from on to off, which moves the current screen
		// straight to FadingOut.
		if (m_bFreezeExitingScreen && !bFreeze)
		{
			m_CurrentScreen.InternalBeginExit(m_ActivateType, m_UpcomingScreen);
		}
		m_bFreezeExitingScreen = bFreeze;
	}

	//==================================================================================================
	public PTUIScreen FindScreenByName(string strName)
	{
		int iCount = s_Screens.Count;
		// This is a linear search that returns the first screen with a matching name.
		for (int i = 0; i < iCount; i++)
		{
			PTUIScreen screen = s_Screens[i];
			
			if (screen.GetName() == strName)
			{
				return screen;
			}
		}
		return null;
	}

	//==================================================================================================
	public static Camera GetBackgroundCamera()
	{
		// The cameras stay null until the first group has supplied the shared common object.
		if (s_UICommon != null)
		{
			return s_UICommon.m_UIBackgroundCamera;
		}
		return null;
	}

	//==================================================================================================
	public static Camera GetMainCamera()
	{
		if (s_UICommon != null)
		{
			return s_UICommon.m_UIMainCamera;
		}
		return null;
	}

	//==================================================================================================
	public static Camera GetDialogCamera()
	{
		if (s_UICommon != null)
		{
			return s_UICommon.m_UIDialogCamera;
		}
		return null;
	}	
}
