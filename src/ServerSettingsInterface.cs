/*
 * Downloads, caches and serves the game's server settings file from S3, with typed lookups keyed
 * by platform and device region. Init creates one persistent object that carries this component
 * and a PTS3FileRetriever. DownloadSettings and the AtBoot methods start one request at a time
 * through that retriever, and the named receive handlers clear the in-progress flag.
 * UpdateSettings adopts a downloaded file whose version is not older than the local one and saves
 * it as the local cache; otherwise it falls back to the cached copy, and each failure grows the
 * retry interval. DownloadIfDue decides from timestamps whether a first download, a retry or a
 * periodic refresh is due.
 */
using System;
using UnityEngine;


class ServerSettingsInterface : MonoBehaviour
{
	////////////////////////////////////////////////////////////////////////////////////////////////////

	static TalroLor s_log = TalroLor.Create("ServerSettingsInterface");



	////////////////////////////////////////////////////////////////////////////////////////////////////

	const string CURRENT_PLATFORM = "android";

	/// <summary>
	/// Sentinel (-1,-1,-1,-1,false) created once in Init. It is the starting local and server
	/// settings version and the default for version lookups, and it is null until Init runs.
	/// </summary>
	public static PTVersionNumber P_cInvalidVersionNumber		{ get; private set; }
	public static string CurrentPlatform
	{
		get { return CURRENT_PLATFORM; }
	}
	
	public PTServerSettingsParser CurrentSettings
	{
		get { return m_currentSettings; }
	}

	protected ServerSettingsDownloadedDelegate DownloadedCallback
	{
		get { return m_settingsDownloadedDelegate; }
		set { m_settingsDownloadedDelegate = value; }
	}

