/*
 * Picks and applies graphics, frame-rate, physics and resolution settings held in static state
 * shared by the whole game. Init runs once: it records the native screen size, derives automatic
 * quality, resolution and frame-cap levels from the GPU table and the processor count, and loads
 * the saved user choices, where -1 (or any negative value for the frame cap) means use the
 * automatic level. It then calls ApplyPerformanceSettings, which turns the user choices into a
 * performance level, frame rate, Unity quality level, screen resolution and per-level feature
 * flags that the getters report. Changing a user property saves it but has no effect until
 * ApplyPerformanceSettings runs again.
 */
using UnityEngine;

public class PerformanceManager
{
	/// <summary>
	/// Derived from the user quality level in SelectPerformanceSettingsFromUserSettings_Android;
	/// its integer value is passed straight to QualitySettings.SetQualityLevel.
	/// </summary>
	private static EPerformanceLevel s_ePerfLevel = EPerformanceLevel.Medium;
	private static EUserResolutionLevels s_OutputResolution = EUserResolutionLevels.Full;
	private static int s_iTargetFrameRate = 60;

	private static bool s_bInitialised = false;

	private static bool s_bShadowsEnabled = false;
	private static bool s_bSelfShadowingEnabled = false;
	private static bool s_bFEShadowsEnabled = false;
	private static bool s_bLowResCustomisation = false;
	private static bool s_bBloomEnabled = false;
	private static bool s_bColorGradingEnabled = false;
	private static bool s_bFEBloomEnabled = false;
	private static bool s_bFEColorGradingEnabled = false;
	/// <summary>
	/// Shader.globalMaximumLOD for the current level, kept so that photo mode can restore it.
	/// </summary>
	private static int s_shaderLOD = 50;
	private static bool s_bPhysicsInterpolationEnabled = false;
	private static bool s_bAllowHighSpecSpecialMissions = false;
	
	private static float s_fPhysicsTimestep = 1.0f / 60.0f;
	/// <summary>
	/// Native and current sizes start at 1 and are filled from Screen in Init; the current size
	/// changes only when ApplyScreenResolution actually resizes.
	/// </summary>
	private static int s_nativeResolutionX = 1;
	private static int s_nativeResolutionY = 1;
	private static int s_currentResolutionX = 1;
	private static int s_currentResolutionY = 1;
	/// <summary>
	/// The user levels are the ones applied; the auto levels come from device detection and serve
	/// as defaults when no preference is saved.
	/// </summary>
	private static EUserVisualQualityLevels s_userVisualQualityLevel = EUserVisualQualityLevels.Medium;
	private static EUserVisualQualityLevels s_autoVisualQualityLevel = EUserVisualQualityLevels.Medium;
	private static EUserResolutionLevels s_userResolutionLevel = EUserResolutionLevels.Full;
	private static EUserResolutionLevels s_autoResolutionLevel = EUserResolutionLevels.Full;
	private static bool s_autoLimitTo30FPS = true;
	private static bool s_userLimitTo30FPS = true;

	private class AndroidGPUSettings
	{
		public string m_id;
		public EUserVisualQualityLevels m_quality;
		public int m_maxNativeXRes;

		public AndroidGPUSettings(string id, EUserVisualQualityLevels quality, int maxNativeXRes)
		{
			m_id = id;
			m_quality = quality;
			m_maxNativeXRes = maxNativeXRes;
		}
	}

