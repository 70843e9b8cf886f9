/*
 * Keeps one persistent component that connects the game to its GameSparks back end and decides
 * whether and how to log in, using Facebook, Google Play Games and server settings. Server
 * settings arrive through OnSettingsDownloaded, which runs CheckServerFlags and only then creates
 * the GameSparks manager and raises the GameSparks network flag. Social login callbacks raise or
 * clear further bits in a shared flag mask. Each Update turns that mask into a requested login
 * type, compares it with the type that last succeeded, and drives connection attempts with a
 * growing retry delay. Once logged in, Update also ticks time sync, friends, display-name checks,
 * knight profile uploads and retries of timed-out score posts. The remaining methods forward
 * leaderboard, reward and profile requests to the manager when it exists.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using GameSparks.Api;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

/// <summary>
/// The singleton path and a scene-placed component both funnel into Init; only the first instance
/// to start becomes m_instance, and it is kept across scene loads.
/// </summary>
public class BackEnd : MonoBehaviour, PTIBackEnd
{
    protected static TalroLor s_log = TalroLor.Create("BackEnd");

    private const float c_timeBeforeRetryingScorePostPerAttempt = 5.0f;

    private static BackEnd m_instance = null;

    /// <summary>
    /// Consecutive login attempts, used as an index into Update's delay table; it is cleared on
    /// success, in OnGSActive, while offline, and once logout is complete.
    /// </summary>
    private int m_numLoginRetryAttempts = 0;
    /// <summary>
    /// True while m_nextLoginAttemptTime holds a pending retry deadline; Update arms it on one
    /// frame and fires the attempt on a later frame once the deadline passes.
    /// </summary>
    private bool m_loginRetryTimerActive = false;
    /// <summary>
    /// Starts in the past, so any comparison with the current time treats it as already expired.
    /// </summary>
    private DateTime m_nextLoginAttemptTime = new DateTime(2000, 1, 1);

    /// <summary>
    /// Bitmask of NetworkAvailableFlag values, raised and cleared by SetNetworkAvailableFlag from
    /// the social and settings callbacks.
    /// </summary>
    private int m_networkAvailableFlags = 0;
    /// <summary>
    /// Copy of the mask as of the last Update that processed it; a difference means a callback
    /// changed the mask and the requested login type must be recomputed.
    /// </summary>
    private int m_prevNetworkAvailableFlags = 0;
    /// <summary>
    /// Login type the current mask asks for, as chosen by GetLoginType.
    /// </summary>
    private GameSparksLoginType m_requestedLoginType = GameSparksLoginType.None;
    /// <summary>
    /// Login type that last completed authentication; AttemptChangeLoginState resets it to None and
    /// OnGSAuthenticatedSuccess copies the requested type into it, so the two differ while a change
    /// is pending.
    /// </summary>
    private GameSparksLoginType m_currentLoginType = GameSparksLoginType.None;
    /// <summary>
    /// Set when a mask change asks for a different type; it is consumed on the first frame login is
    /// allowed, so that attempt skips the retry delay.
    /// </summary>
    private bool m_requestChangeLoginState = false;
    /// <summary>
    /// True from sending a Facebook or Google authentication request until its success or failure
    /// callback, and it blocks further attempts meanwhile.
    /// </summary>
    private bool m_attemptingLogin = false;

    /// <summary>
    /// Login is gated until all three of these are true; Init sets the Game Center one at once, and
    /// the Google and Facebook callbacks set theirs whatever their result.
    /// </summary>
    private bool m_gameCenterAuthDone = false;
    private bool m_gameServicesAuthDone = false;
    private bool m_facebookAuthDone = false;

    /// <summary>
    /// Result of the latest UpdateBackEndSupported evaluation, compared with its previous value to
    /// detect activation and deactivation.
    /// </summary>
    private bool m_GSSupported = false;

    /// <summary>
    /// Name from the social account used in the latest login attempt, consulted by
    /// GetPlayerSocialName.
    /// </summary>
    private string m_playerSocialName = string.Empty;

    /// <summary>
    /// Counts down while logged in; starting at zero makes the first logged-in frame run a
    /// display-name check, and later checks follow every 30 seconds.
    /// </summary>
    private float m_userNameUpgradeCheckTimer = 0.0f;
    private const float USER_NAME_UPGRADE_CHECK_TIME = 30.0f;

    /// <summary>
    /// These flags make sure the language, client version and VIP level are sent once per run after
    /// a successful login; they are not saved, so each new run sends them again.
    /// </summary>
    private bool m_haveSetPlayerLanguageSegment = false;
    private bool m_haveSetClientVersionSegment = false;
    private bool m_haveSetVIPLevel = false;

    private ServerSettingsInterface m_serverSettings = null;
    private GSManager m_gameSparks = null;
    private BackEndFriends m_backEndFriends = null;
    private BackEndTime m_backEndTime = null;
    /// <summary>
    /// Built lazily by SetRefreshRates and indexed by RefreshInterval; it stays null until
    /// GetRefreshInterval or back-end activation fills it.
    /// </summary>
    private TimeSpan[] m_refreshIntervals = null;

    /// <summary>
    /// Login is blocked only when both this flag and the server's block-banned-users setting are
    /// true.
    /// </summary>
    private bool m_playerIsFlaggedAsBanned = false;
    private bool m_preventBannedUsersLogin = false;

    /// <summary>
    /// Score posts that were sent and await a success, removal or timeout callback; a timeout moves
    /// an entry to m_scorePostsToRetry, and Update moves it back here when it is resent.
    /// </summary>
    private List<ScorePostData> m_scorePostsWaitingForConfirmation = new List<ScorePostData>();
    private List<ScorePostData> m_scorePostsToRetry = new List<ScorePostData>();

    /// <summary>
    /// Result of the latest RequestKnightProfile, meaningful only when m_downloadedProfileState is
    /// Success.
    /// </summary>
    private KnightProfile m_downloadedProfile = null;
    private KnightProfileState m_downloadedProfileState = KnightProfileState.Idle;
    /// <summary>
    /// Starts in the past so the first logged-in Update sends the profile at once.
    /// </summary>
    private DateTime m_nextKnightProfileUpdate = new DateTime(2000, 1, 1);

    /// <summary>
    /// Starts in the past so the first Update reads the block-banned-users setting immediately.
    /// </summary>
    private DateTime m_nextPreventBannedUserLoginFlagCheck = new DateTime(2000, 1, 1);

    #region InitialisationAndDestructions
    /// <summary>
    /// Creates the instance through Init_NoFE, which attaches it to a new GameObject and
    /// initialises it.
    /// </summary>
    public static BackEnd GetInstance()
    {
        if (m_instance == null)
        {
            Init_NoFE();
            // Within this class, the anti-cheat clock receives the back end only on this path, not
            // when Start creates the singleton.
            PTAntiCheatTime.SetBackEnd(m_instance);
        }

        return m_instance;
    }    

    public bool IsGameSparksLoggedIn
    {
        get
        {
            // False until the settings callback has created the GameSparks manager, and whenever
            // the manager reports that it is not logged in.
            return m_gameSparks != null && m_gameSparks.IsLoggedIn();
        }
    }

    public string GameSparksDisplayName
    {
        get
        {
            return (m_gameSparks != null) ? m_gameSparks.UserDisplayName : string.Empty;
        }
    }

    public string GameSparksUserID
    {
        get
        {
            return (m_gameSparks != null) ? m_gameSparks.UserID : string.Empty;
        }
    }

    public string GameCenterPlayerID
    {
        get
        {
            // No Game Center ID is provided, so callers get an empty string.
            return string.Empty;
        }
    }

    void Start()
    {
        // Runs when the component is placed in a scene instead of being created by Init_NoFE; a
        // component that starts after m_instance is already set does nothing and leaves the
        // existing singleton in place.
        if (m_instance == null)
        {
            m_instance = this;
            m_GSSupported = false;
            this.Init();

            DontDestroyOnLoad(this);
        }
    }
    public static bool IsInitialised()
    {
        return (null != m_instance);
    }

    public static void Init_NoFE()
    {
        if (m_instance == null)
        {
            // Creates a dedicated GameObject so the back end does not depend on any scene object.
            // Init runs straight away instead of waiting for Start, and Start then finds
            // m_instance already set and skips.
            GameObject backendGameObject = new GameObject("[BackEnd]");
            m_instance = backendGameObject.AddComponent<BackEnd>();
            m_instance.Init();

            DontDestroyOnLoad(m_instance);
        }
    }

    public void Init()
    {
        // Marked done immediately, so Update's login gate waits only on the Google and Facebook
        // callbacks.
        m_gameCenterAuthDone = true;
        PTGPGServicesManager.GetInstance().Initialise(OnGPGSAuthentication);

        // API credentials are read from PTData before any GameSparks manager exists, and
        // OnApplicationQuit clears them again.
        GameSparksSettings.ApiKey = PTData.GetInstance().GetValue("data01");
        GameSparksSettings.ApiSecret = PTData.GetInstance().GetValue("data02");

        PTFacebook.Init(OnFBLogin, OnFBLogout, OnFriendsInvited);

        Analytics.GetCastedInstance().Init();

        // OnSettingsDownloaded decides GameSparks support. The GameSparks manager is not created
        // here; it is created only once those settings pass CheckServerFlags.
        ServerSettingsInterface.Init(GameSparksSettings.PreviewBuild, OnSettingsDownloaded);

        m_serverSettings = ServerSettingsInterface.GetInstance();

        m_backEndFriends = new BackEndFriends();
        m_backEndTime = new BackEndTime();

        // Start downloading the server settings now, independently of any other back-end services
        m_serverSettings.DownloadSettings();
    }

    private void InitGameSparks()
    {
        // Registers this component's callbacks for messages, activity changes and the score post
        // lifecycle, then caches the manager; this runs once, the first time
        // UpdateBackEndSupported finds the back end supported.
        GSManager.Init(OnGSMessageRecieved, OnGSActive, OnPostScoreTimedOut, OnPostScoreSuccess, OnRemovePostScoreAttempt);
        m_gameSparks = GSManager.GetInstance();
    }
    #endregion InitialisationAndDestruction

    #region GameCommsUpdate
    private void OnApplicationPause(bool bPaused)
    {
        if (!bPaused)
        {
            // On resume the pending retry deadline is dropped, so Update re-arms it from the
            // current time; the synced time is also rechecked.
            m_loginRetryTimerActive = false;
            CheckTime();
        }
        else
        {
            // On pause, local state is saved, achievements are synchronised and the time check is
            // invalidated, so the clock is verified again after resuming.
            GameData.GetInstance().SaveGameIfRequired();
            AchievementManager.GetInstance().SynchroniseOnlineIfRequired();

            m_backEndTime.InvalidateTimeCheck();
        }
    }

    private void OnApplicationQuit()
    {
        GameData.GetInstance().SaveGameIfRequired();
        AchievementManager.GetInstance().SynchroniseOnlineIfRequired();

        // Clears the GameSparks API credentials set in Init, after the final save.
        GameSparksSettings.ApiKey = string.Empty;
        GameSparksSettings.ApiSecret = string.Empty;
    }

    private GameSparksLoginType GetLoginType(int networkAvailableFlags)
    {
        // Returns None unless the GameSparks bit is set; otherwise the priority is Facebook, then
        // Google, then Game Center. Example: GameSparks, Google and Facebook bits together give
        // Facebook, and the GameSparks bit alone gives None.
        if ((networkAvailableFlags & (int)NetworkAvailableFlag.GameSparks) == 0)
        {
            return GameSparksLoginType.None;
        }
        else if ((networkAvailableFlags & (int)NetworkAvailableFlag.Facebook) != 0)
        {
            return GameSparksLoginType.Facebook;
        }
        else if ((networkAvailableFlags & (int)NetworkAvailableFlag.Google) != 0)
        {
            return GameSparksLoginType.Google;
        }
        else if ((networkAvailableFlags & (int)NetworkAvailableFlag.GameCenter) != 0)
        {
            return GameSparksLoginType.GameCenter;
        }
        return GameSparksLoginType.None;
    }

    void Update()
    {
        // Login may be attempted only when all three auth callbacks have reported, the player is
        // not a banned user under the server's blocking setting, and no request is already in
        // flight.
        bool canAttemptLogin = m_gameServicesAuthDone && m_gameCenterAuthDone && m_facebookAuthDone;
        if (canAttemptLogin && m_playerIsFlaggedAsBanned && m_preventBannedUsersLogin)
        {
            canAttemptLogin = false;
        }
        if (m_attemptingLogin)
        {
            canAttemptLogin = false;
        }

        // Login logic for GameSparks.
        if (m_gameSparks != null)
        {
            bool isInternetConnected = PTInternet.IsConnected();

            // A changed mask recomputes the requested type; if it differs from the current one, an
            // immediate attempt is held until login is allowed.
            if (m_networkAvailableFlags != m_prevNetworkAvailableFlags)
            {
                m_prevNetworkAvailableFlags = m_networkAvailableFlags;
                m_requestedLoginType = GetLoginType(m_networkAvailableFlags);
                if (m_requestedLoginType != m_currentLoginType)
                {
                    m_requestChangeLoginState = true;
                }
            }

            // Serves the held change at once, bypassing the retry delay; AttemptChangeLoginState
            // also handles a switch to None by logging out.
            if (canAttemptLogin && m_requestChangeLoginState)
            {
                m_requestChangeLoginState = false;
                if (m_requestedLoginType != m_currentLoginType)
                {
                    AttemptChangeLoginState();
                }
            }

            if (canAttemptLogin)
            {
                // Work is needed in two cases: a logout is still pending (None requested while a
                // type is current or a session is logged in), or the device is online and the
                // requested login has not yet succeeded.
                bool loginLogicRequired = false;
                if (m_requestedLoginType == GameSparksLoginType.None)
                {
                    loginLogicRequired = m_requestedLoginType != m_currentLoginType || m_gameSparks.IsLoggedIn();
                }
                else
                {
                    if (m_requestedLoginType == m_currentLoginType && m_gameSparks.IsLoggedIn())
                    {
                        loginLogicRequired = false;
                    }
                    else
                    {
                        loginLogicRequired = isInternetConnected;
                    }
                }

                if (loginLogicRequired)
                {
                    if (!m_loginRetryTimerActive)
                    {
                        // Backoff schedule in seconds, indexed by attempt count and clamped to the
                        // last entry: attempt 0 waits 10 s, attempt 3 waits 60 s, and attempt 9
                        // waits 120 s. Arming and firing happen on separate frames, so even a
                        // first retry waits its delay.
                        const int MAX_RETYRDELAYS = 6;
                        int[] delays = new int[MAX_RETYRDELAYS] { 10, 20, 40, 60, 90, 120 };
                        m_nextLoginAttemptTime = DateTime.UtcNow + new TimeSpan(0, 0, delays[Mathf.Max(0, Mathf.Min(MAX_RETYRDELAYS - 1, m_numLoginRetryAttempts))]);
                        m_loginRetryTimerActive = true;
                    }
                    else if (DateTime.UtcNow > m_nextLoginAttemptTime)
                    {
                        // Once the deadline has passed, the timer is cleared so the next needed
                        // attempt re-arms with the next, longer delay.
                        m_loginRetryTimerActive = false;
                        AttemptChangeLoginState();
                        ++m_numLoginRetryAttempts;
                    }
                }
            }

            // Retry state is cleared once logout is complete, once the requested login has
            // succeeded, or while offline, so the next failure starts again at the shortest delay.
            if (m_requestedLoginType == GameSparksLoginType.None)
            {
                if (!m_gameSparks.IsAuthenticated())
                {
                    m_numLoginRetryAttempts = 0;
                    m_loginRetryTimerActive = false;
                }
            }
            else if ((m_gameSparks.IsLoggedIn() && m_requestedLoginType == m_currentLoginType) || !isInternetConnected)
            {
                m_numLoginRetryAttempts = 0;
                m_loginRetryTimerActive = false;
            }
        }

        if (IsGameSparksLoggedIn)
        {
            m_backEndTime.Update();
            m_backEndFriends.Update();

            // Uses scaled frame time, so the display-name countdown slows or stops with
            // Time.timeScale.
            m_userNameUpgradeCheckTimer -= Time.deltaTime;
            if (m_userNameUpgradeCheckTimer < 0.0f)
            {
                m_userNameUpgradeCheckTimer = USER_NAME_UPGRADE_CHECK_TIME;
                CheckForUserNameUpdate(false);
            }

            // Unless the player is currently in a game, send a KnightProfile which identifies the player as being out of game, but also notifies the server of our current level.
            // We cannot send the KP in order to tell our friends that we are in a game because we do not know our PlayerDifficulty level string that the server settings cares about. That is only known when we attempt to start a campaign level.
            if(!Global.IsInGame() && DateTime.UtcNow > m_nextKnightProfileUpdate)
            {
                // SendKnightProfile rechecks the deadline and sets the next one, which limits this
                // to one send per KnightProfile interval.
                SendKnightProfile();
            }

            // Retry delays use unscaled time, so they keep counting when the game's time scale is
            // changed or zero. Each entry is copied, decremented and written back into the list.
            if(m_scorePostsToRetry.Count > 0)
            {
                // Due entries are collected first and moved afterwards, because removing from
                // m_scorePostsToRetry inside the indexed loop would shift later entries and skip
                // some.
                List<ScorePostData> scorePostsToFinalize = new List<ScorePostData>();
                for(int index = 0; index < m_scorePostsToRetry.Count; ++index)
                {
                    ScorePostData scorePostToRetry = m_scorePostsToRetry[index];
                    scorePostToRetry.m_timeBeforeRetrying -= Time.unscaledDeltaTime;
                    m_scorePostsToRetry[index] = scorePostToRetry;

                    if(m_scorePostsToRetry[index].m_timeBeforeRetrying <= 0.0f)
                    {
                        scorePostsToFinalize.Add(m_scorePostsToRetry[index]);
                    }
                }

                // Each due post returns to the waiting list before it is resent, so a further
                // timeout can find it by type and schedule it again with a longer delay.
                foreach(ScorePostData dataToFinalize in scorePostsToFinalize)
                {
                    m_scorePostsToRetry.Remove(dataToFinalize);
                    m_scorePostsWaitingForConfirmation.Add(dataToFinalize);
                    RetryPostScore(dataToFinalize);
                }
            }
        }

        // Runs whether or not GameSparks exists, and GetRefreshInterval builds the intervals on
        // first use. When the setting is missing the flag defaults to true, so banned users are
        // blocked.
        if (m_nextPreventBannedUserLoginFlagCheck < DateTime.UtcNow)
        {
            m_nextPreventBannedUserLoginFlagCheck = DateTime.UtcNow + GetRefreshInterval(RefreshInterval.BannedLockedOut);
            m_preventBannedUsersLogin = ServerSettingsInterface.GetInstance().GetBool("GameSparks.BlockBannedUsers", true);
        }
    }

    private void AttemptChangeLoginState()
    {
        // The current type is cleared first and only restored by OnGSAuthenticatedSuccess, so
        // Update keeps seeing a pending change until a login succeeds. A requested type with no
        // branch below, such as Game Center, sends nothing and leaves the current type None.
        m_currentLoginType = GameSparksLoginType.None;
        if (m_requestedLoginType != GameSparksLoginType.None)
        {
            // Reconnects when not logged in, because GSLogOut disconnects the manager.
            if (!m_gameSparks.IsLoggedIn())
            {
                m_gameSparks.Reconnect();
            }

            if (m_requestedLoginType == GameSparksLoginType.Facebook)
            {
                m_attemptingLogin = true;
                // Authenticates GameSparks with the current Facebook access token; the social name
                // is cached for GetPlayerSocialName before the response arrives.
                m_gameSparks.FacebookConnectionRequest(PTFacebook.AccessToken, OnGSAuthenticatedSuccess, OnGSAuthenticatedFail);

                m_playerSocialName = PTFacebook.UserName;
            }

            if (m_requestedLoginType == GameSparksLoginType.Google)
            {
                PTGPGServicesManager tempAuth = PTGPGServicesManager.GetInstance();
                if (tempAuth.IsAuthenticated())
                {
                    m_playerSocialName = tempAuth.GetLocalPlayerName();
                    m_attemptingLogin = true;

                    // Google players use a username request built from a fixed prefix and the Play
                    // Games player ID, with a null password and an initial display name from
                    // GetInitialUserDisplayName.
                    string safeID = "PTGPGS" + PTGPGServicesManager.GetInstance().GetLocalPlayerID();
                    m_gameSparks.UsernamePasswordAuthenticationRequest(OnGSAuthenticatedSuccess, OnGSAuthenticatedFail, safeID, null, GetInitialUserDisplayName(), true);
                }
                else
                {
                    // Without a Play Games session, the failure handler runs directly with no
                    // response; this resets state so the retry timer applies.
                    OnGSAuthenticatedFail(null);
                }
            }
        }

        if (m_requestedLoginType == GameSparksLoginType.None)
        {
            GSLogOut();
        }
    }

    private void SetRefreshRates()
    {
        m_refreshIntervals = new TimeSpan[(int)RefreshInterval.Count];

        // Server values take precedence, and the same defaults are used when settings are
        // unavailable.
        if (m_serverSettings != null)
        {
            m_refreshIntervals[(int)RefreshInterval.RetryLogin] = m_serverSettings.GetTimeSpan("RetryLogin.RefreshTimeSpan", new TimeSpan(0, 0, 30));
            m_refreshIntervals[(int)RefreshInterval.FriendsList] = m_serverSettings.GetTimeSpan("FriendsList.RefreshTimeSpan", new TimeSpan(0, 15, 0));
            m_refreshIntervals[(int)RefreshInterval.AvatarRequest] = m_serverSettings.GetTimeSpan("AvatarRequest.RefreshTimeSpan", new TimeSpan(0, 2, 0));
            m_refreshIntervals[(int)RefreshInterval.DailyChallengeState] = m_serverSettings.GetTimeSpan("DailyChallenge.RefreshTimeSpan", new TimeSpan(0, 0, 30));
            m_refreshIntervals[(int)RefreshInterval.KnightProfile] = m_serverSettings.GetTimeSpan("KnightProfile.RefreshTimeSpan", new TimeSpan(0, 10, 0));
            m_refreshIntervals[(int)RefreshInterval.BannedLockedOut] = m_serverSettings.GetTimeSpan("BannedUserLockout.RefreshTimeSpan", new TimeSpan(0, 10, 0));
        }
        else
        {
            m_refreshIntervals[(int)RefreshInterval.RetryLogin] = new TimeSpan(0, 0, 30);
            m_refreshIntervals[(int)RefreshInterval.FriendsList] = new TimeSpan(0, 15, 0);
            m_refreshIntervals[(int)RefreshInterval.AvatarRequest] = new TimeSpan(0, 2, 0);
            m_refreshIntervals[(int)RefreshInterval.DailyChallengeState] = new TimeSpan(0, 0, 30);
            m_refreshIntervals[(int)RefreshInterval.KnightProfile] = new TimeSpan(0, 10, 0);
            m_refreshIntervals[(int)RefreshInterval.BannedLockedOut] = new TimeSpan(0, 10, 0);
        }

        // Each interval is then raised to a floor. Example: a FriendsList value of 30 seconds
        // becomes 2 minutes, and a BannedLockedOut value of 20 seconds becomes 1 minute.
        SanityCheckRefreshRate(RefreshInterval.RetryLogin, new TimeSpan(0, 0, 10));
        SanityCheckRefreshRate(RefreshInterval.FriendsList, new TimeSpan(0, 2, 0));
        SanityCheckRefreshRate(RefreshInterval.AvatarRequest, new TimeSpan(0, 0, 30));
        SanityCheckRefreshRate(RefreshInterval.DailyChallengeState, new TimeSpan(0, 0, 30));
        SanityCheckRefreshRate(RefreshInterval.KnightProfile, new TimeSpan(0, 2, 0));
        SanityCheckRefreshRate(RefreshInterval.BannedLockedOut, new TimeSpan(0, 1, 0));
    }

    /// <summary>
    /// Raises the interval to the minimum ts; values at or above it are kept.
    /// </summary>
    private void SanityCheckRefreshRate(RefreshInterval refreshType, TimeSpan ts)
    {
        if (m_refreshIntervals[(int)refreshType] < ts)
        {
            m_refreshIntervals[(int)refreshType] = ts;
        }
    }

    /// <summary>
    /// Builds the intervals on first use, so callers never see a null array; activation of the back
    /// end rebuilds them from the latest settings.
    /// </summary>
    public TimeSpan GetRefreshInterval(RefreshInterval refreshType)
    {
        if (m_refreshIntervals == null)
        {
            SetRefreshRates();
        }
        return m_refreshIntervals[(int)refreshType];
    }

    #endregion GameCommsUpdate

    #region AuthentificationCallbacks

    private void OnFBLogin(bool result, bool isFirstLogin)
    {
        if (result)
        {
            GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
            // The incentive is granted once per player, guarded by a flag saved in player data.
            if (!playerData.GetHasRecievedFacebookIncentive())
            {
                AwardFacebookLoginIncentive();
            }

            Analytics.GetCastedInstance().RecordEvent_SocialConnect(PTAnalyticsDeltaDNA.ESocialPlatform.FACEBOOK, PTFacebook.UserName, PTFacebook.UserID);
        }

        // Marked done on failure as well, so a failed Facebook login still lets Update proceed;
        // the Facebook bit follows the result.
        m_facebookAuthDone = true;
        SetNetworkAvailableFlag(NetworkAvailableFlag.Facebook, result);
    }

    private void OnFBLogout(bool result)
    {
        // Clearing the bit makes Update fall back to the next available login type at its next
        // mask check.
        SetNetworkAvailableFlag(NetworkAvailableFlag.Facebook, false);
    }

    private void AwardFacebookLoginIncentive()
    {
        // Adds the configured hard currency amount, records that the incentive was given and
        // requests a save. It then shows a notification if the notification manager is up and logs
        // the reward to analytics.
        int softCurrencyAwarded = CoreValues.Get().FacebookIncentiveHardCurrency;
        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
        playerData.AddCurrency(softCurrencyAwarded, ECurrencyType.Hard);
        playerData.SetHasRecievedFacebookIncentive();

        GameData.GetInstance().RequestSaveGame();

        if (PTUINotificationManager.IsInitialised())
        {
            UINotificationSimple notificationComp = (UINotificationSimple)PTUINotificationManager.GetListedNotification("UISimpleNotification");
            notificationComp.SetTitle(GameText.Get("STRDLG_FACEBOOK_REWARD_TITLE"));
            notificationComp.SetMessage(string.Format(GameText.Get("STRDLG_FACEBOOK_REWARD_MSG"), GameText.GetCurrencyString(ECurrencyType.Hard, softCurrencyAwarded)));
            PTUINotificationData notificationData = new PTUINotificationData(notificationComp);
            PTUINotificationManager.QueueEntry(notificationData);
        }

        PTDeltaDNAReward reward = AnalyticsHelper.CreateReward("Connect", ECurrencyType.Hard, softCurrencyAwarded);
        Analytics.GetCastedInstance().RecordEvent_SocialReward(PTAnalyticsDeltaDNA.ESocialPlatform.FACEBOOK, reward);
    }

    private void GSLogOut()
    {
        // Logs out only an active session, but always disconnects and clears the friends cache;
        // the current type becomes None even when no manager exists.
        if (m_gameSparks != null)
        {
            if (m_gameSparks.IsLoggedIn())
            {
                m_gameSparks.LogOut();
            }

            m_gameSparks.Disconnect();
            m_backEndFriends.Reset();
        }

        m_currentLoginType = GameSparksLoginType.None;
    }

    private void OnFriendsInvited(int num, List<Int64> ids)
    {
        // This list belongs to the saved settings and is modified in place, so the newly invited
        // IDs persist with the RequestSaveGame at the end.
        List<string> rewardedInvites = GameData.GetInstance().GetSettings().RewardedInvitedFBFriendID;

        List<string> newlyInvitedFriends = new List<string>();
        QuestSystem questSys = GameData.GetInstance().GetQuestSystem();
        // Each invited ID not already recorded counts as new and fires a quest event.
        foreach (Int64 id in ids)
        {
            string facebookIDAsString = id.ToString();
            if (!rewardedInvites.Contains(facebookIDAsString))
            {
                newlyInvitedFriends.Add(facebookIDAsString);
                questSys.HandleQuestEvent(EQuestEvent.FacebookInvite);
            }
        }

        // Analytics on friend invite
        if (newlyInvitedFriends.Count > 0)
        {
            Analytics.GetCastedInstance().RecordEvent_FacebookInviteFriends("New", newlyInvitedFriends.Count);
        }
        // Existing reports how many IDs were recorded before this invite, since the new ones have
        // not been added yet.
        if (rewardedInvites.Count > 0)
        {
            Analytics.GetCastedInstance().RecordEvent_FacebookInviteFriends("Existing", rewardedInvites.Count);
        }

        // Rewards are capped by the remaining allowance. Example: with a maximum of 10, 8 already
        // recorded and 5 new invites, 2 are rewarded; all 5 are still recorded, so the other 3 are
        // never rewarded later. Once the allowance is used up the count is zero or negative and
        // nothing is awarded.
        int maxNumInvitesToReward = CoreValues.Get().SocialValues.MaxRewardedFBInvite - rewardedInvites.Count;
        int numRewardedInvites = Mathf.Min(maxNumInvitesToReward, newlyInvitedFriends.Count);
        rewardedInvites.AddRange(newlyInvitedFriends);

        if (numRewardedInvites > 0)
        {
            int awardCurrency = CoreValues.Get().SocialValues.HardCurrencyPerRewardedFBInvite;
            int totalAwardCurrency = numRewardedInvites * awardCurrency;
            GameData.GetInstance().GetPlayerData().AddCurrency(totalAwardCurrency, ECurrencyType.Hard);

            if (PTUINotificationManager.IsInitialised())
            {
                UINotificationSimple notification = (UINotificationSimple)PTUINotificationManager.GetListedNotification("UISimpleNotification");
                notification.SetTitle(GameText.Get("STRDLG_FACEBOOK_REWARD_TITLE"));

                string friendInviteMessage = string.Empty;

                // One invite and several invites use separate texts; the plural form also receives
                // the invite count.
                if (numRewardedInvites == 1)
                {
                    friendInviteMessage = string.Format(GameText.Get("STRDLG_FACEBOOK_FRIEND_INVITE_MSG_REWARD_SINGULAR"), GameText.GetCurrencyString(ECurrencyType.Hard, totalAwardCurrency));
                }
                else
                {
                    friendInviteMessage = string.Format(GameText.Get("STRDLG_FACEBOOK_FRIEND_INVITE_MSG_REWARD_PLURAL"), numRewardedInvites, GameText.GetCurrencyString(ECurrencyType.Hard, totalAwardCurrency));
                }

                notification.SetMessage(friendInviteMessage);

                PTUINotificationData notificationData = new PTUINotificationData(notification);
                PTUINotificationManager.QueueEntry(notificationData);
            }

            PTDeltaDNAReward reward = AnalyticsHelper.CreateReward("Invite", ECurrencyType.Hard, totalAwardCurrency);
            Analytics.GetCastedInstance().RecordEvent_SocialReward(PTAnalyticsDeltaDNA.ESocialPlatform.FACEBOOK, reward);
        }
        else if (num > 0 && PTUINotificationManager.IsInitialised())
        {
            UINotificationSimple notification = (UINotificationSimple)PTUINotificationManager.GetListedNotification("UISimpleNotification");
            notification.SetTitle(GameText.Get("STR_FACEBOOK"));
            notification.SetMessage(GameText.Get("STRDLG_FACEBOOK_FRIEND_INVITE_MSG_NONUNIQUE"));

            PTUINotificationData notificationData = new PTUINotificationData(notification);
            PTUINotificationManager.QueueEntry(notificationData);
        }

        GameData.GetInstance().RequestSaveGame();
    }

    public void SetNetworkAvailableFlag(NetworkAvailableFlag flag, bool enabled)
    {
        if (enabled)
        {
            // Sets or clears one bit; Update notices the change by comparing the mask with
            // m_prevNetworkAvailableFlags.
            m_networkAvailableFlags |= (int)flag;
        }
        else
        {
            m_networkAvailableFlags &= ~((int)flag);
        }
    }
    #endregion AuthentificationCallbacks

    #region GamesparksSpecificFunctionality
    void OnSettingsDownloaded(
			bool isFirstDownload,
			bool usedCachedSettings)
    {
        // Every settings download, cached or fresh, re-evaluates whether GameSparks may run.
        UpdateBackEndSupported(isFirstDownload, usedCachedSettings);
    }

    public bool IsGameSparksLockedOut()
    {
        // True for any status other than Active, including Unset before settings have been
        // evaluated.
        return GSManager.ActivationStatus != GameSparksActivationStatus.Active;
    }
    
    public bool CheckServerFlags(out GameSparksActivationStatus gsactiveStatus)
    {
        // Runs checks in a fixed order and stops at the first that blocks, so gsactiveStatus names
        // only that first reason. The order is server switch, version validity, minimum client
        // version, server maintenance, banned user, tutorial progress, then currency, jailbreak
        // and receipt cheating.
        gsactiveStatus = GameSparksActivationStatus.Unset;

        // The back end stays off unless the server explicitly enables it.
        bool backendActive = ServerSettingsInterface.GetInstance().GetBool("GameSparks.Active", false);
        if(!backendActive)
        {
            gsactiveStatus = GameSparksActivationStatus.Blocked_FromServerSettings;
        }
        else
        {
            PTVersionNumber requiredClientVer = ServerSettingsInterface.GetInstance().GetGamesparksRequiredClientVersion();
            PTVersionNumber clientVer = PTVersionNumber.GetCurrentVersionNumber();
            PTVersionNumber maintenanceVer = ServerSettingsInterface.GetInstance().GetGamesparksServerVersion();

            if (!clientVer.IsValid() || !maintenanceVer.IsValid() || !requiredClientVer.IsValid())
            {
                backendActive = false;
                gsactiveStatus = GameSparksActivationStatus.Blocked_InvalidVersionOrNoServerSettings;
            }
            else if (clientVer < requiredClientVer)
            {
                backendActive = false;
                gsactiveStatus = GameSparksActivationStatus.Blocked_ClientTooOld;
            }
            else if (maintenanceVer > requiredClientVer)
            {
                backendActive = false;
                gsactiveStatus = GameSparksActivationStatus.Blocked_ServerMaintenance;
            }
        }
        if (backendActive)
        {
            // Here a missing setting defaults to false, so banned players are blocked only if the
            // server asks for it.
            bool bannedHackersCannotLogIn = ServerSettingsInterface.GetInstance().GetBool("GameSparks.BlockBannedUsers", false);
            if (bannedHackersCannotLogIn && m_playerIsFlaggedAsBanned)
            {
                backendActive = false;
                gsactiveStatus = GameSparksActivationStatus.Blocked_FromBeingBanned;
            }
        }

        // Players have to complete the tutorial to unlock certain game play
        if (backendActive)
        {
            bool dailyChallengeUnlocked = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.DailyChallenge);
            if (!dailyChallengeUnlocked)
            {
                backendActive = false;
                gsactiveStatus = GameSparksActivationStatus.Blocked_FromProgress;
            }
        }

        // Anyone who has been currency hacking in any way can't use GS either
        if (backendActive)
        {
            int hardCurrencyIncrease = 0;
            int softCurrencyIncrease = 0;

            // Short-circuit evaluation skips the soft currency check when the hard currency check
            // already flags the player.
            if (CheatDetectionUtil.GetInstance().IsPlayerAHardCurrencyCheater(out hardCurrencyIncrease) ||
                CheatDetectionUtil.GetInstance().IsPlayerASoftCurrencyCheater(out softCurrencyIncrease))
            {
                backendActive = false;
                gsactiveStatus = GameSparksActivationStatus.Blocked_FromCurrencyCheating;
            }

            int deviceHasJailbreakAttempts = 0;
            if (backendActive)
            {
                if (CheatDetectionUtil.GetInstance().IsPlayerAJailbreakCheater(out deviceHasJailbreakAttempts))
                {
                    backendActive = false;
                    gsactiveStatus = GameSparksActivationStatus.Blocked_FromJailBreakCheating;
                }
            }

            int receiptValidationAttempts = 0;
            if (backendActive)
            {
                if (CheatDetectionUtil.GetInstance().IsPlayerAReceiptValidationCheater(out receiptValidationAttempts))
                {
                    backendActive = false;
                    gsactiveStatus = GameSparksActivationStatus.Blocked_FromReceiptValidationCheating;
                }
            }
        }

        if (backendActive)
        {
            // Only a run that passed every check ends as Active.
            gsactiveStatus = GameSparksActivationStatus.Active;
        }

        return backendActive;
    }
    
    public void UpdateBackEndSupported(bool isFirstDownload = false, bool usedCachedSettings = false)
    {
        bool wasActive = m_GSSupported;

        GameSparksActivationStatus gsactiveStatus = GameSparksActivationStatus.Unset;
        // Settings served from cache never enable the back end; only freshly downloaded settings
        // are checked.
        bool backendActive = !usedCachedSettings;
        if(backendActive)
        {
            backendActive = CheckServerFlags(out gsactiveStatus);
        }
        else if(usedCachedSettings)
        {
            gsactiveStatus = GameSparksActivationStatus.Blocked_FromUsingCachedServerSettings;
        }

        m_GSSupported = backendActive;

        // The GameSparks manager is created once, the first time the back end is supported, and it
        // is kept even if support is later withdrawn.
        if (m_GSSupported && null == m_gameSparks)
        {
            InitGameSparks();
        }

        // Published on GSManager, so IsGameSparksLockedOut reads the latest reason.
        GSManager.ActivationStatus = gsactiveStatus;

        if(GSManager.ActivationStatusHasJustChangedTo(GameSparksActivationStatus.Blocked_ByNewerServerSettingsVersion))
        {
            PTUINotification serverSettingsNotification = PTUINotificationManager.GetListedNotification("UIServerSettingsNotification");
            UIServerSettingsNotificationData notificationData = new UIServerSettingsNotificationData(serverSettingsNotification);
            PTUINotificationManager.QueueEntry(notificationData);
        }

        // On activation the refresh intervals are rebuilt from the new settings and the GameSparks
        // bit is raised. On deactivation the bit is cleared, and Update turns that into a None
        // request and a logout.
        if (backendActive && !wasActive)
        {
            SetRefreshRates();
            SetNetworkAvailableFlag(NetworkAvailableFlag.GameSparks, true);
        }
        else if (!backendActive)
        {
            if (wasActive)
            {
                // We used to be active, are not active now so we need to make sure we logout
                SetNetworkAvailableFlag(NetworkAvailableFlag.GameSparks, false);
            }
        }
        if (null != m_gameSparks)
        {
            m_gameSparks.IsSupported = m_GSSupported;
        }
    }

    void OnGSMessageRecieved(GSMessage message)
    {
    }

    void OnGSActive(bool isActive)
    {
        // Resets the backoff so the next login attempt uses the shortest delay.
        m_numLoginRetryAttempts = 0;
    }

    void OnGSAuthenticatedSuccess(AuthenticationResponse response)
    {
        // Clears the in-flight flag so Update can start another attempt later, for example after
        // the login type changes.
        m_attemptingLogin = false;

        CheckForUserNameUpdate(true);
        CheckTime();
        m_backEndFriends.RefreshFriendsList(true);

        GameData.GetInstance().GetPeriodicChallengeCollection().ResetRanksOnAccountChange();
        GameData.GetInstance().GetPeriodicChallengeCollection().RefreshWithAllAvailablePeriodicChallenges();

        // Only a successful login makes the requested type current, and that stops Update's retry
        // logic.
        m_currentLoginType = m_requestedLoginType;

        // We have connected okay! Reset the retry count for next time
        m_numLoginRetryAttempts = 0;

        SendPushRegistrationRequest();

        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

        // As we spent ages setting up this leaderboard life, let's only sync it the first time the user logs in (or if they reinstall/clear their cache)
        if(!playerData.HasSyncedLeaderboards())
        {
            SyncLeaderboards();
            playerData.SetHasSyncedLeaderboards();
        }

        // These segments are sent once per run, after the first successful login each time the
        // game starts.
        if(m_haveSetPlayerLanguageSegment == false)
        {
            GSManager.GetInstance().SetPlayerLanguage(PTLanguages.GetCurrentLanguage().ToString());
            m_haveSetPlayerLanguageSegment = true;
        }

        if (m_haveSetClientVersionSegment == false)
        {
            string clientVersionSegmentToKeep = "0.0.0.0";
            clientVersionSegmentToKeep = PTVersionNumber.GetCurrentVersionNumber().ToString();

            GSManager.GetInstance().SetClientVersion(clientVersionSegmentToKeep);
            m_haveSetClientVersionSegment = true;
        }

        if(m_haveSetVIPLevel == false)
        {
            // UpdateVIPLevel sets its flag only when the manager reports that it is logged in.
            UpdateVIPLevel();
        }

        Analytics.GetCastedInstance().RecordEvent_GameSparksConnect(m_currentLoginType.ToString(), response.UserId);

        // Sends at once if the profile deadline has passed.
        SendKnightProfile();
    }

    void SendKnightProfile()
    {
        // Sends the main knight's serialised state, level and gear score, then schedules the next
        // send one KnightProfile interval later; calls before the deadline do nothing. It reads
        // m_refreshIntervals directly and relies on SetRefreshRates having filled it when the back
        // end became active.
        if (DateTime.UtcNow >= m_nextKnightProfileUpdate)
        {
            KnightState playerKnightData = GameData.GetInstance().GetMainKnightState();
            string profile = playerKnightData.SerialiseAsBase64EncodedXML();

            int playerLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
            int playerGearScore = playerKnightData.CalcTotalGearScore();

            m_gameSparks.SendKnightProfile(profile, playerLevel, playerGearScore);

            m_nextKnightProfileUpdate = DateTime.UtcNow + m_refreshIntervals[(int)RefreshInterval.KnightProfile];
        }
    }

    void OnGSAuthenticatedFail(AuthenticationResponse response)
    {
        // Also called with a null response from AttemptChangeLoginState, and the response is not
        // read. The current type stays None, so Update retries on the backoff schedule.
        m_currentLoginType = GameSparksLoginType.None;
        m_attemptingLogin = false;

        m_gameSparks.LogOut();
    }

    public void RequestKnightProfileUpdate()
    {
        // Moves the deadline to now, so the next eligible Update or login sends a fresh profile.
        m_nextKnightProfileUpdate = DateTime.UtcNow;
    }

    public void SendPushRegistrationRequest()
    {
        if (m_gameSparks != null && IsGameSparksLoggedIn)
        {
            m_gameSparks.SendPushRegistrationRequest();
        }
    }
    
    void OnGameCenterAuthentication(bool success)
    {
        m_gameCenterAuthDone = true;
        // Sets the Game Center bit from the result; Init has already marked Game Center done.
        SetNetworkAvailableFlag(NetworkAvailableFlag.GameCenter, success);
    }

    void OnGPGSAuthentication(bool success)
    {
        m_gameServicesAuthDone = true;
        SetNetworkAvailableFlag(NetworkAvailableFlag.Google, success);

        if (success)
        {
            // A successful Google sign-in also triggers a cloud save read.
            PTCloudSaveManager.GetInstance().RequestCloudSaveRead();
        }
    }
    
    public void RequestCombinedFriends(Action<System.Collections.IList> responseCallback)
    {
        if (m_gameSparks != null)
        {
            // Only the Facebook ID is filled, and only while Facebook is logged in; the Game
            // Center ID and the external friend lists are sent empty.
            string listFacebookId = string.Empty;
            if (PTFacebook.IsLoggedIn())
            {
                listFacebookId = PTFacebook.UserID;
            }

            string strGameCenterId = string.Empty;
            string externalFriendsList = string.Empty;
            List<string> externalFriendsIDsList = new List<string>();

            string displayName = PTFacebook.UserName;

            m_gameSparks.RequestFriends(listFacebookId, displayName, strGameCenterId, externalFriendsList, externalFriendsIDsList, responseCallback);
        }
    }

    public void CheckForUserNameUpdate(bool isInitialLogin = false)
    {
        // Called every 30 seconds from Update and after each successful login; it does nothing
        // until the session is authenticated.
        if(m_gameSparks != null && m_gameSparks.IsAuthenticated())
        {
            string localPlayerName = GameData.GetInstance().GetPlayerData().GetKnightName();
            bool needsUpdate = false;

            if(m_gameSparks.UserDisplayName != localPlayerName)
            {
                needsUpdate = true;
            }

            string defaultPlayerName = GameData.GetInstance().GetPlayerData().GetDefaultKnightName();
            if(localPlayerName == defaultPlayerName)
            {
                // A default local name gets a random suffix. The integer Range excludes 99999 and
                // D6 pads to six digits, so a default name Knight can become Knight #000042.
                localPlayerName = string.Format("{0} #{1}", defaultPlayerName, UnityEngine.Random.Range(0, 99999).ToString("D6")); ;
                needsUpdate = true;
            }

            // When both the server name and the local name already carry the default prefix, no
            // rename is sent. The random suffix differs on every call, so this stops an unchanged
            // default-named player from being renamed at each check.
            if(m_gameSparks.UserDisplayName.StartsWith(defaultPlayerName + " ") && localPlayerName.StartsWith(defaultPlayerName + " "))
            {
                needsUpdate = false;
            }

            if(needsUpdate == true)
            {
                m_gameSparks.RequestChangeDisplayName(localPlayerName);
            }
        }
    }

    public string GetInitialUserDisplayName()
    {
        // Applies the same default-name rule as CheckForUserNameUpdate and supplies the display
        // name for a new Google login.
        string localPlayerName = GameData.GetInstance().GetPlayerData().GetKnightName();
        string defaultPlayerName = GameData.GetInstance().GetPlayerData().GetDefaultKnightName();

        if(localPlayerName == defaultPlayerName)
        {
            localPlayerName = string.Format("{0} #{1}", defaultPlayerName, UnityEngine.Random.Range(0, 99999).ToString("D6")); ;
        }

        return localPlayerName;
    }

    public string GetSocialNetworkName()
    {
        // Tries the Facebook name first, then Game Center. GetGameCenterName returns null, so the
        // result is null unless Facebook provides a name.
        string networkName = GetFacebookName();
        if (networkName != null && networkName != string.Empty)
        {
            return networkName;
        }

        networkName = GetGameCenterName();
        if (networkName != null && networkName != string.Empty)
        {
            return networkName;
        }

        return null;
    }

    public string GetFacebookName()
    {
        if (PTFacebook.IsLoggedIn())
        {
            string fbName = PTFacebook.UserName;
            if (fbName != null)
            {
                return fbName;
            }
        }
        return null;
    }

    public string GetGameCenterName()
    {
        return null;
    }

    public bool ValidateUserName(string strName)
    {
        if (strName == null)
        {
            return false;
        }

        // Lower-cases the name and accepts it only if every character is in the allowed set, so
        // case never matters. Example: Sir-Lance 2 passes, while Bob_ fails on the underscore. An
        // empty string passes and null fails.
        string strNameLwr = strName.ToLower();
        string arrValidStrings = " 0123456789abcdefghijklmnopqrstuvwxyz-+=!()#*.,;:àèìòùáéíóúëïüâêîôûçßäöü¡¿ñ";

        for (int nameLetter = 0; nameLetter < strName.Length; ++nameLetter)
        {
            if (!arrValidStrings.Contains(strNameLwr[nameLetter].ToString()))
            {
                return false;
            }
        }

        return true;
    }
    #endregion GamesparksSpecificFunctionality 
    
    #region TimeHandling
    public BackEndTime GetTime()
    {
        return m_backEndTime;
    }

    public void CheckTime()
    {
        m_backEndTime.CheckTime();
    }

    public bool IsSyncedTimeValid()
    {
        // Unlike the other time methods, this one tolerates a missing time helper and returns
        // false.
        if (m_backEndTime == null)
        {
            return false;
        }
        return m_backEndTime.IsSyncedTimeValid();
    }

    public DateTime GetCurrentSyncedUTCTime()
    {
        return m_backEndTime.GetCurrentSyncedUTCTime();
    }
    #endregion TimeHandling

    #region LeaderboardHandling
    public void RequestLeaderboardData(string lbID, string partitionName, string partitionKey, int maxEntries, LeaderboardView lbView = LeaderboardView.Default, Action<List<LeaderboardUser>> onDataRecievedCallback = null)
    {
        // When not logged in the request is dropped and the callback is never invoked.
        if(m_gameSparks != null && IsGameSparksLoggedIn)
        {
            m_gameSparks.RequestLeaderboardData(lbID, partitionName, partitionKey, maxEntries, lbView, onDataRecievedCallback);
        }
    }

    public void RequestPeriodicChallengeRankAndTierAndParticipantCountAndOptionallyPostScore(string periodicChallengeID, int periodicChallengeIndex, Action<int, int, int, int> onDataRecievedCallback, int optionalScore = -1)
    {
        if(m_gameSparks != null && IsGameSparksLoggedIn)
        {
            List<BackEndFriend> backendFriends = m_backEndFriends.GetFriends();

            // Recorded as PeriodicChallenge so a timeout can find and retry it. An optionalScore
            // of -1 is stored as the score too, and the level is stored as 0.
            ScorePostData scorePost = new ScorePostData();
            scorePost.m_type = "PeriodicChallenge";
            scorePost.m_timeBeforeRetrying = 0.0f;
            scorePost.m_postAttemptCount = 0;
            scorePost.m_score = optionalScore;
            scorePost.m_strChallengeID = periodicChallengeID;
            scorePost.m_level = 0;
            scorePost.m_backendFriends = backendFriends;
            scorePost.m_pcIndex = periodicChallengeIndex;

            scorePost.m_onPCParticipationDataRequestAndScoreOptionallyPostedSuccess = onDataRecievedCallback;
            scorePost.m_onScorePostedSuccess = null;
            scorePost.m_onScorePostedFailed = null;
            m_scorePostsWaitingForConfirmation.Add(scorePost);

            m_gameSparks.RequestPeriodicChallengeRankAndTierAndParticipantCountAndOptionallyPostScore(periodicChallengeID, periodicChallengeIndex, onDataRecievedCallback, optionalScore, backendFriends, OnPeriodicChallengeScoreFriendBeat);
        }
    }

    public void GetAllAvailablePeriodicChallenges(Action<System.Collections.Generic.List<object>> onDataRecievedCallback)
    {
        if(m_gameSparks != null && IsGameSparksLoggedIn)
        {
            m_gameSparks.RequestAllAvailablePeriodicChallenges(onDataRecievedCallback);
        }
    }

    public void PostScore(int score)
    {
        if(m_gameSparks != null && IsGameSparksLoggedIn)
        {
            string challengeId = MakeLeaderboardStringID();
            int level = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
            List<BackEndFriend> backendFriends = m_backEndFriends.GetFriends();

            // Records a Campaign post with the selected level and challenge ID and the friends
            // list obtained at post time, so a retry resends the same data.
            ScorePostData scorePost = new ScorePostData();
            scorePost.m_type = "Campaign";
            scorePost.m_timeBeforeRetrying = 0.0f;
            scorePost.m_postAttemptCount = 0;
            scorePost.m_score = score;
            scorePost.m_strChallengeID = challengeId;
            scorePost.m_level = level;
            scorePost.m_backendFriends = backendFriends;
            m_scorePostsWaitingForConfirmation.Add(scorePost);

            m_gameSparks.PostScore(score, challengeId, level, backendFriends, OnScorePostedFriendBeat);
        }
    }

    private void RetryPostScore(ScorePostData spd)
    {
        // Dispatches by the recorded type. An unrecognised type or a logged-out session sends
        // nothing, and the entry stays in the waiting list.
        if(null != m_gameSparks && IsGameSparksLoggedIn)
        {
            if(spd.m_type.Equals("Campaign"))
            {
                m_gameSparks.PostScore(spd.m_score, spd.m_strChallengeID, spd.m_level, spd.m_backendFriends, OnScorePostedFriendBeat);
            }
            else if(spd.m_type.Equals("PeriodicChallenge"))
            {
                m_gameSparks.RequestPeriodicChallengeRankAndTierAndParticipantCountAndOptionallyPostScore(spd.m_strChallengeID, spd.m_pcIndex, spd.m_onPCParticipationDataRequestAndScoreOptionallyPostedSuccess, spd.m_score, spd.m_backendFriends, OnPeriodicChallengeScoreFriendBeat);
            }
        }
    }

    public static string MakeLeaderboardStringID()
    {
        // Joins the selected level and challenge IDs with an underscore; for example, L3 and C2
        // give L3_C2.
        return GameData.GetInstance().GetSelectedLevel().GetID() + "_" + GameData.GetInstance().GetSelectedChallenge().GetID();
    }

    void SyncLeaderboards()
    {
        m_gameSparks.SyncLeaderboards();
    }

    public void OnScorePostedFriendBeat(string strFriendId, string strChallengeId)
    {
        // Both friend-beat callbacks forward to the friends cache, which is skipped if it does not
        // exist yet.
        if (m_backEndFriends != null)
        {
            m_backEndFriends.SetScoreBeat(strFriendId, strChallengeId);
        }
    }
    
    public void OnPeriodicChallengeScoreFriendBeat(string strFriendId, string strChallengeId)
    {
        if (m_backEndFriends != null)
        {
            m_backEndFriends.SetScoreBeat(strFriendId, strChallengeId);
        }
    }
    
    public BackEndFriends GetFriends()
    {
        return m_backEndFriends;
    }

    public bool RequestKnightProfile(string playerId)
    {
        if (m_gameSparks.IsLoggedIn())
        {
            // Marks the download as waiting and asks for the profile; progress is read through
            // GetDownloadedKnightProfileState, and the return value is false on every path.
            m_downloadedProfileState = KnightProfileState.Waiting;
            m_gameSparks.RequestKnightProfile(playerId, OnRecieveKnightProfile);
        }
        return false;
    }

    public void OnRecieveKnightProfile(KnightProfile profile)
    {
        // A reply is stored only while the state is Waiting, so a reply after
        // ClearDownloadedKnightProfile is ignored; a null profile means Failure.
        if (m_downloadedProfileState == KnightProfileState.Waiting)
        {
            if (profile == null)
            {
                m_downloadedProfileState = KnightProfileState.Failure;
            }
            else
            {
                m_downloadedProfile = profile;
                m_downloadedProfileState = KnightProfileState.Success;
            }
        }
    }

    public KnightProfile GetDownloadedKnightProfile()
    {
        return m_downloadedProfile;
    }

    public KnightProfileState GetDownloadedKnightProfileState()
    {
        return m_downloadedProfileState;
    }

    public void ClearDownloadedKnightProfile()
    {
        m_downloadedProfileState = KnightProfileState.Idle;
        m_downloadedProfile = null;
    }

    public string GetPlayerSocialName(bool includeGameSparksAccountName = false)
    {
        // Priority: the Facebook name when logged in; else the name cached at the last login
        // attempt; else, if requested, the GameSparks display name; else the local knight name.
        if(PTFacebook.IsLoggedIn() && PTFacebook.UserName != null)
        {
            return PTFacebook.UserName;
        }

        if (m_playerSocialName == null || m_playerSocialName == string.Empty)
        {
            if(includeGameSparksAccountName)
            {
                string gameSparksDisplayName = GameSparksDisplayName;
                if(gameSparksDisplayName != null && gameSparksDisplayName != string.Empty)
                {
                    return gameSparksDisplayName;
                }
            }
            return GameData.GetInstance().GetPlayerData().GetKnightName();
        }
        
        return m_playerSocialName;
    }
    #endregion LeaderboardHandling

    #region TestStuff
    public void TestGetGSDetails( ref string usrID, ref string isLoggedIn,ref  string isAvailable,  ref string displayName,  ref string loginInfo)
    {
        // Fills debug strings and reads m_gameSparks directly, so it must only run after the
        // manager has been created. The retry countdown prints the minute and second components;
        // for example, 75 seconds left shows 01:15.
        usrID = m_gameSparks.UserID.ToString();
        isLoggedIn = m_gameSparks.IsLoggedIn().ToString();
        isAvailable = m_gameSparks.IsAvailable().ToString();

        displayName = m_gameSparks.UserDisplayName;
        if (m_attemptingLogin)
        {
            isLoggedIn = "Attempting login...";
        }

        loginInfo = "Succeeded: " + m_currentLoginType.ToString() + ", Requested: " + m_requestedLoginType.ToString() + " (Flags= " + m_networkAvailableFlags.ToString() + ")";
        if (m_loginRetryTimerActive)
        {
            TimeSpan rtrySpan = m_nextLoginAttemptTime - DateTime.UtcNow;
            loginInfo += "\nLogin retry in :" + string.Format("{0:D2}:{1:D2}", rtrySpan.Minutes, rtrySpan.Seconds);
        }

        if (!m_gameCenterAuthDone)
        {
            loginInfo += "Waiting on GC! ";
        }

        if (!m_facebookAuthDone)
        {
            loginInfo += "Waiting on FB! ";
        }
    }

    public void TestLogin()
    {
        PTFacebook.Login();
    }

    public void TestLogout()
    {
        PTFacebook.Logout();
    }

    public void TestGetFriends()
    {
        m_backEndFriends.GetFriendsList();
    }

    public List<BackEndFriend> TestGetBackEndFriends()
    {
        return m_backEndFriends.GetFriends();
    }
    #endregion TestStuff
    
    public void MarkTestEventCompleted()
    {
        if(null != m_gameSparks)
        {
            m_gameSparks.MarkTestEventCompleted();
        }
    }

    public void RequestPendingRewards(System.Action<List<GSRewardsData>> onGSRewardsPendingAvailable)
    {
        if(null != m_gameSparks)
        {
            m_gameSparks.RequestPendingRewards(onGSRewardsPendingAvailable);
        }
    }

    public void TryRemovingPendingRewards(GSRewardsData m_rewardsDataList, System.Action<string> onSuccess, System.Action<string> onFail)
    {
        // When no manager exists, failure is reported through onFail with a localised message.
        if (null != m_gameSparks)
        {
            m_gameSparks.TryRemovingPendingRewards(m_rewardsDataList, onSuccess, onFail);
        }
        else
        {
            onFail(GameText.Get("STR_SERVER_NOT_AVAILABLE_1"));
        }
    }

    public void GetPCStateForSpecificDate(string periodicChallengeID, int seed, System.Action<Dictionary<string, object>> onReceivedPCStateForSpecificDate)
    {
        if(null != m_gameSparks)
        {
            m_gameSparks.GetPCStateForSpecificDate(periodicChallengeID, seed, onReceivedPCStateForSpecificDate);
        }
    }

    public BackEndFriend GetPlayerFriendsEntry()
    {
        // Returns the first friend marked as the local player, or null when there is none or no
        // friends cache exists.
        if(m_backEndFriends != null)
        {
            List<BackEndFriend> allFriends = m_backEndFriends.GetFriends();
            for(int index = 0; index < allFriends.Count; ++index)
            {
                if(allFriends[index].bIsLocalPlayer)
                {
                    return allFriends[index];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The most recently added waiting post of the timed-out type is moved to the retry list.
    /// Its retry delay grows linearly: after the 1st timeout it waits 5 seconds, after the
    /// 3rd it waits 15. If no waiting post has that type, nothing happens.
    /// </summary>
    private void OnPostScoreTimedOut(string postType)
    {
        int postIndex = m_scorePostsWaitingForConfirmation.FindLastIndex(p => p.m_type.Equals(postType));
        if(postIndex >= 0)
        {
            ScorePostData scorePost = m_scorePostsWaitingForConfirmation[postIndex];
            m_scorePostsWaitingForConfirmation.RemoveAt(postIndex);
            scorePost.m_postAttemptCount++;
            scorePost.m_timeBeforeRetrying = scorePost.m_postAttemptCount * c_timeBeforeRetryingScorePostPerAttempt;
            m_scorePostsToRetry.Add(scorePost);
        }
    }

    private void OnPostScoreSuccess(int score)
    {
        // Matches by score value alone: the first waiting post with that score is removed,
        // otherwise the first retry entry with it. Returning right after Remove ends the
        // enumeration, so the list is not changed mid-loop.
        foreach(ScorePostData scorePost in m_scorePostsWaitingForConfirmation)
        {
            if(scorePost.m_score == score)
            {
                m_scorePostsWaitingForConfirmation.Remove(scorePost);
                return;
            }
        }

        foreach(ScorePostData scorePost in m_scorePostsToRetry)
        {
            if(scorePost.m_score == score)
            {
                m_scorePostsToRetry.Remove(scorePost);
                return;
            }
        }
    }

    private void OnRemovePostScoreAttempt(int score)
    {
        // Uses the same matching as OnPostScoreSuccess and drops the attempt from whichever list
        // holds it first.
        foreach(ScorePostData scorePost in m_scorePostsWaitingForConfirmation)
        {
            if(scorePost.m_score == score)
            {
                m_scorePostsWaitingForConfirmation.Remove(scorePost);
                return;
            }
        }

        foreach(ScorePostData scorePost in m_scorePostsToRetry)
        {
            if(scorePost.m_score == score)
            {
                m_scorePostsToRetry.Remove(scorePost);
                return;
            }
        }
    }

    public void FlagAsBanned()
    {
        // Re-evaluates support as if fresh settings were in use; with the server's blocking
        // setting on, this yields Blocked_FromBeingBanned and a logout.
        m_playerIsFlaggedAsBanned = true;
        UpdateBackEndSupported(false, false);
    }

    public void UpdateVIPLevel()
    {
        // Sends the VIP level only while logged in; otherwise nothing is sent, and
        // OnGSAuthenticatedSuccess tries again at the next login.
        if(GSManager.GetInstance() != null && GSManager.GetInstance().IsLoggedIn())
        {
            int currentVIPLevel = GameData.GetInstance().GetPlayerData().GetVIPLevel();
            GSManager.GetInstance().SetVIPLevel(currentVIPLevel);
            m_haveSetVIPLevel = true;
        }
    }

    public GameSparksLoginType GetCurrentLoginType()
    {
        return m_currentLoginType;
    }
}