	protected bool IsDevBuild
	{
		get { return m_isDevBuild; }
		set { m_isDevBuild = value; }
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	private static ServerSettingsInterface s_instance = null;

	/// <summary>
	/// Returns null until Init has run, because this does not create the instance.
	/// </summary>
	public static ServerSettingsInterface GetInstance()
	{
		if (s_instance == null)
		{
		}

		return s_instance;
	}

	/// <summary>
	/// Java class whose static _locale method GetRegion calls. It is created when this type is
	/// first used.
	/// </summary>
	static AndroidJavaClass m_deviceStatusInterfaceClass = new AndroidJavaClass("com.bravadex.deviceutility.DeviceUtility");

	public const string k_strServerSettingsVersionId = "ServerFile.Settings.Version";
	public const string k_strGameSparksRequiredClientVersionId = "GameSparks.RequiredClientVersion";
	public const string k_strGameSparksServerVersionId = "GameSparks.ServerVersion";

	/// <summary>
	/// Only the first call builds the object and sets both versions to the invalid sentinel. Every
	/// call replaces the callback and the dev flag, so a later call without a callback clears it.
	/// </summary>
	public static void Init(bool isDevBuild, ServerSettingsDownloadedDelegate settingsDownloadedCallback = null)
	{
		if (s_instance == null)
		{
			GameObject	pkSettingsObj = new GameObject("[ServerSettings]");
			pkSettingsObj.AddComponent<ServerSettingsInterface>();
			pkSettingsObj.AddComponent<PTS3FileRetriever>();

			DontDestroyOnLoad(pkSettingsObj);

			s_instance = pkSettingsObj.GetComponent<ServerSettingsInterface>();
			P_cInvalidVersionNumber = new PTVersionNumber(-1, -1, -1, -1, false);

			s_instance.m_cSettingsVersionNumberLocal = P_cInvalidVersionNumber;
			s_instance.m_cSettingsVersionNumberServer = P_cInvalidVersionNumber;
		}

		s_instance.DownloadedCallback = settingsDownloadedCallback;
		s_instance.IsDevBuild = isDevBuild;
	}

	public string GetDebugString()
	{
		// Reports where the current settings came from and when the next refresh falls due,
		// computed as last download time plus the refresh span.
		return m_strSourceInfo + "\n(Next check: " + (m_timeOfLastDownload + m_settingsRefreshTimeSpan).ToString() + ")";
	}

	private string GetLocalFilename(bool isDevBuild)
	{
		// Dev and release builds use separate local and S3 names, so the file UpdateSettings saves
		// and the file LoadCachedServerSettings reads always match the build type.
		return isDevBuild ? PTServerSettings.S3LocalFileNameDev : PTServerSettings.S3LocalFileName;
	}

	private string GetS3FileName(bool isDevBuild)
	{
		return isDevBuild ? PTServerSettings.S3FileNameDev : PTServerSettings.S3FileName;
	}

	//  Some methods people might want to inquire about on demand.
	public bool HasValidSettings()
	{
		return (m_currentSettings != null);
	}

	public bool LocalSettingsAreInSyncWithServer()
	{
		return m_cSettingsVersionNumberLocal == m_cSettingsVersionNumberServer;
	}

	public PTVersionNumber GetServerSettingsVersionLocal() { return m_cSettingsVersionNumberLocal; }
	public PTVersionNumber GetServerSettingsVersionServer() { return m_cSettingsVersionNumberServer; }

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public static bool IsInitialised()
	{
		return s_instance != null;
	}

	//Download and interpret the settings file if we need to, ie. it's time
	public void DownloadIfDue()
	{
 		// Because m_timeOfLastDownload starts at 1970, the first call made with a network
 		// connection is due at once. Before any settings exist the retry span governs, and
 		// afterwards the refresh span does. For example, a failure at 12:00:00 with a 20 s retry
 		// span means no new attempt until after 12:00:20.
 		if (m_refreshSettings && (Application.internetReachability != NetworkReachability.NotReachable))
		{
			// While a request is in flight this is false, so a due refresh may call
			// DownloadSettings, which then returns false because m_isDownloading is set.
			bool needsFirstDownload = (m_currentSettings == null) && (m_isDownloading == false);
			bool needsRefresh = PTAntiCheatTime.GetDeviceDateTimeUTC() > (m_timeOfLastDownload + m_settingsRefreshTimeSpan);
			bool needsRetry = false;

			if (needsFirstDownload == true)
			{
				needsRetry = PTAntiCheatTime.GetDeviceDateTimeUTC() > (m_timeOfLastDownload + m_settingsRetryTimeSpan);
			}

			if ( ( needsFirstDownload == true && needsRetry == true ) || ( needsFirstDownload == false && needsRefresh == true ))
			{
				DownloadSettings();
			}
		}
	}

	public string GetCheckStatus()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return "(No Internet)";
		}

		bool needsFirstDownload = (m_currentSettings == null) && (m_isDownloading == false);

