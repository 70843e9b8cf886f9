/*
 * Shows the knight's structural integrity and offers two ways to restore it: a paid instant repair
 * in hard currency, or a rewarded video ad that restores a configured percentage. LateUpdate
 * rebuilds every label each frame from the player data, choosing one of four severity bands for
 * the colour and wording, and re-checks whether the ad button should be visible. RepairNow hands
 * the cost to the shared currency spend flow, which calls PurchaseSuccessful on success; that
 * method logs the transaction and then fixes integrity. The ad path closes this dialog, and
 * FinishedWatchingAd queues it again afterwards, queuing a reward dialog ahead of it when the
 * reward is allowed.
 */
using UnityEngine;

//=================================================================================
// CRepairStructuralIntegrity dialog box
//=================================================================================
public class UIDialog_RepairKnight : PTUIDialogBase
{
	//-------------------------------------------------------------
	// Private members
	//-------------------------------------------------------------
	[SerializeField]
	GameObject		m_repairEnabled = null;
	[SerializeField]
	GameObject		m_repairDisabled = null;
	[SerializeField]
	GameObject		m_videoAdButton = null;
	[SerializeField]
	PTTextMeshPro	m_title = null;
	[SerializeField]
	PTTextMeshPro	m_integrity = null;
	[SerializeField]
	PTTextMeshPro	m_integrityPercentage = null;
	[SerializeField]
	PTTextMeshPro	m_combatEffectiveness = null;
	[SerializeField]
	PTTextMeshPro	m_integrityFull = null;
	[SerializeField]
	PTTextMeshPro	m_repairTime = null;
	[SerializeField]
	PTTextMeshPro	m_repairCost = null;
	[SerializeField]
	PTTextMeshPro	m_videoAdRepair = null;
	[SerializeField]
	Color			m_optimalColor;
	[SerializeField]
	Color			m_reducedColor;
	[SerializeField]
	Color			m_nearCriticalColor;
	[SerializeField]
	Color			m_criticalColor;
	//-------------------------------------------------------------
	// Public methods
	//-------------------------------------------------------------
	public override void Open()
	{
		base.Open();
		// Sets the ad button state as soon as the dialog opens rather than waiting for the next
		// LateUpdate.
		UpdateVideoAdButton();
	}

	void LateUpdate()
	{
		GameData gameData = GameData.GetInstance();
		GameDataPlayer psyData = gameData.GetPlayerData();
		float integrity = psyData.GetStructuralIntegrity();
		// The bands below are tested from most to least severe, so the critical band wins even
		// when the near-limit or penalty checks are also true.
		bool hardLimit = !psyData.IsStructuralIntegrityAboveMinimumAllowed();
		bool nearHardLimit = psyData.IsStructuralIntegrityNearMinimumAllowed();
		bool hasPenalties = psyData.IsStructuralIntegrityBelowPenaltyThreshold();
		Color integrityColor = m_optimalColor;
		if (hardLimit)
		{
			integrityColor = m_criticalColor;
			m_combatEffectiveness.text	= GameText.Get("STR_REPAIR_KNIGHT_HARD_THRESHOLD");
			m_title.text				= GameText.Get("STR_REPAIR_KNIGHT_CRITICAL_TITLE");
		}
		else if (nearHardLimit)
		{
			integrityColor = m_nearCriticalColor;
			m_combatEffectiveness.text	= GameText.Get("STR_REPAIR_KNIGHT_SOFT_THRESHOLD");
			m_title.text				= GameText.Get("STR_REPAIR_KNIGHT");
		}
		else if (hasPenalties)
		{
			integrityColor = m_reducedColor;
			m_combatEffectiveness.text	= GameText.Get("STR_REPAIR_KNIGHT_SOFT_THRESHOLD");
			m_title.text				= GameText.Get("STR_REPAIR_KNIGHT");
		}
		else
		{
			m_combatEffectiveness.text	= GameText.Get("STR_REPAIR_KNIGHT_GOOD");
			m_title.text				= GameText.Get("STR_REPAIR_KNIGHT");
		}
		m_integrityPercentage.color = integrityColor;
		// Integrity is a 0 to 1 fraction and the cast truncates, so 0.999 shows as 99 and only
		// exactly 1.0 shows as 100.
		m_integrityPercentage.text = string.Format(GameText.Get("STR_KNIGHT_INTEGRITY_X"), (int)(integrity * 100.0f));
		if (hardLimit)
		{
			// Below the hard limit the time shown is only the time to reach the minimum playable
			// level, not the time for a full repair.
			m_repairTime.text = GameText.GetHoursMinsSecs(psyData.GetStructuralIntegrityRepairTimeToMinimumPlayable());
		}
		else
		{
			m_repairTime.text = GameText.GetHoursMinsSecs(psyData.GetStructuralIntegrityRepairTime());
		}
		int repairCost = psyData.GetStructuralIntegrityRepairCost();
		m_repairCost.text = GameText.Get("STR_REPAIR") + " " + GameText.GetCurrencyString(ECurrencyType.Hard, repairCost);
		// Any value below 1.0 counts as needing repair, so even 0.999 shows the repair controls.
		if (integrity < 1.0f)
		{
			// Need repairing
			m_repairEnabled.SetActive(true);
			m_repairDisabled.SetActive(false);
		}
		else
		{
			// Fully repaired
			m_repairEnabled.SetActive(false);
			m_repairDisabled.SetActive(true);
		}
		// Checked every frame so the button follows changes in integrity or ad availability while
		// the dialog stays open.
		UpdateVideoAdButton();
	}

