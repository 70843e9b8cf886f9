/*
 * Draws one periodic challenge as a tappable panel whose look is driven by a State value. Setup
 * stores the challenge, fills the reward tier display and applies the first state. ChangeState
 * then rebuilds the visuals through UpdateVisuals, which resets highlights, sets texts,
 * requirements and rewards, and then switches on the state to choose a coloured, grey or
 * non-interactive look. Each frame, Update refreshes the countdown while the panel is available
 * and re-checks the rank tier. Tapping makes the challenge the active one and moves to the event
 * details screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventOverviewPanel : MonoBehaviour
{
    /// <summary>
    /// Only the two Available states show the countdown, and only the two Entered states (available
    /// or locked) can show a rank. Unset leaves the panel non-interactive.
    /// </summary>
    public enum State
    {
        Available_New,      // Unlocked and going to be made green as it's new for this user
        Available_Entered,  // Unlocked red
        
        ProcessingRewards,  // Greyed out while the server processes

        LockedByRequirements,   // Can't access, because of level/gear requirements
        Locked_AndEntered, // Maybe it was locked after being Entered, keep the Entered red glowing highlight

        Inactive,  // Waiting for new period to begin

        Unset
    }

    private const string TOP_X_STRING_ID = "STR_EVENT_TOP_X_PLAYERS_WIN";

    [SerializeField] private PTTextMeshPro  m_titleText;
    [SerializeField] private PTTextMeshPro  m_descriptionText;
    
    [SerializeField] private GameObject     m_requirementsRoot;
    [SerializeField] private PTTextMeshPro  m_maxLevelText;
    [SerializeField] private PTTextMeshPro  m_maxGearText;
    [SerializeField] private PTTextMeshPro  m_maxGearAndOrText;

    [SerializeField] private GameObject     m_timerRoot;
    [SerializeField] private GameObject     m_timerRedHighlight;
    [SerializeField] private GameObject     m_timerGreenHighlight;
    [SerializeField] private PTTextMeshPro  m_countdownTimer;
    [SerializeField] private GameObject     m_warningMessage;
    [SerializeField] private GameObject     m_freeAttemptMessage;

    [SerializeField] private PeriodicChallengeRewardTier m_rewardsDisplay;
    [SerializeField] private CanvasGroup    m_rewardsCanvas;
    [SerializeField] private PTTextMeshPro  m_rewardsTitleText;
    
    [SerializeField] private Image          m_specialEventImage;

    [SerializeField] private GameObject m_currentRankPanel;
    [SerializeField] private Image m_rankIcon;
    [SerializeField] private PTTextMeshPro m_rankName;
    [SerializeField] private PTTextMeshPro m_rankTopN;

    [SerializeField] private GameObject m_requirementsHighlight;
    [SerializeField] private Image          m_icon;
    [SerializeField] private PTAutocroppedImage m_backgroundImage;
    [SerializeField] private PTUIScreenButton m_button;
    [SerializeField] private Image          m_normalBorder;
    [SerializeField] private GameObject     m_glowyBorder;
    [SerializeField] private Material       m_blackAndWhiteMat;
    /// <summary>
    /// Minutes left at or below which the countdown swaps its green highlight for the red one. With
    /// the default 120, two hours left turns red, while 121 minutes does not.
    /// </summary>
    [SerializeField] private int            m_minutesToUseRed = 120;

    [SerializeField] private Color          m_textColWhite = Color.white;       
    [SerializeField] private Color          m_textColGrey = Color.grey;       

    private GameDataPeriodicChallengeBase   m_challengeEvent = null;
    private State                           m_state = State.Unset;
    
    /// <summary>
    /// Last rank tier drawn. It starts at -2, which differs from the -1 used by states without a
    /// rank, so the first rank check in those states still redraws the panel.
    /// </summary>
    private int                             m_rankTier = -2;

    bool TimerIsShown
    {
        get
        {
            return m_state == State.Available_Entered || m_state == State.Available_New;
        }
    }

    /// <summary>
    /// Must be called before the panel's first Update, since Update and UpdateVisuals read
    /// m_challengeEvent. The rewards display is set up from tier index 0.
    /// </summary>
    public void Setup(GameDataPeriodicChallengeBase challengeEvent, State initialState)
    {
        m_challengeEvent = challengeEvent;
        m_rewardsDisplay.SetupRewardsFromChallenge(challengeEvent.GetChallengeData(), 0);
        ChangeState(initialState);

        // A fresh rank is only requested for a recently entered challenge; the new tier is picked
        // up later by the per-frame rank check in Update.
        if( m_challengeEvent.WasRecentlyEntered(0) )
            m_challengeEvent.RequestRankRefresh();
    }

    public void ChangeState(State newState)
    {
        m_state = newState;
        UpdateVisuals();
    }
    
    void Awake()
    {
        // Falls back to a button on the same GameObject when none is assigned, so the tap handler
        // below always has a button to attach to.
        if (m_button == null)
        {
            m_button = GetComponent<PTUIScreenButton>();
        }

        m_button.onClick.AddListener(OnPlayerTapsPanel);
    }

    void Update()
    {
        if(TimerIsShown)
            UpdateRemainingTimeText();

        UpdateCurrentRank();
    }

    private void OnPlayerTapsPanel()
    {
        GotoEventDetailsScreen();
    }

    private void UpdateVisuals()
    {
        m_titleText.text = m_challengeEvent.GetFormattedEventName();
        m_descriptionText.text = m_challengeEvent.GetFormattedEventDescription();
        m_icon.sprite = UIEventIcons.GetInstance().GetSpriteFromRef(m_challengeEvent.GetChallengeData().m_ChallengeDef.ChallengeImage); 

        ChapterArtResource res = UIChapterArt.GetInstance().GetChapterArtResource_ForPerChallenge(m_challengeEvent.GetChallengeData().m_ChallengeState.Environment);
        if( res != null )
            m_backgroundImage.LoadAndAssignResource(res.ResourceName, res.AtlasMode, res.ImageAlignV_PeriodicChallenge);

        m_specialEventImage.gameObject.SetActive( m_challengeEvent.GetSpecialType() == PeriodicChallengeSpecialType.Renegade );

        // Interactability and every highlight are reset on each call so nothing from the previous
        // state carries over; the switch below turns back on only what the new state needs.
        m_button.interactable = true;
        m_requirementsHighlight.SetActive( false );
        m_timerGreenHighlight.SetActive( false );
        m_timerRedHighlight.SetActive( false );
        m_currentRankPanel.SetActive( false );

        // The level warning and the free-attempt note are shown one at a time, and the
        // free-attempt note is also hidden once at least one attempt has been made.
        bool showWarningMessage = m_challengeEvent.ShouldWarnPlayerAboutLevel();
        m_warningMessage.SetActive(showWarningMessage);
        m_freeAttemptMessage.SetActive(showWarningMessage == false);

        if( m_challengeEvent.AttemptCount >= 1 )
            m_freeAttemptMessage.SetActive(false);

        SetUpRequirementsText();
        SetUpRewardsText();

        switch (m_state)
        {
            case State.Available_New :
                m_timerRoot.SetActive(true);
                m_timerGreenHighlight.SetActive(true);
                // A new panel glows only while no level warning is shown; a warned new panel is
                // coloured but not glowing.
                SetPanelToColour(true && showWarningMessage == false);
                UpdateRemainingTimeText();
                break;
            case State.Available_Entered :
                m_timerRoot.SetActive(true);
                SetPanelToColour(false);
                UpdateRemainingTimeText();
                break;
            case State.ProcessingRewards :
            case State.LockedByRequirements :
            case State.Locked_AndEntered :
            case State.Inactive :
                // Every state that cannot be played hides the timer and greys the panel, which
                // also hides the free-attempt note.
                m_timerRoot.SetActive( false );
                SetPanelToGrey();
                break;
            // Unset keeps whatever colours were last applied and only blocks taps.
            case State.Unset :
                m_timerRoot.SetActive( false );
                m_button.interactable = false;
                break;
        }

        // Called last so that an active rank panel can hide the level warning that was turned on
        // above.
        UpdateCurrentRank();
    }
    
    /// <summary>
    /// Fades the rewards to 40% opacity and draws the background through the black-and-white
    /// material; SetPanelToColour undoes both by restoring alpha 1 and clearing the material.
    /// </summary>
    private void SetPanelToGrey()
    {
        m_normalBorder.color = Color.grey;
        m_glowyBorder.SetActive(false);
        SetMainTextToColour(m_textColGrey);

        m_rewardsCanvas.alpha = 0.4f;
        m_backgroundImage.material = m_blackAndWhiteMat;
        m_rewardsTitleText.color = m_textColGrey;

        m_freeAttemptMessage.SetActive(false);
    }
    
    private void SetPanelToColour(bool glowing)
    {
        m_normalBorder.color = Color.white;
        m_glowyBorder.SetActive(glowing);
        SetMainTextToColour(m_textColWhite);

        m_rewardsCanvas.alpha = 1.0f;
        m_backgroundImage.material = null;
    }

    private void SetMainTextToColour(Color col)
    {
        var textList = new PTTextMeshPro[] {m_titleText, m_descriptionText };
        foreach (var text in textList)
        {
            text.color = col;
        }
    }
    
    private void UpdateCurrentRank()
    {
        // A rank counts only in the two Entered states; any other state is forced to -1, which
        // hides the rank panel.
        int rankTier = m_challengeEvent.m_rankTier;
        if( m_state != State.Available_Entered && m_state != State.Locked_AndEntered )
            rankTier = -1;

        // The rank panel is redrawn only when the tier changes, so the per-frame call does no work
        // otherwise.
        if( m_rankTier != rankTier )
        {
            m_rankTier = rankTier;
            
            // Tiers start at 1, and lookups are 0-based. For tier 3, the icon index is 2, the name
            // id is STR_DAILY_RANK_3_SHORT and the top-players string uses index 2. A tier of 0 or
            // below hides the panel.
            if( m_rankTier > 0 )
            {
                PeriodicChallengeRewards PCRewards = m_challengeEvent.GetChallengeData().m_ChallengeRewards;
                m_currentRankPanel.SetActive( true );
                m_rankIcon.sprite = UIIcons.GetInstance().GetChallengeRankIcon( Mathf.Max(0, m_rankTier-1) );
                m_rankName.text       = GameText.Get( string.Format("STR_DAILY_RANK_{0}_SHORT", m_rankTier) );
                m_rankTopN.text       = PCRewards.GetTopPlayersString(PeriodicChallengeRewards.StringType.TopXPlayers, m_rankTier-1);
                m_warningMessage.SetActive(false);
            }
            else
            {
                m_currentRankPanel.SetActive( false );
            }
        }

        // Checked on every call, not only on a tier change, because UpdateVisuals can turn the
        // warning back on while the rank panel is still active.
        if (m_currentRankPanel.activeSelf)
        {
            m_warningMessage.SetActive(false);
        }
    }
    
    private void SetUpRequirementsText()
    {
        // The whole requirements block shows only when the challenge's max level is at or below
        // the player level cap. The gear value and its and/or connector show only when the max
        // gear rating is at or below the realistic gear maximum.
        bool showMaxLevel = m_challengeEvent.GetChallengeData().m_ChallengeDef.MaxLevel <= GameDataLevelling.GetPlayerLevelCap();
        bool showMaxGear = m_challengeEvent.GetChallengeData().m_ChallengeDef.MaxGearRating <= GameDataLevelling.GetMaxRealisticGearScore();

        m_requirementsRoot.SetActive(showMaxLevel);
        m_maxLevelText.text = m_challengeEvent.GetChallengeData().m_ChallengeDef.MaxLevel.ToString();
        m_maxGearText.text = GameText.GetGearScoreString(m_challengeEvent.GetChallengeData().m_ChallengeDef.MaxGearRating);

        m_maxGearAndOrText.gameObject.SetActive(showMaxGear);
        m_maxGearText.gameObject.SetActive(showMaxGear);

    }

    private void SetUpRewardsText()
    {
        m_rewardsTitleText.text = m_challengeEvent.GetChallengeData().m_ChallengeRewards.GetTopPlayersString(PeriodicChallengeRewards.StringType.TopNPlayersWin, 0);
    }

    private void UpdateRemainingTimeText()
    {
        m_countdownTimer.text = m_challengeEvent.GetFormattedTimeRemaining();

        // The swap only goes from green to red; green comes back only when UpdateVisuals runs for
        // Available_New. The activeSelf checks avoid calling SetActive every frame.
        if( m_challengeEvent.TimeRemaining.TotalMinutes <= m_minutesToUseRed )
        {
            if( m_timerGreenHighlight.activeSelf )
                m_timerGreenHighlight.SetActive(false);
            
            if( m_timerRedHighlight.activeSelf == false )
                m_timerRedHighlight.SetActive(true);
        }        
    }

    private void GotoEventDetailsScreen()
    {
        // Taps on a challenge with no id do nothing.
        if (string.IsNullOrEmpty(m_challengeEvent.GetChallengeData().m_challengeID))
            return;
        
        GameData.GetInstance().SetActivePeriodicChallenge(m_challengeEvent);

        UIActions.GetInstance().GoToScreen("EventDetails");
    }
}
