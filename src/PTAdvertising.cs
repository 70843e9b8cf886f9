/*
 * Wraps the Supersonic SDK's interstitial, offer wall and rewarded video formats, each in its own
 * static class, plus a facade that starts all three. An init call starts the agent, requests that
 * format's init and subscribes the class's static handlers to SupersonicEvents. The SDK later
 * calls those handlers, which set the class's init and availability flags, mute and restore game
 * audio around offer walls and videos, report video progress to PTAnalytics and forward results to
 * callbacks the game registered. Those callbacks are read only when an event arrives, so a result
 * is lost if no callback is set at that moment.
 */
using UnityEngine;
using System.Collections.Generic;

public static class PTAdvertisingInterstitial
{
	/// <summary>
	/// Set true only by SupersonicISInitSuccess and false by SupersonicISInitFail; it gates
	/// InitInterstitials and is what IsInterstitialsInitialised reports.
	/// </summary>
	static bool s_isInterstitialsInitialised = false;
	/// <summary>
	/// No code in the class assigns this, so the Supersonic branches in the display and
	/// availability methods are always taken.
	/// </summary>
	static string s_strInterstitialAdProvider = "supersonic";

	public static void InitInterstitials(string adProvider, string appKey, string userID)
	{
		// The flag is set only by the init-success callback, so calls made before that callback
		// arrives start the SDK and request the init again.
		if(s_isInterstitialsInitialised == false)
		{
			// The offer wall and rewarded video inits make the same start call, so on a first
			// PTAdvertising.Init, with all three flags false, the agent is started three times.
			Supersonic.Agent.start ();

			InitSuperSonicInterstitialAd( adProvider, appKey, userID);  
		}
	}

	public static bool IsInterstitialsInitialised()
	{
		return s_isInterstitialsInitialised;
	}

	/// <summary>
	/// Shows without checking readiness, which IsInterstitialAdvertAvailable reports separately;
	/// the outcome arrives later through SupersonicISShowSuccess or SupersonicISShowFail.
	/// </summary>
	public static void DisplayInterstitialAdvert()
	{


		if (s_strInterstitialAdProvider == "supersonic")
		{
			Supersonic.Agent.showInterstitial();
			MonoBehaviour.print("Supersonic: Show Interstitial");
		}

	}

	/// <summary>
	/// Unlike the rewarded video check, this asks the SDK on every call instead of reading a cached
	/// flag, and logs the answer each time.
	/// </summary>
	public static bool IsInterstitialAdvertAvailable()
	{
		bool bIsAvailable = false;
	


		if (s_strInterstitialAdProvider == "supersonic")
		{
			bIsAvailable = Supersonic.Agent.isInterstitialReady();
			MonoBehaviour.print("Supersonic: Is Interstitial Available - " + bIsAvailable);
		}

		return bIsAvailable;
	}

	//SuperSonic SDK
	static void InitSuperSonicInterstitialAd( string adProvider, string appKey, string userID)
	{
		Supersonic.Agent.initInterstitial(appKey, userID);
		// Each handler is removed before it is added, and removing one that is not subscribed does
		// nothing. Repeated init calls, which happen until init succeeds, therefore leave one
		// subscription per event, and each callback runs once.
		SupersonicEvents.onInterstitialInitSuccessEvent -= SupersonicISInitSuccess;
		SupersonicEvents.onInterstitialInitFailedEvent -= SupersonicISInitFail;
		SupersonicEvents.onInterstitialReadyEvent -= SupersonicISReady;
		SupersonicEvents.onInterstitialLoadFailedEvent -= SupersonicISLoadFailedEvent;
		SupersonicEvents.onInterstitialOpenEvent -= SupersonicISDidOpenEvent;
		SupersonicEvents.onInterstitialShowSuccessEvent -= SupersonicISShowSuccess;
		SupersonicEvents.onInterstitialShowFailedEvent -= SupersonicISShowFail;
		SupersonicEvents.onInterstitialClickEvent -= SupersonicISAdClicked;
		SupersonicEvents.onInterstitialCloseEvent -= SupersonicISDidClose;
		SupersonicEvents.onInterstitialInitSuccessEvent += SupersonicISInitSuccess;
		SupersonicEvents.onInterstitialInitFailedEvent += SupersonicISInitFail;
		SupersonicEvents.onInterstitialReadyEvent += SupersonicISReady;
		SupersonicEvents.onInterstitialLoadFailedEvent += SupersonicISLoadFailedEvent;
		SupersonicEvents.onInterstitialOpenEvent += SupersonicISDidOpenEvent;
		SupersonicEvents.onInterstitialShowSuccessEvent += SupersonicISShowSuccess;
		SupersonicEvents.onInterstitialShowFailedEvent += SupersonicISShowFail;
		SupersonicEvents.onInterstitialClickEvent += SupersonicISAdClicked;
		SupersonicEvents.onInterstitialCloseEvent += SupersonicISDidClose;
		// adProvider appears only in this log line; the SDK calls take just the app key and user
		// ID.
		MonoBehaviour.print ("Supersonic: Initialising Interstitial Advert with Ad Provider " + adProvider + " AppKey: " + appKey );
	}

	
	//internal inits
	static void SupersonicISInitSuccess()
	{
		MonoBehaviour.print ("Supersonic: Interstitial successfully initialised");
		// This is the only place the flag becomes true, and that stops later InitInterstitials
		// calls from starting the agent again.
		s_isInterstitialsInitialised = true;
	}

