/*
 * Plays the level-up sequence. Enter queues reward items for the new level: hit points always,
 * plus customisations, a quest slot and hard currency when the data provides them. Process steps
 * through phases that animate the XP gain, slide in the bar group and then the rewards group after
 * short delays, and pop the queued rewards one every 0.35 seconds. The continue button becomes
 * interactable only once the queue is empty. Pressing it grants the currency, requests a save and
 * opens the screen named by SetNextScreen.
 */
using UnityEngine;

public class UIScreen_LevelUp : UIScreen
{
	/// <summary>
	/// Phases advance in declaration order. Idle is the end state, and Process does nothing in it.
	/// </summary>
	public enum EPhase
	{
		AnimateXP,
		MoveXPBar,
		ShowRewardsPanel,
		DisplayRewards,
		Idle,
	}

	public UIPlayerLevelDisplay 	m_playerLevelDisplay;
	public PTPauseFriendlyParticleSystem	m_sparkles;

	public PTUIScreenButton	m_continueButton;

	public PTTweener 			m_barGroupTweener;
	public PTTweener 			m_rewardsGroupTweener;

	public LevelUpRewardItem 	m_rewardItemForge;
	public LevelUpRewardItem 	m_rewardItemHP;
	public LevelUpRewardItem 	m_rewardItemCustomisation;
	public LevelUpRewardItem 	m_rewardItemQuest;
	public LevelUpRewardItem 	m_rewardItemGold;

	const float	k_fMoveXPBarDelay			= 0.25f;
	const float	k_fShowRewardsPanelDelay	= 0.25f;
	const float k_fTimeBetweenRewardPopups	= 0.35f;

	/// <summary>
	/// Assigned in the constructor, so it points at the most recently constructed instance.
	/// </summary>
	public static UIScreen_LevelUp		s_instance = null;

	private EPhase m_phase;
	private float m_phaseTimer;
	/// <summary>
	/// Shown during Enter but added to the player only in ContinueButtonPressed.
	/// </summary>
	private int m_hardCurrencyReward = 0;
	private string m_nextScreenName = string.Empty;
	/// <summary>
	/// Rewards still to pop. DisplayRewards takes them from the front.
	/// </summary>
	private System.Collections.Generic.List<LevelUpRewardItem> m_rewardItems = new System.Collections.Generic.List<LevelUpRewardItem>();

	public								UIScreen_LevelUp()		{ s_instance = this; }
	public static UIScreen_LevelUp 		GetInstance() 			{ return(s_instance); }

	public void							SetNextScreen(string nextScreenName) { m_nextScreenName = nextScreenName; }

	public override void Enter()
	{
		ScoreDataResults results = ScoreData.GetInstance().GetResults();
		// The XP animation starts from the level and XP recorded before the game.
		m_playerLevelDisplay.InitAnimatedXPGain(results.m_levelBefore, results.m_xpBefore);
		m_phase = EPhase.AnimateXP;
		m_continueButton.SetInteractable(false);
		m_barGroupTweener.Reset();
		m_rewardsGroupTweener.Reset();

		GameData gameData = GameData.GetInstance();
		GameDataPlayer playerData = gameData.GetPlayerData();
		int newLevel = playerData.GetCurrentLevel();
		
		m_rewardItemForge.Hide();
		m_rewardItemHP.Hide();
		m_rewardItemCustomisation.Hide();
		m_rewardItemQuest.Hide();
		m_rewardItemGold.Hide();
	
		// Hit points are always the first reward shown.
		m_rewardItemHP.Init(GameText.Get("STR_LEVELUPREWARD_HITPOINTS"));
		m_rewardItems.Add(m_rewardItemHP);
		
		int unlockCount = gameData.GetUnlockDefs().GetNumItemsUnlockedAtLevel(newLevel);
		if (unlockCount > 0)
		{
			// Plural text for two or more unlocks, singular for exactly one.
			if (unlockCount > 1)
			{
				m_rewardItemCustomisation.Init(GameText.Get("STR_LEVELUPREWARD_CUSTOMISATIONS"));
			}
			else
			{
				m_rewardItemCustomisation.Init(GameText.Get("STR_LEVELUPREWARD_CUSTOMISATION"));
			}
			m_rewardItems.Add(m_rewardItemCustomisation);
		}
		
		string slotStringId = gameData.GetQuestSystem().GetQuestSlotUnlockStringId(newLevel);
		if (slotStringId != null)
		{
			m_rewardItemQuest.Init(GameText.Get(slotStringId));
			m_rewardItems.Add(m_rewardItemQuest);
		}
		
			string rewardTableId = "LevelUpGold";
			string rewardId = newLevel.ToString();
			// Looks up the LevelUpGold entry keyed by the level number, for example "7" at level
			// 7, passing true; the fallback passes false.
			var reward = GameData.GetInstance().GetRewardSystem().CreateRewardInstance(rewardTableId, rewardId, newLevel, true);
			// Special case - if an entry doesn't exist for this level, fall back to the Default level
			if (reward == null)
			{
				reward = GameData.GetInstance().GetRewardSystem().CreateRewardInstance(rewardTableId, "Default", newLevel, false);
			}	
			m_hardCurrencyReward = 0;
			// Only a Hard currency reward sets the amount. Anything else leaves it at zero, and no
			// gold item is queued.
			if (reward != null)
			{
				var dataCurrency = reward.GetInstanceData() as RewardInstanceDataCurrency;
				if (dataCurrency != null && dataCurrency.m_curType == ECurrencyType.Hard)
				{
					m_hardCurrencyReward = dataCurrency.m_count;
				}
			}
		
		if (m_hardCurrencyReward > 0)
		{
			m_rewardItemGold.Init(GameText.Get("STR_LEVELUPREWARD_GOLD") + " " + GameText.GetCurrencyString(ECurrencyType.Hard, m_hardCurrencyReward));
			m_rewardItems.Add(m_rewardItemGold);
		}

		Analytics.GetCastedInstance().RecordEvent_LevelUp(newLevel);
		
		AchievementManager.GetInstance().OnNewLevelReached(newLevel);

		// The currency bar buttons stay disabled until ContinueButtonPressed re-enables them.
		UICurrencyBar.GetInstance().SetButtonsEnabled(false);
	}

