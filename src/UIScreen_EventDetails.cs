/*
 * Shows one active periodic challenge as a row of pages. There is one page per entry in the
 * challenge's history, each showing past results through the leaderboard panel, plus an extra
 * info/deploy page at the end while the event can be entered. Enter fetches the active challenge
 * and calls Refresh, which works out the event state, page count and page indices, then
 * DisplayPage fills the chosen page and calls RefreshButtons. Process runs each frame: it tracks
 * authentication changes, keeps the countdown label current, plays the knight animation once and
 * sends the player Home on logout. Deploying starts the event directly, after a currency
 * confirmation, or after a rewarded video.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_EventDetails : UIFrontEndScreen
{
    /// <summary>
    /// Refresh tests these in order and a later match overrides an earlier one, so
    /// LockedByRequirements beats ProcessingRewards, which beats Enterable; Inactive remains when
    /// no check matches.
    /// </summary>
    private enum EventState
    {
        Enterable,
        Inactive,
        ProcessingRewards,
        LockedByRequirements,
    }

	// Static member variables
    static int s_currentPage = 0; // the event/reward page we're on

    #region Member Variables
	[SerializeField] PTTextMeshPro 				m_eventTitle;
	[SerializeField] PTTextMeshPro 				m_eventSubTitle;
	[SerializeField] PTAutocroppedImage 		m_bannerImage;
	[SerializeField] Image 						m_eventIcon;

    [SerializeField] PeriodicChallengeRewardTierBar m_tierBar;
    [SerializeField] PTTweener                    m_tierBarTweener;

    [SerializeField] PTTextMeshPro		m_pageTitle;
	[SerializeField] PTTextMeshPro		m_pageInfo;

    /// <summary>
    /// DisplayPage redraws the dots from the current page and m_numPages.
    /// </summary>
    [SerializeField] PageNavigationDots m_pageNavDots;  // how many pages we have (previous + current event)

    [SerializeField] GameObject m_leaderboardPanel; // use this to display the leaderboard (which will show your previous results first)

    [SerializeField] PTTextMeshPro m_playOrPayToReplayText;
    [SerializeField] GameObject m_preChallengeRightPanel; // this panel displays on the info/deploy page
	[SerializeField] GameObject m_postChallengeRightPanel; // this panel displays for results pages

    [SerializeField] PTTextMeshPro  				m_eventDescText;
    [SerializeField] PeriodicChallengeRewardTier    m_prePeriodicChallengeRunTopRankRewardCarousel;

    [SerializeField] UIAdButton                     m_videoAdButton;
    [SerializeField] UINavButton                    m_deployButton;
	[SerializeField] UINavButton	                m_rewardsButton;
	
	[SerializeField] Material m_greyscaleMaterial;

	[SerializeField] PTTextMeshPro		m_topPlayerWinText;
	[SerializeField] PTTextMeshPro		m_enemyLevelText;
    [SerializeField] Image              m_enemyLevelGlow;
    [SerializeField] PTTextMeshPro      m_loadoutHeaderText;
    [SerializeField] UIRewardView       m_topTierReward1;
    [SerializeField] UIRewardView       m_topTierReward2;
    [SerializeField] PeriodicChallengeLoadoutItem[] m_loadoutItems;
    [SerializeField] Color[] m_enemyLevelTextColors;

    /// <summary>
    /// History count plus one when the info page is enabled, so it is zero when there is no history
    /// and the event is not enterable.
    /// </summary>
    int m_numPages = 1;          // how many pages we have (previous + current event)
	/// <summary>
	/// -1 when there is no info page; otherwise the last index, after all history pages.
	/// </summary>
	int m_infoPageIndex = 0;	 // where can we find the info/deploy page?
    /// <summary>
    /// History.Count - 1, the newest history entry.
    /// </summary>
    int m_latestChallengePageIndex = 0;
    bool m_infoPageEnabled = false; // set this if player can replay challenge

	/// <summary>
	/// Set only by Update_GSDependantLabels from authentication changes; OnPlayButtonPressed
	/// ignores presses while it is false.
	/// </summary>
	bool m_playButtonInteractionEnabled;
	GameDataPeriodicChallengeBase m_periodicChallengeData;

	EventState m_eventState = EventState.Inactive;

	/// <summary>
	/// Last seen authentication state; it starts false, so the first Process after authentication
	/// succeeds enables play and rebuilds the buttons.
	/// </summary>
	bool m_gsAuthenticated = false;
	string m_localisedEndsIn = null;
	/// <summary>
	/// Countdown format string, loaded by DisplayPage and filled with the time remaining by
	/// UpdatePageTitles each frame.
	/// </summary>
	string m_localisedEndsMsg = null;
	
	/// <summary>
	/// Cleared by Enter, except when returning from the rewards screen, so Process plays the chest
	/// animation once per real visit.
	/// </summary>
	bool m_playedKnightAnim = false;

	bool m_needToRefreshLeaderboard = false;
	#endregion

	public override void Enter()
	{
		base.Enter ();

		// Check status
		m_periodicChallengeData = GameData.GetInstance().GetActivePeriodicChallenge();
        m_periodicChallengeData.RequestRankRefresh();
        // When returning from EventRewards, the knight was left in the event position by Exit, so
        // it is not set up again, the animation is not replayed and Refresh keeps the remembered
        // page.
        bool bExitingRewardsScreen = PTUIScreenManager.GetInstance().GetPreviousScreenName() == "EventRewards";
        if (!bExitingRewardsScreen)
        {
            FrontEnd.GetInstance().SetupKnight(FEKnightLocation.EventKnight, m_periodicChallengeData.GetKnightState(), true);
            m_playedKnightAnim = false;
        }
        else
        {
            m_playedKnightAnim = true;
        }
		// We want to refresh the screen
		Refresh(true, !bExitingRewardsScreen);
	}
	
	public override void BeginExit(PTUIScreenActivate eScreenActivate)
	{
        // Refresh plays this tweener with true only when the player has a rank tier; it is played
        // with false as the screen starts leaving.
        m_tierBarTweener.Play(false);
	}

    public override void Exit()
    {
        base.Exit();
        PTUIScreen NextScreen = PTUIScreenManager.GetInstance().GetNextScreen();
        // Leaving for the rewards screen keeps the event knight and the disabled currency buttons,
        // matching Enter's check when coming back.
        bool bExitingForRewardsScreen = NextScreen != null && NextScreen.ScreenName == "EventRewards";
        if (!bExitingForRewardsScreen)
        {
            FrontEnd.GetInstance().SetupKnight(FEKnightLocation.Default, null, true);
            UICurrencyBar.GetInstance().SetButtonsEnabled(true);
        }
    }

	/// <summary>
	/// Rebuilds the title, subtitle, icon, tier bar, banner and current page only when force is set
	/// or the derived state changed. gotoDefaultPage chooses between resetting s_currentPage and
	/// keeping it, clamped.
	/// </summary>
	public void Refresh(bool force, bool gotoDefaultPage)
	{
		bool refreshScreen = force; // Force refresh by default
		
		// or if the screen state changes
        EventState eventState = EventState.Inactive;
        if (m_periodicChallengeData.IsChallengeEnterable())
        {
            eventState = EventState.Enterable;
        }
        if ( m_periodicChallengeData.isProcessingRewards() )
        {
            eventState = EventState.ProcessingRewards;
        }
        if ( !m_periodicChallengeData.DoesPlayerMeetRequirements() )
        {
            eventState = EventState.LockedByRequirements;
        }

        // Storing the new state makes a later non-forced call redraw only when the state actually
        // changes.
        if( m_eventState != eventState )
        {
            m_eventState = eventState;
            refreshScreen = true;
        }

        // Refresh the screen data
        if( refreshScreen )
        {
            // Determine if we need the info page or not - only for enterable events for now
            m_infoPageEnabled = eventState == EventState.Enterable;

        	// how many pages have we got?
            m_numPages = m_periodicChallengeData.GetChallengeData().m_ChallengeState.History.Count;
			
			// Reset the info pane index
	        m_infoPageIndex = -1;

			// reset the current challenge index
			m_latestChallengePageIndex = m_numPages - 1; // -1 if no challenges

	        // Example: with 3 history entries and an enterable event, pages 0 to 2 are history,
	        // the latest index is 2, m_numPages becomes 4 and the info page index is 3.
	        if ( m_infoPageEnabled )
	        {
		        // we add an extra one for the info/deploy page
		        m_numPages ++;

		        // we need to reset which page we're currently on
		        m_infoPageIndex = m_numPages - 1;
	        }
	        
	        // A first attempt at an enterable event opens the info page; every other case opens
	        // the newest history page.
	        if ( gotoDefaultPage )
	        {
		        // if its a replay and we've never played before, go to the info page
		        if ( m_periodicChallengeData.AttemptCount == 0 && m_infoPageEnabled )
		        {
			        s_currentPage = m_infoPageIndex;
		        }
		        else
		        {
			        s_currentPage = m_latestChallengePageIndex;
		        }
	        }

            // Keeps a static page left over from an earlier visit in range after the page count
            // changes; for example, page 5 with 4 pages becomes 3.
            s_currentPage = Mathf.Clamp(s_currentPage, 0, m_numPages - 1);

	        // update title
	        m_eventTitle.text = m_periodicChallengeData.GetFormattedEventName();

            if ( m_eventState == EventState.ProcessingRewards )
            {
                m_eventSubTitle.text = GameText.Get("STR_PROCESSING_REWARDS");
            }
            else if ( m_eventState == EventState.Inactive )
            {
                m_eventSubTitle.text = GameText.Get("STR_EVENT_HAS_ENDED");
            }
            else if ( m_eventState == EventState.LockedByRequirements )
            {
                m_eventSubTitle.text = GameText.Get("STR_EVENT_LOCKED_EITHER");
            }
            else
            {
                // Only the enterable state shows the challenge number or date for the current
                // leaderboard; the other states show a status message.
                m_eventSubTitle.text = m_periodicChallengeData.GetFormattedChallengeNumberOrDateString(m_periodicChallengeData.GetChallengeData().m_ChallengeState.LeaderboardID, true);
            }
            m_eventIcon.sprite = UIEventIcons.GetInstance().GetSpriteFromRef( m_periodicChallengeData.GetChallengeData().m_ChallengeDef.ChallengeImage );
            m_tierBar.Init( m_periodicChallengeData, highlightImmediately: true );
            int lbRankTier = m_periodicChallengeData.GetLBRankTier();
            // The tweener plays forward only when the player has a rank tier above 0.
            bool needsTweener = lbRankTier > 0;
            m_tierBarTweener.Play( needsTweener );

	        // now we want to load the banner art...
	        // need to get the resource name from the event data...
            ChapterArtResource chapterArtRes = UIChapterArt.GetInstance().GetChapterArtResource_ForPerChallenge( m_periodicChallengeData.GetChallengeData().m_ChallengeState.Environment );
	        // Without an art resource the banner keeps whatever image it had, but it still gets
	        // the material chosen below.
	        if ( chapterArtRes != null )
	        {
				m_bannerImage.LoadAndAssignResource(chapterArtRes.ResourceName, chapterArtRes.AtlasMode, chapterArtRes.ImageAlignV_PeriodicChallenge);
	        }
			
			// Every non-enterable state shows the banner in greyscale; a null material returns the
			// image to its default.
			bool greyscale = (m_eventState != EventState.Enterable);
			m_bannerImage.material = (greyscale) ? m_greyscaleMaterial : null;	

	        // process each page
	        DisplayPage (s_currentPage);
        }
	}

	/// <summary>
	/// Fills the right-hand panels for one page. The info page shows the description, enemy level,
	/// top rewards and loadout, and any other index is a history entry shown in the leaderboard
	/// panel. The info check and the history lookup read s_currentPage, not page, so callers pass
	/// s_currentPage.
	/// </summary>
	void DisplayPage(int page)
	{
		// refresh the dots to show the current page
		m_pageNavDots.Refresh(page, m_numPages);
		
		// is this the info page?
		bool bInfoPage = (s_currentPage == m_infoPageIndex);

        // Needed for the latest challenge page not older versions
        m_needToRefreshLeaderboard = true; 
        // The panel is reset on every page change, including a move to the info page, before the
        // history branch requests new data.
        m_leaderboardPanel.GetComponent<LeaderboardPanel>().Reset();
        // Currency bar buttons stay disabled on this screen; Exit re-enables them unless the next
        // screen is the rewards screen.
        UICurrencyBar.GetInstance().SetButtonsEnabled(false);

	    // Localised strings
		m_localisedEndsIn = GameText.Get("STR_DATETIME_HMS");
		m_localisedEndsMsg = GameText.Get("STR_EVENT_ENDS_IN");

        if (bInfoPage)
        {
            m_preChallengeRightPanel.SetActive(true);
            m_postChallengeRightPanel.SetActive(false);

            string  eventDescription = m_periodicChallengeData.GetFormattedEventDescription();
            m_eventDescText.text = eventDescription;
            // UsePlayerKnight false means fixed enemies: the level number is not shown, but it
            // still sets the colour below.
            bool hardCodedEnemies = !m_periodicChallengeData.GetChallengeData().m_ChallengeKnight.UsePlayerKnight;
            int enemyLevel = m_periodicChallengeData.GetChallengeData().m_ChallengeKnight.Level;
            if ( hardCodedEnemies )
            {
                m_enemyLevelText.text = GameText.Get( "STR_EVENT_SPECIAL_KNIGHT" );
                m_loadoutHeaderText.text = GameText.Get( "STR_EVENT_SPECIAL_LOADOUT" );
            }
            else
            {
                m_enemyLevelText.text = String.Format( GameText.Get( "STR_EVENT_ENEMY_LEVEL" ), enemyLevel );
                m_loadoutHeaderText.text = GameText.Get( "STR_EVENT_YOUR_LOADOUT" );
            }

            SetEnemyLevelColor( enemyLevel, m_periodicChallengeData.GetKnightState().Level );

            m_topPlayerWinText.text = m_periodicChallengeData.GetChallengeData().m_ChallengeRewards.GetTopPlayersString(PeriodicChallengeRewards.StringType.TopNPlayersWin);

            m_topTierReward1.gameObject.SetActive( false );
            m_topTierReward2.gameObject.SetActive( false );

            PeriodicChallengeRewards rewards = m_periodicChallengeData.GetChallengeData().m_ChallengeRewards;
            // Only the first two reward IDs of tier 0 have views. Later IDs are still looked up
            // but shown nowhere, and an ID that resolves to no instances leaves its view hidden.
            for( int i = 0; i < rewards.Rewards[0].Count; i++ )
            {
                List<RewardInstance> rewardInstances = ServerRewardManager.GetInstance().GetRewardInstanceForRewardID(rewards.Rewards[0][i], m_periodicChallengeData.Seed);
                if( rewardInstances.Count > 0 )
                {
                    UIRewardView rewardView = null;
                    if (i == 0)
                    {
                        rewardView = m_topTierReward1;
                    }
                    if (i == 1)
                    {
                        rewardView = m_topTierReward2;
                    }
                    if( rewardView != null )
                    {
                        rewardView.ShowReward(rewardInstances[0], (uint)m_periodicChallengeData.Seed);
                        rewardView.gameObject.SetActive( true );
                    }
                }
            }

            KnightState knightState = m_periodicChallengeData.GetKnightState();
            // The slot order is fixed: indices 0 to 3 are cannon, carapace, gun and melee, so
            // m_loadoutItems needs at least four entries.
            m_loadoutItems[ 0 ].Show( knightState.GetEquippedItem( ItemSlot.Weapon_Cannon ) );
            m_loadoutItems[ 1 ].Show( knightState.GetEquippedItem( ItemSlot.Weapon_Carapace ) );
            m_loadoutItems[ 2 ].Show( knightState.GetEquippedItem( ItemSlot.Weapon_Gun ) );
            m_loadoutItems[ 3 ].Show( knightState.GetEquippedItem( ItemSlot.Weapon_Melee ) );

            // works out the main page title
            m_pageTitle.text = GameText.Get("STR_EVENT_ACTIVE");
        }
        else
        {
            m_preChallengeRightPanel.SetActive(false);
            m_postChallengeRightPanel.SetActive(true);
            
            int curPage = s_currentPage;

        	bool bLatestHistory = false;
			// Each history entry has the form leaderboard.environment.challenge and is split at
			// its first two dots; the challenge part keeps any later dots. Example: "LB1.ENV2.C3"
			// gives LB1, ENV2 and C3.
			string history = m_periodicChallengeData.GetChallengeData().m_ChallengeState.History[curPage];
	        
	        // extract the useful information from the history substring...
	        int first_dot   = history.IndexOf(".");
			int second_dot  = history.IndexOf (".", first_dot + 1);
			// Length of the middle part: for "LB1.ENV2.C3" the dots are at 3 and 8, giving 8 - 4 =
			// 4 characters.
			int split_pos1  = second_dot - (first_dot + 1);
			
			string leaderboard_id	= history.Substring(0, first_dot);
			string env_id			= history.Substring(first_dot + 1, split_pos1);
			string challenge_id		= history.Substring(second_dot + 1);

            m_leaderboardPanel.GetComponent<LeaderboardPanel>().Refresh( leaderboard_id, env_id, challenge_id, LeaderboardView.Default, requestDataNow: true );
            
        	bLatestHistory = curPage == m_latestChallengePageIndex;

			// The newest entry of an enterable event is titled as active. Its m_pageInfo is left
			// to UpdatePageTitles, which writes the countdown there each frame.
			if ( bLatestHistory && m_eventState == EventState.Enterable )
			{
				
                m_pageTitle.text = GameText.Get("STR_EVENT_ACTIVE");
			}
			else // display previous results information...
			{ 
                m_pageTitle.text = GameText.Get("STR_EVENT_PREVRESULTS");
                // Older results show their own number or date, taken from the whole history
                // string.
                m_pageInfo.text = m_periodicChallengeData.GetFormattedChallengeNumberOrDateString(history);
			}
		}
		
		// Update display
		RefreshButtons();
	}

    /// <summary>
    /// Picks the colour index by how far the knight trails the enemy: 0 at or above its level, 1
    /// within 3, 2 within 6, otherwise 3. Example: enemy 20 and knight 15 passes 15 &gt;= 14 but
    /// fails 15 &gt;= 17, giving 2. m_enemyLevelTextColors needs four entries.
    /// </summary>
    void SetEnemyLevelColor( int enemyLevel, int knightLevel )
    {
        int col = 3;
        if ( knightLevel >= enemyLevel - 6 )
        {
            col = 2;
        }
        if ( knightLevel >= enemyLevel - 3 )
        {
            col = 1;
        }
        if ( knightLevel >= enemyLevel )
        {
            col = 0;
        }

        Color levelColor = m_enemyLevelTextColors[ col ];
        m_enemyLevelText.color = levelColor;
        // The glow uses the same colour at half brightness and keeps the original alpha.
        levelColor.r *= 0.5f;
        levelColor.g *= 0.5f;
        levelColor.b *= 0.5f;
        m_enemyLevelGlow.color = levelColor;
    }

	/// <summary>
	/// Called every frame by Process; only the info page and the newest page of an enterable event
	/// get the countdown, and other pages keep the text DisplayPage wrote.
	/// </summary>
	void UpdatePageTitles()
	{
		bool bLatestHistory = s_currentPage == m_latestChallengePageIndex;
		
		// The info page and the latest active page show the remaining time.
		bool bLatestPageOrInfo = (s_currentPage == m_infoPageIndex || (bLatestHistory && m_eventState == EventState.Enterable));
		if (bLatestPageOrInfo)
		{
			m_pageInfo.text = String.Format(m_localisedEndsMsg, m_periodicChallengeData.GetFormattedTimeRemaining()).ToUpper();
		}
	}

	/// <summary>
	/// Called by DisplayPage and by Update_GSDependantLabels when authentication flips, so the
	/// deploy label and buttons follow both the page and the connection.
	/// </summary>
	void RefreshButtons()
	{
		bool IsEventEnterable = (m_eventState == EventState.Enterable);

		if ( IsEventEnterable )
		{
            // A non-zero replay cost is formatted into the deploy label; zero shows the plain
            // deploy text.
            string playText = m_periodicChallengeData.GetReplayCost() != 0
                ? string.Format(GameText.Get("STR_DAILY_PAY_TO_DEPLOY"), m_periodicChallengeData.GetReplayCost())
                : GameText.Get("STR_DEPLOY");
            m_playOrPayToReplayText.text = playText;

            // Rewarded video ad button
            m_videoAdButton.SetText(GameText.Get("STR_DEPLOY"));

            // The ad button appears only after at least one hard-currency attempt, when the
            // challenge still allows an advert attempt and a video can be shown.
            if (m_periodicChallengeData.HardCurrencyAttemptCount >= 1 &&
                m_periodicChallengeData.IsAdvertAttemptAvailable() &&
                PTAdvertisingRewardedVideo.IsVideoAdvertAvailable())
            {
                m_videoAdButton.gameObject.SetActive(true);
                m_videoAdButton.SetAdActive(true);
            }
            else
            {
                m_videoAdButton.gameObject.SetActive(false);
            }

            // if we're disconnected, disable the deploy button
            if ( !m_gsAuthenticated )
            {
                // Being disconnected overrides the label set above and blocks deploying.
                m_playOrPayToReplayText.text = GameText.Get( "STR_DISCONNECTED" );
                m_deployButton.SetInteractable( false );
            }
            else
            {
                m_deployButton.SetInteractable( true );
            }

            m_rewardsButton.gameObject.SetActive(true);
		}

		else
		{
            // Events that cannot be entered hide the ad and rewards buttons and disable deploying.
            m_videoAdButton.gameObject.SetActive(false);
            m_playOrPayToReplayText.text = GameText.Get("STR_DEPLOY");
            m_deployButton.SetInteractable(false);
            m_rewardsButton.gameObject.SetActive(false);
		}
	}
	
	public override void Process(float fTimeStep)
	{
		base.Process(fTimeStep);

        // Update Page Title - it constantly changes with remaining time (if active)
        Update_GSDependantLabels();
		UpdatePageTitles();


	    // Checked every frame, so losing the GameSparks login sends the player to Home from any
	    // page.
	    if (!BackEnd.GetInstance().IsGameSparksLoggedIn)
	    {
	        UIActions.GetInstance().GoBackToScreen("Home");
	    }

		// Waits until the screen state is Active, so the animation plays once the transition has
		// finished.
		if (!m_playedKnightAnim && 
			m_eScreenState == PTUIScreenState.Active)
		{
			WargearManager.GetInstance().PlayEquippedAnim(ItemSlot.Chest);
			m_playedKnightAnim = true;
		}

		// Process the leaderboard's knight profile requests every frame
		if (m_eScreenState == PTUIScreenState.Active)
		{
			m_leaderboardPanel.GetComponent<LeaderboardPanel>().ProcessKnightProfileRequests();
		}
	}

    #region PageControls

	/// <summary>
	/// Changes to the page offset by the ofs amount.
	/// </summary>
	/// <param name="ofs">1 or -1.</param>
	public void ChangePage(int ofs)
	{
		// Change to the page
		s_currentPage += ofs;
		
		// Wrap around as needed
		if (s_currentPage < 0)
		{
			// Wraps at both ends; with 4 pages, stepping back from page 0 gives 3 and stepping
			// forward from 3 gives 0.
			s_currentPage = m_numPages - 1;
		}
		if (s_currentPage >= m_numPages)
		{
			s_currentPage = 0;
		}
		
		// Setup the page
		DisplayPage(s_currentPage);
	}

	public void OnPlayButtonPressed()
	{
		// Presses are ignored until Update_GSDependantLabels has seen authentication.
		if (!m_playButtonInteractionEnabled)
		{
			return;
		}
		
		GameDataPeriodicChallengeBase pc = m_periodicChallengeData;
		
		if (pc.IsChallengeEnterable())
		{
			// A free replay starts at once; a paid one goes through SpendCurrency, and its
			// acknowledgement callback starts the event.
			if ( pc.GetReplayCost() == 0 )
			{
				StartEvent();
			}
			else
			{
                const string descKey = "STR_DAILY_CHALLENGE_PAYTOREPLAY_DESC";
			    const bool showCost = true;
			    int currencyCost = m_periodicChallengeData.GetReplayCost();
			    int hardAmount = 0;
                UIActions.SpendCurrencyOptions opt = new UIActions.SpendCurrencyOptions();
                opt.purchaseAcknowledgedFunc = PurchaseAcknowledged;
                opt.dontDeductCurrency = true;
				UIActions.GetInstance().SpendCurrency(descKey, showCost, currencyCost, hardAmount, null, opt);
			}
		}
	}

    private void PurchaseAcknowledged()
    {
        print("PurchaseAcknowledged");
        StartEvent();
    }
	
	/// <summary>
	/// Only a free entry to the challenge with ID DailyChallenge counts towards the stat. The front
	/// end is left only if BeginPeriodicChallenge leaves a challenge active; otherwise the player
	/// stays on this screen.
	/// </summary>
	public void StartEvent()
	{
        // Increment stats
        if (m_periodicChallengeData.GetReplayCost() == 0 &&
            m_periodicChallengeData.GetChallengeID() == "DailyChallenge" )
        {
            GameData.GetInstance().GetStatTracker().Increment("DailyChallengesEntered", 1);
        }

        GameData.GetInstance().BeginPeriodicChallenge(m_periodicChallengeData);


        if (GameData.GetInstance().IsPeriodicChallengeActive())
        {
            FrontEnd.GetInstance().ExitFE();
        }
	}

    /// <summary>
    /// Acts only when the authentication state changes, so the buttons are not rebuilt every frame.
    /// </summary>
    void Update_GSDependantLabels()
	{
		// Check if we are authenticated?
		if(!GSManager.GetInstance().IsAuthenticated() && m_gsAuthenticated)
		{
			m_playButtonInteractionEnabled = false;
			m_gsAuthenticated = false;
			
			RefreshButtons();
		}
		else if(GSManager.GetInstance().IsAuthenticated() && !m_gsAuthenticated)
		{
			m_gsAuthenticated = true;
			m_playButtonInteractionEnabled = true;
			
			RefreshButtons();
		}
	}

	public void DisplayRewards()
	{
		// Go to the event rewards screen
		UIActions.GetInstance().GoToScreen("EventRewards");
	}

    #endregion


    #region Advert
	public void DisplayAdvertDialog()
	{
		WatchAdForFreeAttempt();
	}

	void WatchAdForFreeAttempt()
	{
		// Both callbacks are registered before the video is shown, so the finish and close events
		// reach this screen.
		PTAdvertisingRewardedVideo.SetVideoAdvertFinishedDelegate(FinishedWatchingAd);
		PTAdvertisingRewardedVideo.SetVideoAdvertClosedDelegate(ClosedVideoAd);
		PTAdvertisingRewardedVideo.DisplayVideoAdvert();

        // Logs an empty leaderboard ID when no challenge data has been loaded.
        Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("DailyChallengeHome_FreeAttempt", m_periodicChallengeData == null ? string.Empty : m_periodicChallengeData.LeaderboardID);
	}

	void FinishedWatchingAd(bool isAllowReward)
	{
		// The attempt is marked as paid by an advert as soon as the reward is allowed, before the
		// player presses continue on the dialog, which then starts the event.
		if (isAllowReward)
		{
            UIDialog_AdReward dialog = (UIDialog_AdReward) PTUIDialogManager.GetListedDialog("UIDialog_AdReward");
            PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur);
            dialog.SetMessage(GameText.Get("STR_WATCH_VIDEO_COMPLETION_EVENT"));

            dialog.SetOnContinuePressed(StartEvent);

            // we need to set that the player started an attempt...
            m_periodicChallengeData.SetWatchedAdvertForAttempt(); // otherwise someone could start, quit and get free attempts...
		}
	}

	void ClosedVideoAd()
	{
        // Records an unfinished view only when the stats tracker says the video did not finish.
        if ( !Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished() )
		{
            Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("DailyChallengeHome_FreeAttempt", false, m_periodicChallengeData == null ? string.Empty : m_periodicChallengeData.LeaderboardID);
		}
	}
    #endregion
}