	/// <summary>
	/// Entries are matched in order and the first match wins. An entry with a max X of 0 always
	/// fails the resolution check for a positive screen width.
	/// </summary>
	private static AndroidGPUSettings[] s_knownAndroidGPUs =
{
		//  id,   quality level,  max native x res that the device can use
		new AndroidGPUSettings("emulated gpu running opengl es 2.0", EUserVisualQualityLevels.SuperHigh, 9999),
		new AndroidGPUSettings("Samsung SM-G920", EUserVisualQualityLevels.SuperHigh, 0),
		new AndroidGPUSettings("SAMSUNG-SM-G920", EUserVisualQualityLevels.SuperHigh, 0),
		new AndroidGPUSettings("Mali-T760", EUserVisualQualityLevels.Medium, 0), // samsung galaxy S6
		new AndroidGPUSettings("PowerVR Rogue G6430", EUserVisualQualityLevels.High, 1920),
		new AndroidGPUSettings("Adreno (TM) 430", EUserVisualQualityLevels.SuperHigh, 1920),
		new AndroidGPUSettings("Adreno (TM) 420", EUserVisualQualityLevels.SuperHigh, 1920),
		new AndroidGPUSettings("Adreno (TM) 418", EUserVisualQualityLevels.High, 1920),      // Nexus 5X  etc
		new AndroidGPUSettings("Adreno (TM) 330", EUserVisualQualityLevels.High, 0),  		 // Nexus 5 etc
		new AndroidGPUSettings("Adreno (TM) 320", EUserVisualQualityLevels.Medium, 0),		 // Nexus 4 etc
		new AndroidGPUSettings("Adreno (TM) 510", EUserVisualQualityLevels.Medium, 0),
		new AndroidGPUSettings("Intel(R) HD Graphics for BayTrail", EUserVisualQualityLevels.Medium, 0),
		new AndroidGPUSettings("NVIDIA Tegra 3", EUserVisualQualityLevels.Low, 1280)
	};
	

	public static EUserVisualQualityLevels UserQualityLevel
	{
		get 
		{
			return s_userVisualQualityLevel;
		}
		set 
		{
			s_userVisualQualityLevel = value;
			// Persisted as the enum's integer so Init can restore it; the applied settings change
			// only on the next ApplyPerformanceSettings.
			GameData.GetInstance().GetSettings().UserFacingVisQualityLevel = (int)s_userVisualQualityLevel;
		}
	}

	public static EUserVisualQualityLevels AutoQualityLevel
	{
		get 
		{
			return s_autoVisualQualityLevel;
		}
	}

	public static EUserResolutionLevels UserResolutionLevel
	{
		get 
		{
			return s_userResolutionLevel;
		}
		set 
		{
			s_userResolutionLevel = value;
			GameData.GetInstance().GetSettings().UserFacingResolutionLevel = (int)s_userResolutionLevel;
		}
	}

	public static EUserResolutionLevels AutoResolutionLevel
	{
		get 
		{
			return s_autoResolutionLevel;
		}
	}

	public static bool UserLimitTo30FPS
	{
		get 
		{
			return s_userLimitTo30FPS;
		}
		set 
		{
			s_userLimitTo30FPS = value;
			// Stored as 1 or 0; Init treats any negative stored value as no preference.
			GameData.GetInstance().GetSettings().UserFacingLimitTo30FPS = (s_userLimitTo30FPS == true) ? 1 : 0;
		}
	}

	public static bool AutoLimitTo30FPS
	{
		get 
		{
			return s_autoLimitTo30FPS;
		}
	}