	static void SupersonicISInitFail(SupersonicError error)
	{
		MonoBehaviour.print ("Supersonic: Interstitial failed to initialise: " + error.getDescription());
		// Clearing the flag lets the next InitInterstitials call repeat the whole start and init
		// sequence.
		s_isInterstitialsInitialised = false;
	}

	/// <summary>
	/// This handler and the ones after it only log; interstitial show, load, click, open and close
	/// events change no state or audio here, unlike the offer wall and video handlers.
	/// </summary>
	static void SupersonicISShowSuccess()
	{
		MonoBehaviour.print ("Supersonic: Interstitial succeded to show advert");
	}

	static void SupersonicISShowFail(SupersonicError error)
	{
		MonoBehaviour.print ("Supersonic: Interstitial failed to show advert: " + error.getDescription());
	}

	static void SupersonicISReady()
	{
		MonoBehaviour.print ("Supersonic:  Interstitial is ready");
	}

	static void SupersonicISLoadFailedEvent(SupersonicError error)
	{
		MonoBehaviour.print ("Supersonic:  Interstitial failed to load: " + error.getDescription());
	}

	static void SupersonicISAdClicked()
	{
		MonoBehaviour.print ("Supersonic: Interstitial advert was clicked");
	}

	static void SupersonicISDidOpenEvent()
	{
		MonoBehaviour.print ("Supersonic:  Interstitial opened advert");
	}

	static void SupersonicISDidClose()
	{
		MonoBehaviour.print ("Supersonic: Interstitial closed advert");
	}

}


public static class PTAdvertisingOfferwall
{

	public delegate void OfferwallResultDelegate(int rewardCount);

	public delegate void OfferwallClosedDelegate();
	
	/// <summary>
	/// These stay in place until SetProviderDelegates replaces them. Unlike the rewarded video
	/// callbacks they are not cleared after firing, so every credited or closed event reaches the
	/// same callbacks.
	/// </summary>
	static OfferwallResultDelegate	s_offerwallResultDelegate = null;
	static OfferwallClosedDelegate	s_offerwallClosedDelegate = null;
	
	static bool s_isOfferwallInitialised = false;
	static string s_strOfferwallAdProvider = "supersonic";

	
	public static void InitOfferwall(string adProvider, string appKey, string userID)
	{

		// As with interstitials, the flag turns true only in the success callback, so repeated
		// calls before then request the init again.
		if(s_isOfferwallInitialised == false)
		{
			Supersonic.Agent.start ();
			InitSuperSonicOfferwall( adProvider, appKey, userID);
		}
	}
		
	public static bool IsOfferwallInitialised()
	{
		return s_isOfferwallInitialised;
	}

	public static void DisplayOfferwall()
	{
		if (s_strOfferwallAdProvider == "supersonic")
		{
			Supersonic.Agent.showOfferwall();
			MonoBehaviour.print("Supersonic: Show Offerwall");
		}
	
	}

