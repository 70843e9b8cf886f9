/*
 * Builds and queues the daily rewards dialog. It has a row of animated dots for a few past days,
 * today and coming days, larger tiles for today, tomorrow and the next milestone, and a VIP
 * banner. SetupAndQueueDialog fills everything once per opening, guarded by m_isPopulated, and
 * Close clears that flag and destroys the dots so the next setup starts from an empty row. In
 * social-connection mode, Update polls the internet and login status; once the player is logged
 * in, it closes and asks for a reshow. The button handlers pass presses to the DailyRewards
 * singleton.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Requests;

public class UIDialog_DailyRewards : PTUIDialogBase
{
    public enum DisplayModes
    {
        Normal,
        SuggestSocialConnection,
    }

    [SerializeField] private DailyRewardTile m_rewardDotPrefab;
    [SerializeField] private DailyRewardTile m_rewardTile_Today;
    [SerializeField] private DailyRewardTile m_rewardTile_Tomorrow;
    [SerializeField] private DailyRewardTile m_rewardTile_Milestone;
    [SerializeField] private DailyRewardVIPBanner m_vipBanner;

    [SerializeField] private Transform m_rewardDotContainer;
    [SerializeField] private PTTweenLayout m_leftDotBookend;

    [SerializeField] private GameObject m_connectHintText;

    [SerializeField] private PTUIScreenButton m_devCancelButton;
    [SerializeField] private PTUIScreenButton m_claimButton;
    [SerializeField] private GameObject m_claimWaitSpinner;
    [SerializeField] private PTUIScreenButton m_improveButton;
    [SerializeField] private PTUIScreenButton m_notNowButton;
    [SerializeField] private PTUIScreenButton m_neverButton;
    [SerializeField] private PTUIScreenButton m_connectButton;
    [SerializeField] private GameObject m_connectTooltipObject;

    [SerializeField] private string m_dialogDisplaySound;

    [SerializeField] private PTTextMeshPro m_subtitle;
    [SerializeField] private PTUIDialogDefinition m_claimErrorDialogDef;

    /// <summary>
    /// Upper limits on how many days before and after today appear as dots; the past count is
    /// further capped by the current reward index.
    /// </summary>
    [SerializeField] private int m_pastRewardsToShow = 2;
    [SerializeField] private int m_futureRewardsToShow = 12;
    /// <summary>
    /// Staggers the dot grow animations: dot number n waits n times this delay, so with 0.2 the
    /// fifth dot (number 4) starts after 0.8 seconds.
    /// </summary>
    [SerializeField] private float m_animDelayPerDot = 0.2f;

    [SerializeField] private string m_subtitleIDNormal = string.Empty;
    [SerializeField] private string m_subtitleIDNewVIP = string.Empty;

    [SerializeField] private float m_secondsToWaitForClaimResponse = 2.0f;

    public bool IsPopulated                                             { get { return m_isPopulated; } }

    DailyRewardTile m_todayDot;

    List<DailyRewardTile> m_dotsList = new List<DailyRewardTile>();

    DisplayModes m_currentDisplayMode = DisplayModes.Normal;

    /// <summary>
    /// Set at the end of a full setup and cleared in Close; while it is set, further setup calls
    /// return without building or queuing again.
    /// </summary>
    bool m_isPopulated = false;
    
    public override void Open()
    {
        if (!string.IsNullOrEmpty(m_dialogDisplaySound))
        {
            PTAudio.GetInstance().Play2D(m_dialogDisplaySound, 1);
        }

        base.Open();
    }

    public override void Close()
    {
        m_isPopulated = false;
        DestroyAllTiles();
        base.Close();
    }

    public void SetupAndQueueDialog(DisplayModes displayMode, DailyRewardResponse dailyRewardsInfo, bool vipRewardDue, bool todaysNonVIPRewardAlreadyCollected)
    {
        // Repeated requests are ignored until the dialog closes, so dots are never added twice.
        if (m_isPopulated == true)
        {
            return;
        }
        m_currentDisplayMode = displayMode;

        int idx = dailyRewardsInfo.IndexOfCurrentReward;
        DailyRewardTile.TimeStates todaysState = (todaysNonVIPRewardAlreadyCollected == false) ? DailyRewardTile.TimeStates.Today : DailyRewardTile.TimeStates.Past;

        // Set up the opening caterpillar
        int pastToFetch = Mathf.Min(idx - 1, m_pastRewardsToShow);
        // With idx 5 and the default of 2, two past rewards are fetched; with idx 1, none are. The
        // first past dot is numbered idx - pastToFetch.
        var pastRewards = dailyRewardsInfo.GetPastRewards(pastToFetch);

        var todaysReward = dailyRewardsInfo.GetTodaysReward();

        var futureRewards = dailyRewardsInfo.GetFutureRewards(m_futureRewardsToShow);

        int numRewardsToDisplay = pastRewards.Count + 1 + futureRewards.Count;
        float widthOnScreen = ((m_rewardDotContainer as RectTransform).rect.width);
        // The container width is split into one slot per dot plus half a slot at each end. For
        // example, 2 past + today + 12 future = 15 dots across 800 units gives 800 / 16 = 50 per
        // dot, and the left bookend grows to 25.
        float dotWidth = widthOnScreen / (0.5f + numRewardsToDisplay + 0.5f);

        m_leftDotBookend.MinWidth.EndValue = dotWidth * 0.5f;
        m_leftDotBookend.RestartWithDelay(true);

        int siblingIdx = 0;
        DailyRewardTile tempTile;
        for (int i = 0; i < pastRewards.Count; i++)
        {
            // Arguments are evaluated left to right, so the dot number is the old siblingIdx and
            // the sibling index is that value plus 2, placing dots after the container's first two
            // children; siblingIdx is then incremented.
            tempTile = CreateRewardDot(siblingIdx, 2 + siblingIdx++, dotWidth);
            // Past dots are numbered up to idx - 1: with idx 5 and two past dots they read 3 and
            // 4. They are never marked special.
            tempTile.Display_DotMode(MakeReward(pastRewards[i].RewardID), DailyRewardTile.TimeStates.Past, (idx - pastToFetch) + i, false);
            m_dotsList.Add(tempTile);
        }

        if (todaysReward != null)
        {
            m_todayDot = CreateRewardDot(siblingIdx, 2 + siblingIdx++, dotWidth);
            // Today's dot shows as Past once the normal reward has been collected, and as Today
            // otherwise.
            m_todayDot.Display_DotMode(MakeReward(todaysReward.RewardID), todaysState, idx, todaysReward.IsSpecial);
            m_dotsList.Add(m_todayDot);
        }

        int idxOfNextMilestone = -1;
        for (int i = 0; i < futureRewards.Count; i++)
        {
            tempTile = CreateRewardDot(siblingIdx, 2 + siblingIdx++, dotWidth);
            tempTile.Display_DotMode(MakeReward(futureRewards[i].RewardID), DailyRewardTile.TimeStates.Future, idx + 1 + i, futureRewards[i].IsSpecial);

            m_dotsList.Add(tempTile);

            // i > 0 skips tomorrow, which has its own tile, so the milestone is the first special
            // reward from the day after tomorrow onward.
            if (idxOfNextMilestone == -1 && i > 0 && futureRewards[i].IsSpecial == true)
            {
                idxOfNextMilestone = i;
            }
        }

        // If we haven't found a milestone within the rewards we are already showing, fetch as many as we need to find a milestone
        if (idxOfNextMilestone == -1)
        {
            // Replace the fetched list with a list which is definitely long enough to find a Milestone
            futureRewards = dailyRewardsInfo.GetFutureRewards(30);

            // The longer list is scanned from index 1 again; if none of its rewards is special,
            // idxOfNextMilestone stays -1 and the milestone tile is hidden below.
            for (int i = 0; i < futureRewards.Count; i++)
            {
                if (i > 0 && futureRewards[i].IsSpecial == true)
                {
                    idxOfNextMilestone = i;
                    break;
                }
            }
        }

        bool hideVIPBanner = (displayMode == DisplayModes.SuggestSocialConnection);

        // With no reward for today, the today tile receives a null reward.
        m_rewardTile_Today.Display_TileMode(MakeReward(todaysReward != null ? todaysReward.RewardID : string.Empty), todaysState, idx, hideVIPBanner);
        // Index 0 is tomorrow in either list, so this needs at least one future reward.
        m_rewardTile_Tomorrow.Display_TileMode(MakeReward(futureRewards[0].RewardID), DailyRewardTile.TimeStates.Future, idx + 1, hideVIPBanner);

        if (idxOfNextMilestone != -1)
        {
            m_rewardTile_Milestone.gameObject.SetActive(true);
            // Day number is idx + list index + 1: with idx 5 and a milestone at index 3, the tile
            // shows day 9.
            m_rewardTile_Milestone.Display_TileMode(MakeReward(futureRewards[idxOfNextMilestone].RewardID), DailyRewardTile.TimeStates.NextMilestone, (idx + idxOfNextMilestone) + 1, hideVIPBanner);
        }
        else
        {
            m_rewardTile_Milestone.gameObject.SetActive(false);
        }

        if (vipRewardDue)
        {
            // The banner never shows a VIP level below 1, even if player data reports 0.
            int playerVIPLevel = Mathf.Max(1, GameData.GetInstance().GetPlayerData().GetVIPLevel());
            m_vipBanner.ShowAsVIP(MakeReward(todaysReward != null ? todaysReward.VIPRewardID : string.Empty), playerVIPLevel);
        }
        else
        {
            m_vipBanner.ShowAsNotVIP(MakeReward(todaysReward != null ? todaysReward.VIPRewardID : string.Empty));
        }

        // The new-VIP subtitle is used only when today's normal reward is already collected but a
        // VIP reward is still due.
        bool showingTodaysVIPRewardInsteadOfNormal = (vipRewardDue == true) && (todaysNonVIPRewardAlreadyCollected == true);
        m_subtitle.text = GameText.Get(showingTodaysVIPRewardInsteadOfNormal == false ? m_subtitleIDNormal : m_subtitleIDNewVIP);

        m_devCancelButton.gameObject.SetActive(false);

        bool suggestSocialMode = displayMode == DisplayModes.SuggestSocialConnection;
        // Social mode swaps the claim button for not-now, never and connect. Connect starts
        // disabled until Update sees an internet connection.
        m_claimButton.gameObject.SetActive(suggestSocialMode == false);
        m_claimWaitSpinner.SetActive(false);
        m_improveButton.gameObject.SetActive(false);
        m_notNowButton.gameObject.SetActive(suggestSocialMode);
        m_neverButton.gameObject.SetActive(suggestSocialMode);
        m_connectButton.gameObject.SetActive(suggestSocialMode);

        m_claimButton.SetInteractable(true);
        m_connectButton.SetInteractable(false);
        m_connectTooltipObject.SetActive(false);
        m_connectHintText.SetActive(suggestSocialMode);

        m_isPopulated = true;
        PTUIDialogManager.QueueDialog(this, PTUIDialogManager.BackgroundMode.Blur);
    }

    public void CloseAndShowClaimErroMsg()
    {
        PTUIDialogManager.QueueDialog(m_claimErrorDialogDef, PTUIDialogManager.BackgroundMode.Blur);
        Close();
    }

    #region Monobehaviour
    void Awake()
    {
    }

    override protected void Update()
    {
        base.Update();

        // Polls only every seventh frame and only in social mode; normal mode skips the checks
        // entirely.
        if (Time.frameCount % 7 == 0 && m_currentDisplayMode == DisplayModes.SuggestSocialConnection)
        {
            DailyRewards dailyRewardsReference = DailyRewards.GetInstance();

            if (dailyRewardsReference != null && dailyRewardsReference.IsInternetConnected_())
            {
                m_connectButton.SetInteractable(true);
                m_connectTooltipObject.SetActive(false);
            }
            else
            {
                m_connectButton.SetInteractable(false);
                m_connectTooltipObject.SetActive(true);
            }

            // Once logged in, the dialog closes and asks DailyRewards to show it again right away.
            if (BackEnd.GetInstance().IsGameSparksLoggedIn == true)
            {
                Close();
                DailyRewards.GetInstance().RequestReshowDialogImmediately();
            }
        }
    }
    #endregion

    #region Buttons
    public void UI_ClaimRewardPressed()
    {
        // Blocks repeat presses and shows the spinner while DailyRewards handles the claim within
        // the given wait time.
        m_claimButton.SetInteractable(false);
        m_claimWaitSpinner.SetActive(true);

        DailyRewards.GetInstance().UserPressed_Claim(m_secondsToWaitForClaimResponse);
    }

    public void UI_NotNowPressed()
    {
        DailyRewards.GetInstance().UserPressed_NotNow();
        Close();
    }

    public void UI_NeverPressed()
    {
        DailyRewards.GetInstance().UserPressed_Never();
        Close();
    }

    public void UI_ConnectPressed()
    {
        DailyRewards.GetInstance().UserPressed_Connect();
        Close();
        // The current screen is recorded so the social login screen knows where to return.
        string currentScreen = PTUIScreenManager.GetInstance().GetCurrentScreen().GetName();
        UIScreen_SocialLogin.SetDestinationScreen(currentScreen);
        PTUIScreenManager.ActivateScreen("SocialLogin", PTUIScreenActivate.Normal, false, false);
    }
    #endregion

    #region Util methods
    private RewardInstance MakeReward(string id)
    {
        // An empty id gives a null reward, which is how today's tile and the VIP banner receive
        // nothing when there is no reward for today.
        if (id == string.Empty)
        {
            return null;
        }

        RewardSystem rs = GameData.GetInstance().GetRewardSystem();
        int playerLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
        return rs.CreateRewardInstance(id, string.Empty, playerLevel, true);
    }

    private DailyRewardTile CreateRewardDot(int dotNumber, int siblingNumber, float finalWidth)
    {
        DailyRewardTile dot = Instantiate(m_rewardDotPrefab) as DailyRewardTile;
        Transform dotTransform = dot.transform;
        dotTransform.SetParent(m_rewardDotContainer, false);
        dotTransform.SetSiblingIndex(siblingNumber);

        PTTweenLayout dotLayout = dot.GetComponent<PTTweenLayout>();

        // A prefab without PTTweenLayout keeps its own width and does not animate.
        if (dotLayout == null)
        {
            return dot;
        }

        dotLayout.MinWidth.EndValue = finalWidth;
        dotLayout.delay = dotNumber * m_animDelayPerDot;
        dotLayout.RestartWithDelay(true);

        return dot;
    }

    private void DestroyAllTiles()
    {
        foreach (DailyRewardTile day in m_dotsList)
        {
            Destroy(day.gameObject);
        }

        // The list is cleared after the destroy loop so the next setup starts from an empty row.
        m_dotsList.Clear();
    }
    #endregion
}
