/*
 * Test behaviour that shows the login button while logged out, and the logout and invite buttons
 * while logged in, through PTFacebook. Start registers the login and logout callbacks and sets the
 * first button state; Update polls the login state every frame.
 */
using UnityEngine;

public class FacebookTest : MonoBehaviour
{
	[SerializeField] private GameObject m_loginButton = null;
	[SerializeField] private GameObject m_logoutButton = null;
	[SerializeField] private GameObject m_inviteFriendsButton = null;

	private bool m_prevLogin;

	private void Start()
	{
		PTFacebook.Init( this.OnLogin, this.OnLogout );

		bool isLoggedIn = PTFacebook.IsLoggedIn();
		this.m_loginButton.SetActive( isLoggedIn == false );
		this.m_logoutButton.SetActive( isLoggedIn == true );
		this.m_inviteFriendsButton.SetActive( isLoggedIn == true );
		this.m_prevLogin = isLoggedIn;
	}
	
	private void Update()
	{
		bool isLoggedIn = PTFacebook.IsLoggedIn();
		// Buttons are only touched when the state differs from the previous frame. Login
		// completing or the internet connection dropping both change the state, since IsLoggedIn
		// also requires a connection.
		if ( this.m_prevLogin != isLoggedIn )
		{
			this.m_loginButton.SetActive( isLoggedIn == false );
			this.m_logoutButton.SetActive( isLoggedIn == true );
			this.m_inviteFriendsButton.SetActive( isLoggedIn == true );
			this.m_prevLogin = isLoggedIn;
		}
	}
	
	public void Login()
	{
		PTFacebook.Login();
	}

	public void Logout()
	{
		PTFacebook.Logout();
	}

	public void InviteFriends()
	{
		PTFacebook.InviteFriends();
	}

	public void OnLogin( bool isLoggedIn, bool isFirstLogin )
	{
        // The friends permission result is only logged, not stored.
        bool hasFriendsPermission = PTFacebook.HasPermission("user_friends");
        Debug.Log("CHECKING PERMISSION:" + hasFriendsPermission.ToString());
	}
	
	public void OnLogout( bool isLoggedIn )
	{
	}
}
