using System;
using UnityEngine;

/// <summary>
/// This class controls the social connection screen. This screen is only accessible directly from the title card
/// 
/// This script is currently on the FrontEnd_Scene/UI/Camera/Root/Screens/SocialLogin
/// </summary>
public class UIScreen_SocialLogin : UIFrontEndScreen
{
	/// <summary>
	/// Seconds spent waiting on a connection without a GameSparks login before the failure dialog
	/// is queued.
	/// </summary>
	private const float k_fTimeoutDuration = 5.0f;

	// Container for F/ B related UI components
	public GameObject m_FBRoot;
	// Holds the button used to connect to FB.
	public GameObject m_FBConnectRoot;
	// Holds the message shown when not connected to FB.
	public GameObject m_FBConnectedRoot;
	// Status message dependant on whether we're Connected to FB or not.
	public PTTextMeshPro m_FBMessage;

	// Container for GC related UI components
	public GameObject m_GCRoot;
	// Holds the button used to connect to GC.
	public GameObject m_GCConnectRoot;
	// Holds the message shown when not connected to GC.
	public GameObject m_GCConnectedRoot;
	// Status message dependant on whether we're connected to GC or not.
	public PTTextMeshPro m_GCMessage;

	// Container for GPGS related UI components
	public GameObject m_GPGSRoot;
	// Holds the button used to connect to GPGS.
	public GameObject m_GPGSConnectRoot;
	// Holds the message shown when not connected to GPGS.
	public GameObject m_GPGSConnectedRoot;
	// Status message dependant on whether we're connected to GPGS or not.
	public PTTextMeshPro m_GPGSMessage;

	// Button used to continue past this screen when the player has aquired a GameSparks Link through either FB, GC or GPGS.
	public GameObject m_ContinueButton;

	// The dialog we should show if we're given to change to the 'Game Center' scene.
	public PTUIDialogDefinition m_goToGCDialogDef;

	// The dialog box we should show if the server is unable to connect or we timeout attempting to connect.
	public PTUIDialogDefinition m_failedToConnectDialogDef;

	// Whether we're connected to Facebook.
	private bool m_FBConnected = false;

	/// <summary>
	/// True while the Facebook interface reports that a login is in progress. This counts toward
	/// the connection timeout just as being connected does.
	/// </summary>
	private bool m_FBConnecting = false;

	// Waiting for this change to be done on the server side.
	private bool m_GCConnected = false;

	// Whether we're connected to GameSparks.
	private bool m_GSConnected = false;

	// Whether we're connected to GooglePlay GameServices.
	private bool m_GPGSConnected = false;

	// Whether the player has attempted to login into Facebook over this visit to the screen.
	private bool m_FBLoginAttempted = false;

	// Whether the player has attempted to login into Game Center over this visit to the screen.
	private bool m_GCLoginAttempted = false;

	// Whether the player has attempted to login into Google Play Game Services over this visit to the screen.
	private bool m_GPGSLoginAttempted = false;

	// If this screens has been up longer than k_fTimeoutDuration, there has been a problem connecting.
	private float m_connectionTimeout = 0.0f;

	/// <summary>
	/// Screen opened by ContinueButtonPressed. It must be set through SetDestinationScreen before
	/// the player continues.
	/// </summary>
	private static string s_destinationScreen = string.Empty;

	/// <summary>
	/// Called when this screen is revealed to the player.
	/// </summary>
	public override void Enter()
	{
		base.Enter();

		// The refresh is forced so the panels are filled on entry even if no connection state has
		// changed since the last visit.
		Refresh(true);

		UICurrencyBar.GetInstance().SetButtonsEnabled(false);

		// Reset attmpted flags
		m_FBLoginAttempted = false;
		m_GCLoginAttempted = false;
		m_GPGSLoginAttempted = false;

		// Reset connection timout
		m_connectionTimeout = 0.0f;

		// Show Facebook
		m_FBRoot.SetActive(true);

		// Show GPGS
		m_GPGSRoot.SetActive(true);

		// Hide Game Center.
		m_GCRoot.SetActive(false);
	}

	/// <summary>
	/// Called when this screen is hidden from the player.
	/// </summary>
	public override void Exit()
	{
		base.Exit();

		UICurrencyBar.GetInstance().SetButtonsEnabled(true);
	}

