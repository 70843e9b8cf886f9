/*
 * Builds the periodic-challenge failure screen on top of the shared restart and ad logic. Enter
 * shows the level manager's failure reason, or the death message when there is none, and keeps the
 * challenge's leaderboard ID for analytics. The ad overrides wrap the base hooks with started and
 * finished events. A close with no finish is still logged as an unrewarded finish.
 */
using UnityEngine;

public class UIScreen_PeriodicChallengeFailureScreen : UIScreen_PeriodicChallengeBaseScreen
{
    [SerializeField]
    private PTTextMeshPro m_failReasonLabel;
    private string m_activeMissionName = string.Empty;

    public override void Enter()
    {
        base.Enter();
        GameDataPeriodicChallengeBase challenge = GameData.GetInstance().GetActivePeriodicChallenge();
        // Reset on each entry, so the name stays empty when there is no active challenge.
        m_activeMissionName = string.Empty;
        if (challenge != null)
        {
            m_activeMissionName = challenge.LeaderboardID;
        }

        string message = Game.GetInstance().GetLevelManager().GetFailureMessageID();
        if (message == null)
        {
            message = "STR_FAILURE_DEATH";
        }

        m_failReasonLabel.text = GameText.Get(message);
    }

    public void ContinueButtonPressed()
    {
        Game.GetInstance().ExitUI(EExitUIType.ExitToFE);
        OnExitScreen();        
    }

    public void OnExitScreen()
    {
        PTMusic.GetInstance().DisableLowPassFilter();
        PTAudio.GetInstance().DisableLowPassFilter();
    }

    protected override void WatchAdForFreeAttempt()
    {
        Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("DailyChallengeFailureScreen_FreeAttempt", m_activeMissionName);

        base.WatchAdForFreeAttempt();
    }

    protected override void FinishedWatchingAd(bool isAllowReward)
    {
        base.FinishedWatchingAd(isAllowReward);

        Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("DailyChallengeFailureScreen_FreeAttempt", isAllowReward, m_activeMissionName);
    }

    protected override void ClosedVideoAd()
    {
        base.ClosedVideoAd();

        // Logs a non-rewarded finish only when the stats tracker has not seen the video finish, so
        // the base finish handler's event is not repeated.
        if (!Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished())
        {
            Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("DailyChallengeFailureScreen_FreeAttempt", false, m_activeMissionName);
        }
    }
}
