/*
 * Panel for one quest slot. Init binds a slot and builds the view with Refresh; each frame
 * RefreshTimers updates the timer or empty-slot text and rebuilds the panel when the slot's quest
 * has changed, unless the quests screen is fading. Refresh chooses among a locked layout, an empty
 * unlocked layout, and an active quest showing either progress or a completed group with a collect
 * button. The public handlers collect rewards, cheat-skip, or navigate to the screen the quest
 * names, with GoToCampaignScreen picking a mission to suggest.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuestPanel : MonoBehaviour
{
	[SerializeField]
	GameObject m_inactiveLayout;

	[SerializeField]
	GameObject m_activeLayout;

	[SerializeField]
	GameObject m_questCompletedGroup;

	[SerializeField]
	GameObject m_questProgressGroup;

	[SerializeField]
	PTTextMeshPro m_inactiveInfo;

	[SerializeField]
	PTTextMeshPro[] m_questTitle;

	[SerializeField]
	PTTextMeshPro m_questTimer;

	[SerializeField]
	PTTextMeshPro m_questProgress;

	[SerializeField]
	Image m_questProgressBar;

	[SerializeField]
	PTTextMeshPro m_questDescription;

	[SerializeField]
	PTTextMeshPro m_rewardInfo;

	[SerializeField]
	UIRewardView m_reward;

	[SerializeField]
	GameObject m_debugSkipButton;

	[SerializeField]
	GameObject m_collectButton;

	[SerializeField]
	PTUIScreenButton m_goToButton;

	[SerializeField]
	PTTextMeshPro m_goToLabel;

	[SerializeField]
	GameObject m_separator;


	/// <summary>
	/// Frames left in which RefreshTimers forces a full Refresh; CheatSkip sets it to 2 and each
	/// frame counts it down.
	/// </summary>
	private int m_justSkipped;

	private QuestSlot m_slot;
	/// <summary>
	/// Quest shown at the last Refresh; RefreshTimers compares it with the slot's current quest to
	/// spot a change.
	/// </summary>
	private QuestTypeBase m_quest;

	public void Init( QuestSlot slot )
	{
		m_slot = slot;
		Refresh();
	}

	public void Update()
	{
		RefreshTimers();
	}

	private void RefreshTimers()
	{
		if( m_slot.IsUnlocked() )
		{
			QuestTypeBase quest = m_slot.GetQuest();
			if( quest != null )
			{
				bool completed = m_slot.IsCompleted();
				// Only the timer text changes here; Refresh decides whether the timer is shown.
				bool showTimer = !completed && m_slot.UsesTimer() && !quest.IsCompleted();
				if( showTimer )
				{
					m_questTimer.text = m_slot.GetTimerString();
				}
			}
			else
			{
				m_inactiveInfo.text = m_slot.GetNoQuestMessage();
			}
		}

		// During a fade a changed quest isn't rebuilt; m_quest stays old, so the rebuild comes on
		// the first frame after the fade.
		if( !UIScreen_Quests.GetInstance().IsFading() && m_slot.GetQuest() != m_quest)
		{
			Refresh();
		}
		if( m_justSkipped > 0 )
		{
			m_justSkipped--;
			Refresh();
		}
	}


	public void Refresh()
	{
		// Nothing is built until Init has bound a slot.
		if( m_slot == null )
		{
			return;
		}
		m_quest = m_slot.GetQuest();

		// Each title text gets the slot title, whichever layout ends up visible.
		for( int i=0; i<m_questTitle.Length; i++)
		{
			m_questTitle[i].text = m_slot.GetTitle();
		}
		// Locked slots show the locked message and neither button.
		if( !m_slot.IsUnlocked() )
		{
			m_inactiveLayout.SetActive( true );
			m_activeLayout.SetActive( false );
			m_inactiveInfo.text = m_slot.GetLockedMessage();
			ShowButtons( false, false );
			return;
		}
		QuestTypeBase quest = m_slot.GetQuest();
		// An unlocked slot without a quest shows the empty-slot message.
		if( quest == null )
		{
			m_inactiveLayout.SetActive( true );
			m_activeLayout.SetActive( false );
			m_inactiveInfo.text = m_slot.GetNoQuestMessage();
			ShowButtons( false, true );
			return;
		}

		m_inactiveLayout.SetActive( false );
		m_activeLayout.SetActive( true );

		bool completed = m_slot.IsCompleted();
		// Completion of the slot isn't checked here, but the completed branch below turns the
		// timer off.
		bool showTimer = m_slot.UsesTimer() && !quest.IsCompleted();

		// info
		m_questDescription.text = quest.GetFormattedDescription();
		if( completed )
		{
			ShowButtons( true, false );
			showTimer = false;
			m_questCompletedGroup.SetActive(true);
			m_questProgressGroup.SetActive(false);
		}
		else
		{
			ShowButtons( false, true );
			m_questProgress.text = quest.GetFormattedProgress();
			// Values outside 0–1 are clamped, e.g. 1.2 shows a full bar.
			m_questProgressBar.fillAmount = Mathf.Clamp(quest.GetProgressBarValue(),0f,1f);
			m_questCompletedGroup.SetActive(false);
			m_questProgressGroup.SetActive(true);

			// Go-to is disabled only for quests that need the internet while offline.
			if( m_quest.IsRequiresInternetConnection() && !PTInternet.IsConnected() )
			{
				m_goToButton.SetInteractable( false );
			}
			else
			{
				m_goToButton.SetInteractable( true );
			}
		}

		m_questTimer.gameObject.SetActive( showTimer );
		if( showTimer )
		{
			m_questTimer.text = m_slot.GetTimerString();
		}

		RewardInstance reward = m_slot.GetReward();
		m_reward.ShowReward( reward, null );

		m_goToLabel.text = quest.GetGoToString();
	}

	/// <summary>
	/// The debug skip button is hidden whatever is passed; the collect button's SetActive runs only
	/// when its state differs.
	/// </summary>
	private void ShowButtons( bool collect, bool skip )
	{
		m_debugSkipButton.SetActive(false);
		if( m_collectButton.activeSelf != collect )
		{
			m_collectButton.SetActive( collect );
		}
	}

	public void CheatSkip()
	{
		m_slot.CheatSkip();
		// Two more frames of Refresh follow through RefreshTimers after this immediate one.
		m_justSkipped = 2;
		Refresh();
		GameData.GetInstance().RequestSaveGame();
	}

	public void CollectReward()
	{
		m_slot.CollectReward();
		// After collecting, the salvage screen opens with no arguments and a save is requested.
		UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen( null, null, null );
		GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// Maps the quest's target screen to a navigation call; None or an unlisted value does nothing,
	/// and both Facebook screens go to GoToFacebookScreen.
	/// </summary>
	public void GoToScreen()
	{
		if ( m_quest.Screen != QuestTypeBase.EScreen.None )
		{
			if( m_quest.Screen == QuestTypeBase.EScreen.Campaign )
			{
				GoToCampaignScreen();
			}
			else if( m_quest.Screen == QuestTypeBase.EScreen.FacebookInvite || m_quest.Screen == QuestTypeBase.EScreen.FacebookConnect )
			{
				GoToFacebookScreen();
			}
			else if( m_quest.Screen == QuestTypeBase.EScreen.Crafting )
			{
				GoToCraftingScreen();
			}
			else if( m_quest.Screen == QuestTypeBase.EScreen.Wargear )
			{
				UIActions.GetInstance().GoToScreen( "Wargear" );
			}
			else if( m_quest.Screen == QuestTypeBase.EScreen.Settings )
			{
				PTUIScreenManager.ActivateScreen( "Settings" );
			}
			else if( m_quest.Screen == QuestTypeBase.EScreen.Codex )
			{
				PTUIScreenManager.ActivateScreen( "Codex" );
			}
			else if( m_quest.Screen == QuestTypeBase.EScreen.Customisation )
			{
				PTUIScreenManager.ActivateScreen( "Customise" );
			}
			else if( m_quest.Screen == QuestTypeBase.EScreen.PeriodicChallenge )
			{
				UIActions.GetInstance().GoToScreenWithInventoryLimitCheck( "EventsOverview" );
			}
			else if( m_quest.Screen == QuestTypeBase.EScreen.ViewKnight )
			{
				PTUIScreenManager.ActivateScreen( "ViewKnight" );
			}
		}
	}

	public void GoToCampaignScreen()
	{
		GameData gameData = GameData.GetInstance();

		// -1 means no specific mission; the end of the method then opens the campaign map instead
		// of mission details.
		int level = -1;
		if( m_quest is QuestTypeProgressCounter || m_quest is QuestTypeEventCounter )
		{
			// Check if any unplayed mission is avaliable
			level = gameData.SuggestUnplayedMissionIndex();
			if( level == -1 )
			{
				level = gameData.SuggestMission(true, true);
			}
		}
		else if( m_quest is QuestTypeMission )
		{
			QuestTypeMission quest = m_quest as QuestTypeMission;
			// Counted-mission quests ask for a suggestion, with different flags for patrol quests;
			// others use their fixed mission ID.
			if( quest.CountMissions )
			{
				if( quest.QuestEvent == EQuestEvent.PatrolMission )
				{
					level = gameData.SuggestMission(true, false);
				}
				else
				{
					level = gameData.SuggestMission(false, true);
				}
			}
			else
			{
				level = gameData.GetLevelIndexByID( quest.MissionID );
			}
			bool chapterUnlocked = false;
			// Patrol quests count any found level as unlocked; with none found they fall back to
			// the first patrol level, which stays marked locked.
			if( quest.QuestEvent == EQuestEvent.PatrolMission )
			{
				if( level != -1 )
				{
					chapterUnlocked = true;
				}
				else
				{
					level = gameData.GetPatrols().GetLevelIndex(0);
				}
			}
			else
			{
				// chapterUnlocked is both passed by ref and overwritten by the call's return
				// value.
				chapterUnlocked = GameDataUnlocking.GetChapterUnlocked(gameData.GetChapterIndexFromLevel(level), ref chapterUnlocked);
			}
			// For a locked chapter the mission is still set current with challenge 0, but level is
			// cleared so the map opens instead of the details.
			if( !chapterUnlocked )
			{
				UIActions_Missions.GetInstance().SetCurrentMission( level );
				UIActions_Missions.GetInstance().SetSelectedChallengeIndex( 0 );
				level = -1;
			}
		}
		else if( m_quest is QuestTypeKillFaction )
		{
			QuestTypeKillFaction quest = m_quest as QuestTypeKillFaction;
			// Factions are matched by exact string; any other faction leaves level at -1.
			if( quest.Faction == "Ork" )
			{
				level = gameData.SuggestMission( false, true, true, false, false, false );
			}
			else if( quest.Faction == "Chaos" )
			{
				level = gameData.SuggestMission( false, true, false, true, false, false );
			}
		}
		else if( m_quest is QuestTypeKill )
		{
			QuestTypeKill quest = m_quest as QuestTypeKill;
			// Vehicle and melee kills set the fifth or sixth flag; other kill types take the
			// default suggestion.
			if( quest.Type == QuestTypeKill.EType.Vehicle )
			{
				level = gameData.SuggestMission( false, true, false, false, true, false );
			}
			else if( quest.Type == QuestTypeKill.EType.Melee )
			{
				level = gameData.SuggestMission( false, true, false, false, false, true );
			}
			else
			{
				level = gameData.SuggestMission( false, true );
			}
		}
		else if( m_quest is QuestTypeKillWithSpecificWeapon )
		{
			QuestTypeKillWithSpecificWeapon quest = m_quest as QuestTypeKillWithSpecificWeapon;
			level = gameData.SuggestMissionWithPreferredItem( quest.WeaponSubType );
		}

		if( level != -1 )
		{
			UIScreen_CampaignMap.GoToMissionDetails(level);
		}
		else
		{
			PTUIScreenManager.ActivateScreen( "CampaignMap" );
		}
	}

	/// <summary>
	/// Connect quests, invite quests while logged out, and any other screen all lead to the
	/// Facebook login setup; only an invite quest while logged in opens the invite.
	/// </summary>
	public void GoToFacebookScreen()
	{
		if( m_quest.Screen == QuestTypeBase.EScreen.FacebookConnect )
		{
			// *Prompt* for login - after acceptance, update the UI
			UIActions_GameServices.GetInstance().ConfigureFacebookLogin();
		}
		else if( m_quest.Screen == QuestTypeBase.EScreen.FacebookInvite )
		{
			// *Prompt* invite friends
			if( PTFacebook.IsLoggedIn() )
			{
				PTFacebook.InviteFriends();
			}
			else
			{
				UIActions_GameServices.GetInstance().ConfigureFacebookLogin();
			}
		}
		else
		{
			// fallback to making them login
			UIActions_GameServices.GetInstance().ConfigureFacebookLogin();
		}
	}

	/// <summary>
	/// Does nothing for quests that aren't crafting quests; otherwise sets the wargear mode,
	/// crafting entry mode, the advisor's suggested item and the crafting quest before activating
	/// the screen.
	/// </summary>
	public void GoToCraftingScreen()
	{
		if( m_quest is QuestTypeCrafting )
		{
			QuestTypeCrafting quest = m_quest as QuestTypeCrafting;

			UIActions.GetInstance().SetWargearScreenMode( WargearScreenMode.Normal );
			WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
			UIScreen_Crafting.SetEntryMode( CraftingScreenMode.Crafting, ItemSlot.None );
			wargearAdvisor.SetUpForQuest( quest.ItemSubType );
			UIScreen_Crafting.SetDoingQuestCrafting( quest );
			PTUIScreenManager.ActivateScreen( "Crafting" );
		}
	}

	public void HideSeparator()
	{
		m_separator.SetActive( false );
	}

	public void ShowSeparator()
	{
		m_separator.SetActive( true );
	}
}