	//------------------------------------------
	// Init
	//------------------------------------------
	public static void Init()
	{
		// The guard keeps detection and user settings from being recomputed on later calls, while
		// the shadow distance below is reset on every call.
		if( !s_bInitialised )
		{
			s_bInitialised = true;
			
			// initial defaults
			s_ePerfLevel = EPerformanceLevel.Ultra;
			s_iTargetFrameRate = 60;
			
			// The screen size at the first Init counts as native, so every later resolution choice
			// scales from it.
			s_currentResolutionX = s_nativeResolutionX = Screen.width;
			s_currentResolutionY = s_nativeResolutionY = Screen.height;
			
			ChoosePerformanceLevel_Android();
			
			// gather user pref settings, but clamp them to what we are allowed to use
			int prefVisQuality = GameData.GetInstance().GetSettings().UserFacingVisQualityLevel;
			// -1 means no saved choice, so the detected level is used; any other value is cast to
			// the enum without a range check.
			if( prefVisQuality == -1 )
			{
				s_userVisualQualityLevel = s_autoVisualQualityLevel;
			}
			else
			{
				s_userVisualQualityLevel = (EUserVisualQualityLevels)prefVisQuality;
			}
			
			int prefResLevel = GameData.GetInstance().GetSettings().UserFacingResolutionLevel;
			if( prefResLevel == -1 )
			{
				s_userResolutionLevel = s_autoResolutionLevel;
			}
			else
			{
				s_userResolutionLevel = (EUserResolutionLevels)prefResLevel;
			}
			
			int prefFPSLimit = GameData.GetInstance().GetSettings().UserFacingLimitTo30FPS;
			// Any negative value falls back to the detected cap; 0 means no 30 fps cap, and any
			// positive value means 30.
			if (prefFPSLimit < 0)
			{
				s_userLimitTo30FPS = s_autoLimitTo30FPS;
			}
			else
			{
				s_userLimitTo30FPS = ( prefFPSLimit == 0 ) ? false : true;
			}
			
			ApplyPerformanceSettings();
		}

		bool inFrontEnd = ( FrontEnd.GetInstance() != null) ? true : false;
		// The front end gets a 40-unit shadow distance and gameplay gets 120, chosen by whether a
		// FrontEnd instance exists.
		QualitySettings.shadowDistance = inFrontEnd ? 40 : 120;
	}
	
	//------------------------------------------
	private static void ChoosePerformanceLevel_Android()
	{
		s_bAllowHighSpecSpecialMissions = false;
		
		// Starting defaults are top quality, full resolution and a 30 fps cap; the table or the
		// fallback then replaces the quality, and the resolution can only be lowered.
		s_autoVisualQualityLevel = EUserVisualQualityLevels.SuperHigh;
		s_autoResolutionLevel = EUserResolutionLevels.Full;
		s_autoLimitTo30FPS = true;

		bool resOK = false;
		bool deviceFound = false;
		string deviceString = SystemInfo.graphicsDeviceName.ToLower();
		string deviceModel = SystemInfo.deviceModel.ToLower();
		for (int device = 0; device < s_knownAndroidGPUs.Length; device++)
		{
			string id = s_knownAndroidGPUs[device].m_id.ToLower();
			if( !deviceFound )
			{
				// Case-insensitive: an entry matches when it equals the GPU name or appears
				// anywhere inside the device model.
				if( id == deviceString || deviceModel.Contains(id) )
				{
					deviceFound = true;
					s_autoVisualQualityLevel = s_knownAndroidGPUs[device].m_quality;
					// resOK is true only when the native width fits the entry's limit; for
					// example, a 2560-wide screen with a limit of 1920 fails.
					resOK = (s_nativeResolutionX <= s_knownAndroidGPUs[device].m_maxNativeXRes);
				}
			}
		}
		
		if( !deviceFound )
		{	
			s_autoVisualQualityLevel = EUserVisualQualityLevels.Medium;

			// fallback based on speed and number of processors
			if (SystemInfo.processorCount < 4)
			{
				s_autoVisualQualityLevel = EUserVisualQualityLevels.Low;
			}
			if (SystemInfo.processorCount > 4)
			{
				s_autoVisualQualityLevel = EUserVisualQualityLevels.High;
			}
		}
		
		if (!resOK) // can't assume a GPU can render at the highest res just because it has been flagged with one of the above qualities
		{
			// Example: an unmatched or over-limit device that is 2560 wide is not above 2560 but
			// is at least 1920, so it gets Reduced; below 1920 it stays Full.
			if (s_nativeResolutionX > 2560)
			{
				s_autoResolutionLevel = EUserResolutionLevels.Lowest;
			}
			else if (s_nativeResolutionX >= 1920)
			{
				s_autoResolutionLevel = EUserResolutionLevels.Reduced;
			}
		}
	}
	