	/// <summary>
	/// Returns nothing itself; any outcome comes back later through the subscribed SDK events, and
	/// a failure is logged by SupersonicGetOfferwallCreditsFailEvent.
	/// </summary>
	public static void GetOfferwallCredits()
	{
		Supersonic.Agent.getOfferwallCredits();	
	}
	
	/// <summary>
	/// The answer depends only on the provider name, not on the init flag or on any SDK state.
	/// </summary>
	public static bool IsOfferwallAvailable()
	{
		bool bIsAvailable = false;
		
		if (s_strOfferwallAdProvider == "supersonic")
		{
			bIsAvailable = true; // Supersonic does not supply a test function here
			MonoBehaviour.print("Supersonic: Is Offerwall Available - " + bIsAvailable);
		}

	
		return bIsAvailable;
	}
	
	/// <summary>
	/// Replaces both callbacks at once. Passing null for either one silences that event, because
	/// the handlers test for null before invoking.
	/// </summary>
	public static void SetProviderDelegates(OfferwallResultDelegate resultCallback, OfferwallClosedDelegate closedCallback)
	{
		s_offerwallResultDelegate = resultCallback; 
		s_offerwallClosedDelegate = closedCallback;
	}
	
	
	
	//SuperSonic SDK
	static void InitSuperSonicOfferwall( string adProvider, string appKey, string userID)
	{
		// This is set before initOfferwall, so the configuration is already in place when the
		// offer wall init is requested.
		SupersonicConfig.Instance.setClientSideCallbacks(true);
		Supersonic.Agent.initOfferwall(appKey, userID);
		// The same remove-then-add pattern as the interstitials, which keeps one subscription per
		// event when the init is retried.
		SupersonicEvents.onOfferwallInitSuccessEvent -= SupersonicOfferwallInitSuccessEvent;
		SupersonicEvents.onOfferwallInitFailEvent -= SupersonicOfferwallInitFailEvent;
		SupersonicEvents.onOfferwallOpenedEvent -= SupersonicOfferwallOpenedEvent;
		SupersonicEvents.onOfferwallAdCreditedEvent -= SupersonicOfferwallAdCreditedEvent;
		SupersonicEvents.onOfferwallClosedEvent -= SupersonicOfferwallClosedEvent;
		SupersonicEvents.onOfferwallShowFailEvent -= SupersonicOfferwallShowFailEvent;
		SupersonicEvents.onGetOfferwallCreditsFailEvent -= SupersonicGetOfferwallCreditsFailEvent;
		SupersonicEvents.onOfferwallInitSuccessEvent += SupersonicOfferwallInitSuccessEvent;
		SupersonicEvents.onOfferwallInitFailEvent += SupersonicOfferwallInitFailEvent;
		SupersonicEvents.onOfferwallOpenedEvent += SupersonicOfferwallOpenedEvent;
		SupersonicEvents.onOfferwallAdCreditedEvent += SupersonicOfferwallAdCreditedEvent;
		SupersonicEvents.onOfferwallClosedEvent += SupersonicOfferwallClosedEvent;
		SupersonicEvents.onOfferwallShowFailEvent += SupersonicOfferwallShowFailEvent;
		SupersonicEvents.onGetOfferwallCreditsFailEvent += SupersonicGetOfferwallCreditsFailEvent;

		MonoBehaviour.print ("Supersonic: Initialising Offerwall with Ad Provider " + adProvider + " AppKey: " + appKey );
	}

	
	
	//offerwall functions.
	static void SupersonicOfferwallInitSuccessEvent()
	{
		MonoBehaviour.print ("Supersonic: Offerwall successfully initialised");
		// The only assignment of true; once it is set, later InitOfferwall calls skip the start
		// and init.
		s_isOfferwallInitialised = true;
	}
	
	static void SupersonicOfferwallInitFailEvent(SupersonicError error)
	{
		MonoBehaviour.print ("Supersonic: Offerwall failed to initialise: " + error.getDescription());
		s_isOfferwallInitialised = false;
	}
	
	
	/// <summary>
	/// Pairs with SupersonicOfferwallClosedEvent, which is the only handler that turns effects and
	/// music back on.
	/// </summary>
	static void SupersonicOfferwallOpenedEvent()
	{
		PTAudio.SetMasterVolume(0);// mute sounds I lowered the whole game s instaed of muting, reverts backin onclosed
		PTAudio.MuteSoundEffects (true);
		PTMusic.SetMasterVolume(0); // Mute all game music
		MonoBehaviour.print ("Supersonic: Offerwall successfully opened");
	}
	
