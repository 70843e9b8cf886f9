/*
 * Builds the pause menu used during a periodic challenge, replacing the loot-nag flow. Enter adds
 * a random tip and the replay cost. It shows the ad button only after at least one hard-currency
 * attempt, while an ad attempt remains and a video is ready. Exit asks for confirmation through
 * the abandon dialog, and OnExitConfirmed then leaves. A restart can be paid for through
 * SpendCurrency or earned by a rewarded video, which queues the ad-reward dialog whose continue
 * button calls ReplayForFree. Every leave or restart path calls OnLeavePauseMenu so the saved
 * in-game music resumes. Ad start and finish events are logged under the leaderboard ID.
 */
using UnityEngine;

public class UIScreen_PeriodicChallengePauseMenu : UIScreen_PauseMenu
{
    [SerializeField]
    private PTTextMeshPro m_randomTip = null;
    [SerializeField]
    private PTTextMeshPro m_replayButtonText = null;
    [SerializeField]
    private UINavButton m_replayButton = null;
    private GameDataPeriodicChallengeBase m_activePeriodicChallenge;
    [SerializeField]
    private PTUIDialogDefinition m_abandonChallengeDialog;
    [SerializeField]
    private UIAdButton m_videoAdButton;
    private string m_activeMissionName = string.Empty;

    public override void Enter()
    {
        base.Enter();

        m_randomTip.text = GameData.GetInstance().GetRandomLoadingTip();

        // The cost is read straight from GameData, because m_activePeriodicChallenge is assigned
        // only on the next line.
        m_replayButtonText.text = string.Format(GameText.Get("STR_DAILY_PAY_TO_RESTART"), GameData.GetInstance().GetActivePeriodicChallenge().GetReplayCost());

        m_activePeriodicChallenge = GameData.GetInstance().GetActivePeriodicChallenge();
        m_activeMissionName = string.Empty;
        if (m_activePeriodicChallenge != null)
        {
            m_activeMissionName = m_activePeriodicChallenge.LeaderboardID;
        }

        // All three conditions must hold: a paid attempt already made, an ad attempt left and a
        // video ready.
        if (m_activePeriodicChallenge.HardCurrencyAttemptCount >= 1 && m_activePeriodicChallenge.IsAdvertAttemptAvailable() && PTAdvertisingRewardedVideo.IsVideoAdvertAvailable())
        {
            m_videoAdButton.gameObject.SetActive(true);
            m_videoAdButton.SetAdActive(true);
        }
        else
        {
            m_videoAdButton.gameObject.SetActive(false);
        }
    }

    #region Pause Buttons

    /// <summary>
    /// Replaces the base loot-nag exit with a confirmation dialog.
    /// </summary>
    public override void ExitButtonPressed()
    {
        UIActions.GetInstance().RequestDialog(m_abandonChallengeDialog);
    }

    /// <summary>
    /// Leaves to the front end and restores music. Unlike the base ExitMission, it does not reduce
    /// structural integrity or record abandonment.
    /// </summary>
    public void OnExitConfirmed()
    {
        if (Game.GetInstance().GetPlayer().IsInMeleeMode())
            PTMusic.GetInstance().IncreaseVolume(1.0f, 1.0f);
        
        Game.GetInstance().ExitUI(EExitUIType.ExitToFE);
        OnLeavePauseMenu();
    }
    public void OnRestartButtonPressed()
    {
        UIActions.GetInstance().SpendCurrency("STR_DAILY_CHALLENGE_PAYTOREPLAY_DESC", true, m_activePeriodicChallenge.GetReplayCost(), 0, PurchaseSuccessful, new UIActions.SpendCurrencyOptions { dontDeductCurrency = true });
    }

    public void PurchaseSuccessful()
    {
        Game.GetInstance().ExitUI(EExitUIType.Restart);
        OnLeavePauseMenu();
    }

    private void ReplayForFree()
    {
        Game.GetInstance().ExitUI(EExitUIType.Restart);
        OnLeavePauseMenu();
    }

    #endregion

    #region Advertising
    public void DisplayAdvertDialog()
    {
        WatchAdForAttempt();
    }

    private void WatchAdForAttempt()
    {
        // The start event is logged before the video is requested.
        Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("DailyChallengePauseMenu_FreeAttempt", m_activeMissionName);

        PTAdvertisingRewardedVideo.SetVideoAdvertFinishedDelegate(FinishedWatchingAd);
        PTAdvertisingRewardedVideo.SetVideoAdvertClosedDelegate(ClosedVideoAd);
        PTAdvertisingRewardedVideo.DisplayVideoAdvert();
    }

    private void FinishedWatchingAd(bool isAllowReward)
    {
        if (isAllowReward)
        {
            UIDialog_AdReward advertisingReward = (UIDialog_AdReward)(PTUIDialogManager.GetListedDialog("UIDialog_AdReward"));
            PTUIDialogManager.QueueDialog(advertisingReward);
            advertisingReward.SetMessage(GameText.Get("STR_WATCH_VIDEO_COMPLETION_EVENT"));
            advertisingReward.SetOnContinuePressed(ReplayForFree);
            m_activePeriodicChallenge.SetWatchedAdvertForAttempt();
        }

        // The finish event is logged whether or not the reward was allowed.
        Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("DailyChallengePauseMenu_FreeAttempt", isAllowReward, m_activeMissionName);
    }

    private void ClosedVideoAd()
    {
        // Logs an unrewarded finish only when the stats tracker has not seen the video finish, so
        // an early close is still recorded.
        if (!Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished())
        {
            Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("DailyChallengePauseMenu_FreeAttempt", false, m_activeMissionName);
        }
    }
    #endregion
}