	public override void Process(float fTimeStep)
	{
		base.Process(fTimeStep);

		switch(m_phase)
		{
			case EPhase.AnimateXP:
			{
				// Starts the XP animation only once the screen is fully active, and locks the
				// currency bar display at the same moment.
				if (m_playerLevelDisplay.IsWaitingToAnimate() == true && m_eScreenState == PTUIScreenState.Active)
				{
				    m_playerLevelDisplay.BeginAnimatedXPGain();
					UICurrencyBar.GetInstance().LockDisplay(true, true, false);
				}
				// After the animation finishes, the bar group slides in and the delay timer
				// starts.
				if (m_playerLevelDisplay.IsWaitingToAnimate() == false && m_playerLevelDisplay.HasFinishedAnimating() == true)
				{
					m_phase = EPhase.MoveXPBar;
					m_barGroupTweener.Play(true);
					m_phaseTimer = 0.0f;
				}
			}
			break;
			
			case EPhase.MoveXPBar:
			{
				m_phaseTimer += fTimeStep;
				// After 0.25 s the rewards group slides in with sparkles. After another 0.25 s the
				// rewards begin.
				if (m_phaseTimer > k_fMoveXPBarDelay)
				{
					m_phase = EPhase.ShowRewardsPanel;
					m_rewardsGroupTweener.Play(true);
					m_phaseTimer = 0.0f;

					m_sparkles.Play();
				}
			}
			break;
			
			case EPhase.ShowRewardsPanel:
			{
				m_phaseTimer += fTimeStep;
				if (m_phaseTimer > k_fShowRewardsPanelDelay)
				{
					m_phase = EPhase.DisplayRewards;
					m_phaseTimer = 0.0f;
				}
			}
			break;
			
			case EPhase.DisplayRewards:
			{
				// Counts down from zero on entry, so the first reward pops at once and each later
				// one 0.35 s after it. With four rewards the last pops about 1.05 s in, and the
				// button unlocks about 0.35 s after that.
				m_phaseTimer -= fTimeStep;
				if (m_phaseTimer <= 0.0f)
				{
					if (m_rewardItems.Count > 0)
					{
						m_rewardItems[0].Play();
						m_rewardItems.RemoveAt(0);
						m_phaseTimer = k_fTimeBetweenRewardPopups;
					}
					else
					{
						m_phase = EPhase.Idle;
						m_continueButton.SetInteractable(true);
					}
				}
			}
			break;
			
			
		}
	}

	/// <summary>
	/// The gold is granted only here, with a save requested, before the next screen is activated.
	/// </summary>
	public void ContinueButtonPressed()
	{
		if (m_hardCurrencyReward > 0)
		{
			GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
			playerData.AddCurrency(m_hardCurrencyReward, ECurrencyType.Hard);
			GameData.GetInstance().RequestSaveGame();
		}
		UICurrencyBar.GetInstance().SetButtonsEnabled(true);
		PTUIScreenManager.ActivateScreen(m_nextScreenName);
	}


}