	static void SupersonicOfferwallClosedEvent()
	{
		MonoBehaviour.print ("Supersonic: Offerwall closed");

		// Volumes come from the saved settings, not from values captured when the wall opened, so
		// any runtime volume that differed from the stored preferences is replaced by them.
		GameDataSettings prefsSettings = GameData.GetInstance().GetSettings();
		PTAudio.SetMasterVolume (prefsSettings.SfxVolume);
		PTAudio.MuteSoundEffects (false);
		PTMusic.SetMasterVolume (prefsSettings.MusicVolume);

		// The closed callback runs after audio is restored, so any game code it triggers already
		// has sound.
		if (s_offerwallClosedDelegate != null)
		{
			s_offerwallClosedDelegate();
		}
	}
	
	
	static void SupersonicOfferwallShowFailEvent(SupersonicError error)
	{
		MonoBehaviour.print ("Supersonic: Offerwall failed to show: " + error.getDescription());
	}
	
	static void SupersonicOfferwallAdCreditedEvent(Dictionary<string, object> dict)
	{
		// The dictionary is indexed for both credits and totalCredits, and indexing throws
		// KeyNotFoundException if either key is absent. The credits value is then cast to string
		// and parsed, so a string "25" reaches the callback as 25. A non-string value throws
		// InvalidCastException and non-numeric text throws FormatException, both before the
		// callback runs.
		MonoBehaviour.print("I got OfferwallAdCreditedEvent, current credits = " + dict["credits"] + "totalCredits = " + dict["totalCredits"]);
		// retrieve the current credits
		int currentCredits = int.Parse((string) dict["credits"]);
		// The parsed amount is dropped if no result callback is registered when the event arrives;
		// totalCredits is only logged.
		if (s_offerwallResultDelegate != null)
		{ 
			s_offerwallResultDelegate(currentCredits);
		}		
	}
	
	static void SupersonicGetOfferwallCreditsFailEvent(SupersonicError error)
	{	
		MonoBehaviour.print ("Supersonic: Offerwall get credits failed: " + error.getDescription());
	}

}

public static class PTAdvertisingRewardedVideo
{

	/// <summary>
	/// The rewarded handler, the only place that invokes this delegate, always passes true.
	/// </summary>
	public delegate void VideoAdResultDelegate(bool bAllowReward);
		
	public delegate void	VideoAdClosedDelegate();
	
	/// <summary>
	/// Cached from the availability-changed event and read by IsVideoAdvertAvailable instead of
	/// querying the SDK. It stays false until the first such event arrives.
	/// </summary>
	static bool s_supersonicVideoAdAvailable = false;

	static VideoAdResultDelegate	s_videoAdResultDelegate = null;
	static VideoAdClosedDelegate	s_videoAdClosedDelegate = null;
	
	/// <summary>
	/// Reset to false by each DisplayVideoAdvert and set true by the rewarded handler just before
	/// it is passed to the result callback.
	/// </summary>
	static bool s_bVideoAdRewardEarned = false;
	
	static bool s_isVideoAdInitialised = false;
	static string s_strVideoAdProvider = "supersonic";
	
	
	public static void InitRewardedVideos(string adProvider, string appKey, string userID)
	{

		// The flag is set only in the init-success callback, so calls before it arrives request
		// the init again.
		if(!s_isVideoAdInitialised)
		{
			Supersonic.Agent.start ();
			
			InitSuperSonicVideoAd( adProvider, appKey, userID);
		}
	
	}
	
	public static bool IsRewardedVideoInitialised()
	{
		return s_isVideoAdInitialised;
	} 
	
