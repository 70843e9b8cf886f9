using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The Facebook interface the game uses on every platform, through the Facebook SDK's FB calls.
/// Init always ends in one login report, so whoever waits for Facebook's first answer gets it.
/// </summary>
public class PTMultiPlatformFacebook : PTFacebookInterface
{
	private const string k_readPermissions = "public_profile,user_friends";
	private const string k_publishPermissions = "publish_actions";

	private bool m_initReported = false;

	public override string UserID
	{
		get
		{
			return IsLoggedIn() ? FB.UserId : base.UserID;
		}
	}

	public override string AccessToken
	{
		get
		{
			return IsLoggedIn() ? FB.AccessToken : base.AccessToken;
		}
	}

	public override void Init()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(OnInitComplete, OnHideUnity);
		}
		else
		{
			OnInitComplete();
		}
	}

	/// <summary>
	/// A session the SDK kept is taken up as a login; otherwise a failed login is reported once,
	/// while no login is in progress.
	/// </summary>
	private void OnInitComplete()
	{
		if (FB.IsLoggedIn)
		{
			OnLoggedIn();
		}
		else if (!m_initReported || m_loggingInNow)
		{
			m_loggingInNow = false;
			ReportLogin(false, false);
		}
		m_initReported = true;
	}

	private void OnHideUnity(bool isUnityShown)
	{
	}

	public override void Update()
	{
	}

	public override void Login()
	{
		m_loggingInNow = true;
		FB.Login(k_readPermissions, OnLoginResult);
	}

	private void OnLoginResult(FBResult result)
	{
		m_loggingInNow = false;
		if (FB.IsLoggedIn)
		{
			OnLoggedIn();
		}
		else
		{
			s_log.Write("Facebook login failed: " + (result.Error ?? result.Text), PTLogLevel.Warning);
			ReportLogin(false, false);
		}
	}

	private void OnLoggedIn()
	{
		bool isFirstLogin = !HasEverLoggedIn;
		RecordLogin(true);
		DoPostLogin();
		ReportLogin(true, isFirstLogin);
	}

	private void ReportLogin(bool success, bool isFirstLogin)
	{
		if (LoginCallback != null)
		{
			LoginCallback(success, isFirstLogin);
		}
	}

	/// <summary>
	/// Fetches the player's name and the permissions granted.
	/// </summary>
	public override void DoPostLogin()
	{
		FB.API("me?fields=name", Facebook.HttpMethod.GET, OnNameResult);
		ForceUpdatePermissions();
	}

	private void OnNameResult(FBResult result)
	{
		Dictionary<string, object> data = ParseResult(result);
		if (data != null && data.ContainsKey("name") && data["name"] != null)
		{
			UserName = data["name"].ToString();
		}
	}

	public override void ForceUpdatePermissions()
	{
		FB.API("me/permissions", Facebook.HttpMethod.GET, OnPermissionsResult);
	}

	/// <summary>
	/// The list is replaced only by a good answer; an error keeps the permissions known so far.
	/// </summary>
	private void OnPermissionsResult(FBResult result)
	{
		Dictionary<string, object> data = ParseResult(result);
		IList permissions = (data == null || !data.ContainsKey("data")) ? null : data["data"] as IList;
		if (permissions != null)
		{
			m_permissionsList.Clear();
			foreach (object entry in permissions)
			{
				IDictionary<string, object> permission = entry as IDictionary<string, object>;
				if (permission != null && permission.ContainsKey("permission") && permission.ContainsKey("status"))
				{
					m_permissionsList[permission["permission"].ToString()] = permission["status"].ToString();
				}
			}
		}

		if (m_publishPermissionRequestedDelegate != null)
		{
			PublishPermissionRequestDelegate requested = m_publishPermissionRequestedDelegate;
			m_publishPermissionRequestedDelegate = null;
			requested(HasPublishPermissions());
		}
	}

	/// <summary>
	/// Answers at once when the permission is held; otherwise once the login asking for it ends.
	/// </summary>
	public override void RequestPublishPermissions(PublishPermissionRequestDelegate del)
	{
		if (HasPublishPermissions())
		{
			if (del != null)
			{
				del(true);
			}
			return;
		}

		m_publishPermissionRequestedDelegate = del;
		FB.Login(k_publishPermissions, OnPublishLoginResult);
	}

	private void OnPublishLoginResult(FBResult result)
	{
		if (FB.IsLoggedIn)
		{
			ForceUpdatePermissions();
		}
		else if (m_publishPermissionRequestedDelegate != null)
		{
			PublishPermissionRequestDelegate requested = m_publishPermissionRequestedDelegate;
			m_publishPermissionRequestedDelegate = null;
			requested(false);
		}
	}

	public override void Logout()
	{
		FB.Logout();
		m_permissionsList.Clear();
		RecordLogin(false);
		if (LogoutCallback != null)
		{
			LogoutCallback(false);
		}
	}

	public override bool IsLoggedIn()
	{
		return m_isLoggedIn && FB.IsLoggedIn;
	}

	/// <summary>
	/// The picture is kept for GetFriendAvatarTexture once it arrives.
	/// </summary>
	public override void GetFriendAvatar(string friendId)
	{
		if (string.IsNullOrEmpty(friendId) || !IsLoggedIn())
		{
			return;
		}

		FB.API(friendId + "/picture?type=square&width=128&height=128", Facebook.HttpMethod.GET, result =>
		{
			if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
			{
				AssignAvatar(friendId, result.Texture);
			}
		});
	}

	/// <summary>
	/// The friends the request went to are reported through InviteCallback.
	/// </summary>
	public override void InviteFriends(string title, string message)
	{
		FB.AppRequest(message, null, null, null, null, string.Empty, title, OnInviteResult);
	}

	private void OnInviteResult(FBResult result)
	{
		Dictionary<string, object> data = ParseResult(result);
		if (data == null || !data.ContainsKey("to"))
		{
			return;
		}

		List<long> ids = new List<long>();
		IList to = data["to"] as IList;
		if (to != null)
		{
			foreach (object id in to)
			{
				long friendId;
				if (id != null && long.TryParse(id.ToString(), out friendId))
				{
					ids.Add(friendId);
				}
			}
		}
		else if (data["to"] != null)
		{
			foreach (string id in data["to"].ToString().Split(','))
			{
				long friendId;
				if (long.TryParse(id.Trim(), out friendId))
				{
					ids.Add(friendId);
				}
			}
		}

		if (InviteCallback != null)
		{
			InviteCallback(ids.Count, ids);
		}
	}

	public override void ShareOnFeed(string caption, string linkToImage, string linkName, string link)
	{
		FB.Feed(string.Empty, link, linkName, caption, string.Empty, linkToImage, string.Empty, string.Empty, string.Empty, string.Empty, null, OnShareResult);
	}

	private void OnShareResult(FBResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			s_log.Write("Facebook share failed: " + result.Error, PTLogLevel.Warning);
		}
	}

	/// <summary>
	/// Posts the challenge to the player's feed, only with the publish permission.
	/// </summary>
	public override void PublishActiveChallenge(int challenge)
	{
		if (!HasPublishPermissions())
		{
			return;
		}

		string message = GameText.Get("STR_FBINVITATION_MESSAGE");
		FB.Feed(string.Empty, string.Empty, message, challenge.ToString(), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, OnShareResult);
	}

	/// <summary>
	/// The answer's JSON object, or null for an error or anything else.
	/// </summary>
	private static Dictionary<string, object> ParseResult(FBResult result)
	{
		if (result == null || !string.IsNullOrEmpty(result.Error) || string.IsNullOrEmpty(result.Text))
		{
			return null;
		}
		return Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
	}
}
