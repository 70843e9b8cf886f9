/*
 * Runs the daily-reward cycle on a MonoBehaviour base, and a subclass supplies the connectivity
 * checks, dialogs and save-game storage through the abstract methods. Init picks a mode from the
 * saved progress. Refresh is reached from the trigger point or a reshow request; it builds reward
 * data either locally from the starter-week list after a few frames or through the GameSparks
 * manager. OnReceiveRewardsData stores that data and shows the dialog when something can be
 * claimed. A claim saves the new reward index, then waits for a local or server confirmation,
 * which Update aborts after a timeout; on success the rewards are granted and the next query is
 * held back until the next UTC day.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using GameSparks.Core;
using UnityEngine;

public abstract class PTDailyRewardsManager : MonoBehaviour
{
    protected static TalroLor s_log = TalroLor.Create("DailyRewards");

    /// <summary>
    /// Result of IsOnlineServiceAvailable; this class only uses whether that call returned true and
    /// never reads the error value itself.
    /// </summary>
    public enum OnlineServiceErrorTypes
    {
        NoError = 0,            // For successful connection
        ServiceDisabled = 1,    // network service is possibly active but disabled by server
        ClientUpgradeRequired = 2,      // network service is probably active, but our game version is no longer supported
        GameProgressRequired = 3,   // service disabled because prerequisite game progress not fulfilled
        OtherError = 10,
        CheaterOrBanned = 20,
        Unknown = 99            // Not checked
    }

    public enum ClaimRewardErrorTypes {
        UnknownOrOther = 0,
        ConnectivityOrServer
    }

    /// <summary>
    /// Init sets the mode from the save game, and Refresh and claims advance it. StarterWeekEnded
    /// can still show the dialog with a connect suggestion, but CloseDialogAndGrantRewards refuses
    /// claims in that mode.
    /// </summary>
    protected enum Modes
    {
        Unknown = 0,
        StarterWeek = 1,        // player hasn't played since yesterday, so don't bother using the server yet.
        StarterWeekEnded = 2,   // player has played old or new starter rewards. but not logged in to the server.
        Connected = 3           // player is logged in to the server and available for any further rewards
    }

    [SerializeField]
    private PTDailyRewardsList m_starterWeekRewardsList;
    [SerializeField]
    private int m_starterWeekDuration = 7;

    /// <summary>
    /// How long "Not now" delays the next connect prompt in StarterWeekEnded mode; 24 hours becomes
    /// 86400 seconds.
    /// </summary>
    [SerializeField]
    private int m_connectReminderCooldownHrs = 24;

    /// <summary>
    /// Only the local claim uses this delay; the local reward request waits a fixed five frames
    /// instead.
    /// </summary>
    [SerializeField]
    private int DEV_FramesDelayOfflineRewards = 5;
    /// <summary>
    /// Reported as the result of every local claim, so false makes each offline claim abort through
    /// OnReceiveClaimRewardResponse.
    /// </summary>
    [SerializeField]
    private bool DEV_ServerSuccessOfflineRewards = true;

    /// <summary>
    /// Realtime deadline for the pending claim, which Update checks; it stays at MaxValue until a
    /// claim arms it.
    /// </summary>
    private float m_claimAbortTime = float.MaxValue;
    private int m_dev_additionalHours = 0;
    /// <summary>
    /// Makes the first Refresh after Init skip the next-query cooldown.
    /// </summary>
    private bool m_awaitingFirstRefresh = true;
    // this is the state we're intending to use the next time we query the server
    protected Modes m_mode;
    private const int EPOCH_YEAR = 2000;
    /// <summary>
    /// CloseDialogAndGrantRewards earmarks these reward IDs and they are handed to
    /// CloseDialogAndGiveRewards on success; an empty string means that kind of reward is not being
    /// claimed.
    /// </summary>
    private string m_regRewardPendingClaim = string.Empty;
    private string m_vipRewardPendingClaim = string.Empty;

    /// <summary>
    /// Day index being shown or claimed; it is at least 1 once computed by GetCurrentDesiredReward.
    /// </summary>
    protected int m_currentDesiredReward = -1;
    /// <summary>
    /// A request sets each flag and the first response clears it, so a duplicate or late response
    /// is ignored.
    /// </summary>
    private bool m_waitingForDataResponse;
    private bool m_waitingForClaimResponse;
    private bool m_showSocialOverlayNextTime;
    /// <summary>
    /// Last non-null reward data, whether from the server or built locally; claims and the query
    /// cooldown read from it.
    /// </summary>
    protected DailyRewardResponse m_latestServerData;

    private int m_notificationDelayMins = 1440; // after the reward claim, when should we prompt the player to return
    private DateTime m_pendingNotificationDate = DateTime.MaxValue; // the last notification's count we've requested. it can continue to roll back as we claim our rewards
    private bool m_pendingLocalNotification = false;    // flagged when the local notification can't be displayed or scheduled

    /// <summary>
    /// Shifts DeviceDateTime by this many hours and is saved so that Init restores it; it is also
    /// sent with server reward queries.
    /// </summary>
    public int DEV_AdditionalHours {
        get { return m_dev_additionalHours; }
        set {
            m_dev_additionalHours = value;
            SaveGame_DEV_SetTimeshift(m_dev_additionalHours);
            }
    }

    public int DEV_NotificationDelayMins {
        get {
            return m_notificationDelayMins;
        }
        set {
            m_notificationDelayMins = value;
        }
    }

    /// <summary>
    /// Setting the next query time to int.MinValue makes ItsANewDay true at once. Init then finds
    /// no server flag and a saved index of -1, giving StarterWeek mode with desired reward max(1,
    /// 0) = 1.
    /// </summary>
    public void DEV_ResetAllHistory() {
        SaveGame_SetIndexOfLastReward(-1);
        SaveGame_SetIndexOfLastVIPReward(-1);
        SaveGame_SetNextQueryTime(int.MinValue);
        SaveGame_SetServerRewardsActive(false);
        SaveGame_SetNextConnectReminderTime(0);

        // the server values can only be reset while we're online with gamesparks
        if (BackEnd.GetInstance().IsGameSparksLoggedIn)
            GSManager.GetInstance().ResetDailyRewardValuesOnServer();

        DEV_AdditionalHours = 0;
        Init();
    }

    #region Abstract Methods

    protected abstract bool IsInternetConnected();
    protected abstract bool IsOnlineServiceLoggedIn();
    protected abstract bool IsOnlineServiceAvailable(out OnlineServiceErrorTypes errorType);
    protected abstract bool FeatureEnabledInServerSettings();
    protected abstract bool IsDaiyRewardsFeatureUnlocked();
    protected abstract void TryShowDailyRewardsDialog(UIDialog_DailyRewards.DisplayModes displayMode);
    protected abstract bool IsPlayerVIP();
    protected abstract void CloseDialogAndGiveRewards(string regularRewardID, string vipRewardID, int rewardIndexForAnalytics);
    protected abstract void AbortClaimAndCloseDialog(ClaimRewardErrorTypes abortReason);
    protected abstract bool SaveGame_GetServerRewardsActive();
    protected abstract void SaveGame_SetServerRewardsActive(bool value);
    protected abstract int SaveGame_GetIndexOfLastReward();
    protected abstract void SaveGame_SetIndexOfLastReward(int dayIndex);
    protected abstract int SaveGame_GetIndexOfLastVIPReward();
    protected abstract void SaveGame_SetIndexOfLastVIPReward(int dayIndex);
    protected abstract int SaveGame_GetNextQueryTime();
    protected abstract void SaveGame_SetNextQueryTime(int secondsSinceEpoch);
    protected abstract int SaveGame_GetNextConnectReminderTime();
    protected abstract void SaveGame_SetNextConnectReminderTime(int secondsSinceEpoch);
    protected abstract int SaveGame_DEV_GetTimeshift();
    protected abstract void SaveGame_DEV_SetTimeshift(int timeshiftHours);
    #endregion Abstract Methods

    /// <summary>
    /// Init rereads every saved value, so the mode and desired reward follow the newly loaded save.
    /// </summary>
    public void OnLoadNewSaveGame() {
        Init();
    }
    #region Public Methods

    public virtual void OnHitTriggerPoint() {
        Refresh();
    }

    public virtual void UserPressed_Claim(float timeToWaitForResponse)
    {
        CloseDialogAndGrantRewards(timeToWaitForResponse);
    }

    /// <summary>
    /// In StarterWeekEnded the connect prompt returns after the cooldown, 24 hours by default. In
    /// Connected the reminder time becomes int.MaxValue, so any later local fallback that suggests
    /// connecting is skipped. Other modes leave the time unchanged.
    /// </summary>
    public virtual void UserPressed_NotNow()
    {
        if(m_mode == Modes.StarterWeekEnded) {
            SaveGame_SetNextConnectReminderTime(DeviceCurrentDateTimeInSeconds + (m_connectReminderCooldownHrs * 60 * 60));
        } else if(m_mode == Modes.Connected) {
            SaveGame_SetNextConnectReminderTime(int.MaxValue);
        }
    }
    /// <summary>
    /// Both handled modes push the reminder to int.MaxValue, which stops every later connect
    /// suggestion.
    /// </summary>
    public virtual void UserPressed_Never()
    {
        if(m_mode == Modes.StarterWeekEnded) {
            SaveGame_SetNextConnectReminderTime(int.MaxValue);
        } else if(m_mode == Modes.Connected) {
            SaveGame_SetNextConnectReminderTime(int.MaxValue);
        }
    }
    /// <summary>
    /// Follows the same reminder rules as "Not now".
    /// </summary>
    public virtual void UserPressed_Connect()
    {
        UserPressed_NotNow();
    }

    /// <summary>
    /// Skips the new-day check, but Refresh still returns early while the feature is locked.
    /// </summary>
    public virtual void RequestReshowDialogImmediately()
    {
        Refresh(true);
    }


    #endregion Public Methods

    #region MonoBehaviours

    protected virtual void Awake() {
        Init();
    }

    protected virtual void Start()
    {
    }

    /// <summary>
    /// A successful claim only marks the notification as pending; it is actually scheduled here,
    /// when the app pauses.
    /// </summary>
    protected virtual void OnApplicationPause(bool paused) {
        if (paused) {
            if (m_pendingLocalNotification) {
                CreateOrRescheduleLocalNotification(true);

            }
        }
    }

    /// <summary>
    /// Clearing the flag before aborting makes OnReceiveClaimRewardResponse drop any confirmation
    /// that arrives after the deadline.
    /// </summary>
    protected virtual void Update()
    {
        if (m_waitingForClaimResponse) {
            if (Time.realtimeSinceStartup >= m_claimAbortTime) {
                m_waitingForClaimResponse = false;
                AbortClaimAndCloseDialog(ClaimRewardErrorTypes.ConnectivityOrServer);
            }
        }
    }

    #endregion MonoBehaviours

    #region Privates

    /// <summary>
    /// The mode comes from the save in priority order: a server-active flag gives Connected;
    /// otherwise, with a duration of 7, a saved index of 7 gives StarterWeekEnded and 3 gives
    /// StarterWeek.
    /// </summary>
    protected virtual void Init() {
        m_awaitingFirstRefresh = true;
        m_waitingForClaimResponse = false;
        m_waitingForDataResponse = false;
        m_pendingLocalNotification = false;
        m_pendingNotificationDate = DateTime.MaxValue;

        m_currentDesiredReward = GetCurrentDesiredReward();
        m_dev_additionalHours = SaveGame_DEV_GetTimeshift();

        if (SaveGame_GetServerRewardsActive()) {
            m_mode = Modes.Connected;
        }
        else if (SaveGame_GetIndexOfLastReward() >= m_starterWeekDuration) {
            m_mode = Modes.StarterWeekEnded;
        }
        else {
            m_mode = Modes.StarterWeek;
        }
    }

    /// <summary>
    /// Returns early unless the feature is unlocked and it is a new day, the cooldown is ignored or
    /// this is the first refresh. Example: in StarterWeek with saved index 7 on a new day, the
    /// desired reward becomes 8, which is above 7, so the mode switches to StarterWeekEnded before
    /// a path is chosen.
    /// </summary>
    protected virtual void Refresh(bool ignoreCooldown = false)
    {
        if(!IsDaiyRewardsFeatureUnlocked())
            return;

        if(m_awaitingFirstRefresh) {
            m_awaitingFirstRefresh = false;
            ignoreCooldown = true;
        }
        if(!ignoreCooldown && !ItsANewDay())
            return;

        m_currentDesiredReward = GetCurrentDesiredReward();      // always start with the next day, if possible.
        if(m_mode == Modes.StarterWeek && m_currentDesiredReward > m_starterWeekDuration) {
            m_mode = Modes.StarterWeekEnded;
        }
            
        // Needs internet and the server setting. When not logged in but the service is available,
        // it falls back to local rewards with a connect suggestion; otherwise it does nothing.
        if(m_mode == Modes.Connected) {
            if(!IsInternetConnected())
                return;
            if(!FeatureEnabledInServerSettings())
                return;
            if(!IsOnlineServiceLoggedIn()) {
                OnlineServiceErrorTypes serviceErrorType;
                bool serviceAvailable = IsOnlineServiceAvailable(out serviceErrorType);
                if(serviceAvailable) {
                    // falling back to local rewards
                    m_showSocialOverlayNextTime = true;
                    StartCoroutine(Async_RequestNextRewards_LOCAL(true));
                    return;
                }
                return;
            }
            Async_RequestNextRewards_SERVER();

        } else if(m_mode == Modes.StarterWeek) {
            StartCoroutine(Async_RequestNextRewards_LOCAL(false));
        } else if(m_mode == Modes.StarterWeekEnded) {
            // When logged in, it saves the server mode, clears the reminder and queries the
            // server. Otherwise it only builds local data with a connect suggestion, and a claim
            // in this mode is refused.
            if(!FeatureEnabledInServerSettings())
                return;
            if(IsOnlineServiceLoggedIn()) {
                SaveGame_SetServerRewardsActive(true);
                SaveGame_SetNextConnectReminderTime(0);
                m_mode = Modes.Connected;
                Async_RequestNextRewards_SERVER();
                return;
            } else {
                OnlineServiceErrorTypes serviceErrorType;
                bool serviceAvailable = IsOnlineServiceAvailable(out serviceErrorType);
                if(serviceAvailable) {
                    // prompt to connect
                    StartCoroutine(Async_RequestNextRewards_LOCAL(true));
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Needs data from an earlier OnReceiveRewardsData. The last-reward index is saved here, before
    /// the local or server claim is confirmed. The earmarked IDs must stay untouched until
    /// OnReceiveClaimRewardResponse reads them.
    /// </summary>
    private void CloseDialogAndGrantRewards(float timeToWaitForResponse) {

        // state changing trigger
        // if this is our first reward of this type, change our mode.

        if(m_latestServerData == null) {
            AbortClaimAndCloseDialog(ClaimRewardErrorTypes.UnknownOrOther);
            return;
        }
        
        
        // safeguard from double claims.
        if(m_mode == Modes.StarterWeekEnded) {
            AbortClaimAndCloseDialog(ClaimRewardErrorTypes.UnknownOrOther);
            return;
        }

        m_regRewardPendingClaim = string.Empty;
        if(m_latestServerData.RegRewardIsAvailable) {
            int localLastRewardIndex = SaveGame_GetIndexOfLastReward();
            // An index no higher than the saved one means that day was already taken. For example,
            // data for day 4 with 4 already saved restarts the cooldown and aborts.
            if(m_latestServerData.IndexOfCurrentReward <= localLastRewardIndex) {
                // another safeguard from double claims

                StartDailyRewardsQueryCooldown();

                AbortClaimAndCloseDialog(ClaimRewardErrorTypes.UnknownOrOther);
                return;
            }
            SaveGame_SetIndexOfLastReward(m_latestServerData.IndexOfCurrentReward);
            
            // earmark regular reward for fetching
            m_regRewardPendingClaim = m_latestServerData.GetTodaysReward().RewardID;
        }
        m_vipRewardPendingClaim = string.Empty;
        // The VIP part is claimed only if the player is VIP at claim time, even when the data says
        // a VIP reward is available.
        if(m_latestServerData.VIPRewardIsAvailable && IsPlayerVIP()) {
            SaveGame_SetIndexOfLastVIPReward(m_latestServerData.IndexOfCurrentReward);

            // earmark vip reward for fetching
            m_vipRewardPendingClaim = m_latestServerData.GetTodaysVIPRewardID();
        }


        
        // Whether each pending ID is non-empty tells the claim which kinds to request. StarterWeek
        // claims locally, Connected claims through GameSparks, and any other mode aborts.
        switch(m_mode) {
            case Modes.StarterWeek:
                // we've consumed the last reward in the starter pack, so bump us up to the next mode
                if(m_currentDesiredReward > m_starterWeekDuration) {
                    m_mode = Modes.StarterWeekEnded;
                }
                StartCoroutine(Async_ClaimReward_LOCAL(m_regRewardPendingClaim != string.Empty, m_vipRewardPendingClaim != string.Empty, timeToWaitForResponse));
                break;
            case Modes.Connected:
                Async_ClaimReward_SERVER(m_regRewardPendingClaim != string.Empty, m_vipRewardPendingClaim != string.Empty, timeToWaitForResponse);
                break;
            case Modes.Unknown:
            case Modes.StarterWeekEnded:
            default:
                AbortClaimAndCloseDialog(ClaimRewardErrorTypes.UnknownOrOther);
                return;
        }

    }
    #region Async Requests
    /// <summary>
    /// With a connect suggestion, nothing happens until the saved reminder time has passed.
    /// Otherwise it waits five frames and sends locally built data through the same handler as
    /// server data.
    /// </summary>
    private IEnumerator Async_RequestNextRewards_LOCAL(bool displaySocialOverlay) {
        if(displaySocialOverlay && DeviceCurrentDateTimeInSeconds < SaveGame_GetNextConnectReminderTime())
            yield break;

        m_waitingForDataResponse = true;
        m_showSocialOverlayNextTime = displaySocialOverlay;
        for(int frameDelay = 0; frameDelay < 5; ++frameDelay)
            yield return null;

        OnReceiveRewardsData(GetNextReward_LOCAL());
    }
    /// <summary>
    /// Availability means the saved index is below the desired one. For example, saved regular 2,
    /// saved VIP 3 and desired 3 give a regular reward but no VIP reward.
    /// </summary>
    private DailyRewardResponse GetNextReward_LOCAL() {
        int desiredReward = m_currentDesiredReward;
        bool hasRewardToClaim = SaveGame_GetIndexOfLastReward() < desiredReward;
        bool hasVIPRewardToClaim = SaveGame_GetIndexOfLastVIPReward() < desiredReward;
        int secondsTillTomorrow = DeviceSecondsUntilTomorrow;

        DailyRewardResponse localData = new DailyRewardResponse();
        localData.RegRewardIsAvailable = hasRewardToClaim;
        localData.VIPRewardIsAvailable = hasVIPRewardToClaim;
        localData.IndexOfCurrentReward = desiredReward;
        localData.SecondsUntilNextDay = secondsTillTomorrow;
        localData.RewardsList = m_starterWeekRewardsList;
        return localData;
    }

    /// <summary>
    /// Without an instantiated GameSparks manager it returns without setting the waiting flag. The
    /// reply comes back through OnReceiveRewardsData, carrying the desired index and the hour
    /// shift.
    /// </summary>
    private void Async_RequestNextRewards_SERVER() {
        if(!GSManager.IsInstantiated())
            return;

        m_showSocialOverlayNextTime = false;
        m_waitingForDataResponse = true;
        GSManager.GetInstance().CheckDailyRewards(OnReceiveRewardsData, m_currentDesiredReward, DEV_AdditionalHours);
    }
#endregion Async Requests

    #region Data Handlers

    /// <summary>
    /// Accepts one response per request, and a null response keeps the previous data. The dialog
    /// shows when a regular reward is available, or a VIP one for a VIP player; the
    /// connect-suggestion flag picks the display mode and is then cleared.
    /// </summary>
    protected virtual void OnReceiveRewardsData(DailyRewardResponse serverResponse) {
        if(!m_waitingForDataResponse) {
            return;
        }
        m_waitingForDataResponse = false;
        if(serverResponse == null) {
            return;
        }

        // update our most recent information on todays rewards
        // if there is nothing to show for it, then the dialog just won't display.
        // we might get some rewards today, or tomorrow!
        
        m_latestServerData = serverResponse;

        bool rewardsAvailable = m_latestServerData.RegRewardIsAvailable || (m_latestServerData.VIPRewardIsAvailable && IsPlayerVIP());
        if(rewardsAvailable) {
            // make sure we're honest about which day we're viewing
            if(m_latestServerData.IndexOfCurrentReward != m_currentDesiredReward) {
                m_currentDesiredReward = m_latestServerData.IndexOfCurrentReward;
            }

            TryShowDailyRewardsDialog(m_showSocialOverlayNextTime ? UIDialog_DailyRewards.DisplayModes.SuggestSocialConnection : UIDialog_DailyRewards.DisplayModes.Normal);
            m_showSocialOverlayNextTime = false;
        }
    }

    #endregion Data Handlers

    #region Async Claims

    /// <summary>
    /// Arms the same deadline as a server claim, so a timeout shorter than the frame delay lets
    /// Update abort before the result arrives.
    /// </summary>
    private IEnumerator Async_ClaimReward_LOCAL(bool claimRegular, bool claimVIP, float timeout) {
        m_waitingForClaimResponse = true;
        m_claimAbortTime = Time.realtimeSinceStartup + timeout;

        for(int framesToWait = DEV_FramesDelayOfflineRewards, frameDelay = 0; frameDelay < framesToWait; ++frameDelay)
            yield return null;

        OnReceiveClaimRewardResponse(DEV_ServerSuccessOfflineRewards);
    }


    /// <summary>
    /// Without an instantiated GameSparks manager it returns without arming the deadline, so
    /// neither a result nor an abort follows.
    /// </summary>
    private void Async_ClaimReward_SERVER(bool claimRegular, bool claimVIP, float timeout) {
        if(!GSManager.IsInstantiated())
            return;

        m_waitingForClaimResponse = true;
        m_claimAbortTime = Time.realtimeSinceStartup + timeout;
        GSManager.GetInstance().ClaimDailyRewardFromServer(OnReceiveClaimRewardResponse, claimRegular, claimVIP);
    }

    /// <summary>
    /// Grants the earmarked IDs on success, marks a notification pending only when a regular reward
    /// was claimed, then blocks queries until the next day; failure aborts the dialog.
    /// </summary>
    protected virtual void OnReceiveClaimRewardResponse(bool success) {
        if(!m_waitingForClaimResponse) {
            return;
        }
        m_waitingForClaimResponse = false;

        if(success) {
            CloseDialogAndGiveRewards(m_regRewardPendingClaim, m_vipRewardPendingClaim, m_latestServerData.IndexOfCurrentReward);

            if(m_regRewardPendingClaim != string.Empty) {
                CreateOrRescheduleLocalNotification();
            }

            StartDailyRewardsQueryCooldown();

        } else {
            AbortClaimAndCloseDialog(ClaimRewardErrorTypes.ConnectivityOrServer);
        }
    }
    #endregion
    /// <summary>
    /// Reads m_latestServerData, so it must be set. At 18:30 UTC, SecondsUntilNextDay is 19800, so
    /// the next query time lands on UTC midnight.
    /// </summary>
    private void StartDailyRewardsQueryCooldown() {
        int futureTimestamp = DeviceCurrentDateTimeInSeconds + m_latestServerData.SecondsUntilNextDay;
        SaveGame_SetNextQueryTime(futureTimestamp);
    }

    /// <summary>
    /// Cancels any existing "Daily_Reward" notification first, so at most one scheduled
    /// notification exists. The date is either the one stored when it was marked pending or now
    /// plus the delay; the default 1440 minutes is one day.
    /// </summary>
    protected void CreateOrRescheduleLocalNotification(bool isADelayedRetry = false) {
        PTNotifications.GetInstance().CancelNotification("Daily_Reward");

        DateTime utcDate;
        // A retry with no stored date falls back to now plus the delay.
        if(isADelayedRetry && m_pendingNotificationDate != DateTime.MaxValue)
            utcDate = m_pendingNotificationDate;
        else
            utcDate = PTAntiCheatTime.GetDeviceDateTimeUTC().AddMinutes(m_notificationDelayMins);

        // Only the delayed retry makes it, so a claim only marks it pending and it is made on pause.
        bool displayImmediately = isADelayedRetry;
        if(displayImmediately) {
            // create a push notification for the future.  use the time from the content    
            Dictionary<string, string> info = new Dictionary<string, string>();
            info["Daily_Reward"] = utcDate.ToString();
            info["AnalyticsID"] = "GameOpenedWith_DailyRewardNotif";
            PTAnalytics.GetInstance().AddAnalyticsToInfoDict(info, "DailyReward");      // includes other variants necessary for analytics to get the info.
            PTNotifications.GetInstance().CreateNotification("dailyreward", GameText.Get("STR_NOTIF_TITLE_DAILYREWARD"), GameText.Get("STR_DAILYREWARD_PUSHNOTIF"), GameText.Get("STR_NOTIFICATION_SLIDETO_GIFT"), utcDate, info);
            m_pendingLocalNotification = false;
            m_pendingNotificationDate = DateTime.MaxValue;

            string analyticsId = Analytics.GenerateID();
            PTAnalytics.GetInstance().RecordEvent_NotificationSentLocal("DailyReward", analyticsId);

        } else {
            // display push notification on resume
            m_pendingLocalNotification = true;
            m_pendingNotificationDate = utcDate;

        }
    }

    /// <summary>
    /// Whole days since 1 January 2000 on the shifted UTC clock, truncated toward zero.
    /// </summary>
    protected int DeviceCurrentDateInDays {
        get {
            return GetDaysSinceEpoch(DeviceDateTime);
        }
    }
    /// <summary>
    /// Seconds since 1 January 2000 on the shifted clock; every saved query and reminder time uses
    /// this scale.
    /// </summary>
    protected int DeviceCurrentDateTimeInSeconds {
        get {
            return GetSecondsSinceEpoch(DeviceDateTime);
        }
    }

    protected DateTime EPOCH {
        get {
            return new DateTime(EPOCH_YEAR, 1, 1);
        }
    }

    /// <summary>
    /// Counts to the next UTC midnight of the shifted clock; at 18:30 that is 5.5 hours, or 19800
    /// seconds.
    /// </summary>
    protected int DeviceSecondsUntilTomorrow {
        get {
            DateTime realDateTime = DeviceDateTime;
            DateTime today = realDateTime.Date.AddDays(1);
            int seconds = (int)(today - realDateTime).TotalSeconds;
            return seconds;
        }
    }
    /// <summary>
    /// With a shift of 30 hours, every date check here runs one day and six hours ahead of real
    /// UTC.
    /// </summary>
    protected DateTime DeviceDateTime {
        get {
            return DateTime.UtcNow + new TimeSpan(0, DEV_AdditionalHours, 0, 0);      // so nice that this information resides in utc.
        }
    }
    private int GetDaysSinceEpoch(DateTime dateTime) {
        return (int)(dateTime - EPOCH).TotalDays;
    }
    private int GetSecondsSinceEpoch(DateTime dateTime) {
        return (int)(dateTime - EPOCH).TotalSeconds;
    }


    /// <summary>
    /// True once the shifted clock reaches the saved next-query time, which is set to the next UTC
    /// midnight after a claim.
    /// </summary>
    private bool ItsANewDay() {
        return DeviceCurrentDateTimeInSeconds >= SaveGame_GetNextQueryTime();
    }
    /// <summary>
    /// A saved index of 3 gives 4 on a new day and 3 otherwise; a saved index of -1 gives 1 either
    /// way because of the floor.
    /// </summary>
    private int GetCurrentDesiredReward() {
        int localLastRewardIndex = SaveGame_GetIndexOfLastReward();

        // if it's a new day, then we want to try to progress, in any game mode. otherwise, stay at our current spot.
        return Mathf.Max(1, ItsANewDay() ? localLastRewardIndex + 1 : localLastRewardIndex);   // current desired reward should start at 1
    }

    #endregion Privates
}
/// <summary>
/// Holds one day's reward data, filled by the server or by GetNextReward_LOCAL; each getter looks
/// up RewardsList using IndexOfCurrentReward, and -1 means no index was set.
/// </summary>
[Serializable]
public class DailyRewardResponse  {
    public bool RegRewardIsAvailable = false;
    public bool VIPRewardIsAvailable = false;
    public int IndexOfCurrentReward = -1;
    public int SecondsUntilNextDay = -1;

    public PTDailyRewardsList RewardsList = new PTDailyRewardsList();


    public PTDailyRewardsList.DailyRewardInfo GetTodaysReward() {
        return RewardsList.GetTodaysReward(IndexOfCurrentReward);
    }
    public List<PTDailyRewardsList.DailyRewardInfo> GetPastRewards(int numberToGet) {
        return RewardsList.GetPastRewards(numberToGet, IndexOfCurrentReward);
    }
    public List<PTDailyRewardsList.DailyRewardInfo> GetFutureRewards(int numberToGet) {
        return RewardsList.GetFutureRewards(numberToGet, IndexOfCurrentReward);
    }
    public string GetTodaysVIPRewardID() {
        return RewardsList.GetTodaysVIPReward(IndexOfCurrentReward);
    }
}
