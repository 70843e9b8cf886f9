/*
 * Lazily created singleton that survives scene loads and handles offerwall callbacks. A positive
 * reward is added to the player's pending gold and saved; RewardPendingGold later awards it, shows
 * a dialog leading to the salvage screen, logs a transaction and clears the pending amount.
 * Closing the offerwall shows a warning and asks for credits again after 30 real seconds.
 */
using UnityEngine;
using System.Collections;

public class OfferwallProvider : MonoBehaviour
{
	private static OfferwallProvider s_instance = null;
	
	/// <summary>
	/// AddComponent runs Awake at once, and since s_instance is still null there, the callbacks get
	/// registered for a lazily created instance too.
	/// </summary>
	public static OfferwallProvider GetInstance()
	{
		if (s_instance == null)
		{
			GameObject go = new GameObject("[OfferwallProvider]");
			s_instance = go.AddComponent<OfferwallProvider>();
			DontDestroyOnLoad(go);
		}
		return s_instance;
	}
	
	void Awake()
	{
		// The first instance keeps itself and registers the callbacks; any later copy destroys its
		// GameObject so only one handler exists.
		if (s_instance == null)
		{
			DontDestroyOnLoad (gameObject);
			s_instance = this;
			PTAdvertisingOfferwall.SetProviderDelegates(ReceivedOfferwallResult, ClosedOfferwall);
		}
		else
		{
			Destroy (gameObject);
		}
	}
	
	/// <summary>
	/// Counts of zero or less change nothing; the success count is bumped before it is read, so the
	/// analytics event includes this reward.
	/// </summary>
	private void ReceivedOfferwallResult(int rewardCount)
	{
		print("Offerwall FinishedOfferwallReward "+rewardCount);
		
		if(rewardCount > 0)
		{
			GameData gameData = GameData.GetInstance();
			GameDataPlayer playerData = gameData.GetPlayerData();
			GameDataAdvertising advertData = gameData.GetAdvertisingData();

			playerData.IncrementOfferwallPendingGold((int)rewardCount);
			advertData.IncrementOfferwallSuccessCount();
			int visits = advertData.GetOfferwallVisitsCount();
			int success = advertData.GetOfferwallSuccessCount();
			
			Analytics.GetCastedInstance().RecordEvent_OfferwallState(Analytics.EOfferwallType.Reward, string.Empty, rewardCount, visits, success);
			gameData.RequestSaveGame();
		}
	}

	private void ClosedOfferwall()
	{
		PTUIDialogDefinition def = PTUIDialogManager.GetListedDialogDef("DialogDef_OfferwallWarning");
		PTUIDialogManager.QueueDialog(def, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
		
		// Stopping the earlier timer makes repeated closes restart the 30 second wait instead of
		// stacking requests.
		if(delayedRequestCreditsCoroutine != null)
		{
			StopCoroutine(delayedRequestCreditsCoroutine);
		}
		
		delayedRequestCreditsCoroutine = DelayedPostCloseRequestCredits();
		StartCoroutine(delayedRequestCreditsCoroutine);
	}
	
	private void GoToSalvageScreen()
	{
		//open the screen.
		UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(null, null, null);
	}
	
	public bool AnyPendingAwards
	{
		get 
		{ 
			GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
			int pending = playerData.GetOfferwallPendingGold();
			
			if(pending > 0)
			{
				return true;
			}
		
			return false; 
		}
	}
	
	public void RewardPendingGold()
	{
		GameData gameData = GameData.GetInstance();
		GameDataPlayer playerData = gameData.GetPlayerData();
		int pending = playerData.GetOfferwallPendingGold();
		
		if(pending > 0)
		{
			// The reward entry's currency count is overwritten with the pending amount before
			// Award.
			RewardInstance freeCurrencyReward = gameData.GetRewardSystem().GetRewardInstance("OfferwallRewards", "FreeHardCurrency", 0);
			RewardInstanceDataCurrency currencyData = freeCurrencyReward.GetInstanceData() as RewardInstanceDataCurrency;
			currencyData.m_count = pending;
			freeCurrencyReward.Award(ItemCrateType.Bonus);
			
			UIDialog_AdReward dialog = (UIDialog_AdReward)PTUIDialogManager.GetListedDialog("UIDialog_AdReward");
			PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
			dialog.SetMessage(string.Format(GameText.Get("STR_OFFERWALL_REWARD_FREEGOLD"), GameText.GetCurrencyString(ECurrencyType.Hard, pending)));
			dialog.SetOnContinuePressed(GoToSalvageScreen);
			
			string itemID = "gold_"+pending;
			PTDeltaDNATransaction transaction = AnalyticsHelper.CreateRewardTransaction("offerwall_reward", itemID, null, ECurrencyType.Hard, pending);
			Analytics.GetCastedInstance().RecordEvent_Transaction(transaction);

			// Pending gold is cleared after awarding and logging, then saved, so a later call does
			// not pay it again.
			playerData.ResetOfferwallPendingGold();
			
			gameData.RequestSaveGame();
		}
	}
	
	public void RequestOfferwallCredits()
	{
		// Credits are only requested while a FrontEnd instance exists.
		if(FrontEnd.GetInstance() != null)
		{
			PTAdvertisingOfferwall.GetOfferwallCredits();
		}
	}
	
	IEnumerator DelayedPostCloseRequestCredits()
	{
		float timer = 0.0f;
		
		// Unscaled delta time keeps the wait in real seconds even when the time scale is changed
		// or zero.
		while(timer < 30.0f)
		{
			timer += Time.unscaledDeltaTime;
			yield return null;
		}
		
		RequestOfferwallCredits();
	}
	
	private IEnumerator delayedRequestCreditsCoroutine;
}