	/// <summary>
	/// Called every frame by the Unity engine while this UI screen is on screen.
	/// </summary>
	public void Update()
	{
		Refresh(false);

		// Don't bother checking for any of the local services connecting if we haven't connected to GS yet
		if (m_GSConnected)
		{
			// User has now attempted to connect to Facebook, are we connected?
			if (m_FBLoginAttempted && PTFacebook.IsLoggedIn())
			{
				ContinueButtonPressed();
			}

			// User has now attempted to connect to GPGS, are we connected?
			if (m_GPGSLoginAttempted && PTGPGServicesManager.GetInstance().IsAuthenticated())
			{
				ContinueButtonPressed();
			}
		}

		// The timer only runs while some service is connected or connecting without a GameSparks
		// login. It is reset only in Enter, so the dialog is queued at most once per visit, on the
		// frame the timer crosses k_fTimeoutDuration.
		if (!m_GSConnected)
		{
			if (m_FBConnecting || m_FBConnected || m_GCConnected || m_GPGSConnected)
			{
				float fPrevTimeout = m_connectionTimeout;

				m_connectionTimeout += Time.deltaTime;

				if (fPrevTimeout < k_fTimeoutDuration && m_connectionTimeout >= k_fTimeoutDuration)
				{
					PTUIDialogManager.QueueDialog(m_failedToConnectDialogDef, PTUIDialogManager.BackgroundMode.Blur);
				}
			}
		}
	}

	/// <summary>
	/// Check to see if the state of our connected services has changed and reflect that in the UI.
	/// </summary>
	/// <param name="force">If set to <c>true</c> force the UI to refresh even if there hasn't been a change in the state of our connected services.</param>
	private void Refresh(bool force = false)
	{
		// Assume nothing is connected, unless we're really connected
		bool GSConnectState = BackEnd.GetInstance().IsGameSparksLoggedIn;
		bool FBConnectState = PTFacebook.IsLoggedIn();
		bool GCConnectState = false;
		bool FBConnectingState = PTFacebookInterface.GetInstance().LoggingInNow;
		bool GPGSConnectState = PTGPGServicesManager.GetInstance().IsAuthenticated();

		// The panels are rebuilt only when some state changes or a refresh is forced, so text is
		// not set every frame.
		if (force || GSConnectState != m_GSConnected || FBConnectState != m_FBConnected || GCConnectState != m_GCConnected || GPGSConnectState != m_GPGSConnected || FBConnectingState != m_FBConnecting)
		{
			// Store the current state
			m_GSConnected = GSConnectState;
			m_FBConnected = FBConnectState;
			m_GCConnected = GCConnectState;
			m_FBConnecting = FBConnectingState;
			m_GPGSConnected = GPGSConnectState;

			// Enable the continue button if we've connected to GameSparks
			m_ContinueButton.GetComponent<UINavButton>().SetInteractable(m_GSConnected);

			// Update the Facebook related UI
			RefreshFacebookPanel(m_FBConnected, m_FBConnecting);

			// Update the Game Center related UI
			RefreshGameCenterPanel(m_GCConnected);

			// Update the Google Play Game Services (GSPG) related UI
			RefreshGameServicesPanel(m_GPGSConnected);
		}
	}

	/// <summary>
	/// Refreshs the Facebook related UI.
	/// </summary>
	/// <param name="connected">If set to <c>true</c> we are connected to Facebook.</param>
	private void RefreshFacebookPanel(bool connected, bool connecting)
	{
		// Set the visible state of the connect and connected UI.
		m_FBConnectRoot.SetActive(!connected);
		m_FBConnectedRoot.SetActive(connected);

		// Update the status message
		if (!connected)
		{
			if (!connecting)
			{
				GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

				// Until the Facebook reward has been received, the prompt shows the hard currency
				// reward amount.
				if (!playerData.GetHasRecievedFacebookIncentive())
				{
					m_FBMessage.text = String.Format(GameText.Get("STR_SOCIAL_FB_CONNECT_REWARD"), GameText.GetCurrencyString(ECurrencyType.Hard, CoreValues.Get().FacebookIncentiveHardCurrency));
				}
				else
				{
					m_FBMessage.text = GameText.Get("STR_SOCIAL_FB_CONNECT");
				}
			}
			else
			{
				m_FBMessage.text = GameText.Get("STR_SOCIAL_CONNECTING");
			}
		}
		else
		{
			m_FBMessage.text = GameText.Get("STR_SOCIAL_FB_CONNECTED");
		}
	}