	//------------------------------------------
	private static void SelectPerformanceSettingsFromUserSettings_Android()
	{
		// Copies the user choices into the working values; a quality value outside the four cases
		// leaves s_ePerfLevel unchanged.
		s_OutputResolution = s_userResolutionLevel;

		s_iTargetFrameRate = (s_userLimitTo30FPS) ? 30 : 60;

		switch (s_userVisualQualityLevel)
		{
		case EUserVisualQualityLevels.Low:
			s_ePerfLevel = EPerformanceLevel.Low;
			break;
		case EUserVisualQualityLevels.Medium:
			s_ePerfLevel = EPerformanceLevel.Medium;
			break;
		case EUserVisualQualityLevels.High:
			s_ePerfLevel = EPerformanceLevel.High;
			break;
		case EUserVisualQualityLevels.SuperHigh:
			s_ePerfLevel = EPerformanceLevel.Ultra;
			break;
		}
	}

	/// <summary>
	/// Builds a multi-line report of device, screen, GPU, CPU and memory data, including the native
	/// and current sizes kept here.
	/// </summary>
	public static string GetPerformanceDebugInfo()
	{
		string info = string.Empty;

		info = "Device: " + SystemInfo.deviceName + ", Model: " + SystemInfo.deviceModel + "\n";
		info += "GraphicsDevice = " + SystemInfo.graphicsDeviceName  + ", Vendor = " + SystemInfo.graphicsDeviceVendor + "\n";
		
		info += "NativeRes = " + s_nativeResolutionX.ToString() + "x" + s_nativeResolutionY.ToString()
				+",  CurrentRes = " +s_currentResolutionX.ToString() + "x" + s_currentResolutionY.ToString()
				+ ", DPI = " + Screen.dpi.ToString() + "\n";
		
		info += "FillRate = " + SystemInfo.graphicsPixelFillrate.ToString()
			+ " MPix, VRAM = " + SystemInfo.graphicsMemorySize.ToString()
			+ "MB, ShaderLevel " + SystemInfo.graphicsShaderLevel.ToString() + "\n";

		info += "CPUs = " + SystemInfo.processorCount.ToString() + " (" + SystemInfo.processorType
			+ "), Mem = " + SystemInfo.systemMemorySize + " MB\n";

		return info;
	}
	
	public static int GetNativeResolutionX()
	{
		return s_nativeResolutionX;
	}

	public static int GetNativeResolutionY()
	{
		return s_nativeResolutionY;
	}
	
	//------------------------------------------
	public static bool NeedToShowPerfWarning()
	{
		bool result = false;

		// Flags devices with under 1500 MB of system memory or fewer than 2 cores.
		result = (SystemInfo.systemMemorySize < 1500 || SystemInfo.processorCount < 2);

		return result;
	}
	
