/*
 * Builds the mission details panel for the mission selected in UIActions_Missions. Refresh sizes
 * the panel to the screen aspect, counts the level's leading unlocked challenges and picks the
 * challenge to select, using the first starless one when auto-selecting. It stores that choice on
 * both UIActions_Missions and the level, runs UpdateChallengeHolderVisibility and UpdateChallenge,
 * and decides which bottom buttons show. UpdateChallenge fills the objective text, description,
 * portrait, reward and bonus item, then chooses the leaderboard or details view. SelectChallenge
 * repeats those two steps for a new index and relies on state set by Refresh; ToggleMode flips
 * between the two views.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIMissionDetails : MonoBehaviour
{
	//Prefab public
	[SerializeField]
	public RectTransform m_mainDetailsPanel;

	/// <summary>
	/// Refresh lerps the panel width from m_panelWidthMax to m_panelWidthMin by
	/// FrontEnd.GetAspectModifier.
	/// </summary>
	[SerializeField]
	private int m_panelWidthMin;
	[SerializeField]
	private int m_panelWidthMax;

    [SerializeField]
    private PTTextMeshPro m_title;
    [SerializeField]
    private UIMissionChallengeHolder[] m_challengeHolders;
    [SerializeField]
    private GameObject m_scorePanels;
    [SerializeField]
    private GameObject m_leaderBoardPanel;
    [SerializeField]
    private PTTextMeshPro m_leaderBoardsButtonText;
    [SerializeField]
    private GameObject m_leaderBoardsButton;
    [SerializeField]
    private GameObject m_leaderBoardRoot;
    [SerializeField]
    private GameObject m_missionDetailsRoot;
    [SerializeField]
    private PTTextMeshPro m_ObjectiveHeader;
    [SerializeField]
    private PTTextMeshPro m_ObjectiveInfo;
    [SerializeField]
    private UnityEngine.UI.ScrollRect m_missionDescriptionScrollRect;
    [SerializeField]
    private PTTextMeshPro m_missionDescription;
    [SerializeField]
    private Image m_missionImage;
    [SerializeField]
    private PTTextMeshPro m_missionRewardIdentifiedText;
    [SerializeField]
    private GameObject m_starRewardRoot;
    [SerializeField]
    private UIRewardView m_rewardDisplay;
    [SerializeField]
    private GameObject m_bonusItemPanel;
    [SerializeField]
    private UIRewardView m_bonusItemDisplay;
    [SerializeField]
    private PTTextMeshPro m_bonusItemChanceText;
    [SerializeField]
    private PTUIScreenButton m_readyButton;
    [SerializeField]
    private PTUIScreenButton m_deploymentButton;
    [SerializeField]
    private PTUIScreenButton m_backButton;
    [SerializeField]
    private GameObject m_rescanPatrolButton;
    [SerializeField]
    private PTUIDialogDefinition m_rescanPatrolConfirmDialog;

    /// <summary>
    /// Extra height added to the description's indent area beside the portrait.
    /// </summary>
    [SerializeField]
    private float m_indentDescriptionTweak = 0.0f;

    /// <summary>
    /// Count of leading unlocked challenges, capped at the number of holders; SelectChallenge
    /// ignores indices at or above it.
    /// </summary>
    private int m_numChallenges;
    private float m_spacing;

    /// <summary>
    /// True shows the details view, false the leaderboard; UpdatePanelDisplayMode applies it.
    /// </summary>
    private bool m_detailsMode = false;
    /// <summary>
    /// Set once the player toggles the view. From then on UpdateChallenge keeps the current view,
    /// falling back to details when the leaderboard is locked or the challenge has no stars.
    /// </summary>
    private bool m_leaderboardButtonUsed = false;
    private LeaderboardPanel m_leaderboardPanelComponent = null;
    private UINavButton m_leaderboardButtonComponent = null;

    /// <summary>
    /// Login only matters in details mode, where the button is interactable only while logged in to
    /// GameSparks; in leaderboard mode it is made interactable.
    /// </summary>
    public void UpdateLeaderboardButtonState( ) 
    {
        bool isInteractable = true;
        // Only mission details panel will disable the leaderboards button! Not wargear's detail panel.

        if (m_detailsMode)
        {// no need for "else" statement - This statement is to make it consistent with  UpdatePanelDisplayMode()
            isInteractable = BackEnd.GetInstance().IsGameSparksLoggedIn;
        }

        // Cache the UINavButton component
        if (null == m_leaderboardButtonComponent)
        {
            m_leaderboardButtonComponent = m_leaderBoardsButton.GetComponent<UINavButton>();
        }

        // SetInteractable is called only when the state actually changes.
        if ((null != m_leaderboardButtonComponent) && (m_leaderboardButtonComponent.IsInteractable() != isInteractable))
        {
            m_leaderboardButtonComponent.SetInteractable(isInteractable);
        }
    }

    public void Refresh(bool onEnter = false, bool autoSelectChallenge = false)
    {
        // Looked up on every Refresh. UpdateChallenge and GetLeaderboardPanel use this reference,
        // so Refresh must run before SelectChallenge.
        m_leaderboardPanelComponent = m_leaderBoardPanel.GetComponent<LeaderboardPanel>();

        if (onEnter)
        {
            // On entry each holder is reset and renamed by position, for example ObjectiveButton0.
            for (int i = 0; i < m_challengeHolders.Length; ++i)
            {
                m_challengeHolders[i].Init();
                m_challengeHolders[i].name = "ObjectiveButton" + i;
            }
            m_rescanPatrolButton.SetActive(false);

            m_leaderboardPanelComponent.Reset();
        }

        Vector2 sizeDelta = m_mainDetailsPanel.sizeDelta;
        // A modifier of 0 gives m_panelWidthMax and a modifier of 1 gives m_panelWidthMin.
        sizeDelta.x = Mathf.Lerp(m_panelWidthMax, m_panelWidthMin, FrontEnd.GetAspectModifier());
        m_mainDetailsPanel.sizeDelta = sizeDelta;

		int selectedMissionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
		GameDataLevel level = GameData.GetInstance().GetLevel(selectedMissionIndex);
		m_title.text = level.GetMissionTitle();

        m_numChallenges = 0;

        int selectedChallenge = level.GetSelectedChallenge();
        // Index of the first unlocked challenge with zero best stars, or -1 if there is none.
        int firstStarlessMission = -1;

        // Get num available challenges
        for (int i = 0; i < level.GetChallenges().Count; ++i)
        {
            // Counting stops at the first locked challenge, so unlocked challenges after it are
            // not counted.
            if (!level.GetChallenge(i).GetUnlocked())
                break;

            // check if this is the first starless challenge
            if ( level.GetChallenge(i).GetBestStars() == 0 && firstStarlessMission < 0 )
            {
                firstStarlessMission = i;
            }

            m_numChallenges++;
        }

        //  auto select challenge should be DISABLED when the user enters the mission description scene via index > -1
        if (autoSelectChallenge || selectedChallenge == -1)
        {
            // Example: unlocked challenges with stars 3, 1, 0 select index 2. If every challenge
            // has stars the stored selection stays, and a stored -1 becomes 0 below.
            if ( firstStarlessMission > -1 )
            {
                selectedChallenge = firstStarlessMission;
            }
        }

        if ( selectedChallenge < 0 )
        {
            selectedChallenge = 0;
        }

        // Stored in both places; UpdateChallengeHolderVisibility and UpdateChallenge read the
        // index back from UIActions_Missions.
        UIActions_Missions.GetInstance().SetSelectedChallengeIndex(selectedChallenge);
        level.SetSelectedChallenge(selectedChallenge);

        m_numChallenges = Mathf.Min(m_numChallenges, m_challengeHolders.Length);
        
        UpdateChallengeHolderVisibility();
        UpdateChallenge();

        // UpdatePanelDisplayMode replaces this label at once with the one for the current mode.
        m_leaderBoardsButtonText.text = GameText.Get("STR_LEADERBOARDS");
        UpdatePanelDisplayMode();


        // CR 3445: New buttons for the Mission Details and Wargear pages.  
        //      Check if the player will have access to these new buttons yet.
        bool autoEquipButtonsFeatureUnlocked = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Wargear);

        // When Wargear is unlocked but the later buttons are not, the new buttons stay withheld
        // while the shield intervention is not done, except on levels RS01 and RS01A.
        if (autoEquipButtonsFeatureUnlocked == true && 
            GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.OtherWargearButtons) == false)
        {
            // If the player has reached the point where they can swap shields, but has 
            //   skipped that Intervention for some reason, then don't show these new New Buttons just yet.
			Intervention intervention_UJ02EquipShield_06 = (Intervention) PTInterventionSystem.GetInterventionData().GetIntervention("UJ02EquipShield_06");
            if ( ! intervention_UJ02EquipShield_06.Done ) {
                selectedMissionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
                string currentLevelID = GameData.GetInstance().GetLevel(selectedMissionIndex).GetID();
                if (currentLevelID != "RS01" && currentLevelID != "RS01A")
                {
                    autoEquipButtonsFeatureUnlocked = false;
                }
            }
        }

        // When this feature is unlocked, "BackButton" on Mission Details page will
        //   become the new "Approach Button" that takes Midael back to the Wargear page and auto-equips
        //   ideal gear and abilities for the missions challenges.  The old "Ready Button" remains to
        //   just take Midael through the "Storming the Fort" reload locker so he can see how to reload
        //   and exit the page, etc.
        m_readyButton.gameObject.SetActive(!autoEquipButtonsFeatureUnlocked);
        // Ready and deployment buttons never show together. Back shows with the deployment button
        // or when backing out is unlocked, but only the latter makes it interactable.
        m_deploymentButton.gameObject.SetActive(autoEquipButtonsFeatureUnlocked);
        m_backButton.gameObject.SetActive(autoEquipButtonsFeatureUnlocked || GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.BackOutOfMissionDetails));

        m_backButton.SetInteractable(GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.BackOutOfMissionDetails));

        m_missionDescriptionScrollRect.verticalNormalizedPosition = 1f; //reset scrolled view
    }

    public LeaderboardPanel GetLeaderboardPanel()
    {
        return m_leaderboardPanelComponent;
    }

	private void UpdateChallenge()
    {
        //CR 4060: SP-only community protocol leader board buttons, but not always
        


        int selectedMissionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
		int selectedChallengeIndex = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();
        

        GameDataLevel level = GameData.GetInstance().GetLevel(selectedMissionIndex);
        // Indexes the level's list directly, so the index stored in UIActions_Missions must be in
        // range.
        GameDataChallenge challenge = level.GetChallenges()[selectedChallengeIndex];
        string ID = challenge.GetID();
        string upperID = ID.ToUpper();

        string sprite = null;
        string desc = null;

        int barterValue = 0;
        
		bool showSoftCurrencyReward = true;
        string missionLocalizationString = string.Empty;
        // Patrol shows the threat level and the rescan button and hides the score panels. Story
        // uses the level description. Any other ID uses STRL_OBJECTIVE_<ID>_DESC for the
        // description and STRL_OBJECTIVE_<ID>_DESC_SHORT for the objective info.
        if (ID == "Patrol")
        {
GameDataPatrol patrolChallenge = challenge as GameDataPatrol;
            m_scorePanels.SetActive(false);
            string patrolThreatLevelTerm = patrolChallenge.GetThreatString(true);
            m_ObjectiveHeader.text = GameText.Get("STR_PATROL_MISSION");
            m_ObjectiveInfo.text = string.Format(GameText.Get("STR_PATROL_THREAT_LEVEL"), GameText.Get(patrolThreatLevelTerm));
            
            missionLocalizationString = GameText.ReplaceTokens(GameText.Get(level.GetDescription()));
            sprite = "Patrol_Reward";

			// Display the Patrol Rescan button
			m_rescanPatrolButton.SetActive(true);

			// if the player has not used up the 3 attempts, allow them to rescan
			if(patrolChallenge.GetAttemptCount() > 0)
			{
				// Rescan stays interactable only while the attempt count is above zero.
				m_rescanPatrolButton.GetComponent<UINavButton>().SetInteractable( true );
			}
			else
			{
				m_rescanPatrolButton.GetComponent<UINavButton>().SetInteractable( false );
			}

        }
        else if (ID == "Story")
        {
            missionLocalizationString = GameText.ReplaceTokens(GameText.Get(level.GetDescription()));
            m_ObjectiveHeader.text = GameText.Get("STR_PRIMARY_OBJECTIVE");
            m_ObjectiveInfo.text = GameText.Get(challenge.GetShortDesc());

            // desc names the reward entry passed to GetRewardInstance; patrols leave it null.
            desc = ID;
        }
        else
        {
            string descString = "STRL_OBJECTIVE_" + upperID;
            descString += "_DESC";
            missionLocalizationString = GameText.Get(descString);

            descString += "_SHORT";

			string field = GameText.Get("STRL_OBJECTIVE_" + challenge.GetID().ToUpper()).ToUpper();
            m_ObjectiveHeader.text = field;
			m_ObjectiveInfo.text = GameText.Get(descString);

            desc = "Challenge";
        }

        // CR 4060 
        // setup leaderboard for particular failing / success circumstance //

		if (ID != "Patrol")
        { 
			m_scorePanels.SetActive(true);
			// Leaderboard rows are keyed on the level ID and challenge ID joined by an underscore,
			// for example L1_Story. Every non-patrol challenge uses the star reward sprite.
			m_leaderboardPanelComponent.Refresh("LB_Missions", "challengeID", level.GetID() + "_" + challenge.GetID(), LeaderboardView.Default, true);
			sprite = "Mission_StarReward";

            barterValue = challenge.GetAvailableCurrencyReward();
            // A currency reward of zero or less hides the whole reward section.
            if ( barterValue <= 0 ) {
                showSoftCurrencyReward = false;
            }
        }

        // key object
        UICharacterPortrait portrait = null;

        // Only story challenges show a portrait. If the level names no speaker, the default id is
        // looked up instead.
        EChallengeType challengeType = challenge.GetChallengeType();
        if ( challengeType == EChallengeType.Story )
        {
            Sprite missionSprite = null;

            // pull key figure from the mission unless not available
            portrait = UICharacterPortraits.GetInstance().FindById(level.GetDescriptionCharacter());

            // check if the level is taking place on Eden too
            if ( portrait == null && level.GetDescriptionCharacter() == string.Empty ) {
                portrait = UICharacterPortraits.GetInstance().FindById("midael");
            }

            if ( portrait != null ) {
                missionSprite = portrait.m_portrait;
                // Puts the speaker's localized name in a color tag, followed by a line break and
                // the description.
                missionLocalizationString = string.Format("<#FEBD06>{0}:</color>\n{1}", GameText.Get(portrait.m_nameStringID), missionLocalizationString);
            }

            if ( missionSprite == null )
            {
                m_missionImage.gameObject.SetActive(false);
                m_missionDescription.SetIndentUntil(0, 0);
            }
            else
            {
                m_missionImage.sprite = missionSprite;
                m_missionImage.gameObject.SetActive(true);

                RectTransform imageRect = m_missionImage.gameObject.GetComponent<RectTransform>();
                                                                                   
                // The description indents past the image plus a 10-unit margin in each direction.
                m_missionDescription.SetIndentUntil(imageRect.sizeDelta.x + 10, imageRect.sizeDelta.y + 10 + m_indentDescriptionTweak);
            }

            m_missionDescription.gameObject.SetActive(true);
        }
        else
        {
            m_missionImage.gameObject.SetActive(false);
            m_missionDescription.SetIndentUntil(0, 0);
            m_missionDescription.gameObject.SetActive(true);
        }

        // description of Eden
        m_missionDescription.text = missionLocalizationString;
        
        // Patrols always reach this point because their flag is never cleared. The reward level is
        // the player level plus an offset for the initial patrol, and otherwise the enemy level
        // plus a patrol offset.
        if ( showSoftCurrencyReward ) {
            RewardInstance reward = null;

            if ( challengeType == EChallengeType.Patrol )
            {
                GameDataPatrol patrolChallenge = challenge as GameDataPatrol;
                if ( patrolChallenge.IsInitialPatrol() )
                {
				    // Add an offset to the player level instead of the enemy level for the initial patrol
				    int playerLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel() + CoreValues.Get().Patrols.InitialPatrolSoftCurrencyRewardLevelOffset;
				
				    reward = GameData.GetInstance().GetRewardSystem().GetRewardInstance( sprite, desc, playerLevel, 0, false );
                }
                else
                {                
                    // patrols use the existing enemy level for the soft currency reward
                    int enemyLevel = challenge.GetEnemyLevel() + CoreValues.Get().Patrols.PatrolSoftCurrencyRewardLevelOffset;
                    reward = GameData.GetInstance().GetRewardSystem().GetRewardInstance( sprite, desc, enemyLevel, 0, false );
                }
            }
            else
            {
                reward = GameData.GetInstance().GetRewardSystem().GetRewardInstance( sprite, desc, challenge.GetEnemyLevel(), 0, false );
            }

            // A positive currency value from the challenge replaces the reward's computed
            // currency; patrols keep barterValue at 0.
            if ( barterValue > 0 ) {
                reward.OverrideCurrencyValue( barterValue );
            }

            m_rewardDisplay.ShowReward( reward );
            m_rewardDisplay.gameObject.SetActive(true);

			if( ID != "Patrol" )
			{
				// 3 star mission complete - star image as part text "For Completing all Challenges"
				m_missionRewardIdentifiedText.text = string.Format(GameText.Get("STR_REWARD_FOR_3STAR"), "<sprite=11>:");
			}
			else
			{
				// Rogue-Lite Patrol rewards don't require 3 as the stars are removed - "For Completing Patrol"
				m_missionRewardIdentifiedText.text = GameText.Get("STR_REWARD_FOR_COMPLETION");
			}
            m_starRewardRoot.gameObject.SetActive (true);
        } else {
            m_starRewardRoot.gameObject.SetActive (false);
        }

        // Bonus item (if we have unlocked them)
        bool hardCap = GameData.GetInstance().GetInventory().UpdateAndCheckLimitStatus(Inventory.LimitStatus.Hard);
        if (hardCap)
        {
            m_bonusItemPanel.SetActive(true);

            RewardInstance bonusItem = challenge.GetBonusItem();
            if (bonusItem != null)
            {
                // The drop chance is a fraction, so 0.25 becomes 25 before formatting.
                float fChancePercentage = 100 * challenge.GetBonusItemDropChance();
                
                m_bonusItemDisplay.ShowReward(bonusItem);
                m_bonusItemDisplay.gameObject.SetActive(true);

                string floatString = GameText.GetChanceString(fChancePercentage);

                // CR 1009: French translations for drop rates are not to capitlize the first word.
                PTLanguage language = PTLanguages.GetCurrentLanguage();
                // For these languages the whole chance string is lower-cased.
                switch (language) 
                {
                    case PTLanguage.pt_PT:
                    case PTLanguage.ru_RU:
                    case PTLanguage.pt_BR:
                    case PTLanguage.fr_CA:
                    case PTLanguage.fr_FR:
                        floatString = floatString.ToLower();
                        break;
                    default: 
                        // do nothing 
                        break;
                }

                m_bonusItemChanceText.text = string.Format(GameText.Get("STR_X_CHANCE_TO_ACQUIRE"), floatString);
            }
            else
            {
                m_bonusItemDisplay.gameObject.SetActive(false);
            }
        }
        else
        {
            m_bonusItemPanel.SetActive(false);
        }

        bool isLeaderboardUnlocked = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Leaderboards);

        // patrols don't get leaderboards
        if ( challengeType == EChallengeType.Patrol ) {
            isLeaderboardUnlocked = false;
        }

        m_leaderBoardsButton.SetActive( isLeaderboardUnlocked );

        bool showLeaderboard = false;

        // Before any toggle, the leaderboard shows only when the leaderboard is unlocked and the
        // challenge has at least one star.
        if (!m_leaderboardButtonUsed)
        {
            //	Default Rule - If you have completed the mission, show the leaderboard (first time)
            showLeaderboard = !(challenge.GetBestStars() <= 0) && isLeaderboardUnlocked;
        }
        else
        {
            //	Default Rule - if you're in the details mode, do not show the leaderboard
            showLeaderboard = m_detailsMode ? false : isLeaderboardUnlocked;

            if (challenge.GetBestStars() == 0)
            {
		        showLeaderboard = false;
            }
        }

	    // The stored mode is the inverse, then applied to the panel and the button state.
	    m_detailsMode = !showLeaderboard;

        UpdatePanelDisplayMode();

        UpdateLeaderboardButtonState();
    }
    
    public void SelectChallenge( int challengeIndex )
    {
        // Indices at or beyond the counted unlocked challenges are ignored.
        if (challengeIndex < m_numChallenges)
        {
			int selectedMissionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
            GameDataLevel level = GameData.GetInstance().GetLevel(selectedMissionIndex);
            level.SetSelectedChallenge(challengeIndex);
            UIActions_Missions.GetInstance().SetSelectedChallengeIndex(challengeIndex);

            UpdateChallengeHolderVisibility();
            UpdateChallenge();
        }
    }

    public void ToggleMode()
    {
        // Also marks the button as used, which changes how UpdateChallenge picks the view
        // afterwards.
        m_detailsMode = !m_detailsMode;
        m_leaderboardButtonUsed = true;

        UpdatePanelDisplayMode();
    }

    private void UpdatePanelDisplayMode()
    {
        m_leaderBoardRoot.SetActive(!m_detailsMode);
        m_missionDetailsRoot.SetActive(m_detailsMode);

        // The label names the view the button switches to.
        m_leaderBoardsButtonText.text = !m_detailsMode ? GameText.Get("STR_MISSION_DETAILS") : GameText.Get("STR_LEADERBOARDS");
    }

    private void UpdateChallengeHolderVisibility()
    {
		int selectedMissionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
		GameDataLevel level = GameData.GetInstance().GetLevel(selectedMissionIndex);

        int selectedChallenge = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();

        // Holders for locked or missing challenges stay hidden; holderIndex counts only the
        // holders that are set up.
        int holderIndex = 0;

        // start off by hiding everything
        for (int i = 0; i < m_challengeHolders.Length; ++i)
        {
            m_challengeHolders[i].gameObject.SetActive(false);
        }

        List<GameDataChallenge> challenges = level.GetChallenges();
        int challengeCount = challenges.Count;

        for (int i = 0; i < m_challengeHolders.Length; ++i)
        {
            bool visible = i < challengeCount;
            if (visible)
            {
                visible = challenges[i].GetUnlocked();

                if (visible)
                {
                    m_challengeHolders[i].SetUp(true, holderIndex, level, selectedChallenge == holderIndex);
                    ++holderIndex;
                }
            }
        }
    }

	public void OpenConfirmRescanPatrolDialog()
	{
		UIActions.GetInstance().RequestDialog(m_rescanPatrolConfirmDialog);
	}

}