	public static void DisplayVideoAdvert(string strLocation = null)
	{
		s_bVideoAdRewardEarned = false;
		
		
		if (s_strVideoAdProvider == "supersonic")
		{
			// Null and empty locations are treated alike: both use the SDK overload that takes no
			// placement.
			if (!string.IsNullOrEmpty(strLocation))
			{
				Supersonic.Agent.showRewardedVideo(strLocation);
			}
			else
			{
				Supersonic.Agent.showRewardedVideo();
			}
			
			
			MonoBehaviour.print("Supersonic: Show Rewarded video");
		}
		
	}
	
	public static bool IsVideoAdvertAvailable(string strLocation = null)
	{
		bool bIsAvailable = false;

		if (s_strVideoAdProvider == "supersonic")
		{
			// The cached flag is returned for any strLocation, so the answer is the same for every
			// placement.
			bIsAvailable = s_supersonicVideoAdAvailable;
			
			MonoBehaviour.print("Supersonic: Is Video Advert Available - " + bIsAvailable);
		}
		
		
		
		return bIsAvailable;
	}
	
	/// <summary>
	/// The rewarded handler clears this after invoking it, so one registration produces at most one
	/// result.
	/// </summary>
	public static void SetVideoAdvertFinishedDelegate(VideoAdResultDelegate	callback)
	{
		s_videoAdResultDelegate = callback;
	}
	
	/// <summary>
	/// The closed handler invokes this once and then clears both callbacks, so the pair has to be
	/// registered again for each video.
	/// </summary>
	public static void SetVideoAdvertClosedDelegate(VideoAdClosedDelegate	callback)
	{
		s_videoAdClosedDelegate = callback;
	}
	
	public static void ClearVideoAdvertFinishedDelegate()
	{
		s_videoAdResultDelegate = null;
	}
	
	public static void ClearVideoAdvertClosedDelegate()
	{
		s_videoAdClosedDelegate = null;
	}

	//SuperSonic SDK
	static void InitSuperSonicVideoAd( string adProvider, string appKey, string userID)
	{
		Supersonic.Agent.initRewardedVideo(appKey, userID);  
		// The same remove-then-add pattern, here covering init, open, reward, close, availability,
		// start and end events.
		SupersonicEvents.onRewardedVideoInitSuccessEvent -= SupersonicRewardedVideoInitSuccessEvent;
		SupersonicEvents.onRewardedVideoInitFailEvent -= SupersonicRewardedVideoInitFailEvent;
		SupersonicEvents.onRewardedVideoAdOpenedEvent -= SupersonicRewardedVideoAdOpenedEvent;
		SupersonicEvents.onRewardedVideoAdRewardedEvent -= SupersonicRewardedVideoAdRewardedEvent;
		SupersonicEvents.onRewardedVideoAdClosedEvent -= SupersonicRewardedVideoAdClosedEvent;
		SupersonicEvents.onVideoAvailabilityChangedEvent -= SupersonicVideoAvailabilityChangedEvent;
		SupersonicEvents.onVideoStartEvent -= SupersonicVideoStartEvent;
		SupersonicEvents.onVideoEndEvent -= SupersonicVideoEndEvent;
		SupersonicEvents.onRewardedVideoInitSuccessEvent += SupersonicRewardedVideoInitSuccessEvent;
		SupersonicEvents.onRewardedVideoInitFailEvent += SupersonicRewardedVideoInitFailEvent;
		SupersonicEvents.onRewardedVideoAdOpenedEvent += SupersonicRewardedVideoAdOpenedEvent;
		SupersonicEvents.onRewardedVideoAdRewardedEvent += SupersonicRewardedVideoAdRewardedEvent;
		SupersonicEvents.onRewardedVideoAdClosedEvent += SupersonicRewardedVideoAdClosedEvent;
		SupersonicEvents.onVideoAvailabilityChangedEvent += SupersonicVideoAvailabilityChangedEvent;
		SupersonicEvents.onVideoStartEvent += SupersonicVideoStartEvent;
		SupersonicEvents.onVideoEndEvent += SupersonicVideoEndEvent;
		
		
		
		
		MonoBehaviour.print ("Supersonic: Initialising Rewarded Video with Ad Provider " + adProvider + " AppKey: " + appKey );
	}

	//Internal Inits

	static void SupersonicRewardedVideoInitSuccessEvent()
	{
		MonoBehaviour.print ("Supersonic:  Rewarded video successfully initialised");
		s_isVideoAdInitialised = true;
	}
	