	//------------------------------------------
	public static void ApplyPerformanceSettings()
	{
		// Order matters: the user levels are mapped first, because the frame rate, quality index,
		// resolution and feature flags below all read the values this call sets.
		SelectPerformanceSettingsFromUserSettings_Android();

		Application.targetFrameRate = s_iTargetFrameRate;

		// A 30 fps target syncs to every second vertical blank, and 60 syncs to every blank.
		QualitySettings.vSyncCount = (s_iTargetFrameRate < 60) ? 2 : 1;

		// Interpolation is on only for a 60 fps target, while the fixed step below is 1/30 s in
		// both cases.
		s_bPhysicsInterpolationEnabled = s_iTargetFrameRate > 30.0f ? true : false;
		s_fPhysicsTimestep = 1.0f / 30.0f;
		Time.fixedDeltaTime = s_fPhysicsTimestep;
		
		// needs to be int, hence conversion from enum
		int gameLevel = (int)s_ePerfLevel;
		// The project's quality list must follow the EPerformanceLevel order, since the enum value
		// is used as the index; the true argument applies expensive changes at once.
		QualitySettings.SetQualityLevel(gameLevel, true);

		ApplyScreenResolution();
		
		// Each level sets every feature flag, so nothing from a previous level carries over; only
		// Low disables in-game shadows and turns on low-res customisation.
		switch (s_ePerfLevel)
		{
		case EPerformanceLevel.Low:
			s_shaderLOD = 50;
			s_bShadowsEnabled = false;
			s_bSelfShadowingEnabled = false;
			s_bFEShadowsEnabled = true;
			s_bLowResCustomisation = true;	
			s_bColorGradingEnabled = false;
			s_bBloomEnabled = false;
			
			s_bFEColorGradingEnabled = false; 
			s_bFEBloomEnabled = false;
			break;
		case EPerformanceLevel.Medium:
			s_shaderLOD = 150;
			s_bShadowsEnabled = true;
			s_bSelfShadowingEnabled = false;
			s_bFEShadowsEnabled = true;
			s_bLowResCustomisation = false;	
			s_bColorGradingEnabled = false;
			s_bBloomEnabled = false;
			
			s_bFEColorGradingEnabled = false; 
			s_bFEBloomEnabled = false;					
			break;
		case EPerformanceLevel.High:
			s_shaderLOD = 250;
			s_bShadowsEnabled = true;
			s_bSelfShadowingEnabled = false;
			s_bFEShadowsEnabled = true;
			s_bLowResCustomisation = false;	
			s_bColorGradingEnabled = false;
			s_bBloomEnabled = false;
			
			s_bFEColorGradingEnabled = false; 
			s_bFEBloomEnabled = false;					
			break;
		case EPerformanceLevel.Higher:
			s_shaderLOD = 250;
			s_bShadowsEnabled = true;
			s_bSelfShadowingEnabled = false;
			s_bFEShadowsEnabled = true;
			s_bLowResCustomisation = false;	
			s_bColorGradingEnabled = false;
			s_bBloomEnabled = false;
			
			s_bFEColorGradingEnabled = true; 
			s_bFEBloomEnabled = true;			
			break;
		case EPerformanceLevel.Ultra:
		default:
			s_shaderLOD = 250;
			s_bShadowsEnabled = true;
			s_bSelfShadowingEnabled = false;
			s_bFEShadowsEnabled = true;
			s_bLowResCustomisation = false;	
			s_bColorGradingEnabled = true;
			s_bBloomEnabled = true;
			
			s_bFEColorGradingEnabled = true; 
			s_bFEBloomEnabled = true;					
			break;
		}

		// colour grading disabled for now because it's a bit strong
		// it doesn't match our stem colours - we might be able to re-instate if it was bit more subtle
		s_bColorGradingEnabled = false; 
		s_bFEColorGradingEnabled = false; 

		// Unity skips shaders whose LOD exceeds this value, for example 50 at Low against 250 at
		// High and above.
		Shader.globalMaximumLOD = s_shaderLOD;

		ScanlineScaler.ApplyScale(false);
	}
	
	//------------------------------------------
	private static void ApplyScreenResolution()
	{
		// The screen values start at native size; the rt pair is half the native size, kept at
		// least 512 tall with the aspect ratio held.
		int outputResXscr = s_nativeResolutionX;
		int outputResYscr = s_nativeResolutionY;
		int outputResXrt = s_nativeResolutionX / 2;
		int outputResYrt = s_nativeResolutionY / 2;

		if( outputResYrt < 512 )
		{
			outputResYrt = 512;
			// Example: native 1280x720 halves to 640x360, which is under 512 tall, so it becomes
			// 910x512.
			outputResXrt = (int)(((float)outputResXscr / (float)outputResYscr) * (float)outputResYrt);
		}
		
		// Example for 1920x1080: Lowest uses 960x540, Reduced takes the midpoint 1440x810, and
		// Full keeps 1920x1080; rounding down to multiples of 8 then gives 960x536, 1440x808 and
		// 1920x1080.
		if( s_OutputResolution == EUserResolutionLevels.Lowest )
		{
			outputResXscr = outputResXrt;
			outputResYscr = outputResYrt;
		}
		else if( s_OutputResolution == EUserResolutionLevels.Reduced )
		{
			outputResXscr = (int)(Mathf.Lerp((float)outputResXrt, (float)s_nativeResolutionX, 0.5f));
			outputResYscr = (int)(Mathf.Lerp((float)outputResYrt, (float)s_nativeResolutionY, 0.5f));
		}

		outputResXscr = (outputResXscr / 8) * 8; // make a multiple of 8 - tegra reported a fragment shader error
		outputResYscr = (outputResYscr / 8) * 8;
		
		// Resizes only on a real change and only then updates the current size, so a repeat call
		// with the same result does nothing.
		if( outputResXscr != Screen.width|| outputResYscr != Screen.height )
		{
			Screen.SetResolution(outputResXscr, outputResYscr, true);
			s_currentResolutionX = outputResXscr;
			s_currentResolutionY = outputResYscr;
		}
	}
	
