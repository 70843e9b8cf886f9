/*
 * Runs the salvage draw screen over a reward table whose slots match the collected flags in player
 * data. A draw can come from a timed free draw, from a rewarded video advert, or from a paid draw
 * whose price steps up through the CoreValues cost table. Enter sets up the buttons from the
 * SupplyRun state and builds the reward slots. Each draw first awards a reward through GiveReward,
 * then ScanForSalvage locks the UI and starts the scanner. Update polls the scanner until it
 * finishes, picks a dropsite, and starts a coroutine that opens the salvage screen after the drop
 * sounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_SupplyRun : UIFrontEndScreen
{
	[SerializeField]
	private UINavButton m_backButton;

	[SerializeField]
	private UINavButton m_freeButton;

	[SerializeField]
	private UINavButton m_videoAdButton;

	[SerializeField]
	private UINavButton m_buyButton;

	[SerializeField]
	private UINavButtonTimer m_timer;

	[SerializeField]
	private GameObject m_rewardsPanel;

	[SerializeField]
	private PTTextMeshPro m_noRewardsText;

	[SerializeField]
	private PTTextMeshPro m_costText;

	[SerializeField]
	private GameObject m_subtitlePanel;

	/// <summary>
	/// Indexed in step with the player data's collected flags, so it needs at least as many entries
	/// as that array.
	/// </summary>
	[SerializeField]
	private UISupplyRunReward[] m_rewards;

	[SerializeField]
	private GameObject m_rewardsGridPanel;

	[SerializeField]
	private GameObject m_map;

	[SerializeField]
	private GameObject m_devButton;

	private ECurrencyType m_currencyType = ECurrencyType.Hard;

	private int m_spinCost;

	/// <summary>
	/// Index into CoreValues SupplyRunCosts, saved to player data so the price survives leaving the
	/// screen.
	/// </summary>
	private int m_spinIndex;

	/// <summary>
	/// Static so HasBeenSeen can answer without an instance; Enter sets it and nothing here clears
	/// it.
	/// </summary>
	private static bool s_seen;

	/// <summary>
	/// Set by ScanForSalvage when a draw sequence starts, and cleared only by the next Enter.
	/// </summary>
	private static bool s_runningSequence;

	/// <summary>
	/// While true, Update polls the scanner each frame; it is cleared once the dropsite sequence
	/// has started.
	/// </summary>
	private bool m_scanning;

	/// <summary>
	/// Set when an advert grants its reward. OnVideoAdClosed reads it to start the scan, and
	/// GiveReward reads it to pick the advert analytics label.
	/// </summary>
	private bool m_adReceivedReward;

	/// <summary>
	/// The dropsite chosen by DisplayDropsite, passed to the drop coroutine.
	/// </summary>
	private GameObject m_activeDropsite;

	/// <summary>
	/// The looping scan sound, stopped when the drop sequence begins.
	/// </summary>
	private AudioSource m_audioSrc;

	private const int NUMBER_REWARDS = 6;

	public override void Enter()
	{
		m_devButton.SetActive(value: false);
		SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();
		s_seen = true;
		s_runningSequence = false;
		// The slots are reactivated before the button and reward setup below, so a finished cycle
		// starts fresh.
		if (SupplyRun.CanReset())
		{
			Reset();
		}
		// With a free draw pending, the currency bar is disabled and the price is left blank, so
		// the free button is the only way forward.
		if (SupplyRun.IsFreeSalvageAvailable())
		{
			SetUpFreeSalvage(available: true);
			UICurrencyBar.GetInstance().SetButtonsEnabled(enabled: false);
			m_costText.text = string.Format(GameText.Get("STR_SUPPLY_RUN_BUY_SALVAGE"), string.Empty);
		}
		else
		{
			SetUpFreeSalvage(available: false);
			UICurrencyBar.GetInstance().SetButtonsEnabled(enabled: true);
			// The price comes from the saved step; for example, a saved index of 2 shows
			// SupplyRunCosts[2].
			m_spinIndex = GameData.GetInstance().GetPlayerData().GetSalvageSpinCostIndex();
			m_spinCost = CoreValues.Get().SupplyRunCosts[m_spinIndex];
			m_costText.text = string.Format(GameText.Get("STR_SUPPLY_RUN_BUY_SALVAGE"), GameText.GetCurrencyString(m_currencyType, m_spinCost));
		}
		// The advert button takes the free button's place only when the advert grant is unused, no
		// timed free draw is pending, some rewards remain and a video is ready.
		if (GameData.GetInstance().GetAdvertisingData().IsFreeSalvageAvailable() && !SupplyRun.IsFreeSalvageAvailable() && !SupplyRun.IsCollectedAllRewards() && PTAdvertisingRewardedVideo.IsVideoAdvertAvailable())
		{
			m_freeButton.gameObject.SetActive(value: false);
			m_videoAdButton.gameObject.SetActive(value: true);
		}
		else
		{
			m_freeButton.gameObject.SetActive(value: true);
			m_videoAdButton.gameObject.SetActive(value: false);
		}
		// These settings come after SetUpFreeSalvage, so they override it: both draw buttons are
		// disabled and the countdown text is filled in by Update.
		if (SupplyRun.IsCollectedAllRewards())
		{
			m_noRewardsText.gameObject.SetActive(value: true);
			m_buyButton.SetInteractable(interact: false);
			m_freeButton.SetInteractable(interact: false);
			m_subtitlePanel.SetActive(value: false);
			m_timer.gameObject.SetActive(value: true);
			m_costText.text = string.Format(GameText.Get("STR_SUPPLY_RUN_BUY_SALVAGE"), string.Empty);
		}
		else
		{
			m_noRewardsText.gameObject.SetActive(value: false);
			m_subtitlePanel.SetActive(value: true);
		}
		SetUpRewards();
		// Hides every dropsite and map locator, so that only the one picked later by
		// DisplayDropsite shows.
		supplyRun.HideDropsites();
		GameObject[] locators = m_map.GetComponent<UISupplyRunLocatorManager>().GetLocators();
		foreach (GameObject locator in locators)
		{
			locator.SetActive(value: false);
		}
		m_rewardsPanel.SetActive(value: true);
		m_adReceivedReward = false;
		if (!SupplyRun.IsFreeSalvageAvailable())
		{
			GameData.GetInstance().GetNotifications().DoSoftNotificationRequest(GameDataNotifications.SoftNotificationMessage.SupplyRun);
		}
	}

	/// <summary>
	/// Undoes the scene state set during a draw: the SupplyRun object activated by DisplayDropsite
	/// is hidden and the currency bar is enabled again.
	/// </summary>
	public override void Exit()
	{
		m_activeDropsite = null;
		SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();
		supplyRun.gameObject.SetActive(value: false);
		UICurrencyBar.GetInstance().SetButtonsEnabled(enabled: true);
	}

	private void Update()
	{
		if (!SupplyRun.IsFreeSalvageAvailable())
		{
			TimeSpan leftTime = SupplyRun.GetLeftTime();
			m_timer.SetState(enabled: true, leftTime);
			// When the countdown reaches zero seconds and a reset is allowed, the table is rebuilt
			// in place and the free draw is offered without re-entering the screen.
			if (leftTime.TotalSeconds == 0.0 && SupplyRun.CanReset())
			{
				Reset();
				SetUpRewards();
				SetUpFreeSalvage(available: true);
			}
			if (SupplyRun.IsCollectedAllRewards())
			{
				m_noRewardsText.text = string.Format(GameText.Get("STR_SUPPLY_RUN_ALL_REWARDS_COLLECTED"), GameText.GetHoursMinsSecs(leftTime.Hours, leftTime.Minutes, leftTime.Seconds));
			}
		}
		if (m_scanning)
		{
			SupplyRunScaner scaner = FrontEnd.GetInstance().GetSupplyRun().GetScaner();
			if (scaner.IsFinishedScanning())
			{
				scaner.gameObject.SetActive(value: false);
				DisplayDropsite();
				StartCoroutine(SendSalvageTeamCoroutine(m_activeDropsite));
				m_scanning = false;
			}
		}
	}

	public void SendFreeSalvageTeam()
	{
		if (SupplyRun.IsFreeSalvageAvailable())
		{
			// GiveReward runs before SetNextFreeSalvage while the free draw still counts as
			// available, so its analytics entry gets the FREE label.
			GiveReward(isFree: true);
			ScanForSalvage();
			GameData instance = GameData.GetInstance();
			SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();
			supplyRun.SetNextFreeSalvage();
			// Spending the timed free draw grants one advert draw, which Enter offers while the
			// next timed draw is pending.
			instance.GetAdvertisingData().SetFreeSalvageAvailable(isAvailable: true);
			instance.RequestSaveGame();
		}
	}

	public void DisplayAdvertDialog()
	{
		WatchAdForFreeSalvage();
	}

	public void WatchAdForFreeSalvage()
	{
		Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("SupplyRun_FreeSalvage");
		// The delegates are registered before the advert is shown, so they are in place for its
		// callbacks.
		PTAdvertisingRewardedVideo.SetVideoAdvertFinishedDelegate(OnVideoAdFinished);
		PTAdvertisingRewardedVideo.SetVideoAdvertClosedDelegate(OnVideoAdClosed);
		PTAdvertisingRewardedVideo.DisplayVideoAdvert();
	}

	private void OnVideoAdFinished(bool isAllowReward)
	{
		if (isAllowReward)
		{
			// The flag is set before GiveReward so that the transaction is recorded with the
			// advert label, unless a timed free draw is also pending. The advert grant is then
			// used up.
			m_adReceivedReward = true;
			GiveReward();
			GameData.GetInstance().GetAdvertisingData().SetFreeSalvageAvailable(isAvailable: false);
		}
		Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("SupplyRun_FreeSalvage", isAllowReward);
	}

	private void OnVideoAdClosed()
	{
		// The scan starts only after the advert closes, so the locked UI and scan sound begin once
		// the advert is gone.
		if (m_adReceivedReward)
		{
			ScanForSalvage();
			m_adReceivedReward = false;
		}
		// If the stats tracker has no finished advert, the session is recorded as finished without
		// a reward.
		if (!Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished())
		{
			Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("SupplyRun_FreeSalvage", adRewarded: false);
		}
	}

	public void BuyAdditionalSalvage()
	{
		// PurchaseSuccessful is passed as the callback, and the current m_spinCost is the amount
		// spent.
		UIActions.GetInstance().SpendCurrency("STR_SUPPLY_RUN_BUY_SALVAGE", showspendscreen: true, m_currencyType, m_spinCost, PurchaseSuccessful);
	}

	public void PurchaseSuccessful()
	{
		// The reward is given before the price steps up, so the analytics entry records the price
		// actually paid.
		GiveReward();
		// The step stops at the last entry; for example, with four costs, index 3 stays at 3 and
		// every later draw costs SupplyRunCosts[3].
		if (m_spinIndex < CoreValues.Get().SupplyRunCosts.Count - 1)
		{
			m_spinIndex++;
		}
		m_spinCost = CoreValues.Get().SupplyRunCosts[m_spinIndex];
		m_costText.text = string.Format(GameText.Get("STR_SUPPLY_RUN_BUY_SALVAGE"), GameText.GetCurrencyString(m_currencyType, m_spinCost));
		ScanForSalvage();
		GameData instance = GameData.GetInstance();
		GameDataPlayer playerData = instance.GetPlayerData();
		playerData.SetSalvageSpinCostIndex(m_spinIndex);
		instance.RequestSaveGame();
	}

	private void ScanForSalvage()
	{
		// Locks every button, including back, and hides the reward panel until the drop sequence
		// hands over to the salvage screen.
		m_videoAdButton.gameObject.SetActive(value: false);
		m_freeButton.gameObject.SetActive(value: true);
		SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();
		m_buyButton.SetInteractable(interact: false);
		m_freeButton.SetInteractable(interact: false);
		m_backButton.SetInteractable(interact: false);
		m_rewardsPanel.SetActive(value: false);
		m_costText.text = string.Format(GameText.Get("STR_SUPPLY_RUN_BUY_SALVAGE"), string.Empty);
		supplyRun.StartScanning();
		// Looping and parented to this screen's transform; it is kept in m_audioSrc so the
		// coroutine can stop it.
		m_audioSrc = PTAudio.GetInstance().Play("FrontEnd_SalvageScan", Vector3.zero, 1f, Looping: true, base.transform);
		m_scanning = true;
		s_runningSequence = true;
		UICurrencyBar.GetInstance().SetButtonsEnabled(enabled: false);
	}

	private IEnumerator SendSalvageTeamCoroutine(GameObject dropsite)
	{
		// The drop sounds are attached to this child of the chosen dropsite.
		Transform dropPodTransform = dropsite.transform.Find("Launch_POD/DA_Droppod_Decorative");
		if (m_audioSrc != null)
		{
			PTAudio.GetInstance().StopLoopingSound(m_audioSrc);
		}
		PTAudio.GetInstance().Play("FrontEnd_SalvageDrop", Vector3.zero, 1f, Looping: false, dropPodTransform);
		PTAudio.GetInstance().Play("FrontEnd_SalvageWhoosh", Vector3.zero, 1f, Looping: false, dropPodTransform);
		// Waits 2.6 seconds of scaled time so the drop sounds can play before the salvage screen
		// opens.
		yield return new WaitForSeconds(2.6f);
		UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(null, null, "SupplyRun");
	}

	private void DisplayDropsite()
	{
		SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();
		GameObject[] dropsites = supplyRun.GetDropsites();
		GameObject[] locators = m_map.GetComponent<UISupplyRunLocatorManager>().GetLocators();
		// Activates the SupplyRun object, hides all its dropsites, then shows one picked
		// uniformly; Random.Range with int bounds excludes the upper bound, so the index runs from
		// 0 to Length - 1.
		supplyRun.gameObject.SetActive(value: true);
		int i;
		for (i = 0; i < dropsites.Length; i++)
		{
			dropsites[i].SetActive(value: false);
		}
		int dropsiteIndex = UnityEngine.Random.Range(0, dropsites.Length);
		m_activeDropsite = dropsites[dropsiteIndex];
		m_activeDropsite.SetActive(value: true);
		// Shows only the first locator whose ID matches the dropsite. Its title key uses the
		// 1-based locator position, so the locator at index 0 reads "STR_SUPPLY_RUN_DROPSITE1".
		for (i = 0; i < locators.Length; i++)
		{
			int locatorID = locators[i].GetComponent<UISupplyRunLocator>().GetID();
			int dropsiteID = m_activeDropsite.GetComponent<SupplyRunDropsite>().GetID();
			if (locatorID == dropsiteID)
			{
				locators[i].SetActive(value: true);
				int dropsiteNum = i + 1;
				locators[i].GetComponent<UISupplyRunLocator>().GetTitleText().text = GameText.Get("STR_SUPPLY_RUN_DROPSITE" + dropsiteNum);
				break;
			}
		}
	}

	private void SetUpRewards()
	{
		GameData instance = GameData.GetInstance();
		GameDataPlayer playerData = instance.GetPlayerData();
		bool[] supplyRunRewardCollected = GameData.GetInstance().GetPlayerData().GetSupplyRunRewardCollected();
		SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();
		int seed = playerData.GetSupplyRunSeed();
		// Each uncollected slot is shown and given a reward; collected slots are hidden.
		for (int i = 0; i < supplyRunRewardCollected.Length; i++)
		{
			if (!supplyRunRewardCollected[i])
			{
				m_rewards[i].gameObject.SetActive(value: true);
				// Slots 2 and 3 draw from the saved seed, advancing it after each use. With both
				// open, slot 2 uses the seed and slot 3 uses seed+1; if slot 2 is collected, slot
				// 3 uses the seed itself.
				if (i == 2 || i == 3)
				{
					m_rewards[i].RewardInstance = supplyRun.GetReward(i, seed);
					seed++;
				}
				else
				{
					m_rewards[i].RewardInstance = supplyRun.GetReward(i);
				}
				UIRewardView rewardView = m_rewards[i].GetRewardView();
				// The reward is only displayed when the slot has a reward view.
				if (rewardView != null)
				{
					m_rewards[i].ShowReward();
				}
			}
			else
			{
				m_rewards[i].gameObject.SetActive(value: false);
			}
		}
		// When both seeded slots are open, the likelier reward is moved into slot 2. For example,
		// chances of 0.1 in slot 2 and 0.3 in slot 3 are swapped; a tie keeps the order.
		if (!supplyRunRewardCollected[2] && !supplyRunRewardCollected[3])
		{
			float rewardsTotalWeight = supplyRun.GetRewardsTotalWeight(m_rewards);
			float slot2Weight = m_rewards[2].RewardInstance.GetRewardDef().GetWeight();
			float slot3Weight = m_rewards[3].RewardInstance.GetRewardDef().GetWeight();
			float slot2Chance = supplyRun.GetChanceOfGettingItem(slot2Weight, rewardsTotalWeight);
			float slot3Chance = supplyRun.GetChanceOfGettingItem(slot3Weight, rewardsTotalWeight);
			if (slot3Chance > slot2Chance)
			{
				RewardInstance slot3Reward = m_rewards[3].RewardInstance;
				m_rewards[3].RewardInstance = m_rewards[2].RewardInstance;
				m_rewards[2].RewardInstance = slot3Reward;
				m_rewards[2].ShowReward();
				m_rewards[3].ShowReward();
			}
		}
		UpdateRewardsChances();
	}

	private void GiveReward(bool isFree = false)
	{
		SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();
		// Snapshot of every slot's reward, including collected ones, which is handed to the
		// weighted pick.
		RewardInstance[] rewardInstances = new RewardInstance[m_rewards.Length];
		for (int i = 0; i < m_rewards.Length; i++)
		{
			rewardInstances[i] = m_rewards[i].RewardInstance;
		}
		int rewardIndex = -1;
		// A free draw always gives the slot at CoreValues SupplyRunFreeRewardIndex; other draws
		// take SupplyRun's random index over the snapshot.
		if (isFree)
		{
			rewardIndex = CoreValues.Get().SupplyRunFreeRewardIndex;
		}
		else
		{
			rewardIndex = supplyRun.GetRandomRewardIndex(rewardInstances);
		}
		bool[] supplyRunRewardCollected = GameData.GetInstance().GetPlayerData().GetSupplyRunRewardCollected();
		// The slot's flag is set in the array read from player data, and its view is hidden before
		// the award and save.
		supplyRunRewardCollected[rewardIndex] = true;
		m_rewards[rewardIndex].gameObject.SetActive(value: false);
		RewardInstance rewardInstance = m_rewards[rewardIndex].RewardInstance;
		rewardInstance.Award(ItemCrateType.Bonus);
		GameData.GetInstance().RequestSaveGame();
		PTDeltaDNAProducts myProducts = AnalyticsHelper.CreateProducts(new RewardInstance[1]
		{
			rewardInstance
		});
		PTDeltaDNATransaction transaction = null;
		// Picks the analytics label in order: pending free draw, then advert grant, then a paid
		// draw priced at m_spinCost.
		if (SupplyRun.IsFreeSalvageAvailable())
		{
			transaction = AnalyticsHelper.CreatePurchaseTransaction("Salvage Team (FREE)", "Reward Tier: " + rewardIndex, ECurrencyType.Hard, 0, myProducts);
		}
		else if (m_adReceivedReward)
		{
			transaction = AnalyticsHelper.CreatePurchaseTransaction("Supersonic Ad", "supersonic_free_ore", ECurrencyType.Hard, 0, myProducts);
		}
		else
		{
			transaction = AnalyticsHelper.CreatePurchaseTransaction("Salvage Team", "Reward Tier: " + rewardIndex, ECurrencyType.Hard, m_spinCost, myProducts);
		}
		Analytics.GetCastedInstance().RecordEvent_Transaction(transaction);
	}

	private void SetUpFreeSalvage(bool available)
	{
		// Always shows the free button and hides the advert button and no-rewards text; Enter may
		// change these afterwards.
		m_freeButton.gameObject.SetActive(value: true);
		m_videoAdButton.gameObject.SetActive(value: false);
		m_noRewardsText.gameObject.SetActive(value: false);
		if (available)
		{
			// During a free draw, back and buy are locked, so the player has to take it.
			m_buyButton.SetInteractable(interact: false);
			m_freeButton.SetInteractable(interact: true);
			m_backButton.SetInteractable(interact: false);
			m_timer.gameObject.SetActive(value: false);
			return;
		}
		m_buyButton.SetInteractable(interact: true);
		m_freeButton.SetInteractable(interact: false);
		m_backButton.SetInteractable(interact: true);
		m_timer.gameObject.SetActive(value: true);
		m_timer.SetState(enabled: true, SupplyRun.GetLeftTime());
	}

	private void UpdateRewardsChances()
	{
		SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();
		bool[] supplyRunRewardCollected = GameData.GetInstance().GetPlayerData().GetSupplyRunRewardCollected();
		// The total weight is taken over all slots, and each open slot's chance is worked out from
		// its weight against that total.
		float rewardsTotalWeight = supplyRun.GetRewardsTotalWeight(m_rewards);
		for (int i = 0; i < supplyRunRewardCollected.Length; i++)
		{
			if (!supplyRunRewardCollected[i])
			{
				float weight = m_rewards[i].RewardInstance.GetRewardDef().GetWeight();
				float chanceOfGettingItem = supplyRun.GetChanceOfGettingItem(weight, rewardsTotalWeight);
				m_rewards[i].Refresh(chanceOfGettingItem);
			}
		}
	}

	private void Reset()
	{
		SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();
		supplyRun.Reset();
		for (int i = 0; i < m_rewards.Length; i++)
		{
			// Every slot object is reactivated after SupplyRun.Reset, and SetUpRewards then
			// decides which ones to hide again.
			m_rewards[i].gameObject.SetActive(value: true);
		}
	}

	public static bool HasBeenSeen()
	{
		return s_seen;
	}

	public static bool RunningSequence()
	{
		return s_runningSequence;
	}
}