	static void SupersonicRewardedVideoInitFailEvent(SupersonicError error)
	{
		MonoBehaviour.print("Supersonic: Init rewarded video error - " + error.getDescription());
		// A failed init clears the flag, so the next InitRewardedVideos call starts the agent and
		// requests the video init again.
		s_isVideoAdInitialised = false;
	}	
	
	/// <summary>
	/// Effects and music stay silenced until SupersonicRewardedVideoAdClosedEvent restores them
	/// from the saved settings.
	/// </summary>
	static void SupersonicRewardedVideoAdOpenedEvent()
	{
		PTAudio.SetMasterVolume (0);
		PTAudio.MuteSoundEffects (true);
		
		PTMusic.SetMasterVolume (0);
		MonoBehaviour.print("Supersonic:  Rewarded video is opened ");
	}
	
	static void SupersonicRewardedVideoAdClosedEvent()
	{
		GameDataSettings prefsSettings = GameData.GetInstance().GetSettings();
		PTAudio.SetMasterVolume (prefsSettings.SfxVolume);
		PTAudio.MuteSoundEffects (false);
		
		PTMusic.SetMasterVolume (prefsSettings.MusicVolume);
		
		MonoBehaviour.print("Supersonic:  Rewarded video is closed");
		
		// Both callbacks are cleared only inside this branch. When no closed callback is set, a
		// result callback that has not fired stays registered.
		if (s_videoAdClosedDelegate != null)
		{
			s_videoAdClosedDelegate();
			s_videoAdClosedDelegate = null;
			s_videoAdResultDelegate = null;
		}

		// Close, start and end are all reported to the PTAnalytics instance; the base class
		// versions of these methods only print a log line.
		PTAnalytics.GetInstance().OnVideoAdvertClosed();
	}
	
	static void SupersonicVideoAvailabilityChangedEvent(bool available)
	{
		MonoBehaviour.print("Supersonic:  Rewarded video availability changed - now (" + available + "), previous (" + s_supersonicVideoAdAvailable + ")");
		// The previous value is logged before it is overwritten, so each transition, such as false
		// to true, shows in the log.
		s_supersonicVideoAdAvailable = available;
	}

	static void SupersonicVideoStartEvent()
	{
		MonoBehaviour.print ("Supersonic:  Video started");
		PTAnalytics.GetInstance().OnVideoAdvertStarted();
	}
	
	static void SupersonicVideoEndEvent()
	{
		MonoBehaviour.print ("Supersonic:  Video ended");
		PTAnalytics.GetInstance().OnVideoAdvertFinished();

	}
	
	/// <summary>
	/// Sets the flag, then invokes and clears the result callback, so a second rewarded event for
	/// the same video reaches no callback. The placement is used only for its reward name in the
	/// log.
	/// </summary>
	static void SupersonicRewardedVideoAdRewardedEvent(SupersonicPlacement placement)
	{
		MonoBehaviour.print ("Supersonic: Video completed with reward - " + placement.getRewardName());	
		
		s_bVideoAdRewardEarned = true;
		
		if (s_videoAdResultDelegate != null)
		{
			s_videoAdResultDelegate(s_bVideoAdRewardEarned);
			s_videoAdResultDelegate = null;
		}
		
	}


}

/// <summary>
/// Starts the rewarded videos, the interstitials and the offer wall with the one provider the
/// wrappers handle; each wrapper skips its start once it is initialised.
/// </summary>
public static class PTAdvertising
{
	/// <summary>
	/// This one provider string is passed to all three wrappers, which use it only in their log
	/// lines.
	/// </summary>
	private const string k_adProvider = "supersonic";

	/// <summary>
	/// Starts rewarded video, then interstitials, then the offer wall; each call does nothing for a
	/// format that is already initialised.
	/// </summary>
	public static void Init(string userID)
	{
		PTAdvertisingRewardedVideo.InitRewardedVideos(k_adProvider, string.Empty, userID);
		PTAdvertisingInterstitial.InitInterstitials(k_adProvider, string.Empty, userID);
		PTAdvertisingOfferwall.InitOfferwall(k_adProvider, string.Empty, userID);
	}
}