	/// <summary>
	/// Refreshs the Game Center related UI.
	/// </summary>
	/// <param name="connected">If set to <c>true</c> we're connected to the Game Center.</param>
	private void RefreshGameCenterPanel(bool connected)
	{
		// Set the visible state of the connect and connected UI.
		m_GCConnectRoot.SetActive(!connected);
		m_GCConnectedRoot.SetActive(connected);

		// Update the status message
		if (!connected)
		{
			m_GCMessage.text = GameText.Get("STR_SOCIAL_GC_CONNECT");
		}
		else
		{
			m_GCMessage.text = GameText.Get("STR_SOCIAL_GC_CONNECTED");
		}
	}

	/// <summary>
	/// Refreshs the Google Play Game Services (GPGS) related ui.
	/// </summary>
	/// <param name="connected">If set to <c>true</c> [connected].</param>
	private void RefreshGameServicesPanel(bool connected)
	{
		// Set the visible state of the connect and connected UI.
		m_GPGSConnectRoot.SetActive(!connected);
		m_GPGSConnectedRoot.SetActive(connected);

		// Update the status message
		if (!connected)
		{
			m_GPGSMessage.text = GameText.Get("STR_SOCIAL_GPGS_CONNECT");
		}
		else
		{
			m_GPGSMessage.text = GameText.Get("STR_SOCIAL_GPGS_CONNECTED");
		}
	}

	/// <summary>
	/// Sets the type of the login in game data.
	/// </summary>
	public void ContinueButtonPressed()
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

		// The saved login type follows the order FB, then GC, then GPGS, then Device, so Facebook
		// wins when more than one service is connected.
		if (m_FBConnected)
		{
			playerData.SetLastSocialLoginType("FB");
		}
		else if (m_GCConnected)
		{
			playerData.SetLastSocialLoginType("GC");
		}
		else if (m_GPGSConnected)
		{
			playerData.SetLastSocialLoginType("GPGS");
		}
		else
		{
			playerData.SetLastSocialLoginType("Device");
		}

		UIActions.GetInstance().GoToScreen(s_destinationScreen);
	}

	/// <summary>
	/// Fired when the user presses the Facebook Connect button.
	/// </summary>
	public void FBConnectPressed()
	{
		PTFacebook.Login();
		m_FBLoginAttempted = true;
	}

	public void GPGSConnectPressed()
	{
		PTGPGServicesManager.GetInstance().Authenticate(true);
		m_GPGSLoginAttempted = true;
	}

	/// <summary>
	/// Fired when the user presses the Game Center Connect button, queues a Dialog before changing scenes
	/// </summary>
	public void GCConnectPressed()
	{
		PTUIDialogManager.QueueDialog(m_goToGCDialogDef, PTUIDialogManager.BackgroundMode.Blur);
	}

	/// <summary>
	/// Called after the player dismisses the dialog asking them to confirm 
	/// </summary>
	public void GoToGameCenter()
	{
	}

	/// <summary>
	/// Determines whether the requires login popup is required.
	/// </summary>
	/// <returns><c>true</c> if the requires login popup is required, <c>false</c> otherwise.</returns>
	public static bool RequiresLoginPopup()
	{
		// Are we already logged in on both GC and FB?
		bool FBLoggedIn = PTFacebook.IsLoggedIn();
		bool GCLoggedIn = false;
		bool GPGSLoggedIn = PTGPGServicesManager.GetInstance().IsAuthenticated();

		// if there's no facebook link, there might be a Sparky UID, but if Game Center disconnects, that could cause issues
		if (!FBLoggedIn && !GPGSLoggedIn)
		{
			return true;
		}
			
		// Which one do we want to check that we're logged in on?
		string strSocialLoginType = GameData.GetInstance().GetPlayerData().GetLastSocialLoginType();

		if (strSocialLoginType == "None")
		{
			return true;
		}

		if (strSocialLoginType == "FB" && !FBLoggedIn)
		{
			return true;
		}

		if (strSocialLoginType == "GC" && !GCLoggedIn)
		{
			return true;
		}

		if (strSocialLoginType == "GPGS" && !GPGSLoggedIn)
		{
			return true;
		}

		return false;
	}

	public static void SetDestinationScreen(string strDestScreen)
	{
		s_destinationScreen = strDestScreen;
	}
}