		if (needsFirstDownload)
		{
			DateTime nextRetry = m_timeOfLastDownload + m_settingsRetryTimeSpan;
			TimeSpan timeLeft = nextRetry - PTAntiCheatTime.GetDeviceDateTimeUTC();

			if (timeLeft.TotalSeconds < 0)
			{
				return "(Retry due now!)";
			}
			else
			{
				// Hours, minutes and seconds are shown as two digits each, so 90 s left gives
				// 00:01:30. m_downloadFailureCount is the number of failed attempts so far.
				return "(Download failed, Retry #" + m_downloadFailureCount + " due in " + string.Format("{0:D2}:{1:D2}:{2:D2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds) + ")";
			}
		}
		else
		{
			DateTime nextCheck = m_timeOfLastDownload + m_settingsRefreshTimeSpan;
			TimeSpan timeLeft = nextCheck - PTAntiCheatTime.GetDeviceDateTimeUTC();

			if (timeLeft.TotalSeconds < 0)
			{
				return "(Check due now!)";
			}
			else
			{
				return "(Next Check in " + string.Format("{0:D2}:{1:D2}:{2:D2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds) + ")";
			}
		}
	}

	public bool DownloadSettings()
	{
		// The handler name string must match WWWResponseRecieved below, so renaming either side
		// breaks the link between request and response.
		return DownloadServerFileAndCallMessageOnTarget(GetS3FileName(m_isDevBuild), "WWWResponseRecieved", null);
	}

	void WWWResponseRecieved(S3ResponseRecievedMessageArgs Args)
	{
		if (Args != null)
		{
			UpdateSettings(Args.Response);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public bool AtBoot_DownloadSettingsAndCallback(CBAtBoot_OnServerSettingsObtained cbOnServerSettingsObtained)
	{
		m_cbAtBootOnServerSettingsObtained = cbOnServerSettingsObtained;
		// Returns false, without starting a request, while another download is in progress.
		return DownloadServerFileAndCallMessageOnTarget(GetS3FileName(m_isDevBuild), "AtBootServerSettingsReceived", null);
	}

	void AtBootServerSettingsReceived(S3ResponseRecievedMessageArgs Args)
	{
		// A missing response or a non-empty error passes null to the callback. A good response
		// only updates the server version, and the parsed result goes to the callback while
		// m_currentSettings is left unchanged.
		if (Args == null || Args.Response == null || !string.IsNullOrEmpty(Args.Response.error))
		{
			m_cbAtBootOnServerSettingsObtained(null);
		}
		else
		{
			PTServerSettingsParser cServerSettings = new PTServerSettingsParser(Args.Response.text);

			UpdateSettingsVersionServer(cServerSettings);

			m_cbAtBootOnServerSettingsObtained(cServerSettings);
		}

		// Clearing the flag lets the next download start, and clearing the callback stops it from
		// being reached by a later response.
		m_isDownloading = false;
		m_cbAtBootOnServerSettingsObtained = null;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public bool AtBoot_DownloadServerFileAndCallback(string strServerPath, CBAtBoot_OnServerFileDownloaded cbOnFileDownloaded)
	{
		// Presume this may fail - DownloadServerFileAndCallMessageOnTarget() can return false without sending back a response
		m_bAtLeastOneRequiredServerFileDownloadAttemptWasMadeAndAllSucceeded = true;

		m_cbAtBootOnServerFileDownloaded = cbOnFileDownloaded;
		return DownloadServerFileAndCallMessageOnTarget(strServerPath, "AtBootServerFileReceived", null);
	}

	void AtBootServerFileReceived(S3ResponseRecievedMessageArgs Args)
	{
		if (m_cbAtBootOnServerFileDownloaded != null)
		{
			// With a callback, a response that has no error and at least one byte is passed on;
			// otherwise null is passed and the all-succeeded flag is cleared. Without a callback,
			// only a null or empty response clears the flag.
			if (Args != null && string.IsNullOrEmpty(Args.Response.error) && Args.Response.bytes.Length > 0)
			{
				m_cbAtBootOnServerFileDownloaded(Args.Response);
			}
			else
			{
				m_bAtLeastOneRequiredServerFileDownloadAttemptWasMadeAndAllSucceeded = false;
				m_cbAtBootOnServerFileDownloaded(null);
			}
		}
		else
		{
			if (Args == null || (Args.Response.bytes.Length == 0))
				m_bAtLeastOneRequiredServerFileDownloadAttemptWasMadeAndAllSucceeded = false;
		}

		// The flag and callback are reset even on failure, so further file downloads can be
		// requested.
		m_isDownloading = false;
		m_cbAtBootOnServerFileDownloaded = null;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	//Process the downloaded settings.
	public void UpdateSettings(WWW request)
	{
		bool	bSomethingDidNotWorkedAsExpected = false;
		bool	bServerSettingsDemanded = false;
		bool	bNeedToUpdateRefreshRate = false;
		
		// This branch runs when the request is null or reports an error. Cached settings are
		// loaded only if nothing is held yet, so a failed refresh keeps the settings already in
		// use.
		if ((request == null) || ((request != null) && (!string.IsNullOrEmpty(request.error))) || bSomethingDidNotWorkedAsExpected)
		{
			if (request == null)
			{
			}
			else if (bSomethingDidNotWorkedAsExpected)
			{
			}

			if (m_currentSettings == null)
			{
				PTServerSettingsParser cLocalSettings = LoadCachedServerSettings();
				if (cLocalSettings != null)
				{
					m_strSourceInfo = "Cached File";
					m_currentSettings = cLocalSettings;
				}
			}

			// Flags the failure for the delegate and timestamps it, so DownloadIfDue waits one
			// retry span before trying again.
			bServerSettingsDemanded = true;
			m_timeOfLastDownload = PTAntiCheatTime.GetDeviceDateTimeUTC();

			// The retry span doubles with each consecutive failure and is capped at the refresh
			// span. With 10 s and 10 min this gives 10 s, 20 s, 40 s and so on up to 320 s, and
			// then 600 s from then on, because 640 s is capped.
			if (m_downloadFailureCount == 0)
			{
				m_settingsRetryTimeSpan = m_settingsInitialRetryTimeSpan;
			}
			else
			{
				m_settingsRetryTimeSpan += m_settingsRetryTimeSpan;
				if (m_settingsRetryTimeSpan > m_settingsRefreshTimeSpan)
				{
					m_settingsRetryTimeSpan = m_settingsRefreshTimeSpan;
				}
			}

			m_downloadFailureCount++;
		}
		else
		{
			// A successful response resets the count, so the next failure starts the backoff again
			// from the initial span.
			m_downloadFailureCount = 0;

			PTServerSettingsParser cServerSettings = new PTServerSettingsParser(request.text);
			UpdateSettingsVersionServer(cServerSettings);

			// The local version starts at the invalid sentinel, so a first server file with a
			// valid version is taken. Equal versions are taken too: for example, when neither file
			// has a version key, both read as the sentinel.
			bool bNeedsUpdateWithServerSettings = (m_cSettingsVersionNumberServer > m_cSettingsVersionNumberLocal || (m_cSettingsVersionNumberServer == m_cSettingsVersionNumberLocal));
			// If the server version is the same as or later than ours, we need to save it and use it
			if (bNeedsUpdateWithServerSettings == true)
			{
					m_strSourceInfo = "Downloaded at " + (PTAntiCheatTime.GetDeviceDateTimeUTC()).ToString();
					m_currentSettings = cServerSettings;
					m_currentSettings.Save(GetLocalFilename(m_isDevBuild));
					UpdateSettingsVersionLocal(m_currentSettings);
			}
			else
			{
				// An older server file is ignored and the cached copy is loaded instead. If that
				// fails to load, the current settings stay as they are.
				PTServerSettingsParser cLocalSettings = LoadCachedServerSettings();
				if (cLocalSettings != null)
				{
					m_strSourceInfo = "Cached File";
					m_currentSettings = cLocalSettings;
				}
			}

			// Re-reads the refresh and retry spans from the settings now in use, which also
			// restarts the retry backoff.
			UpdateRefreshRate();
			m_timeOfLastDownload = PTAntiCheatTime.GetDeviceDateTimeUTC();

			bNeedToUpdateRefreshRate = true;
		}

		if (m_settingsDownloadedDelegate != null)
		{
			// The second argument is true only after a failed download. The first stays true on
			// every failed attempt until a download succeeds.
			m_settingsDownloadedDelegate(m_isFirstDownload, bServerSettingsDemanded);
		}

		if (bNeedToUpdateRefreshRate && m_isFirstDownload)
		{
			m_isFirstDownload = false;
		}

		m_isDownloading = false;
	}

	void UpdateSettingsVersionLocal(PTServerSettingsParser cLocalSettings)
	{
		m_cSettingsVersionNumberLocal = cLocalSettings.GetVersionNumber(k_strServerSettingsVersionId, P_cInvalidVersionNumber, CURRENT_PLATFORM, null);
	}

	void UpdateSettingsVersionServer(PTServerSettingsParser cServerSettings)
	{
		m_cSettingsVersionNumberServer = cServerSettings.GetVersionNumber(k_strServerSettingsVersionId, P_cInvalidVersionNumber, CURRENT_PLATFORM, null);
	}

	/// <summary>
	/// Reads this build's local cache file. On success the local version is taken from it; on
	/// failure it returns null and leaves the local version unchanged.
	/// </summary>
	public PTServerSettingsParser LoadCachedServerSettings()
	{
		PTServerSettingsParser cParser = new PTServerSettingsParser();
		if (cParser.Load(GetLocalFilename(m_isDevBuild)))
		{
			UpdateSettingsVersionLocal(cParser);
			return (cParser);
		}

		return (null);
	}

	public string GetRegion()
	{
		string strRegionString = "GB";
		// The device region read here is passed to every typed lookup; the settings-version and
		// GameSparks version lookups pass null instead.
		strRegionString = m_deviceStatusInterfaceClass.CallStatic<string>("_locale");

		return (strRegionString);
	}

	private void UpdateRefreshRate()
	{
		if (HasValidSettings())
		{
			// These defaults of 30 s for refresh and 15 s for minimum retry apply when the keys
			// are missing. The field initial values of 10 min and 10 s apply only until settings
			// are held.
			m_settingsRefreshTimeSpan = m_currentSettings.GetTimeSpan("Settings.RefreshTimeSpan", new TimeSpan(0, 0, 30), CURRENT_PLATFORM, GetRegion());
			m_settingsInitialRetryTimeSpan = m_currentSettings.GetTimeSpan("Settings.MinRetryTimeSpan", new TimeSpan(0, 0, 15), CURRENT_PLATFORM, GetRegion());
			m_settingsRetryTimeSpan = m_settingsInitialRetryTimeSpan;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public PTVersionNumber GetVersionNumber(string key, PTVersionNumber defaultValue)
	{
		if (m_currentSettings != null)
		{
			return m_currentSettings.GetVersionNumber(key, defaultValue, CURRENT_PLATFORM, GetRegion());
		}

		return defaultValue;
	}

	public PTVersionNumber GetGamesparksRequiredClientVersion()
	{
		if (m_currentSettings != null)
		{
			// Reads with a null region, whereas GetVersionNumber passes the device region.
			return m_currentSettings.GetVersionNumber(k_strGameSparksRequiredClientVersionId, P_cInvalidVersionNumber, CURRENT_PLATFORM, null);
		}

		return P_cInvalidVersionNumber;
	}
	
	public PTVersionNumber GetGamesparksServerVersion()
	{
		if (m_currentSettings != null)
		{
			return m_currentSettings.GetVersionNumber(k_strGameSparksServerVersionId, P_cInvalidVersionNumber, CURRENT_PLATFORM, null);
		}
		
		return P_cInvalidVersionNumber;
	}

	public bool IsGameUpdateAvailable()
	{
		bool result = false;
		bool ret = false;
		PTVersionNumber cCurrentGameVersion = PTVersionNumber.GetCurrentVersionNumber();
		// The latest version defaults to the current one, so with no settings or no LatestVersion
		// key the two compare equal and the result is false. Only a strictly greater latest
		// version returns true, and nothing is reported when the current version is not set.
		PTVersionNumber cLatestGameVersion = GetVersionNumber("LatestVersion", cCurrentGameVersion);

		if (!cCurrentGameVersion.NotSet())
		{
			if (cLatestGameVersion > cCurrentGameVersion)
			{
				ret = true;
			}
			else if (cLatestGameVersion == cCurrentGameVersion)
			{
			}
			else if (cLatestGameVersion < cCurrentGameVersion)
			{
			}
		}

		if (result == true)
		{
			ret = true;
		}

		return ret;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public bool GetBool(string key, bool defaultValue)
	{
		// Each typed getter returns defaultValue until settings are held, and otherwise asks the
		// parser with this platform and the device region.
		if (m_currentSettings != null)
		{
			return m_currentSettings.GetBool(key, defaultValue, CURRENT_PLATFORM, GetRegion());
		}

		return defaultValue;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public int GetInt(string key, int defaultValue)
	{
		if (m_currentSettings != null)
		{
			return m_currentSettings.GetInt(key, defaultValue, CURRENT_PLATFORM, GetRegion());
		}

		return defaultValue;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public string GetString(string key, string defaultValue)
	{
		if (m_currentSettings != null)
		{
			return m_currentSettings.GetString(key, defaultValue, CURRENT_PLATFORM, GetRegion());
		}

		return defaultValue;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public DateTime GetDateTime(string key, DateTime defaultValue)
	{
		if (m_currentSettings != null)
		{
			return m_currentSettings.GetDateTime(key, defaultValue, CURRENT_PLATFORM, GetRegion());
		}

		return defaultValue;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public float GetFloat(string key, float defaultValue)
	{
		if (m_currentSettings != null)
		{
			return m_currentSettings.GetFloat(key, defaultValue, CURRENT_PLATFORM, GetRegion());
		}

		return defaultValue;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////

	public TimeSpan GetTimeSpan(string key, TimeSpan defaultValue)
	{
		if (m_currentSettings != null)
		{
			return m_currentSettings.GetTimeSpan(key, defaultValue, CURRENT_PLATFORM, GetRegion());
		}

		return defaultValue;
	}

	private bool DownloadServerFileAndCallMessageOnTarget(string strFilename, string strNameOfMessage, GameObject cMessageTargetObject)
	{
		// Only one request runs at a time: m_isDownloading is set here and cleared by the receive
		// handlers. The retriever component is looked up once and kept. Every caller here names
		// its handler by string and passes a null target object.
		if (IsInitialised() && !m_isDownloading)
		{
			m_isDownloading = true;

			if (m_fileRetriever == null)
			{
				m_fileRetriever = GetComponent<PTS3FileRetriever>();
			}

			if (m_fileRetriever != null)
			{
				//Concrete object implementing singleton for S3 File Retirever, using the MessageTarget approach
				m_fileRetriever.S3Request_GET(strFilename, PTS3FileRetriever.S3AuthType.SigV2, strNameOfMessage, cMessageTargetObject);
			}

			return true;
		}

		return false;
	}

	
	////////////////////////////////////////////////////////////////////////////////////////////////////
	
	PTServerSettingsParser m_currentSettings;
	/// <summary>
	/// True from the start of a request until its receive handler runs, and it blocks every other
	/// download while set.
	/// </summary>
	bool m_isDownloading;
	/// <summary>
	/// Counts consecutive failed settings downloads; it drives the retry backoff and the status
	/// text.
	/// </summary>
	int m_downloadFailureCount;
	PTS3FileRetriever m_fileRetriever;

	/// <summary>
	/// Stays true until a settings download succeeds.
	/// </summary>
	private bool m_isFirstDownload = true;
	private bool m_refreshSettings = true;

	private TimeSpan m_settingsRefreshTimeSpan = new TimeSpan(0, 10, 0);
	/// <summary>
	/// Starting at 1970 makes the first DownloadIfDue check due immediately.
	/// </summary>
	private DateTime m_timeOfLastDownload = new DateTime(1970, 1, 1);

	/// <summary>
	/// Initial and current retry spans; the current span doubles after each failure.
	/// </summary>
	private TimeSpan m_settingsInitialRetryTimeSpan = new TimeSpan(0, 0, 10);
	private TimeSpan m_settingsRetryTimeSpan = new TimeSpan(0, 0, 10);

	ServerSettingsDownloadedDelegate m_settingsDownloadedDelegate = null;
	bool m_isDevBuild;
	PTVersionNumber m_cSettingsVersionNumberLocal;
	PTVersionNumber m_cSettingsVersionNumberServer;

	string m_strSourceInfo = "None";
	CBAtBoot_OnServerSettingsObtained m_cbAtBootOnServerSettingsObtained = null;
	CBAtBoot_OnServerFileDownloaded m_cbAtBootOnServerFileDownloaded = null;	
	
	/// <summary>
	/// The second parameter receives the failure flag from UpdateSettings, which is true when the
	/// download failed.
	/// </summary>
	public delegate void ServerSettingsDownloadedDelegate(bool isFirstDownload, bool usedCachedSettings);
	public delegate void CBAtBoot_OnServerSettingsObtained(PTServerSettingsParser cServerSettingsParser);
	public delegate void CBAtBoot_OnServerFileDownloaded(WWW cServerData);

	/// <summary>
	/// Set to true when an at-boot file download is requested, and cleared by
	/// AtBootServerFileReceived when a response is missing or empty.
	/// </summary>
	bool m_bAtLeastOneRequiredServerFileDownloadAttemptWasMadeAndAllSucceeded = false;
}
