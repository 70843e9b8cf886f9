/*
 * Provides the periodic-challenge end-of-run screen that offers a paid restart or a free restart
 * earned by watching a rewarded video. Enter caches the active challenge and shows the replay
 * cost. It shows the ad button only when the challenge still has an ad attempt and a video is
 * ready. A paid restart goes through SpendCurrency with PurchaseSuccessful as its success
 * callback. The ad path registers its finished and closed delegates, then shows the video. A
 * rewarded finish queues the ad-reward dialog, whose continue button calls ReplayForFree, and
 * marks the ad attempt on the challenge. Subclasses can wrap the virtual ad hooks.
 */
using UnityEngine;

public class UIScreen_PeriodicChallengeBaseScreen : UIScreen
{
    [SerializeField]
    private PTTextMeshPro m_replayButtonText = null;
    [SerializeField]
    private UIAdButton m_videoAdButton;
    [SerializeField]
    private UINavButton m_replayButton = null;
    private GameDataPeriodicChallengeBase m_activePeriodicChallenge;

    public override void Enter()
    {
        base.Enter();


        m_activePeriodicChallenge = GameData.GetInstance().GetActivePeriodicChallenge();
        // The replay cost is formatted into the localised pay-to-restart text.
        m_replayButtonText.text = string.Format(GameText.Get("STR_DAILY_PAY_TO_RESTART"), m_activePeriodicChallenge.GetReplayCost());

        m_videoAdButton.SetText(GameText.Get("STR_RESTART"));

        if (GameData.GetInstance().GetActivePeriodicChallenge().IsAdvertAttemptAvailable() && PTAdvertisingRewardedVideo.IsVideoAdvertAvailable())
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

    public void RestartButtonPressed()
    {
        // A successful spend calls PurchaseSuccessful, which restarts the mission.
        UIActions.GetInstance().SpendCurrency("STR_DAILY_CHALLENGE_PAYTOREPLAY_DESC", true, m_activePeriodicChallenge.GetReplayCost(), 0, PurchaseSuccessful, new UIActions.SpendCurrencyOptions { dontDeductCurrency = true });
    }

    #endregion

    public void PurchaseSuccessful()
    {
        Game.GetInstance().ExitUI(EExitUIType.Restart);
        if (Game.GetInstance().GetPlayer().IsInMeleeMode())
            PTMusic.GetInstance().IncreaseVolume(1.0f, 1.0f);
    }

    private void ReplayForFree()
    {
        Game.GetInstance().ExitUI(EExitUIType.Restart);
    }

    #region Advertising
    public void DisplayAdvertDialog()
    {
        WatchAdForFreeAttempt();
    }

    protected virtual void WatchAdForFreeAttempt()
    {
        // The delegates are set before the video is shown, so that they are in place when it ends
        // or closes.
        PTAdvertisingRewardedVideo.SetVideoAdvertFinishedDelegate(FinishedWatchingAd);
        PTAdvertisingRewardedVideo.SetVideoAdvertClosedDelegate(ClosedVideoAd);
        PTAdvertisingRewardedVideo.DisplayVideoAdvert();
    }

    protected virtual void FinishedWatchingAd(bool isAllowReward)
    {
        // With no reward allowed, no dialog is queued and the ad attempt stays unmarked.
        if (isAllowReward)
        {
            UIDialog_AdReward advertisingReward = (UIDialog_AdReward)(PTUIDialogManager.GetListedDialog("UIDialog_AdReward"));
            PTUIDialogManager.QueueDialog(advertisingReward);
            advertisingReward.SetMessage(GameText.Get("STR_WATCH_VIDEO_COMPLETION_EVENT"));
            advertisingReward.SetOnContinuePressed(ReplayForFree);
            m_activePeriodicChallenge.SetWatchedAdvertForAttempt();
        }
    }

    protected virtual void ClosedVideoAd()
    {

    }
    #endregion

}
