// Stand-in for Supersonic (ads): no ad is ever available. Each init is answered on a later frame with its
// init-failed event (there is no ad network here), interstitials are never ready, and a show call ends as
// failed through its show-failed event (a rewarded video's, which nothing listens to, just shows nothing);
// no ad opens, closes or rewards.
using System;
using System.Collections.Generic;
using PluginStandIns;

/// <summary>
/// Each call here that answers hands Fail a getter rather than the event itself, because C# lets an
/// event be read only inside its declaring class. Fail posts a callback to PluginsRunner that reads
/// the handler through SupersonicEvents' internal properties only when it runs, so a listener added
/// after the call but before that callback is still told, and a null handler is skipped.
/// </summary>
public class Supersonic
{
	private const int k_noNetwork = 520;
	private const string k_noNetworkText = "No ad network on this machine";

	private static readonly Supersonic s_agent = new Supersonic();

	public static Supersonic Agent
	{
		get { return s_agent; }
	}

	private static void Fail(Func<Action<SupersonicError>> getEvent)
	{
		PluginsRunner.Post(() =>
		{
			Action<SupersonicError> handler = getEvent();
			if (handler != null)
			{
				handler(new SupersonicError(k_noNetwork, k_noNetworkText));
			}
		});
	}

	public void start()
	{
	}

	public void initInterstitial(string appKey, string userId)
	{
		Fail(() => SupersonicEvents.InterstitialInitFailed);
	}

	public bool isInterstitialReady()
	{
		return false;
	}

	public void showInterstitial()
	{
		Fail(() => SupersonicEvents.InterstitialShowFailed);
	}

	public void initOfferwall(string appKey, string userId)
	{
		Fail(() => SupersonicEvents.OfferwallInitFail);
	}

	public void showOfferwall()
	{
		Fail(() => SupersonicEvents.OfferwallShowFail);
	}

	public void getOfferwallCredits()
	{
		Fail(() => SupersonicEvents.GetOfferwallCreditsFail);
	}

	public void initRewardedVideo(string appKey, string userId)
	{
		Fail(() => SupersonicEvents.RewardedVideoInitFail);
	}

	public void showRewardedVideo()
	{
	}

	public void showRewardedVideo(string placementName)
	{
	}
}

public static class SupersonicEvents
{
	public static event Action onInterstitialInitSuccessEvent;
	public static event Action<SupersonicError> onInterstitialInitFailedEvent;
	public static event Action onInterstitialReadyEvent;
	public static event Action<SupersonicError> onInterstitialLoadFailedEvent;
	public static event Action onInterstitialOpenEvent;
	public static event Action onInterstitialShowSuccessEvent;
	public static event Action<SupersonicError> onInterstitialShowFailedEvent;
	public static event Action onInterstitialClickEvent;
	public static event Action onInterstitialCloseEvent;

	public static event Action onOfferwallInitSuccessEvent;
	public static event Action<SupersonicError> onOfferwallInitFailEvent;
	public static event Action onOfferwallOpenedEvent;
	public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
	public static event Action onOfferwallClosedEvent;
	public static event Action<SupersonicError> onOfferwallShowFailEvent;
	public static event Action<SupersonicError> onGetOfferwallCreditsFailEvent;

	public static event Action onRewardedVideoInitSuccessEvent;
	public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<bool> onVideoAvailabilityChangedEvent;
	public static event Action onVideoStartEvent;
	public static event Action onVideoEndEvent;

	internal static Action<SupersonicError> InterstitialInitFailed { get { return onInterstitialInitFailedEvent; } }
	internal static Action<SupersonicError> InterstitialShowFailed { get { return onInterstitialShowFailedEvent; } }
	internal static Action<SupersonicError> OfferwallInitFail { get { return onOfferwallInitFailEvent; } }
	internal static Action<SupersonicError> OfferwallShowFail { get { return onOfferwallShowFailEvent; } }
	internal static Action<SupersonicError> GetOfferwallCreditsFail { get { return onGetOfferwallCreditsFailEvent; } }
	internal static Action<SupersonicError> RewardedVideoInitFail { get { return onRewardedVideoInitFailEvent; } }
}

public class SupersonicConfig
{
	private static readonly SupersonicConfig s_instance = new SupersonicConfig();

	public static SupersonicConfig Instance
	{
		get { return s_instance; }
	}

	private bool m_clientSideCallbacks;

	public void setClientSideCallbacks(bool status)
	{
		m_clientSideCallbacks = status;
	}
}

public class SupersonicError
{
	private readonly int m_code;
	private readonly string m_description;

	public SupersonicError(int errorCode, string errorDescription)
	{
		m_code = errorCode;
		m_description = errorDescription;
	}

	public string getDescription()
	{
		return m_description;
	}
}

/// <summary>A rewarded video's reward. No video is ever shown, so the stand-in never makes one.</summary>
public class SupersonicPlacement
{
	private readonly string m_rewardName;

	public SupersonicPlacement(string rewardName)
	{
		m_rewardName = rewardName;
	}

	public string getRewardName()
	{
		return m_rewardName;
	}
}
