/*
 * Shows the results of a periodic challenge run: the score breakdown read from ScoreData, a rank
 * that starts as a processing placeholder, and the challenge leaderboard. Enter reads the results
 * once into m_results, fills the score texts, sets up the leaderboard without fetching and plays
 * the success sound. Process then polls the active challenge each frame until its score is posted.
 * At that point it refreshes the leaderboard with a data request and shows the rank tier, once per
 * Enter. The ad overrides wrap the base screen's rewarded-video flow with analytics events tagged
 * with the challenge's leaderboard ID.
 */
using UnityEngine;

using UnityEngine.UI;

public class UIScreen_PeriodicChallengeResultsScreen : UIScreen_PeriodicChallengeBaseScreen
{
    private const string c_SuccessMusicID = "CM_Triumph";
    private const float c_TimeToFadeOutGameMusic = 1.0f;
    /// <summary>
    /// Sentinel passed to SetRank while the posted rank is unknown; SetRank turns it, and any
    /// out-of-range tier, into the processing text and icon 5.
    /// </summary>
    private const int c_invalidRank = -1;

    [SerializeField]
	private PTTextMeshPro m_score_baseScore;
    [SerializeField]
    private PTTextMeshPro m_score_timeBonusLabel;
    [SerializeField]
    private PTTextMeshPro m_score_timeBonusValue;
    [SerializeField]
    private PTTextMeshPro m_score_timeValue;
    [SerializeField]
    private PTTextMeshPro m_score_healthBonusLabel;
    [SerializeField]
    private PTTextMeshPro m_score_healthBonusValue;
    [SerializeField]
    private PTTextMeshPro m_score_healthValue;
    [SerializeField]
    private PTTextMeshPro m_score_totalScore;
    [SerializeField]
    private Image m_rankImg;
    [SerializeField]
    private PTTextMeshPro m_rank;
    [SerializeField]
    private PTTextMeshPro m_rankTopN;
    [SerializeField]
    private LeaderboardPanel m_leaderboard;

    /// <summary>
    /// Keeps the score-posted refresh in Process to one run; Enter clears it, so each entry allows
    /// one refresh.
    /// </summary>
    private bool m_refreshedWhenScorePosted;

    private ScoreDataResults m_results;

    /// <summary>
    /// Only the length of this array is read: it limits the valid rank tiers in SetRank to 1
    /// through 6.
    /// </summary>
    private string[] m_rankDescStringIDs = 
    {
        "STR_DAILY_RANK_1",
        "STR_DAILY_RANK_2",
        "STR_DAILY_RANK_3",
        "STR_DAILY_RANK_4",
        "STR_DAILY_RANK_5",
        "STR_DAILY_RANK_6",
    };

    /// <summary>
    /// Leaderboard ID of the active challenge, or empty when none is active; it is sent as the
    /// mission name with each ad analytics event here.
    /// </summary>
    private string m_activeMissionName = string.Empty;

