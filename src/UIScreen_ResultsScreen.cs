/*
 * Builds and runs the end-of-run results screen for three layouts: patrol, special mission and
 * standard mission. Enter reads the results and the selected challenge, fills every score, XP,
 * currency and medal tweener, fades out the in-game music and picks one tween sequencer. Process
 * then drives that sequencer once the screen is active. Both buttons stay locked while it plays, a
 * click skips it, and when it ends the buttons unlock and the in-game music resumes. The restart
 * and continue handlers leave the UI and clear the low-pass filters through OnExitScreen.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
public class UIScreen_ResultsScreen : UIScreen
{

    #region Private Constants

    private const string c_FEMusicID = "FE_Main";
    private const float c_TimeToFadeOutGameMusic = 1.0f;

    #endregion

    /// <summary>
    /// Music clip that was playing when the screen opened; Process restarts it after the sequence
    /// ends.
    /// </summary>
    private string    m_InGameMusicID   = "";

    public PTTweenSequencer       m_MissionTweenSequencer;
    public PTTweenSequencer       m_PatrolTweenSequencer;
    public PTTweenSequencer       m_SpecialTweenSequencer;

    public GameObject             m_patrolMedalPanel;
    public GameObject             m_missionMedalPanel;
    public GameObject             m_specialMedalPanel;

    public PTTextMeshPro          m_title;
    public PTTextMeshPro          m_missionXPlabel;
    public UnityEngine.UI.RawImage            m_specialMissionPic;

    public ScoreLineTweener       m_baseScoreTweener;
    public ScoreLineTweener       m_timeBonusTweener;
    public ScoreLineTweener       m_healthBonusTweener;
    public ScoreLineTweener       m_killsTweener;
    public ScoreTotalTweener      m_totalScoreTweener;

    public UnityEngine.UI.Image   m_rankImage;
    public Sprite[]               m_rankImageList;
    public PTTextMeshPro          m_rankName;
    public PTTextMeshPro          m_rankBuddyMessage;
    public PTTextMeshPro          m_timeBonus;

    public Color[]                m_timeBonusColors;

    public ResultsScreenPatrolMedalTweener  m_patrolRankTweener;
    public ResultsScreenPatrolMedalTweener  m_patrolMedalTweener;
    public ResultsScreenMedalTweener        m_medalTweener;
    public PTTextCycler                     m_medalInfoTextCycler;
    public ScoreLineTweener                 m_missionXPTweener;
    public ScoreLineTweener                 m_killXPTweener;
    public ScoreTotalTweener                m_totalXPTweener;
    public ScoreLineTweener                 m_medalRewardTweener;
    public ScoreLineTweener                 m_salvagedOreTweener;
    public ScoreTotalTweener                m_totalOreTweener;

    public UINavButton            m_restartButton;
    public UINavButton            m_continueButton;

    public ResultsBoosterTweener  m_boostSalvagedOre;
    public ResultsBoosterTweener  m_boostTotalXP;

    /// <summary>
    /// Clip time at which the in-game music resumes: the playback position when Enter ran plus the
    /// fade-out time.
    /// </summary>
    float                         m_timeInGameMusicStopped;

    bool                          m_isPatrol;
    PatrolRank                    m_achievedPatrolRank;

    /// <summary>
    /// Indexed by (int)PatrolRank, as are m_patrolRankBuddyDialog and m_rankImageList, so a rank
    /// value must be a valid index into all three.
    /// </summary>
    string[]                      m_patrolRankNameList = { "STR_RANK_1", "STR_RANK_2", "STR_RANK_3", "STR_RANK_4", "STR_RANK_5"};
    string[]                      m_patrolRankBuddyDialog = { "STR_RANK_1_DIALOG", "STR_RANK_2_DIALOG", "STR_RANK_3_DIALOG", "STR_RANK_4_DIALOG", "STR_RANK_5_DIALOG" };

    /// <summary>
    /// Sequencer chosen in Enter; Process plays it, watches it and lets the player skip it.
    /// </summary>
    private PTTweenSequencer      m_tweenSequencer;

    ScoreDataResults              m_results;
    /// <summary>
    /// True once the sequence has been played or skipped, so Process calls Play at most once per
    /// Enter.
    /// </summary>
    private bool                  m_startedTweenSequencer;

    public override void Enter()
    {
        base.Enter();

        // Checked after the patrol test, so a patrol layout is used even when the challenge also
        // has a special mission type.
        bool specialMissioncomplete = GameData.GetInstance().GetSelectedChallenge().GetSpecialMissionType() != SpecialMissionType.None;

        m_isPatrol = GameData.GetInstance().GetSelectedChallenge().GetChallengeType() == EChallengeType.Patrol;

        m_results = ScoreData.GetInstance().GetResults();
        // True when the flag on the results was already false, meaning these results were shown
        // before. The flag is then cleared, so every later entry with the same results takes the
        // skip path at the end of Enter.
        bool firstTimeViewed = !m_results.m_firstTimeIntoResultsScreen;
        m_results.m_firstTimeIntoResultsScreen = false;

        float medalTweenTime;

        if(m_isPatrol)
        {
            m_specialMedalPanel.SetActive(false);
            m_patrolMedalPanel.SetActive(true);
            m_missionMedalPanel.SetActive(false);

            // Stored so that the rank image, buddy line and both patrol medal tweeners use the
            // same rank index.
            m_achievedPatrolRank = m_results.m_patrolRank;

            m_title.text = GameText.Get("STR_PATROL_COMPLETED");
            m_missionXPlabel.text = GameText.Get("STR_PATROL_XP_EARNED");

            m_restartButton.gameObject.SetActive(false);

            m_timeBonus.color = GetPatrolTimeBonusColor(m_results.m_patrolTimeBonusPercentage);
            m_rankImage.sprite = m_rankImageList[(int)m_achievedPatrolRank];
            m_rankBuddyMessage.text = GameText.Get(m_patrolRankBuddyDialog[(int)m_achievedPatrolRank]);
            m_totalScoreTweener.duration = 1.0f;

            m_patrolRankTweener.Init(GameText.Get("STR_RANK"), string.Format(GameText.Get("STR_PATROL_RANK"), GameText.Get(m_patrolRankNameList[(int)m_achievedPatrolRank])), m_achievedPatrolRank);
            m_patrolMedalTweener.Init(GameText.Get("STR_STAR"), GameText.Get("STR_PATROLMEDAL"), m_achievedPatrolRank);
        }
        else if(specialMissioncomplete)
        {
            m_specialMedalPanel.SetActive(true);
            m_patrolMedalPanel.SetActive(false);
            m_missionMedalPanel.SetActive(false);

            m_title.text = GameText.Get("STR_MISSION_COMPLETED");
            m_missionXPlabel.text = GameText.Get("STR_MISSION_XP_EARNED");

            m_restartButton.gameObject.SetActive(true);
            m_timeBonus.color = m_timeBonusColors[1];
            m_specialMissionPic.texture = Resources.Load("SpecialMission_Overkill") as Texture2D;
        }
        else
        {
            m_specialMedalPanel.SetActive(false);
            m_patrolMedalPanel.SetActive(false);
            m_missionMedalPanel.SetActive(true);

            m_title.text = GameText.Get("STR_MISSION_COMPLETED");
            m_missionXPlabel.text = GameText.Get("STR_MISSION_XP_EARNED");

            m_restartButton.gameObject.SetActive(true);
            m_timeBonus.color = m_timeBonusColors[1];

            // The medal and total-score animations take as many seconds as the star count, kept
            // between 1 and 2. For example, 0.4 stars gives 1.0 s, 1.6 gives 1.6 s and 2.7 gives
            // 2.0 s.
            medalTweenTime = Mathf.Clamp(m_results.m_starsWithFraction, 1.0f, 2.0f);
            m_medalTweener.duration = medalTweenTime;
            m_totalScoreTweener.duration = medalTweenTime;

            m_medalTweener.Init(m_results.m_starsWithFraction);
        }

        // Kill accuracy as a percentage. For example, 15 kills and 5 misses gives 15 / 20 × 100 =
        // 75. With no kills and no misses it is 0, which avoids dividing by zero.
        float fPercentKills = (m_results.m_numKills + m_results.m_numMisses) != 0 ? ((float)m_results.m_numKills / ((float)m_results.m_numKills + (float)m_results.m_numMisses)) * 100.0f : 0;
        string percentageFormat = GameText.Get("STR_VALUE_PERCENTAGE_1DP");
        m_baseScoreTweener.Init(string.Format("{0:n0}", m_results.m_baseScore));
        m_timeBonusTweener.Init(string.Format("{0:n0}", m_results.m_timeBonus), ScoreData.FormatTimeString(m_results.m_timeElapsed, true));
        m_healthBonusTweener.Init(string.Format("{0:n0}", m_results.m_healthBonus), string.Format(percentageFormat, m_results.m_healthBonusPercentage * 100.0f));
        m_killsTweener.Init(string.Format("{0} / {1}", m_results.m_numKills, m_results.m_numKills + m_results.m_numMisses), string.Format(percentageFormat, fPercentKills));
        m_totalScoreTweener.Init(m_results.m_totalScore);

        ScoreDataResults results = ScoreData.GetInstance().GetResults();
        int xpFromMission = results.m_xpFromMission;
        int totalXP = ScoreData.GetInstance().GetResults().m_xpEarned;
        // Kill XP is whatever is left of the total after mission XP. For example, 500 total with
        // 320 from the mission gives 180.
        int xpFromKills = totalXP - xpFromMission;
        m_missionXPTweener.Init(string.Format(GameText.Get("STR_XPVALUE"), xpFromMission));
        m_killXPTweener.Init(string.Format(GameText.Get("STR_XPVALUE"), xpFromKills), string.Empty);
        m_totalXPTweener.Init(totalXP);

        m_medalRewardTweener.Init(GameText.GetCurrencyString(ECurrencyType.Soft, m_results.m_softCurrencyReward));
        m_salvagedOreTweener.Init(GameText.GetCurrencyString(ECurrencyType.Soft, m_results.m_softCurrencySalvaged));
        // The total ore is the medal reward plus the salvaged ore.
        m_totalOreTweener.Init(m_results.m_softCurrencyReward + m_results.m_softCurrencySalvaged);

        m_boostSalvagedOre.Init(GameData.GetInstance().GetConsumables().IsCurrentlyActive(EConsumable.BoostCurrency));
        m_boostTotalXP.Init(GameData.GetInstance().GetConsumables().IsCurrentlyActive(EConsumable.BoostXP));

        // Cleared first so that strings from an earlier visit do not pile up. Later lines add up
        // to two messages: a new-star message, then either the next medal threshold or a
        // new-high-score note.
        m_medalInfoTextCycler.ClearStrings();

        if(m_results.m_newStars > 0)
        {
            if(m_results.m_newStars == 1)
            {
                m_medalInfoTextCycler.AddString(GameText.Get("STR_NEWSTAR"));
            }
            else
            {
                m_medalInfoTextCycler.AddString(string.Format(GameText.Get("STR_NEWSTARS"), m_results.m_newStars));
            }
        }

        // Below three stars, the next threshold is shown. With 2 stars that is the three-star
        // score; with 0 or 1 star it is the two-star score. At three stars, only a new high score
        // adds a message.
        if(m_results.m_stars < 3)
        {
            int iScore = 0;

            GameDataChallenge challenge = GameData.GetInstance().GetSelectedChallenge();

            if(m_results.m_stars == 2)
            {
                iScore = challenge.GetThreeStarScore();
            }
            else
            {
                iScore = challenge.GetTwoStarScore();
            }

            m_medalInfoTextCycler.AddString(GameText.Get("STR_NEXTMEDALAT") + string.Format(" {0:n0}", iScore));
        }
        else
        {
            if(m_results.m_newHighScore)
            {
                m_medalInfoTextCycler.AddString(GameText.Get("STR_NEWHIGHSCORE"));
            }
        }

        // The resume point is read before StopCurrentMusic starts the fade. It adds the fade time
        // so that playback later continues from where the fade ended.
        m_timeInGameMusicStopped = PTMusic.GetInstance().GetCurrentClipTime() + c_TimeToFadeOutGameMusic;
        m_InGameMusicID = PTMusic.GetInstance().GetCurrentClipMusicID();
        PTMusic.GetInstance().StopCurrentMusic(c_TimeToFadeOutGameMusic);

        PTAudio.GetInstance().Play("MissionSuccess", transform.position, false);

        if(specialMissioncomplete)
        {
            m_tweenSequencer = m_SpecialTweenSequencer;
        }
        else
        {
            m_tweenSequencer = (m_isPatrol ? m_PatrolTweenSequencer : m_MissionTweenSequencer);
        }

        // Reset before the choice below, so that skipping or playing always starts from the
        // beginning of the sequence.
        m_tweenSequencer.Reset();

        if (firstTimeViewed)
        {
            m_startedTweenSequencer = true;
            // Jumps to the end. Process then sees the sequence is no longer tweening and unlocks
            // the buttons at once.
            m_tweenSequencer.Skip();
        }
        else
        {
            m_startedTweenSequencer = false;
            // Both buttons stay locked until the sequence finishes. Process uses the continue
            // button's locked state as its "not yet finished" marker.
            m_restartButton.SetInteractable(false);
            m_continueButton.SetInteractable(false);
        }
    }

    public override void Exit()
    {
        base.Exit();
        // Drops the reference to the texture loaded in Enter for special missions.
        m_specialMissionPic.texture = null;
    }

    public override void Process(float fTimeStep)
    {
        base.Process(fTimeStep);

        if(m_tweenSequencer != null && m_startedTweenSequencer)
        {
            if(m_tweenSequencer.IsTweening() == false)
            {    
                // The locked continue button marks the first frame after the sequence ends, so
                // this unlock and the music restart happen once.
                if(m_continueButton.IsInteractable() == false)
                {
                    m_continueButton.SetInteractable(true);
                    m_restartButton.SetInteractable(true);                    
                    PTMusic.GetInstance().PlayMusic(m_InGameMusicID, true, 1.0f, 1.0f, m_timeInGameMusicStopped);
                }
            }
            else
            {
                if(m_continueButton.IsInteractable() == false)
                {
                    // While the sequence plays, releasing the primary mouse button (or a touch)
                    // skips it to the end.
                    if(Input.GetMouseButtonUp(0))
                    {
                        m_tweenSequencer.Skip();
                    }
                }
            }
        }

        // Queued the first time the restart button becomes interactable, which happens after the
        // sequence ends. Clearing the flag on the results stops it being queued again on later
        // frames or later visits.
        if(m_restartButton.IsInteractable() && m_results.m_showReviewGameDialog)
        {
            m_results.m_showReviewGameDialog = false;

            PTUIDialogManager.QueueDialog(PTUIDialogManager.GetListedDialog("UIDialog_ReviewGame"), PTUIDialogManager.BackgroundMode.Blur, 1.0f);
        }


        if(m_eScreenState == PTUIScreenState.Active)
        {
            // Playback waits for the Active state, so it does not run during the screen's
            // transition in. The currency bar stays locked for as long as the sequence tweens.
            if(m_startedTweenSequencer == false)
            {
                m_startedTweenSequencer = true;
                m_tweenSequencer.Play(true);
                UICurrencyBar.GetInstance().LockDisplay(true, true, false);
            }

            if(m_tweenSequencer != null)
            {
                if(m_tweenSequencer.IsTweening() == false)
                {
                    // Runs on every active frame after the sequence has finished, releasing the
                    // currency-bar lock set above.
                    UICurrencyBar.GetInstance().LockDisplay(false, false, false);
                }
            }
        }
    }

    public void RestartButtonPressed()
    {
        GameDataPlayer player = GameData.GetInstance().GetPlayerData();

        // RestartMission is passed to the integrity check as a callback instead of being called
        // directly.
        player.DoIntegrityCheckForMissionStart(RestartMission);
    }

    public void RestartMission()
    {
        Game.GetInstance().ExitUI(EExitUIType.Restart);

        OnExitScreen();
    }

    public void ContinueButtonPressed()
    {
        Game.GetInstance().ExitUI(EExitUIType.ExitToFE);
        PTMusic.GetInstance().PlayMusic(c_FEMusicID, true, 1.0f, 1.0f, 0.0f);

        OnExitScreen();
    }

    /// <summary>
    /// Called from both RestartMission and ContinueButtonPressed
    /// </summary>
    public void OnExitScreen()
    {
        PTMusic.GetInstance().DisableLowPassFilter();
        PTAudio.GetInstance().DisableLowPassFilter();
    }

    private Color GetPatrolTimeBonusColor(float patrolTimeBonusPercentage)
    {
        // Needs at least five thresholds, and m_timeBonusColors needs at least three entries.
        // Thresholds at indices 1 to 4 are compared in order from 4 down.
        List<float> bonusPercentageList = CoreValues.Get().Patrols.BonusTimeDiffPercentage;
        Color color = m_timeBonusColors[0];

        // Anything below threshold 3 (threshold 4 included) gets color 2. Below threshold 2 gets
        // color 1, and everything else gets color 0. For example, with thresholds 3, 2 and 4 at
        // 0.6, 0.4 and 0.2, a value of 0.5 fails the <0.2 and <0.4 tests, passes <0.6, and gets
        // color 1.
        if (patrolTimeBonusPercentage < bonusPercentageList[4])
        {
            color = m_timeBonusColors[2];
        }
        else if (patrolTimeBonusPercentage < bonusPercentageList[3])
        {
            color = m_timeBonusColors[2];
        }
        else if (patrolTimeBonusPercentage < bonusPercentageList[2])
        {
            color = m_timeBonusColors[1];
        }
        else if (patrolTimeBonusPercentage < bonusPercentageList[1])
        {
            color = m_timeBonusColors[0];
        }
        else
        {
            color = m_timeBonusColors[0];
        }

        return color;
    }
}
