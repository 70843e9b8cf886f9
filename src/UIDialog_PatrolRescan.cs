/*
 * Offers a patrol rescan either by paying currency or by watching a rewarded video. Open caches
 * the advertising data and shows the ad button only when a video is available, and Update then
 * switches that button each frame between ready and a countdown. Callers set the purchase and
 * video callbacks through the setters before the buttons are pressed. The ad path registers finish
 * and close delegates, shows the video and closes the dialog; a rewarded finish then runs the
 * callback, counts the free patrol, queues a reward dialog and records analytics.
 */
using UnityEngine;
using TMPro;


public class UIDialog_PatrolRescan : PTUIDialogBase
{
	public delegate void OnButtonPressed();
    public delegate void OnVideoAdWatched();

    [SerializeField] private PTTextMeshPro m_currencyLabel;
    [SerializeField] private UIAdButton m_videoAdButton;

    private OnButtonPressed m_onPurchasePressed = null;
    private OnVideoAdWatched m_onVideoAdWatched = null;

    GameDataAdvertising m_advertisingData;

	public override void Open()
	{
		base.Open();

		if (m_advertisingData == null)
		{
            m_advertisingData = GameData.GetInstance().GetAdvertisingData();
        }

		// An empty string fills the placeholder, so the ad button shows no price.
		m_videoAdButton.SetText(string.Format(GameText.Get("STR_RESCAN_NOW_BTN"), ""));

		// Runs Update once so the ad button state and timer are correct on the first frame the
		// dialog is shown.
		Update();

        //Detemine which buttons are available
        if (PTAdvertisingRewardedVideo.IsVideoAdvertAvailable(null))
        {
            m_videoAdButton.gameObject.SetActive(true);
		}
        else
        {
			m_videoAdButton.gameObject.SetActive(false);
		}
	}
	
	protected override void Update()
	{
		base.Update();

		if (m_advertisingData != null)
		{
			// When no free patrol is available, the button is shown inactive with the time left
			// until the next one.
			if(m_advertisingData.IsFreePatrolAvailable())
			{
				m_videoAdButton.SetAdActive(true);
			}
			else
			{
				m_videoAdButton.SetAdActive(false);

				System.TimeSpan ts = m_advertisingData.GetFreePatrolsLeftTime();
				m_videoAdButton.UpdateTimer(ts);
			}
		}
	}
	
	public void SetCurrency(ECurrencyType currencyType, int currency)
	{
		// Uses the same text key as the ad button, but with the formatted price filled in.
		m_currencyLabel.text = string.Format(GameText.Get("STR_RESCAN_NOW_BTN"), GameText.GetCurrencyString(currencyType, currency));
	}

	public void SetOnPurchasePressed(OnButtonPressed onPurchasePressed)
	{
		m_onPurchasePressed = onPurchasePressed;
	}

    public void SetOnVideoAdWatched( OnVideoAdWatched onVideoAdWatched)
    {
        m_onVideoAdWatched = onVideoAdWatched;
    }

	public void OnPurchasePressed()
	{
		// The dialog closes before the purchase callback runs.
		Close();

		m_onPurchasePressed();
	}

	#region Advertisement Show & Callbacks
	//Called when someone hit the "for free" button.
	public void DisplayAdvertDialog()
	{
        // This only starts the video; the result arrives later through FinishedWatchingAd, after
        // the dialog has already closed.
        WatchAdForFreePatrol();

        Close();
	}

	private void FinishedWatchingAd(bool isAllowReward)
	{
		// Send event that video complete
		if(isAllowReward)
		{
			// The caller's callback runs before the free-patrol counter is incremented and before
			// the reward dialog is queued.
			m_onVideoAdWatched();
			GameData.GetInstance().GetAdvertisingData().IncrementUsedFreePatrolsCounter();

			// Display reward dialog
			UIDialog_AdReward dlgAdReward = (UIDialog_AdReward)PTUIDialogManager.GetListedDialog("UIDialog_AdReward");
			PTUIDialogManager.QueueDialog(dlgAdReward, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
			dlgAdReward.SetMessage(string.Format(GameText.Get("STR_WATCH_VIDEO_COMPLETION_PATROL"), AdvertisingData.Get().RestoreIntegrityPercentage));
		}
		// Recorded on every finish, with isAllowReward showing whether the reward was granted.
		Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("CampaignMap_FreePatrolRescan", isAllowReward, string.Empty);
	}

	private void CanceledWatchindAd()
	{
		PTUIDialogManager.QueueDialog(this, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
	}

	private void ClosedVideoAd()
	{
		// If the video is closed before analytics has seen it finish, the event is recorded here
		// as unrewarded.
		if( Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished() == false )
		{
			Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("CampaignMap_FreePatrolRescan", false, string.Empty);
		}
	}
	
	private void WatchAdForFreePatrol()
	{
        Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("CampaignMap_FreePatrolRescan", string.Empty);
		PTAdvertisingRewardedVideo.SetVideoAdvertFinishedDelegate(FinishedWatchingAd);
        PTAdvertisingRewardedVideo.SetVideoAdvertClosedDelegate(ClosedVideoAd);
		
		// Display video
		PTAdvertisingRewardedVideo.DisplayVideoAdvert(null);
	}
	#endregion
}
