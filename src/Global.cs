/*
 * Persistent global scene object. Init loads the "Global" scene additively, and the Awake of the
 * loaded instance registers itself as the static instance and survives later scene loads. Static
 * helpers track the current and next scene names, switch scenes through the loading screen,
 * forward fade and blur requests to the instance, and pass lifecycle events to analytics. Fade
 * queries return defaults when no instance exists yet, while the camera, blur and front-end fade
 * helpers assume one does.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class Global : MonoBehaviour
{
	public const string SCENE_LOADING_SCREEN = "LoadingScreen";
	public const string SCENE_FRONT_END = "FrontEnd";

	public ScreenFades m_ScreenFades;

	// Blur Components
	public PTRenderTextureEffect_Blur m_uiScreenBlur;
	public PTRenderTextureEffect_Blur m_gameScreenBlur;

	/// <summary>
	/// Private and never filled in this class, so any lookup in it throws.
	/// </summary>
	private static Dictionary<string,GameObject> m_nullRef = new Dictionary<string, GameObject>();

	public static void Init()
	{
		// Nothing happens once an instance exists, so stored settings are pushed to game features
		// only while the Global scene is not yet loaded.
		if ( s_Instance == null )
		{
			Application.LoadLevelAdditive("Global");
			GameFeatures.GetInstance().Init();

			// Propagate any stored settings at startup
			GameDataSettings settings = GameData.GetInstance().GetSettings();
			bool showDamageText = settings.CombatDamageTextEnabled;
			GameFeatures.GetInstance().SetCombatDamageText(showDamageText);
		}
	}
	
	public void Awake()
	{
		s_Instance = this;
		DontDestroyOnLoad( gameObject );

		// The front end is loaded from here only when the game started directly in the Global
		// scene.
		if( Application.loadedLevelName == "Global" )
		{
			LoadFrontEndAdditively();
		}

		Application.targetFrameRate = 60;
	}

	void OnApplicationPause( bool bPaused  )
	{
		Analytics analytics = Analytics.GetCastedInstance();

		// Both pause and resume are recorded as an analytics event at the end.
		if( bPaused )
		{
			analytics.OnApplicationPaused();
		}
		else
		{
			analytics.OnApplicationResume();

			if ( ServerSettingsInterface.GetInstance() )
			{	
				ServerSettingsInterface.GetInstance().DownloadIfDue();
			}

			if ( ExternalAudioHandler.Active )
			{
				//Mute game audio if external audio (e.g. iPod) is playing.
				PTMusic.SetMasterVolume( 0.0f );
			}
		}

		analytics.RecordEvent_ApplicationPaused( bPaused );
	}
	
	void OnApplicationQuit( )
	{
		Analytics analytics = Analytics.GetCastedInstance();
		if ( analytics != null )
		{
			analytics.GetStatsTracker().OnApplicationQuit();

			analytics.RecordEvent_ApplicationQuit();

			analytics.OnApplicationQuit();
		}
	}
	
	void Update()
	{
		PTIAPs.GetInstance().Update();
	}

	public static string GetCurrentScene()
	{
		// Until a scene has been recorded through these helpers, the level name Unity reports is
		// returned.
		if (s_strCurrentScene == null)
		{
			return Application.loadedLevelName;
		}
		return s_strCurrentScene;
	}

	public static string GetNextScene()
	{
		return s_strNextScene;
	}
	
	public static void SetNextScene( string strScene )
	{
		s_strNextScene = strScene;
	}

	public static void SetCurrentScene(string strScene)
	{
		s_strCurrentScene = strScene;
	}
	
	public static void LoadFrontEndAdditively()
	{
		System.GC.Collect();
		Application.LoadLevelAdditive(SCENE_FRONT_END);
		s_strCurrentScene = SCENE_FRONT_END;
	}

	public static void ReturnToFrontEnd()
	{
		// The front end is queued as the next scene before the loading screen loads, so
		// GetNextScene returns it once that scene runs.
		s_strNextScene = SCENE_FRONT_END;		

		PTUIScreenManager.UnloadScreenGroups( 1 );
		LoadScene( SCENE_LOADING_SCREEN );

		WargearManager.GetInstance().OnExitGame();

		Analytics.GetCastedInstance().GetStatsTracker().OnLevelEnded();
	}
	
	public static void LoadSelectedLevel()
	{
		GameDataLevel levelData = GameData.GetInstance().GetSelectedLevel();
		// Queues the level's environment scene. The loading screen is then loaded directly rather
		// than through LoadScene, so the current-scene name and the server settings check are left
		// untouched.
		s_strNextScene = levelData.GetEnvScene();
		
		WargearManager.GetInstance().OnExitFE();

        Analytics.GetCastedInstance().GetStatsTracker().OnMissionLoadingStart();		
	
		PTUIScreenManager.UnloadScreenGroups( 2 );

		System.GC.Collect();
		Application.LoadLevel( SCENE_LOADING_SCREEN );
		Time.timeScale = 1.0f;
	}
	
	public static void LoadScene( string strScene )
	{
		// Memory is collected before the switch, and timeScale is reset to 1 so the new scene does
		// not start with a paused or slowed clock.
		System.GC.Collect();
		Application.LoadLevel( strScene );
		s_strCurrentScene = strScene;
		Time.timeScale = 1.0f;

		// safe point to attempt download of new server settings file
		if( strScene == SCENE_LOADING_SCREEN )
		{
			ServerSettingsInterface.GetInstance().DownloadIfDue();
		}
	}

	public static AsyncOperation LoadSceneAsync( string strScene )
	{
		System.GC.Collect();
		// The scene is recorded as current at once, before the async load completes.
		s_strCurrentScene = strScene;
		Time.timeScale = 1.0f;
		
		AsyncOperation op = Application.LoadLevelAsync(strScene);
		
		return op;
	}

	public static void StartScreenFade(ScreenFades.Direction eDir, ScreenFades.Style eStyle = ScreenFades.Style.Default, float fRate = 2.0f, bool showLoadingIndicator = false)
	{
		if (s_Instance == null)
		{
			return;
		}

		s_Instance.m_ScreenFades.StartScreenFade(eDir, eStyle, fRate, showLoadingIndicator);
	}
	
	public static void ForceToFadedOut(ScreenFades.Style eStyle = ScreenFades.Style.Default)
	{
		if (s_Instance == null)
		{
			return;
		}
		s_Instance.m_ScreenFades.ForceToFadedOut(eStyle);
	}

	public static bool IsScreenFadeActive()
	{
		if (s_Instance == null)
		{
			return false;
		}
		return s_Instance.m_ScreenFades.IsScreenFadeActive();
	}

	public static bool IsScreenFadedOut()
	{
		if (s_Instance == null)
		{
			return false;
		}
		return s_Instance.m_ScreenFades.IsScreenFadedOut();
	}
	
	/// <summary>
	/// Has no instance check, so it needs the Global scene to be loaded.
	/// </summary>
	public static void SetFE3DFadeQuadState ( float alpha )
	{
		s_Instance.m_ScreenFades.SetFE3DFadeState( alpha );
	}
	
	public static Camera GetMainCamera()
	{
		// In game the camera manager's main camera is returned; otherwise the front end's 3D
		// camera.
		if( IsInGame() )
		{
			return Game.GetInstance().GetCameraManager().GetMainCamera();
		}
		else
		{
			return FrontEnd.GetInstance().Get3DCamera();
		}
	}
	
	public static bool IsInGame()
	{
		return s_bInGame;
	}
	
	public static void SetInGame(bool inGame)
	{
		s_bInGame = inGame;
	}
	
	public static bool IsGlobalSceneReady()
	{
		return s_Instance != null;
	}
		
	/// <summary>
	/// Always returns true.
	/// </summary>
	public static bool IsUnityPro()
	{
		return true;
	}

	public static bool BackButtonPressed ()
	{
		return (Input.GetKeyDown(KeyCode.Escape));
	}
	
	/// <summary>
	/// Only the Game layer gets the game blur; every other layer gets the UI blur.
	/// </summary>
	public static PTRenderTextureEffect_Blur GetBlurEffect( ScreenBlur2.EBlurLayer layer )
	{
		if (layer == ScreenBlur2.EBlurLayer.Game)
		{
			return s_Instance.m_gameScreenBlur;
		}
		
		return s_Instance.m_uiScreenBlur;

	}
	public static void CrashTest()
	{
		// The key is missing, so calling this always throws KeyNotFoundException.
		m_nullRef["not_there"].animation.Play();
	}

	/// <summary>
	/// Appends up to three header lines for game, UI and online state. Outside a game the first
	/// line reads "GameState: FE, TSS=" followed by seconds since startup rounded to a whole
	/// number, then the language. In game, state, level and challenge are each added only when
	/// their source is not null.
	/// </summary>
	public static void hockeyAppGameStateHeaderDelegate ( List<string> header )
	{
		string str = String.Empty;
		if (IsInGame())
		{
			str = "Game";

			Game g = Game.GetInstance();
			if (g != null)
			{
				str += ", ST=" + g.GetState().ToString();
			}

			GameDataLevel lvl = GameData.GetInstance().GetSelectedLevel();
			if (lvl != null)
			{
				str += ", LVL=" + lvl.GetID();
			}

			GameDataChallenge chal = GameData.GetInstance().GetSelectedChallenge();
			if (chal != null)
			{
				str += ", CHAL=" + chal.GetID();
			}
			
		}
		else
		{
			str = "FE";
		}

		str += ", TSS=" + (int)(Mathf.RoundToInt(Time.realtimeSinceStartup));

		PTLanguage lang = PTLanguages.GetCurrentLanguage();
		str += ", LANG=" + lang.ToString();

		header.Add("GameState: " + str);

		
		// add UI header
		PTUIScreenManager ui = PTUIScreenManager.GetInstance();
		if (ui != null)
		{
			// Screen and dialog details are appended only while the UI manager is active.
			string uiState = !ui.IsActive() ? "Inactive" : "Active";
			
			if (ui.IsActive())
			{
				PTUIScreen screen = ui.GetCurrentScreen();
				if (screen != null)
				{
					uiState += ", CS=" + screen.GetName() + " (" + screen.GetState().ToString() + ")";
				}
				
				PTUIDialogBase dialog = PTUIDialogManager.GetActiveDialog();
				if (dialog != null)
				{
					uiState += ", DLG=" + dialog.name;
				}
			}
			header.Add("UIState: " + uiState);
		}
		
		// add gamesparks header
		BackEnd be = BackEnd.GetInstance();
		if (be != null)
		{
			string onlineState;
			// When not logged in, the activation status name is used, except that the four blocked
			// statuses are replaced by fixed codes numbered 2 to 5.
			if (!be.IsGameSparksLoggedIn)
			{
				onlineState = GSManager.ActivationStatus.ToString();
				if (GSManager.ActivationStatus == GameSparksActivationStatus.Blocked_FromCurrencyCheating)
				{
					onlineState = "NFCA-2";
				}
				if (GSManager.ActivationStatus == GameSparksActivationStatus.Blocked_FromJailBreakCheating)
				{
					onlineState = "NFCA-3";
				}
				if (GSManager.ActivationStatus == GameSparksActivationStatus.Blocked_FromReceiptValidationCheating)
				{
					onlineState = "NFCA-4";
				}
				if (GSManager.ActivationStatus == GameSparksActivationStatus.Blocked_FromBeingBanned)
				{
					onlineState = "NFCA-5";
				}
			}
			else
			{
				onlineState = "Online (" + be.GetCurrentLoginType().ToString() + ")";
			}
			header.Add("GameSparks: " + onlineState);
		}
	}	
	
	private static TalroLor s_Log = TalroLor.Create("Global");
	/// <summary>
	/// Defaults to the front end.
	/// </summary>
	private static string s_strNextScene = SCENE_FRONT_END;
	private static string s_strCurrentScene = null;
	
	/// <summary>
	/// Set by Awake; it stays null until the Global scene has loaded.
	/// </summary>
	private static Global s_Instance			= null;	

	private static bool s_bInGame = false;
}
