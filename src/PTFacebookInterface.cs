/*
 * Provides the Facebook layer the game talks to, through one shared instance that is created
 * lazily as a PTMultiPlatformFacebook. The abstract members leave login, permissions, invites and
 * sharing to that concrete type. This base class holds the shared state: a map from permission
 * names to status strings, a cache of friend avatar textures, and login flags. RecordLogin updates
 * the flags and asks GameData to save, while Save and Load write and read two of those flags in a
 * PTKeyValueStore.
 */
using UnityEngine;
using System.Collections.Generic;

// This is the interface used by the application for talking to Facebook.

public abstract class PTFacebookInterface
{
	/// <summary>
	/// Builds the instance on the first call, so every later call returns that same object.
	/// </summary>
	static public PTFacebookInterface GetInstance()
	{
		if( m_instance == null )
		{
			CreateInstance();
		}

		return m_instance;
	}

	/// <summary>
	/// Creates the concrete object, then clears its permission map and its login, logout and invite
	/// callbacks so it starts with no listeners.
	/// </summary>
	static private void CreateInstance()
	{
		m_instance = new PTMultiPlatformFacebook();
		m_instance.m_permissionsList.Clear();
		m_instance.LoginCallback = null;
		m_instance.LogoutCallback = null;
		m_instance.InviteCallback = null;
	}
	

	protected static TalroLor s_log = TalroLor.Create("FacebookInterface");
	
	private string m_userName = null;
	
	/// <summary>
	/// Protected so platform code can set it; it is read through LoggingInNow.
	/// </summary>
	protected bool m_loggingInNow = false;
	
	protected bool m_isLoggedIn = false;
	
	/// <summary>
	/// RecordLogin copies its argument into m_wasLoggedIn, but it only ever sets m_hasEverLoggedIn
	/// to true, never back to false.
	/// </summary>
	private bool m_wasLoggedIn = false;
	private bool m_hasEverLoggedIn = false;

	public delegate void LoggedInDelegate(bool bSuccess, bool isFirstLogin);
	public delegate void LoggedOutDelegate(bool isLoggedIn);
	public delegate void FriendsInvitedDelegate(int num, List<long> ids);
	public delegate void PublishPermissionRequestDelegate(bool success);

	public FriendsInvitedDelegate InviteCallback
	{
		get
		{
			return m_friendsInvitedCallback;
		}
		set
		{
			m_friendsInvitedCallback = value;
		}
	}
	private FriendsInvitedDelegate m_friendsInvitedCallback = null;

	public LoggedInDelegate LoginCallback
	{
		get
		{
			return m_facebookLoginCallback;
		}
		set
		{
			m_facebookLoginCallback = value;
		}
	}
	private LoggedInDelegate m_facebookLoginCallback = null;

	public LoggedOutDelegate LogoutCallback
	{
		get
		{
			return m_facebookLogoutCallback;
		}
		set
		{
			m_facebookLogoutCallback = value;
		}
	}
	private LoggedOutDelegate m_facebookLogoutCallback = null;

	protected PublishPermissionRequestDelegate m_publishPermissionRequestedDelegate = null;

	private string m_userId = "NotKnown";
	
	/// <summary>
	/// Keyed by friend ID; AssignAvatar fills it and GetFriendAvatarTexture reads it.
	/// </summary>
	protected Dictionary< string, Texture2D > m_avatars = new Dictionary< string, Texture2D >();

	static PTFacebookInterface m_instance = null;

	public abstract void Init();

	public abstract void Update();
	
	public abstract void Login();

	public abstract void DoPostLogin();
	public abstract void RequestPublishPermissions(PublishPermissionRequestDelegate del);

	public abstract void Logout();
	
	public abstract bool IsLoggedIn();
	
	public abstract void GetFriendAvatar(string friendId);
	
	public abstract void InviteFriends(string title, string message);
	
	public abstract void ShareOnFeed(string caption, string linkToImage, string linkName, string link);
	
	public abstract void PublishActiveChallenge(int challenge);

	public abstract void ForceUpdatePermissions();

	/// <summary>
	/// HasPermission treats only the exact value "granted" as held.
	/// </summary>
	protected Dictionary< string, string > m_permissionsList = new Dictionary<string, string>();

	/// <summary>
	/// A missing key, an empty map or any other value gives false; for example, a "publish_actions"
	/// entry of "declined" returns false.
	/// </summary>
	public bool HasPermission( string permissionName )
	{
		if (m_permissionsList!=null && m_permissionsList.Count>0 && m_permissionsList.ContainsKey(permissionName))
		{
			if (m_permissionsList[permissionName]=="granted")
				return true;
			else
				return false;
		}
		else
		{
			return false;
		}
	}

	public bool HasPublishPermissions()
	{
		return HasPermission( "publish_actions" );
	}

	/// <summary>
	/// Virtual so a subclass can supply its own ID; otherwise this returns the stored value, which
	/// starts as "NotKnown".
	/// </summary>
	public virtual string UserID
	{
		get { return m_userId; }
	}
	
	public virtual string AccessToken
	{
		get
		{
			return "";
		}
	}
	
	public string AppID	
	{
		get { return ""; }
	}
	
	public string UserName
	{
		get { return m_userName; }
		set { m_userName = value; }
	}
	
	// Returns true while attempting to log in.
	public bool LoggingInNow { get { return m_loggingInNow; } }
	
	// This is called when the app receives an indication that the platform has logged into Facebook.

	protected void OnLoginAttempt()
	{
	}

	// This is called when the app receives an indication that the platform has logged out of Facebook
	
	protected void OnLogout()
	{
	}

	public bool WasLoggedIn
	{
		get { return m_wasLoggedIn; }
	}

	public bool HasEverLoggedIn
	{
		get { return m_hasEverLoggedIn; }
	}

	/// <summary>
	/// Calling this with false clears both the current and the persisted login flag but leaves
	/// HasEverLoggedIn set. Each call then requests a game save so the flags get written.
	/// </summary>
	public void RecordLogin( bool login = true )
	{
		m_isLoggedIn = login;
		m_wasLoggedIn = login;
		if( login == true )
			m_hasEverLoggedIn = true;
		GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// A key that is absent reads as false; m_isLoggedIn is not restored here.
	/// </summary>
	public void Load( PTKeyValueStore kvs )
	{
		m_wasLoggedIn			= kvs.GetBool( "Facebook.WasLoggedIn", false );
		m_hasEverLoggedIn		= kvs.GetBool( "Facebook.HasEverLoggedIn", false );
	}

	/// <summary>
	/// These key names must match the ones Load reads, or the saved state will not come back.
	/// </summary>
	public void Save( PTKeyValueStore kvs )
	{
		kvs.SetBool( "Facebook.WasLoggedIn", m_wasLoggedIn );
		kvs.SetBool( "Facebook.HasEverLoggedIn", m_hasEverLoggedIn );
	}

	/// <summary>
	/// Returns null when AssignAvatar has not stored a texture for that ID.
	/// </summary>
	public Texture2D GetFriendAvatarTexture( string strFacebookID )
	{
		if ( m_avatars.ContainsKey(strFacebookID) )
		{
			return m_avatars[ strFacebookID ];
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// A second call for the same ID replaces the earlier texture.
	/// </summary>
	protected virtual void AssignAvatar( string friendId, Texture2D avatar )
	{
		m_avatars[ friendId ] = avatar;
	}
}