    public override void Enter()
    {
        base.Enter();

        m_results = ScoreData.GetInstance().GetResults();

        var challenge = GameData.GetInstance().GetActivePeriodicChallenge();
        m_activeMissionName = string.Empty;
        if (challenge != null)
            m_activeMissionName = challenge.LeaderboardID;

        // Passing false sets the panel up without requesting data and then resets it; the request
        // happens in Process once the score is posted.
        RefreshLeaderboard(false);
        SetScoresValues(m_results);
        SetRank(c_invalidRank);

        m_refreshedWhenScorePosted = false;

        PTMusic.GetInstance().StopCurrentMusic(0.1f);

        PTAudio.GetInstance().Play("MissionSuccess", transform.position);

        // The review dialog is queued rather than shown directly, so the dialog manager shows it
        // in turn over a blurred background.
        if (m_results.m_showReviewGameDialog)
        {
            var dialog = PTUIDialogManager.GetListedDialog("UIDialog_ReviewGame");
            PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur, 2.0f);
        }
    }

    public override void Process(float fTimeStep)
    {
        if (m_eScreenState == PTUIScreenState.Active) {
			// Repeats the currency bar's LockDisplay call on every frame in which the screen is
			// Active.
			UICurrencyBar.GetInstance ().LockDisplay (false, false, false);
		}

        // The rank tier is only read after the challenge reports ScorePosted, and the flag stops
        // the refresh and rank update from repeating on later frames.
        if (GameData.GetInstance().GetActivePeriodicChallenge() != null && !m_refreshedWhenScorePosted && GameData.GetInstance().GetActivePeriodicChallenge().ScorePosted)
        {
            RefreshLeaderboard(true);

            int rankTier = GameData.GetInstance().GetActivePeriodicChallenge().GetLBRankTier();
            SetRank(rankTier);

            m_refreshedWhenScorePosted = true;
        }
    }

    public void ContinueButtonPressed()
    {
        Game.GetInstance().ExitUI(EExitUIType.ExitToFE);
        PTMusic.GetInstance().PlayMusic("CM_Briefing", true, 0.00001f);

        OnExitScreen();
    }

    public void OnExitScreen()
    {
        PTMusic.GetInstance().DisableLowPassFilter();
        PTAudio.GetInstance().DisableLowPassFilter();
    }

    private void RefreshLeaderboard(bool requestDataNow = true)
    {
        if (m_leaderboard != null && GameData.GetInstance().GetActivePeriodicChallenge() != null)
        {
            // Expects an ID with at least two dots; e.g. "aa.bb.3" splits into shortCode "aa",
            // eventNameShort "bb" and eventIndex "3", and everything after the second dot goes to
            // eventIndex.
            string prizeDesc = GameData.GetInstance().GetActivePeriodicChallenge().LeaderboardID;
            int firstDot = prizeDesc.IndexOf(".");
            int secondDot = prizeDesc.IndexOf(".", firstDot + 1);

            string shortCode = prizeDesc.Substring(0, firstDot);
            string eventNameShort = prizeDesc.Substring(firstDot + 1, secondDot - (firstDot + 1));
            string eventIndex = prizeDesc.Substring(secondDot + 1);

            m_leaderboard.GetComponent<LeaderboardPanel>().Refresh(shortCode, eventNameShort, eventIndex, LeaderboardView.Default, requestDataNow);

            // Reset follows Refresh only on the no-request path that Enter uses.
            if (!requestDataNow)
            {
                m_leaderboard.Reset();
            }
        }
    }

    private void SetScoresValues(ScoreDataResults results)
    {
        // The "n0" format prints whole numbers with group separators and no decimals, e.g. 12345
        // as 12,345 in a culture that uses commas.
        m_score_baseScore.text = results.m_baseScore.ToString("n0");
        m_score_timeBonusLabel.text = GameText.Get("STR_TIME_BONUS");
        // The time difference in seconds goes to m_score_timeBonusValue and the bonus points to
        // m_score_timeValue; the health pair below uses the same layout, with the percentage in
        // the value field.
        m_score_timeBonusValue.text = ScoreData.FormatTimeString(results.m_timeDiffInSeconds);
        m_score_timeValue.text = results.m_timeBonus.ToString("n0");
        m_score_healthBonusLabel.text = GameText.Get("STR_HEALTH_BONUS");
        m_score_healthBonusValue.text = string.Format(GameText.Get("STR_VALUE_PERCENTAGE_1DP"), results.m_healthBonusPercentage);
        m_score_healthValue.text = results.m_healthBonus.ToString("n0");
        m_score_totalScore.text = results.m_totalScore.ToString("n0");
    }

    /// <summary>
    /// Shows the rank for a tier from 1 to 6; any other tier, c_invalidRank included, ends in the
    /// processing state.
    /// </summary>
    private void SetRank(int rankTier)
    {
        if (rankTier == c_invalidRank)
        {
            m_rank.text = GameText.Get("STR_DAILY_RANK_PROCESSING");
            m_rankImg.sprite = UIIcons.GetInstance().GetChallengeRankIcon(5);
        }
        else if (rankTier >= 1 && rankTier <= m_rankDescStringIDs.Length)
        {
            // Get Rank Information
            var SubProductGroupData = GameData.GetInstance().GetActivePeriodicChallenge().GetChallengeData().m_ChallengeRewards;
            // Tiers are one-based, while the reward strings and rank icons are zero-based; e.g.
            // tier 2 gives STR_DAILY_RANK_2_SHORT, top-players index 1 and icon 1.
            m_rankTopN.text = SubProductGroupData.GetTopPlayersString(PeriodicChallengeRewards.StringType.TopXPlayers, rankTier - 1);

            // Get Rank Stars
            m_rank.text = GameText.Get(string.Format("STR_DAILY_RANK_{0}_SHORT", rankTier));
            m_rankImg.sprite = UIIcons.GetInstance().GetChallengeRankIcon(rankTier - 1);
            m_rankImg.enabled = true;
        }
        else
        {
            // none of the above? - call the refresh again with an invalid rank to
            // set the information as loading - that should do it
            SetRank(c_invalidRank);
        }
    }

    protected override void WatchAdForFreeAttempt()
    {
        // Records the ad start before the base class shows the video.
        Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("DailyChallengeResultsScreen_FreeAttempt", m_activeMissionName);
        base.WatchAdForFreeAttempt();
    }

    protected override void FinishedWatchingAd(bool isAllowReward)
    {
        base.FinishedWatchingAd(isAllowReward);
        Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("DailyChallengeResultsScreen_FreeAttempt", isAllowReward, m_activeMissionName);
    }

    protected override void ClosedVideoAd()
    {
        base.ClosedVideoAd();
        // When the video closes without finishing, no finished event has been sent, so one is
        // logged here with the reward flag false.
        if (!Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished())
        {
            Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("DailyChallengeResultsScreen_FreeAttempt", false, m_activeMissionName);
        }
    }
}
