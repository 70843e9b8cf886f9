// Stand-in for the Facebook SDK: FB, the Graph API entry point. Nobody is logged in, so an API call
// calls back on a later frame with an FBResult whose Error says so.
using PluginStandIns;
using UnityEngine;

public static class FB
{
	public static bool IsLoggedIn
	{
		get { return false; }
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
}

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod
	{
		POST
	}
}