	//----------------------------------------------
	public static void SetQualityForPhotoMode( bool enable )
	{
		if( enable )
		{	
			// Photo mode raises the cap to the highest value any level uses; turning it off
			// restores the level's value from the last ApplyPerformanceSettings.
			Shader.globalMaximumLOD = 250;
		}
		else
		{
			Shader.globalMaximumLOD = s_shaderLOD;
		}
	}
	
	//----------------------------------------------
	public static EPerformanceLevel GetPerformanceLevel()
	{
		return s_ePerfLevel;
	}
	
	//----------------------------------------------
	public static void SetPerformanceLevel( EPerformanceLevel ePerf )
	{
		// Overwritten by the next ApplyPerformanceSettings whenever the user quality level is one
		// of the four mapped values.
		s_ePerfLevel = ePerf;
	}
	
	//----------------------------------------------
	public static bool ShadowsEnabled( bool frontend = false )
	{
		// frontend true selects the front-end flag and false the in-game one; both come from the
		// last ApplyPerformanceSettings.
		if(frontend == false)
		{
			return s_bShadowsEnabled;
		}
		else
		{
			return s_bFEShadowsEnabled;
		}
	}
	
	//----------------------------------------------
	public static bool SelfShadowingEnabled( bool frontend = false )
	{
		return s_bSelfShadowingEnabled;
	}
	
	//----------------------------------------------
	public static bool LowResCustomisation()
	{
		return s_bLowResCustomisation;
	}
	
	//----------------------------------------------
	public static bool BloomEnabled( bool frontend = false)
	{
		if(frontend == false)
		{
			return s_bBloomEnabled;
		}
		else
		{
			return s_bFEBloomEnabled;
		}
	}
	
	//----------------------------------------------
	public static bool ColorGradingEnabled( bool frontend = false)
	{
		if(frontend == false)
		{
			return s_bColorGradingEnabled;
		}
		else
		{
			return s_bFEColorGradingEnabled;
		}
	}
	
	//----------------------------------------------
	public static void SetColorGradingEnabled( bool enable )
	{
		// Overrides only the in-game flag and lasts until ApplyPerformanceSettings recomputes the
		// flags.
		s_bColorGradingEnabled = enable;
	}
	
	//----------------------------------------------
	public static void SetBloomEnabled( bool enable )
	{
		s_bBloomEnabled = enable;
	}
	
	//----------------------------------------------
	public static EUserResolutionLevels GetOutputResolution()
	{
		return s_OutputResolution;
	}
	
	//----------------------------------------------
	public static void SetOutputResolution(EUserResolutionLevels res)
	{
		// ApplyPerformanceSettings replaces this with the user resolution level before resizing,
		// so the value set here does not survive the next apply.
		s_OutputResolution = res;
	}
	
	//----------------------------------------------
	public static bool PhysicsInterpolationEnabled()
	{
		return s_bPhysicsInterpolationEnabled;
	}

	public static RigidbodyInterpolation GetPhysicsInterpolationMode()
	{
		// Returns Interpolate only when the last apply targeted 60 fps.
		if( s_bPhysicsInterpolationEnabled )
		{
			return RigidbodyInterpolation.Interpolate;
		}
		return RigidbodyInterpolation.None;
	}

	
	//----------------------------------------------
	public static bool AllowHighSpecSpecialMissions()
	{
		return s_bAllowHighSpecSpecialMissions;
	}
}
