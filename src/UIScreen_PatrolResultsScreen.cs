/*
 * Builds the patrol results screen and animates the salvaged-ore reward. Enter reads the score
 * results once and fills in the rank text, image and dialog, the time, health and kill bonuses,
 * the XP split and the soft-currency reward. GetInitialSalvageOreAmount returns the salvaged
 * amount before multipliers and queues one animation entry for each multiplier still to be shown.
 * Process waits 1.5 seconds of unscaled time, then plays the queued entries one after another,
 * each for just over two seconds, raising the shown salvage figure at each step. Once the queue is
 * empty it may queue the review-game dialog, and it does so only once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScreen_PatrolResultsScreen : UIScreen {
    /// <summary>
    /// String IDs indexed by (int)PatrolRank, so there must be an entry for every rank value that
    /// can be reached; m_rankBuddyDialog and m_rankImageList are indexed the same way.
    /// </summary>
    private string[] m_rankNameList = {
                                        "STR_RANK_1",
                                        "STR_RANK_2",
                                        "STR_RANK_3",
                                        "STR_RANK_4",
                                        "STR_RANK_5"
                                    };

    private string[] m_rankBuddyDialog = {
                                            "STR_RANK_1_DIALOG",
                                            "STR_RANK_2_DIALOG",
                                            "STR_RANK_3_DIALOG",
                                            "STR_RANK_4_DIALOG",
                                            "STR_RANK_5_DIALOG"
                                         };

    private const string c_SuccessMusicID = "CM_Triumph";
    private const float  c_TimeToFadeOutGameMusic = 1.0f;

    [SerializeField]
    protected PTTextStringID m_performanceDialog;

    /// <summary>
    /// GetTimeBonusColor reads indices 0 to 2, so this needs at least three colours.
    /// </summary>
    [SerializeField]
    private Color[] m_timeBonusColors;

    [SerializeField]
    private PTTextMeshPro m_timeBonusValue;

    [SerializeField]
    private PTTextMeshPro m_healthBonusValue;

    [SerializeField]
    private PTTextMeshPro m_killBonusValue;

    [SerializeField]
    private PTTextMeshPro m_xpEarnedLabel;
    [SerializeField]
    private PTTextMeshPro m_killsXpEarnedLabel;
    [SerializeField]
    private PTTextMeshPro m_missionXpEarnedLabel;

    [SerializeField]
    private PTTextMeshPro m_softCurrencyRewards;
    [SerializeField]
    private PTTextMeshPro m_softCurrencySalvagedRewards;

    [SerializeField]
    private PTTextStringID m_rankTitle;

    [SerializeField]
    private Image m_rankImage;

    [SerializeField]
    private Sprite[] m_rankImageList;

    [SerializeField]
    private Transform m_multiplierImgTransform;

    [SerializeField]
    private Sprite m_consumableCurrencyBoost;

    /// <summary>
    /// Indexed by (int)rank, but only for ranks above Earned2Stars, so its length must cover the
    /// highest rank's integer value.
    /// </summary>
    [SerializeField]
    private Sprite[] m_rankOreMultImg;

    [SerializeField]
    private AnimationCurve m_multiplierAnimCurve;

    private PatrolRank m_achievedPatrolRank;
        
    /// <summary>
    /// Time the queue-head multiplier entry has been shown; it is reset to 0 each time an entry is
    /// removed.
    /// </summary>
    private float m_patrolRewardMultiplierAnimTimer = 0;
    /// <summary>
    /// Salvage figure now on screen: it starts at the pre-multiplier amount and steps up as each
    /// queued multiplier is applied.
    /// </summary>
    private int m_CurrentAmountOfSalvagedSoftCurrency;
    /// <summary>
    /// Pending multiplier animations, with the head as the one now playing;
    /// GetInitialSalvageOreAmount fills it and UpdateSalvagedOreMultiplierAnims drains it.
    /// </summary>
    List<PatrolMultiplierRewardAnimData> m_patrolRewardMultiplierDataList = new List<PatrolMultiplierRewardAnimData>();

    /// <summary>
    /// Counted down with unscaled delta time, so it still elapses when the time scale is zero.
    /// </summary>
    private float m_delayBeforeShowingRewardMultAnims = 1.5f;

    private ScoreDataResults    m_results   = null;

    public override void Enter()
    {
        base.Enter();

        // Cached so that Process can read and clear the review-dialog flag later.
        m_results = ScoreData.GetInstance().GetResults();

        m_achievedPatrolRank = m_results.m_patrolRank;

        // The rank's integer value picks the buddy dialog line, so rank 0 shows STR_RANK_1_DIALOG.
        m_performanceDialog.StringID = m_rankBuddyDialog[(int)m_achievedPatrolRank];
        m_performanceDialog.RefreshTextFromStringID();
        
        m_timeBonusValue.text = ScoreData.FormatTimeString(m_results.m_timeElapsed, true) + "s";
        m_timeBonusValue.color = GetTimeBonusColor(m_results.m_patrolTimeBonusPercentage);

        string bonusPercentFormat = GameText.Get("STR_VALUE_PERCENTAGE_1DP");
        // The health bonus is held as a fraction and scaled to a percentage, so 0.85 is shown as
        // 85.
        m_healthBonusValue.text = string.Format(bonusPercentFormat, m_results.m_healthBonusPercentage * 100);
        // Kill accuracy is kills over kills plus misses, so 3 kills and 1 miss give 75. Float
        // division means 0 kills and 0 misses give NaN, not an exception.
        m_killBonusValue.text = string.Format(bonusPercentFormat, ((float)m_results.m_numKills / ((float)m_results.m_numKills + (float)m_results.m_numMisses))*100);

        ScoreDataResults results = ScoreData.GetInstance().GetResults();
        int missionXP = results.m_xpFromMission;
        int totalXP = ScoreData.GetInstance().GetResults().m_xpEarned;
        // Kill XP is what is left of the total after mission XP: a total of 500 with 300 from the
        // mission gives 200.
        int killXP = totalXP - missionXP;

        m_missionXpEarnedLabel.text = string.Format(GameText.Get("STR_XPVALUE"), missionXP);
        m_killsXpEarnedLabel.text = string.Format(GameText.Get("STR_XPVALUE"), killXP);
        m_xpEarnedLabel.text = string.Format(GameText.Get("STR_XPVALUE"), totalXP);

        m_softCurrencyRewards.text = GameText.GetCurrencyString(ECurrencyType.Soft, m_results.m_softCurrencyReward);

        // This has to run before Process starts the animations, because it also fills the
        // multiplier queue.
        m_CurrentAmountOfSalvagedSoftCurrency = GetInitialSalvageOreAmount(m_results, m_achievedPatrolRank);
        RefreshAmountOfSavlagedSoftCurency();
        
        m_rankTitle.StringID = m_rankNameList[(int)m_achievedPatrolRank];
        m_rankTitle.RefreshTextFromStringID();
        m_rankImage.sprite = m_rankImageList[(int)m_achievedPatrolRank];

        // Stops the mission music over 0.1 seconds and plays the success sting at this screen's
        // position.
        PTMusic.GetInstance().StopCurrentMusic(0.1f);
        PTAudio.GetInstance().Play("MissionSuccess", transform.position, false);

    }

    public override void Process(float fTimeStep)
    {
        base.Process(fTimeStep);

        // While the screen is active, the currency bar display is unlocked again on every frame.
        if( m_eScreenState == PTUIScreenState.Active )
        {
            UICurrencyBar.GetInstance().LockDisplay( false, false, false );
        }

        // Only one branch runs per frame. Multiplier animations play once the delay has run out
        // and entries remain; otherwise the delay counts down. Once both are done, the review
        // dialog is queued.
        if (m_delayBeforeShowingRewardMultAnims <= 0 && m_patrolRewardMultiplierDataList.Count > 0)
            UpdateSalvagedOreMultiplierAnims();
        else if (m_delayBeforeShowingRewardMultAnims > 0)
            m_delayBeforeShowingRewardMultAnims -= Time.unscaledDeltaTime;
        else if (m_results.m_showReviewGameDialog)
        {
            PTUIDialogManager.QueueDialog(PTUIDialogManager.GetListedDialog("UIDialog_ReviewGame"), PTUIDialogManager.BackgroundMode.Blur, 1.0f);
            // Clearing the flag stops the dialog from being queued again on the next frame.
            m_results.m_showReviewGameDialog = false;
        }
    }

    public void ContinueButtonPressed()
    {
        // Leaves to the front end, starts the briefing music and then clears the low-pass filters.
        Game.GetInstance().ExitUI(EExitUIType.ExitToFE);
        PTMusic.GetInstance().PlayMusic("CM_Briefing", true, 0.00001f, 1.0f, 0.0f, true, 1);
        OnExitScreen();
    }

    public void OnExitScreen()
    {
        PTMusic.GetInstance().DisableLowPassFilter();
        PTAudio.GetInstance().DisableLowPassFilter();
    }

    /// <summary>
    /// The parameters share names with the fields and hide them inside this method. For ranks up to
    /// Earned2Stars the rank multiplier is applied straight away with no animation. For higher
    /// ranks it is deferred to an animation entry. A VIP or consumable multiplier other than 1 is
    /// always deferred and queued first. Example: base 100, consumable ×2 and a rank above two
    /// stars with ×1.5 returns 100 and queues [×2, ×1.5].
    /// </summary>
    private int GetInitialSalvageOreAmount(ScoreDataResults m_results, PatrolRank m_achievedPatrolRank)
    {
        float finalAmount = 0;
        finalAmount = m_results.m_softCurrencySalvagedBaseAmount;
        if (m_achievedPatrolRank <= PatrolRank.Earned2Stars)
            finalAmount *= m_results.m_softCurrencySalvagedRankMultiplier;

        if (m_results.m_softCurrencySalvagedVIPAndConsumableMultiplier != 1)
        {
            PatrolMultiplierRewardAnimData ca = new PatrolMultiplierRewardAnimData();
            ca.rewardTypeImg = m_consumableCurrencyBoost;
            ca.multiplier = m_results.m_softCurrencySalvagedVIPAndConsumableMultiplier;
            m_patrolRewardMultiplierDataList.Add(ca);
        }

        if (m_achievedPatrolRank > PatrolRank.Earned2Stars)
        {
            PatrolMultiplierRewardAnimData ca = new PatrolMultiplierRewardAnimData();
            ca.rewardTypeImg = m_rankOreMultImg[(int)m_achievedPatrolRank];
            ca.multiplier = m_results.m_softCurrencySalvagedRankMultiplier;
            m_patrolRewardMultiplierDataList.Add(ca);
        }

        // The result is passed through RoundToNiceFriendlyInt, so the starting display uses the
        // same rounding as the intermediate steps.
        return PTMath.RoundToNiceFriendlyInt(finalAmount);
    }

    /// <summary>
    /// Called each frame while the queue is not empty. When the timer passes 2 seconds it drops the
    /// head. If the queue is then empty, it hides the multiplier image, resets the label scale and
    /// stops. Otherwise the next entry is handled in the same frame.
    /// </summary>
    private void UpdateSalvagedOreMultiplierAnims()
    {
        if (m_patrolRewardMultiplierAnimTimer > 2f)
        {
            m_patrolRewardMultiplierAnimTimer = 0;
            m_patrolRewardMultiplierDataList.RemoveAt(0);
            if (m_patrolRewardMultiplierDataList.Count <= 0)
            {
                SetupPatrolRewardMultiplierImg(null);
                m_softCurrencySalvagedRewards.transform.localScale = Vector3.one;
                return;
            }
        }

        // Each entry's multiplier is applied only once, on its first frame. A non-final entry
        // multiplies the shown amount. The final entry instead snaps to m_softCurrencySalvaged, so
        // the last figure shown is the results value and not a product of rounded steps. With [×2,
        // ×1.5] and 100, the display goes to 200 and then to the results value.
        if (!m_patrolRewardMultiplierDataList[0].applied)
        {
            SetupPatrolRewardMultiplierImg(m_patrolRewardMultiplierDataList[0].rewardTypeImg);
            m_patrolRewardMultiplierDataList[0].applied = true;
            if (m_patrolRewardMultiplierDataList.Count > 1)
                m_CurrentAmountOfSalvagedSoftCurrency = PTMath.RoundToNiceFriendlyInt(m_CurrentAmountOfSalvagedSoftCurrency * m_patrolRewardMultiplierDataList[0].multiplier);
            else
                m_CurrentAmountOfSalvagedSoftCurrency = m_results.m_softCurrencySalvaged;
            RefreshAmountOfSavlagedSoftCurency();
        }

        m_patrolRewardMultiplierAnimTimer += Time.unscaledDeltaTime;
        // The multiplier icon and the salvage label both scale by the same curve, sampled at the
        // entry's elapsed time.
        m_multiplierImgTransform.localScale = Vector3.one * m_multiplierAnimCurve.Evaluate(m_patrolRewardMultiplierAnimTimer);
        m_softCurrencySalvagedRewards.transform.localScale = Vector3.one * m_multiplierAnimCurve.Evaluate(m_patrolRewardMultiplierAnimTimer);

    }

    /// <summary>
    /// A null sprite hides the multiplier icon. Any other sprite shows the icon and is set on the
    /// Image component of that transform.
    /// </summary>
    private void SetupPatrolRewardMultiplierImg(Sprite rewardTypeSprite)
    {
        if ((null == rewardTypeSprite))
        {
            m_multiplierImgTransform.gameObject.SetActive(false);
            return;
        }
        else
        {
            m_multiplierImgTransform.gameObject.SetActive(true);
            m_multiplierImgTransform.GetComponent<Image>().sprite = rewardTypeSprite;
        }
    }

    private void RefreshAmountOfSavlagedSoftCurency()
    {
        m_softCurrencySalvagedRewards.text = GameText.GetCurrencyString(ECurrencyType.Soft, m_CurrentAmountOfSalvagedSoftCurrency);
    }

    /// <summary>
    /// Thresholds come from CoreValues and need at least five entries, since index 4 is read. Below
    /// list[4], or else below list[3], gives colour 2. Below list[2] gives colour 1. Everything
    /// else gives colour 0, and list[0] is never read.
    /// </summary>
    private Color GetTimeBonusColor(float patrolTimeBonusPercentage)
    {
        List<float> list = CoreValues.Get().Patrols.BonusTimeDiffPercentage;
        Color result = m_timeBonusColors[0];
        if (patrolTimeBonusPercentage < list[4])
        {
            result = m_timeBonusColors[2];
        }
        else if (patrolTimeBonusPercentage < list[3])
        {
            result = m_timeBonusColors[2];
        }
        else if (patrolTimeBonusPercentage < list[2])
        {
            result = m_timeBonusColors[1];
        }
        else if (patrolTimeBonusPercentage < list[1])
        {
            result = m_timeBonusColors[0];
        }
        else
        {
            result = m_timeBonusColors[0];
        }
        return result;
    }

}


/// <summary>
/// One queued step of salvaged-ore multiplication: the sprite to show, the factor, and a flag that
/// makes sure the factor is applied only once while the entry plays.
/// </summary>
class PatrolMultiplierRewardAnimData
{
    public Sprite rewardTypeImg = null;
    public float multiplier = 1;
    public bool applied = false;
}
