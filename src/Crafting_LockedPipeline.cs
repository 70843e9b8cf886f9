/*
 * Shows a locked pipeline: its unlock price in hard currency and locked slot visuals. Unlocking
 * goes through the currency-spend flow, whose completion callback PurchaseSuccessful unlocks the
 * pipeline, refreshes the parent screen and records a purchase transaction. m_pipelineToUnlock
 * carries the chosen index from the request to that callback.
 */
using UnityEngine;

public class Crafting_LockedPipeline : MonoBehaviour
{
	[SerializeField]
	private PTTextMeshPro m_lockedPipelineButtonText;
	[SerializeField]
	private GameObject m_slotsParent;
	[SerializeField]
	private UIScreen_Crafting m_parentScreen;
	private int m_pipelineToUnlock;
	private CraftingSlot[] m_slots;

	private void Awake()
	{
		// Slots are collected once; slots added later are not refreshed.
		m_slots = m_slotsParent.GetComponentsInChildren<CraftingSlot>();
	}
	public void Refresh()
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int currentlySelectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
		// PUC is indexed by pipeline index, so the selected index must be valid and not negative.
		int unlockPrice = CoreValues.Get().PUC[currentlySelectedPipelineIndex];
		m_lockedPipelineButtonText.text = GameText.GetCurrencyString(ECurrencyType.Hard, unlockPrice);
		for (int i = 0; i < m_slots.Length; i++)
		{
			m_slots[i].Refresh(false, true);
		}
	}
	public void UnlockPipeline()
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int currentlySelectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
		UnlockPipeline(currentlySelectedPipelineIndex);
	}
	public void UnlockPipeline(int pipelineIndex)
	{
		ECurrencyType eCurrencyType = ECurrencyType.Hard;
		int num = CoreValues.Get().PUC[pipelineIndex];
		// Stored before spending because the completion callback takes no arguments.
		m_pipelineToUnlock = pipelineIndex;
		UIActions.GetInstance().SpendCurrency(GameText.Get("STR_ADVISOR_UNLOCK_PIPELINE"), false, eCurrencyType, num, new UIPurchaseHelper.PurchaseFlowCompletedFunc(PurchaseSuccessful));
	}
	public void PurchaseSuccessful()
	{
		GameData.GetInstance().GetCraftingData().UnlockPipeline(m_pipelineToUnlock);
		m_parentScreen.RefreshAll();
		int gamePrice = CoreValues.Get().PUC[m_pipelineToUnlock];
		// The analytics identifier includes the pipeline index, and the price is read from the
		// same PUC entry that was charged.
		string identifier = "Pipeline unlocked [" + m_pipelineToUnlock + "]";
		PTDeltaDNATransaction transaction = AnalyticsHelper.CreatePurchaseTransaction("Crafting", identifier, ECurrencyType.Hard, gamePrice);
		Analytics.GetCastedInstance().RecordEvent_Transaction(transaction);
	}
}
