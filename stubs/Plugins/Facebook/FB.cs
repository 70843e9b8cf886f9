// Stand-in for the Facebook SDK: FB, the Graph API entry point. Nobody is logged in, and nobody here
// answers a login, so an API call calls back on a later frame with an FBResult whose Error says so.
using PluginStandIns;
using UnityEngine;

public static class FB
{
	private static bool s_initialized = false;

	public static bool IsInitialized
	{
		get { return s_initialized; }
	}

	public static bool IsLoggedIn
	{
		get { return false; }
	}

	/// <summary>Nobody is logged in, so there is no user.</summary>
	public static string UserId
	{
		get { return string.Empty; }
	}

	public static string AccessToken
	{
		get { return string.Empty; }
	}

	/// <summary>Initialises at once and calls back on a later frame.</summary>
	public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		s_initialized = true;
		PluginsRunner.Post(() =>
		{
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		});
	}

	/// <summary>
	/// The login goes to Facebook's own login screen, which nobody here answers: the callback never
	/// comes, as while the player is away on that screen. The game ends the attempt itself (its
	/// time-outs, and the re-initialise on resume).
	/// </summary>
	public static void Login(string scope = "", Facebook.FacebookDelegate callback = null)
	{
	}

	public static void Logout()
	{
	}

	/// <summary>Not logged in: the request dialog is not shown, and the callback gets an error.</summary>
	public static void AppRequest(string message, string[] to = null, string filters = "", string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", Facebook.FacebookDelegate callback = null)
	{
		API("apprequests", Facebook.HttpMethod.POST, callback);
	}

	/// <summary>Not logged in: nothing is posted, and the callback gets an error.</summary>
	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", System.Collections.Generic.Dictionary<string, string[]> properties = null, Facebook.FacebookDelegate callback = null)
	{
		API("me/feed", Facebook.HttpMethod.POST, callback);
	}

	public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback, WWWForm formData = null)
	{
		FBResult result = new FBResult(null, "Not logged in to Facebook");
		PluginsRunner.Post(() =>
		{
			if (callback != null)
			{
				callback(result);
			}
		});
	}
}

/// <summary>The answer to a Facebook call: its text, or its error.</summary>
public class FBResult
{
	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }

	public string Error { get; private set; }

	/// <summary>The picture a call answered with; none here.</summary>
	public Texture2D Texture
	{
		get { return null; }
	}
}

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);

	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod
	{
		GET,
		POST
	}
}
