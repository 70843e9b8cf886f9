using UnityEngine;
using System;
using System.Collections.Generic;

public class PTFacebook : MonoBehaviour
{
	const float FORCE_UPDATE_TIME = 30f;
	
	/*---------------------
	MEMBERS
	---------------------*/

	private static PTFacebook s_instance = null;
	protected static TalroLor s_log = TalroLor.Create("Facebook");

	protected static int s_numFriendsInvited;
	static float m_friendsInviteExitedTime = 0;			//  Used to detect if we really received the ack.
	static float m_initialFriendsInviteExitedTime = 0.4f;	//  Critical delay used to detect if we really received the ack.

	public static bool WasLoggedIn
	{
		get
		{
			return PTFacebookInterface.GetInstance().WasLoggedIn;
		}
	}

	public static bool HasEverLoggedIn
	{
		get
		{
			return PTFacebookInterface.GetInstance().HasEverLoggedIn;
		}
	}
	
	public static string AccessToken
	{
		get
		{
			return PTFacebookInterface.GetInstance().AccessToken;
		}
	}

	public static string UserID
	{
		get
		{
			return PTFacebookInterface.GetInstance().UserID;
		}
	}

	public static string UserName
	{
		get
		{
			return PTFacebookInterface.GetInstance().UserName;
		}
	}
	
	/*---------------------
	METHODS
	---------------------*/

	//  Use this callback methods to initialize the facebook interface. They are only set on first Init call.
	public static void Init(
			PTFacebookInterface.LoggedInDelegate loginCallback = null,
			PTFacebookInterface.LoggedOutDelegate logoutCallback = null,
			PTFacebookInterface.FriendsInvitedDelegate friendsInvitedCallback = null
		)
	{
		if ( s_instance == null )
		{
		 	GameObject obj = new GameObject( "[PTFacebook]" );
		 	s_instance = obj.AddComponent<PTFacebook>();
		}
		
		// Each callback is set only while its slot is null, so the first non-null value passed to
		// Init wins and later Inits cannot replace it.
		if ( PTFacebookInterface.GetInstance().LoginCallback == null ) PTFacebookInterface.GetInstance().LoginCallback = loginCallback;
		if ( PTFacebookInterface.GetInstance().LogoutCallback == null ) PTFacebookInterface.GetInstance().LogoutCallback = logoutCallback;
		if ( PTFacebookInterface.GetInstance().InviteCallback == null ) PTFacebookInterface.GetInstance().InviteCallback = friendsInvitedCallback;
	}

	public static bool HasPermission(string permName)
	{
		return PTFacebookInterface.GetInstance().HasPermission(permName);
	}

	public void OnApplicationPause( bool paused )
	{
		// On resume, a login that was still in progress while the app was paused (such as the
		// external login screen) is completed by re-initialising the interface.
		if ( (paused == false) && ( IsLoggedIn() == false ) && ( PTFacebookInterface.GetInstance().LoggingInNow == true ) )
		{
			PTFacebookInterface.GetInstance().Init();
		}
		
		// Permissions are refreshed on every resume while logged in and online, since they may
		// have changed outside the app.
		if ( ( IsLoggedIn() == true ) && ( PTInternet.IsConnected_() == true ) && ( paused == false ) )
		{
			PTFacebookInterface.GetInstance().ForceUpdatePermissions();
		}
	}

	// Use this for initialization
	void Start()
	{
		DontDestroyOnLoad(this);
		
		PTFacebookInterface.GetInstance().Init();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Counts down the ack delay started by OnFriendsInvitedCallback. The post-invite step runs
		// once, on the first frame the delay reaches zero.
		if (m_friendsInviteExitedTime > 0)
		{
			m_friendsInviteExitedTime -= Time.deltaTime;
			if (m_friendsInviteExitedTime <= 0)
			{
				m_friendsInviteExitedTime = 0;	
				DoPostInviteFriends();
			}
		}

		PTFacebookInterface.GetInstance().Update();
	}

	//  Public API .////////////////////////////////////////////////////////

	//  LOGIN
	//  This perform a login. Initiate login before using this.
	public static void Login()
	{
		if ( PTInternet.IsConnected() == true )
		{
			// A second Login while one is already in progress is ignored.
			if ( PTFacebookInterface.GetInstance().LoggingInNow == false )
			{
				PTFacebookInterface.GetInstance().Login();
			}
		}
	}
	
	//  Public API should be just for full login. Internal code can call non-public methods of the Facebook interfaces classes.
	//  Make sure we don't conflict names with the FacebookInterface.DoPostLogin()
	public static void DoPostLogin()
	{
		if( IsLoggedIn() )
		{
			PTFacebookInterface.GetInstance().DoPostLogin();
		}
	}

	//  This check if we are already logged in. Our own interface, not the Facebook API one.
	public static bool IsLoggedIn()
	{
		// Being offline counts as logged out, even with a valid session.
		return ( PTInternet.IsConnected() == true ) && ( PTFacebookInterface.GetInstance().IsLoggedIn() );
	}

	//  LOGOUT
	public static void Logout()
	{
		PTFacebookInterface.GetInstance().Logout();
	}

//  REQUEST FRIENDS AVATAR
	public static void RequestFriendAvatar(string strFacebookId)
	{
		PTFacebookInterface.GetInstance().GetFriendAvatar(strFacebookId);
	}

	public static Texture2D GetFriendAvatarTexture(string strFacebookId)
	{
 		return ( PTFacebookInterface.GetInstance().GetFriendAvatarTexture(strFacebookId) );
	}

	//  INVITE FRIENDS
	//  Show popup to choose friends for a game.
	public static void InviteFriends()
	{
		string strMessage = GameText.Get("STR_FBINVITATION_MESSAGE");
		string strCaption = GameText.Get("STR_FBINVITATION_TITLE");
		
		if( IsLoggedIn() )
		{
			PTFacebookInterface.GetInstance().InviteFriends(strCaption, strMessage);
		}
	}

	static void DoPostInviteFriends()
	{
	}

	//  Stores the invite count, starts the ack delay and records the invite.
	public static void OnFriendsInvitedCallback(int iNum, List<long> ids)
	{
		s_numFriendsInvited = iNum;
		// Restarts the 0.4s delay. A second ack within that window postpones DoPostInviteFriends
		// instead of running it twice.
		m_friendsInviteExitedTime = m_initialFriendsInviteExitedTime;
		// ids must be non-null; ToArray is called on it without a check.
		PTAnalytics.GetInstance().RecordEvent_InviteSent(System.String.Empty, PTAnalytics.EInviteType.Facebook, ids.ToArray());
	}

	public static void ShareOnFeed()
	{
	}

	public static void PublishActiveChallenge(int challenge)
	{
		if( IsLoggedIn() )
		{
			PTFacebookInterface.GetInstance().PublishActiveChallenge(challenge);
		}
	}
}
