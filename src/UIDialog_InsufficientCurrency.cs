/*
 * When a purchase costs more currency than the player holds, offers up to two in-app purchase
 * packs in shop panels, or a warning when no pack is large enough or the device is offline.
 * PopulatePanels must run before Open: it builds the post-purchase action that Open pushes onto
 * the UIPurchaseHelper stack. CloseWithoutMakingPurchase either re-queues the earlier dialog and
 * clears that whole stack, or pops one entry. Close drops both stored references.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * This dialog, when brought up, will display potential IAP offers to help the player buy whatever they are trying to purchase.
 */
class UIDialog_InsufficientCurrency : PTUIDialogBase
{
    [SerializeField] private UIShopPanel m_panel01;
    [SerializeField] private UIShopPanel m_panel02;
    [SerializeField] private PTTextMeshPro m_warningText;
    [SerializeField] private GameObject m_shopButton;
    PTUIDialogBase m_previousDialog = null;
    UIPurchaseHelper.PostPurchaseAction m_postPurchaseAction = null;
    /// <summary>
    /// When offline, or when the pack list is null or empty, it takes the OnItemsUnavailable path.
    /// Only the online path stores a post-purchase action and a previous dialog.
    /// </summary>
    public void PopulatePanels( ECurrencyType type, int costOfPurchase, UIPurchaseHelper.PurchaseFlowCompletedFunc purchaseFlowCompletedFunc, UIPurchaseHelper.PurchaseFlowAcknowledgedFunc purchaseFlowAcknowledgedFunc = null, PTUIDialogBase previousDialog = null )
    {
        if(PTInternet.IsConnected())
        {
            m_postPurchaseAction = new UIPurchaseHelper.PostPurchaseAction ( purchaseFlowCompletedFunc, purchaseFlowAcknowledgedFunc);
            m_previousDialog = previousDialog;
            FB_IAPItem.IAPType iapType = FB_IAPItem.IAPType.SoftCurrency;
            if ( type == ECurrencyType.Hard )
                iapType = FB_IAPItem.IAPType.HardCurrency;
            
            // The amount still missing; for example, a cost of 500 while holding 320 gives 180.
            int needToBuy = costOfPurchase - GameData.GetInstance().GetPlayerData().GetCurrency(type);
            List<FB_IAPItem> iapList = GameData.GetInstance().IAPCollection.GetCurrentAvailableIAPList(iapType);

            if(iapList != null && iapList.Count > 0)
            {
                FB_IAPItem item1 = null;
                FB_IAPItem item2 = null;
                int i = 0;
                //try to find an offer for at least the amount the player needs to buy
                for ( i = 0; i < iapList.Count; ++i )
                {
                    int amount = 0;
                    if ( type == ECurrencyType.Soft )
                        amount = iapList[i].SoftCurrency;
                    else
                        amount = iapList[i].HardCurrency;
                    // Takes the first pack in list order that covers the shortfall. With amounts
                    // 100, 200, 550 and 1200 and a need of 180, it picks 200 at index 1.
                    if ( amount >= needToBuy )
                    {
                        item1 = iapList[i];
                        break;
                    }
                }

                // If no pack is large enough, it shows a warning and the shop button and hides
                // both panels. Unlike the offline path, m_postPurchaseAction stays set here.
                if ( item1 == null )
                {
                    m_warningText.text = GameText.Get("STRDLG_PURCHASE_WARNING");
                    m_warningText.gameObject.SetActive(true);
                    m_shopButton.SetActive(true);
                    m_panel01.gameObject.SetActive(false);
                    m_panel02.gameObject.SetActive(false);
                }
                else
                {
                    //see if we can generate a second pack
                    int index = i + 2;
                    // The second pack is taken two entries after the first, or one entry after
                    // when that runs past the end. In a four-item list, a first pack at index 1
                    // gives 3, at index 2 gives 4 and then 3, and at index 3 gives 5 and then 4,
                    // so there is no second pack.
                    if ( index >= iapList.Count )
                    {
                        --index;
                    }
                    if ( index < iapList.Count )
                    {
                        item2 = iapList[index];
                    }

                    m_warningText.gameObject.SetActive(false);
                    m_shopButton.SetActive(false);
                    m_panel01.gameObject.SetActive(true);
                    UIShopPanel p = m_panel01.GetComponent<UIShopPanel>();
                    p.SetUp(item1);
                    if ( item2 == null )
                    {
                        m_panel02.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_panel02.gameObject.SetActive(true);
                        p = m_panel02.GetComponent<UIShopPanel>();
                        p.SetUp(item2);
                    }
                }
            }
            else
            {
                OnItemsUnavailable();
            }
        }
        else
        {
            OnItemsUnavailable();
        }
    }

    private void OnItemsUnavailable()
    {
        m_warningText.text = GameText.Get("STRDLG_INSUFFICIENT_CURRENCY_OFFLINE");
        m_warningText.gameObject.SetActive(true);
        m_shopButton.SetActive(false);
        m_panel01.gameObject.SetActive(false);
        m_panel02.gameObject.SetActive(false);
        // Clearing the action means the next Open pushes nothing onto the purchase stack.
        m_postPurchaseAction = null;
    }

    /**
     * If the user decides not to make a purchase, let's go back into whatever dialog was preceding this dialog.
     * If null, just close this dialog and pop back into the queued purchase actions.
     */
    public void CloseWithoutMakingPurchase()
    {
        // With a previous dialog, it is queued again with a blurred background and the whole
        // post-purchase stack is cleared. Otherwise only one entry is popped.
        if(m_previousDialog != null)
        {
            PTUIDialogManager.QueueDialog( m_previousDialog, PTUIDialogManager.BackgroundMode.Blur, 0f );
            m_previousDialog = null;
            UIPurchaseHelper.GetInstance().ClearPostPurchaseActionStack();
        }
        else
        {
            UIPurchaseHelper.GetInstance().PopPostPurchaseAction();
        }
        Close();
    }

    public override void Close()
    {
        // After closing, a new Open pushes nothing unless PopulatePanels runs again first.
        m_postPurchaseAction = null;
        m_previousDialog = null;
        base.Close();
    }

    public override void Open()
    {
        // Null when offline or when no packs were available, so nothing is pushed in those cases.
        if(m_postPurchaseAction != null)
        {
            UIPurchaseHelper.GetInstance().PushPostPurchaseAction(m_postPurchaseAction);
        }
        base.Open();
    }
};
