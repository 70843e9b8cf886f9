/*
 * Creates a GameSparks host object, sends every backend message into a rolling text log, and ties
 * the login and logout buttons to the social login state. A successful social login only sets a
 * pending flag. Update sends the connect request with the access token once the client is
 * available and the login is confirmed, then clears the flag, so the request waits across frames
 * until both hold.
 */
using UnityEngine;
using System.Collections;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Core;
using System.Collections.Generic;

public class GameSparksTest : MonoBehaviour 
{
	[SerializeField] GameObject m_fbLoginButton;
	[SerializeField] GameObject m_fbLogoutButton;
	private bool m_prevLogin = false;
	private bool m_requestLogin = false;

	private Queue<string> m_myLogQueue = new Queue<string>();
	private string m_myLog = string.Empty;

	protected static TalroLor s_log = TalroLor.Create("GameSparksTest");

	// Use this for initialization
	void Start () 
	{
		GameObject gsObject = new GameObject("[GameSparks]");
		gsObject.AddComponent<GameSparksUnity>();

		GSMessageHandler._AllMessages = HandleGameSparksMessageReceived; ;

		PTFacebook.Init( OnFBLogin, OnFBLogout, null );

		bool loggedIn = PTFacebook.IsLoggedIn();
		m_fbLoginButton.SetActive(loggedIn == false);
		m_fbLogoutButton.SetActive(loggedIn != false);

		m_prevLogin = loggedIn;
		m_requestLogin = false;

		// A session that already exists at start goes through the same pending-login path as a
		// fresh login.
		if(loggedIn != false)
		{
			OnFBLogin(true, false);
		}

	}

	void Update()
	{
		bool loggedIn = PTFacebook.IsLoggedIn();
		// The buttons are touched only when the login state changes, not every frame.
		if( m_prevLogin != loggedIn )
		{
			m_fbLoginButton.SetActive(loggedIn == false);
			m_fbLogoutButton.SetActive(loggedIn != false);

			m_prevLogin = loggedIn;
		}

		if(m_requestLogin == true && GS.Available == true)
		{
			if(FB.IsLoggedIn == true)
			{
				new FacebookConnectRequest().SetAccessToken( PTFacebook.AccessToken )
					.Send((response) => {
						OnFBGSAuthenticated(response);
					});

				m_requestLogin = false;
			}
		}
	}
		
	public void FBLogin()
	{
		PTFacebook.Login();
	}

	public void FBLogout()
	{
		PTFacebook.Logout();
	}

	void OnFBLogout(bool result)
	{
		if(GS.Available)
		{
			GS.Disconnect();
		}
	}

	void RequestLogin()
	{
		m_requestLogin = true;
	}

	void OnFBLogin(bool result,bool isFirstLogin)
	{
		if(result)
		{	
			RequestLogin();
		}
	}

	void OnFBGSAuthenticated(AuthenticationResponse response)
	{
	}

	void HandleGameSparksMessageReceived( GSMessage message )
	{
		HandleLog("MSG:" + message.JSONString);
	}

	void HandleLog(string logString)
	{
		HandleLog(logString, null, LogType.Log);
	}

	void HandleLog(string logString, string stackTrace, LogType logType)
	{
		// Dropping an entry before adding one caps the queue at 31 entries.
		if( m_myLogQueue.Count > 30 )
		{
			m_myLogQueue.Dequeue();
		}

		m_myLogQueue.Enqueue( logString );

		m_myLog = string.Empty;
		// Each entry is prepended, so the newest reads first: a queue of a then b yields "b", a
		// blank line, "a", a blank line.
		foreach ( string myLog in m_myLogQueue.ToArray() )
		{
			m_myLog = myLog + "\n\n" + m_myLog;
		}
	}
}
