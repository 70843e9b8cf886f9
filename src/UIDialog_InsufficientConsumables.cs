/*
 * Dialog shown when the player lacks a consumable. PopulatePanels scans the current boost purchase
 * list, picks the first two packs holding that consumable, cheaper first, plus a boost deal panel
 * shown only when online, and sets an info line from the first pack's contents. Purchase pushes
 * the caller's post-purchase callbacks onto the purchase helper, then either sends an
 * in-game-currency pack through a spend-currency prompt that ends in PurchaseAcknowledged, or buys
 * through the shop at once. Open clears the helper's post-purchase stack before showing the
 * dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class UIDialog_InsufficientConsumables : PTUIDialogBase
{
	[SerializeField] private UIShopPanel m_panel01;
	[SerializeField] private UIShopPanel m_panel02;
	[SerializeField] private UIShopPanel m_panel03;
	[SerializeField] protected PTTextMeshPro m_InfoLabel;

	private FB_IAPItem m_selectedItem;

	private UIPurchaseHelper.PurchaseFlowCompletedFunc m_purchaseCompletedAction;
	private UIPurchaseHelper.PurchaseFlowAcknowledgedFunc m_purchaseAcknowledgedFunction;

	public void PopulatePanels( EConsumable type, UIPurchaseHelper.PurchaseFlowCompletedFunc purchaseCompletedAction, UIPurchaseHelper.PurchaseFlowAcknowledgedFunc purchaseAcknowledgedFunction )
	{
		m_purchaseCompletedAction = purchaseCompletedAction;
		m_purchaseAcknowledgedFunction = purchaseAcknowledgedFunction;

		// find consumables of this type
		List<FB_IAPItem> currentIAPList = GameData.GetInstance().IAPCollection.GetCurrentIAPList( FB_IAPItem.IAPType.Boost );

		FB_IAPItem first = null;
		FB_IAPItem second = null;
		FB_IAPItem boostDeal = null;

		// Each BoostDeal entry overwrites the last, so the final one in the list is used; packs
		// beyond the first two holding this consumable are ignored.
		for( int i=0; i < currentIAPList.Count; i++ )
		{
			if( currentIAPList[i].Type == FB_IAPItem.IAPType.BoostDeal )
			{
				boostDeal = currentIAPList[i];
			}
			else if( currentIAPList[i].GetConsumableCount(type) > 0 )
			{
				if( first == null )
				{
					first = currentIAPList[i];
				}
				else if( second == null )
				{
					second = currentIAPList[i];
				}
			}
		}

		// order the first and second with this type, the smaller one first

		if( first.GetConsumableCount(type) > second.GetConsumableCount(type) )
		{
			// Swap so panel 1 gets the pack with fewer of this consumable, e.g. counts 10 and 3
			// end up 3 then 10.
			FB_IAPItem temp = first;
			first = second;
			second = temp;
		}
		// Offline, the deal panel is hidden and never set up.
		if( PTInternet.IsConnected() )
		{
			m_panel03.SetUp( boostDeal );
			m_panel03.gameObject.SetActive( true );
		}
		else
		{
			m_panel03.gameObject.SetActive( false );
		}

		m_panel01.SetUp( first );
		m_panel02.SetUp( second );

		// The label follows the first positive boost field of the smaller pack, in this order; if
		// none is positive the label keeps its previous text.
		if( first.BoostCurrency > 0 )
			m_InfoLabel.text = GameText.Get("STR_CONSUMABLE_DESC_BOOSTCURRENCY");
		else if( first.BoostKnight > 0 )
			m_InfoLabel.text = GameText.Get("STR_CONSUMABLE_DESC_BOOSTKNIGHT");
		else if( first.BoostLoot > 0 )
			m_InfoLabel.text = GameText.Get("STR_CONSUMABLE_DESC_BOOSTLOOT");
		else if( first.BoostXP > 0 )
			m_InfoLabel.text = GameText.Get("STR_CONSUMABLE_DESC_BOOSTXP");
		else if( first.Revives > 0 )
			m_InfoLabel.text = GameText.Get("STR_CONSUMABLE_DESC_REVIVE");
	}

	public void Purchase( UIShopPanel pack )
	{
		// Callbacks are pushed before either purchase path starts.
		UIPurchaseHelper.GetInstance().PushPostPurchaseAction( m_purchaseCompletedAction, m_purchaseAcknowledgedFunction );
		m_selectedItem = pack.GetIAPItem();
		// Both paths end in PurchaseConsumables: in-game packs after the currency prompt
		// acknowledges through PurchaseAcknowledged, other packs straight away.
		if( m_selectedItem.InGamePurchase )
		{
			string desc = GameText.Get(m_selectedItem.PackName);
			UIActions.GetInstance().SpendCurrency(
				desc, // this is included in Prompt.
				false, // should we change screens on close
				m_selectedItem.InGameCurrencyCostType, // currency type
				m_selectedItem.InGameCurrencyCost, // amount of currency
				null, // purchaseCompletedAction
				PurchaseAcknowledged, // purchaseAcknowledgedFunc
				true, // addToHistory
				false, // init from cmp
				false, // ShowKnightsLabel
				false, // ShowMedalsLabel
				false ); // Close Dialog
		}
		else
		{
			PurchaseConsumables();
		}
	}

	private void PurchaseConsumables()
	{
		UIActions.GetInstance().ShopPurchase( m_selectedItem );
	}

	public void PurchaseAcknowledged()
	{
		PurchaseConsumables();
	}

	public override void Open()
	{
		// Cleared before base.Open, so only callbacks that Purchase pushes after opening remain on
		// the stack.
		UIPurchaseHelper.GetInstance().ClearPostPurchaseActionStack();

		base.Open();
	}

	public void CloseWithoutMakingPurchase()
	{
		Close();
	}
}