	public void RepairNow()
	{
		GameDataPlayer psyData = GameData.GetInstance().GetPlayerData();
		// The cost is read again here rather than taken from the label, and the repair itself
		// happens only in the PurchaseSuccessful callback.
		UIActions.GetInstance().SpendCurrency(GameText.Get("STR_REPAIR_KNIGHT"), false, ECurrencyType.Hard, psyData.GetStructuralIntegrityRepairCost(), PurchaseSuccessful, null);
	}

	public void PurchaseSuccessful()
	{
		GameDataPlayer psyData = GameData.GetInstance().GetPlayerData();
		// Read before InstantFixStructuralIntegrity so analytics gets the pre-repair state; for
		// example, 0.42 is logged as "42%".
		int integrityPercentage = (int)(psyData.GetStructuralIntegrity() * 100.0f);
		var transaction = AnalyticsHelper.CreatePurchaseTransaction("Structural Integrity", integrityPercentage.ToString() + "%", ECurrencyType.Hard, psyData.GetStructuralIntegrityRepairCost());
		Analytics.GetCastedInstance().RecordEvent_Transaction(transaction);
		psyData.InstantFixStructuralIntegrity();
	}
	
	public void DisplayAdvertDialog()
	{
		WatchAdForFreeRepair();
		// Closes this dialog while the ad plays; FinishedWatchingAd queues it again when the ad
		// ends.
		Close();
	}
	
	public void WatchAdForFreeRepair()
	{
		Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("StructuralIntegrity_FreeRepair", Analytics.GetCurrentMissionName());
		// Both delegates are registered before the advert is displayed so that neither callback is
		// missed.
		PTAdvertisingRewardedVideo.SetVideoAdvertFinishedDelegate(FinishedWatchingAd);
		PTAdvertisingRewardedVideo.SetVideoAdvertClosedDelegate(ClosedVideoAd);
		PTAdvertisingRewardedVideo.DisplayVideoAdvert();
	}
	
	void FinishedWatchingAd(bool isAllowReward)
	{
		if (isAllowReward)
		{
			GameData gameData = GameData.GetInstance();
			GameDataPlayer psyData = gameData.GetPlayerData();
			// RestoreIntegrityPercentage is a whole percentage, so 25 becomes a 0.25 fraction
			// here.
			psyData.InstantFixStructuralIntegrity(AdvertisingData.Get().RestoreIntegrityPercentage / 100.0f);
			gameData.GetAdvertisingData().FinishedWatchingIntegrityRepairAdvert();
			UIDialog_AdReward adRewardDialog = (UIDialog_AdReward)PTUIDialogManager.GetListedDialog("UIDialog_AdReward");
			PTUIDialogManager.QueueDialog(adRewardDialog, PTUIDialogManager.BackgroundMode.Blur);
			// The message is set after the reward dialog is queued, using the same percentage as
			// the repair.
			adRewardDialog.SetMessage(string.Format(GameText.Get("STR_WATCH_VIDEO_COMPLETION_REPAIR"), AdvertisingData.Get().RestoreIntegrityPercentage));
		}
		// Queued whether or not the reward was allowed, so the player comes back to this dialog in
		// both cases.
		PTUIDialogManager.QueueDialog(this, PTUIDialogManager.BackgroundMode.Blur);
		Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("StructuralIntegrity_FreeRepair", isAllowReward, Analytics.GetCurrentMissionName());
	}
	
	void CanceledWatchindAd()
	{
		PTUIDialogManager.QueueDialog(this, PTUIDialogManager.BackgroundMode.Blur);
	}
	
	void ClosedVideoAd()
	{
		// Records an unrewarded finish only if the stats tracker does not already show the video
		// as finished, so a completed ad is not also logged as a failed one on close.
		if (!Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished())
		{
			Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("StructuralIntegrity_FreeRepair", false, Analytics.GetCurrentMissionName());
		}
	}
	
	void UpdateVideoAdButton()
	{
		GameData gameData = GameData.GetInstance();
		GameDataPlayer psyData = gameData.GetPlayerData();
		float integrity = psyData.GetStructuralIntegrity();
		// All three must hold: integrity at or under the configured ceiling, an ad-based repair
		// still available, and a rewarded video ready to play.
		if (integrity <= CoreValues.Get().StrInt.MaxIntegrityToUseAdvertRepair &&
			gameData.GetAdvertisingData().IsAdBasedIntegrityRepairAvailable() && 
			PTAdvertisingRewardedVideo.IsVideoAdvertAvailable())
		{
			m_videoAdButton.SetActive(true);
			m_videoAdRepair.text = string.Format(GameText.Get("STR_WATCH_VIDEO_TO_REPAIR_SHORT"), AdvertisingData.Get().RestoreIntegrityPercentage);
		}
		else
		{
			m_videoAdButton.SetActive(false);
		}
	}
}
