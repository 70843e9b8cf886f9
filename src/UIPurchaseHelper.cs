/*
 * Runs in-app purchase and restore flows and shows their dialogs and notifications, reached
 * through a static instance set in Awake. Callers push a PostPurchaseAction before StartPurchase,
 * which pops the top one as the current action. PurchaseEnded runs the action's completed part on
 * success, and DoEndOfPurchaseFlow later runs its acknowledge part. StartRestorePurchases begins a
 * restore, and Update then handles one restore event from PTIAPs per frame. The restore counts as
 * finished once it fails, or once it stops and all notifications have drained.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPurchaseHelper : MonoBehaviour  
{
	private const float c_restorePurchaseTimeout = 5f;

	[SerializeField]
	private PTUIDialogDefinition m_Purchasing;
	[SerializeField]
	private PTUIDialogDefinition m_CouldntStartPurchase;
	[SerializeField]
	private PTUIDialogDefinition m_CouldntConnectToStore;
	[SerializeField]
	private PTUIDialogDefinition m_NoInternet;

	[SerializeField]
	private PTUIDialogDefinition m_RestoreItemSuccess;
	[SerializeField]
	private PTUIDialogDefinition m_RestoreItemFail;
	[SerializeField]
	private PTUIDialogDefinition m_RestoreProcessFail;
	[SerializeField]
	private PTUIDialogDefinition m_Restoring;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so GetInstance returns null while no helper is alive.
	/// </summary>
	private static UIPurchaseHelper m_Singleton;
    private PostPurchaseAction m_currentPostPurchaseAction;

	/// <summary>
	/// Counts the items restored in the current restore, so that a completion with zero items shows
	/// a "nothing to restore" notice instead.
	/// </summary>
	private int m_restoredItems;
	/// <summary>
	/// Set when a restore starts successfully. It is cleared on a process failure, or once PTIAPs
	/// stops restoring and no notification is queued or showing.
	/// </summary>
	private bool m_bRestoreInProgress;

	/// <summary>
	/// Pending actions; the most recent push is the one the next StartPurchase takes.
	/// </summary>
	private Stack<PostPurchaseAction> m_postPurchaseActionStack = new Stack<PostPurchaseAction>();

	public static UIPurchaseHelper GetInstance()
	{
		return m_Singleton;
	}

    private void Awake()
    {
		m_Singleton = this;
    }

    private void OnDestroy()
    {
	    m_Singleton = null;
    }

	public void StartPurchase(PTIAPItem item)
	{
        print("Start purchase: pop current - " + m_postPurchaseActionStack.Count);
        
        // With an empty stack there is no current action, so a success runs no completed callback
        // and DoEndOfPurchaseFlow does nothing.
        if (m_postPurchaseActionStack.Count > 0)
            m_currentPostPurchaseAction = m_postPurchaseActionStack.Pop();
        else
        {
            print("Start purchase: Set to NULL");
            m_currentPostPurchaseAction = null;
        }
        
		if (item.InGamePurchase || PTIAPs.GetInstance().CanPurchase())
		{
			if (PTIAPs.GetInstance().PurchaseProduct(item, PurchaseEnded, PurchaseInProg))
			{
				PTUIDialogManager.QueueDialog(m_Purchasing, PTUIDialogManager.BackgroundMode.Blur);
				PTUIDialogManager.GetDefaultDialog().EnableButtonB(string.Empty);
			}
			else
			{
				PTUIDialogManager.QueueDialog(m_CouldntStartPurchase, PTUIDialogManager.BackgroundMode.Blur);
			}
        }
		else
		{
			PTUIDialogManager.QueueDialog(m_CouldntConnectToStore, PTUIDialogManager.BackgroundMode.Blur);
		}
	}

	/// <summary>
	/// Result callback given to PTIAPs.PurchaseProduct. On success, message is passed to GetItem to
	/// find the item whose title goes in the dialog.
	/// </summary>
	void PurchaseEnded(EPurchaseResult result, string message, string transactionId, string receipt, string receiptSignature)
	{
        PTUIDefaultDialog dialog = PTUIDialogManager.GetDefaultDialog();

        switch(result)
        {
            case EPurchaseResult.Cancelled:
                dialog.SetMessage("STRIAP_PURCHASE_CANCELLED", string.Empty);
                PurchaseUnsuccessful();
                break;
            case EPurchaseResult.Failed:
                dialog.SetMessage("STRIAP_PURCHASE_FAILED", message);
                PurchaseUnsuccessful();
                break;
            case EPurchaseResult.Succeeded:
                PTIAPItem item = PTIAPs.GetInstance().GetItem(message);
                dialog.SetMessage("STRIAP_PURCHASE_SUCCEEDED", item.GetProductTitle());
                
                PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.HardCurrencySpent);

                // Only the completed part runs here, before the save is requested; the acknowledge
                // part waits for DoEndOfPurchaseFlow.
                if (m_currentPostPurchaseAction != null)
                    m_currentPostPurchaseAction.ExecuteCompletedAction();

                GameData.GetInstance().RequestSaveGame();

                break;
        }

        // Every result, including any outside these three cases, ends with button B set to the OK
        // text.
        dialog.EnableButtonB("STR_OK");
    }

	void PurchaseInProg()
	{
	}

	/// <summary>
	/// On cancel or failure, store data is requested again and the current action is dropped, so
	/// DoEndOfPurchaseFlow then runs no acknowledge callback.
	/// </summary>
	void PurchaseUnsuccessful()
	{
        PTIAPs.GetInstance().RequestStoreData();
        m_currentPostPurchaseAction = null;
    }

	public void StartRestorePurchases()
	{
		if (!PTInternet.IsConnected())
		{
			PTUIDialogManager.QueueDialog(m_NoInternet, PTUIDialogManager.BackgroundMode.Blur);

			return;
		}

		if (PTIAPs.GetInstance().CanPurchase())
		{
			if (PTIAPs.GetInstance().RestoreCompletedTransactions())
			{
				// Button B on the restoring dialog stays disabled until Update sees a process
				// success or failure.
				m_Restoring.SetMessageStringID("STRIAP_CONTACTINGSTORE");
				m_Restoring.DisableButtonB(true);


				PTUIDialogManager.QueueDialog(m_Restoring, PTUIDialogManager.BackgroundMode.Blur);

				m_restoredItems = 0;

				m_bRestoreInProgress = true;
			}
			else
			{
				PTUIDialogManager.QueueDialog(m_CouldntConnectToStore, PTUIDialogManager.BackgroundMode.Blur);
			}
		}
		else
		{
			PTUIDialogManager.QueueDialog(m_CouldntConnectToStore, PTUIDialogManager.BackgroundMode.Blur);
		}
	}

	void Update()
	{
		if (!m_bRestoreInProgress)
			return;

		if (PTIAPs.GetInstance().IsRestoring())
		{
			PTIAPs.ERestoreEvent restoreEvent = PTIAPs.ERestoreEvent.None;
			PTIAPItem restoredItem = null;

			// At most one event is handled per frame; when none is pending, Update returns and
			// tries again on the next frame.
			if (!PTIAPs.GetInstance().GetNextRestoreEvent(out restoreEvent, out restoredItem))
			{
				return;
			}

			PTUIDefaultDialog restoringDialog = (PTUIDefaultDialog)m_Restoring.GetDialog();

			switch(restoreEvent)
			{
			case PTIAPs.ERestoreEvent.ItemFailure:
				PTUIDialogManager.QueueDialog(m_RestoreItemFail, PTUIDialogManager.BackgroundMode.Blur);
				break;
			case PTIAPs.ERestoreEvent.ItemSuccess:
				CreateRestoreNotification(restoredItem.GetProductTitle());
				++m_restoredItems;
				break;
			// A process failure ends the restore at once. A process success leaves
			// m_bRestoreInProgress set until the else branch below finds the notifications
			// drained.
			case PTIAPs.ERestoreEvent.ProcessFailure:
				m_Restoring.DisableButtonB(false);
				restoringDialog.UpdateButtons();
				PTUIDialogManager.QueueDialog(m_RestoreProcessFail, PTUIDialogManager.BackgroundMode.Blur);
				m_bRestoreInProgress = false;
				break;
			case PTIAPs.ERestoreEvent.ProcessSuccess:

				// Example: three ItemSuccess events leave the count at 3 and add no extra notice.
				// With zero, the "nothing to restore" text goes out through the same notification
				// that normally carries a product title.
				if(m_restoredItems == 0)
				{
					CreateRestoreNotification(GameText.Get("STRIAP_NOTHINGTORESTORE"));
				}

				m_Restoring.SetMessageStringID("STRIAP_CONTACTINGSTORECOMPLETED");
				restoringDialog.UpdateMessage();

				m_Restoring.DisableButtonB(false);
				restoringDialog.UpdateButtons();
				break;
			}
		}
		else
		{
			// Waits for every notification, not only restore ones, so IsRestorePurchasesInProgress
			// stays true until they have all been shown.
			if (PTUINotificationManager.GetQueuedNotificationCount() == 0 && !PTUINotificationManager.IsNotificationActive())
			{
				m_bRestoreInProgress = false;
			}
		}
	}

	public bool IsRestorePurchasesInProgress()
	{
		return m_bRestoreInProgress;
	}

	void CreateRestoreNotification(string productTitle)
	{
        // The listed notification must be a UINotificationSimple, or the explicit cast throws.
        UINotificationSimple notification = (UINotificationSimple)PTUINotificationManager.GetListedNotification("UISimpleNotification");

		UISimpleNotificationData notificationData = new UISimpleNotificationData(notification, GameText.Get("STRIAP_RESTORESUCCEEDEDMESSAGE"), productTitle);

		PTUINotificationManager.QueueEntry(notificationData);
	}

    public void PushPostPurchaseAction(PurchaseFlowCompletedFunc purchaseFlowCompletedFunc, PurchaseFlowAcknowledgedFunc purchaseFlowAcknowledgedFunc)
    {
        PushPostPurchaseAction(new PostPurchaseAction(purchaseFlowCompletedFunc, purchaseFlowAcknowledgedFunc));
    }

    public delegate void PurchaseFlowCompletedFunc();
    public delegate void PurchaseFlowAcknowledgedFunc();

    /// <summary>
    /// Pairs a completed callback with an acknowledge callback; either may be null, and a null one
    /// is skipped.
    /// </summary>
    public class PostPurchaseAction
    {
        private PurchaseFlowCompletedFunc m_purchaseFlowCompletedAction;
        private PurchaseFlowAcknowledgedFunc m_purchaseFlowAcknowlegedAction;

        public PostPurchaseAction(PurchaseFlowCompletedFunc comp, PurchaseFlowAcknowledgedFunc ack)
        {
            m_purchaseFlowCompletedAction = comp;
            m_purchaseFlowAcknowlegedAction = ack;
        }

        public void ExecuteCompletedAction()
        {
            if (m_purchaseFlowCompletedAction != null)
                m_purchaseFlowCompletedAction();
        }

        public void ExecuteAcknowledgeAction()
        {
            if (m_purchaseFlowAcknowlegedAction != null)
                m_purchaseFlowAcknowlegedAction();
        }

        public void Execute()
        {
            ExecuteCompletedAction();
            ExecuteAcknowledgeAction();
        }
    }

    public void PushPostPurchaseAction(PostPurchaseAction postPurchaseAction)
    {
        m_postPurchaseActionStack.Push(postPurchaseAction);
        print("PPA Stack at: " + m_postPurchaseActionStack.Count);
    }

    /// <summary>
    /// Discards the top action without running it; an empty stack is left as it is.
    /// </summary>
    public void PopPostPurchaseAction()
    {
        print("PPA Stack at: " + m_postPurchaseActionStack.Count);
        if(m_postPurchaseActionStack.Count > 0)
            m_postPurchaseActionStack.Pop();
    }

    public void ClearPostPurchaseActionStack()
    {
        m_postPurchaseActionStack.Clear();
    }

    /// <summary>
    /// The current action is cleared before its callback is invoked, so the acknowledge callback
    /// runs at most once per purchase, even if it calls DoEndOfPurchaseFlow again.
    /// </summary>
    public void DoEndOfPurchaseFlow()
    {
        if (m_currentPostPurchaseAction != null)
        {
            var tmp = m_currentPostPurchaseAction;
            m_currentPostPurchaseAction = null;
            tmp.ExecuteAcknowledgeAction();
        }
    }
}
