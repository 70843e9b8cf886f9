/*
 * Handles the settings-screen buttons for Facebook and Google Play Games sign-in, invites,
 * achievements and leaderboards, and is reached through a static accessor. Every Facebook and
 * Google Play Games handler except InviteFBFriends checks PTInternet.IsConnected first. When
 * offline, the Facebook handlers queue a no-connection dialog and stop, while the Google Play
 * Games handlers do nothing at all. When online, each handler acts on the current sign-in state: a
 * signed-in player is logged out, sent to invites or shown a list, and a signed-out player is sent
 * to log in or authenticate.
 */
using UnityEngine;

public class UIActions_GameServices : MonoBehaviour
{
	/// <summary>
	/// Only the first instance to run Awake sets this, and later instances leave it unchanged.
	/// GetInstance returns null until one instance has woken.
	/// </summary>
	private static UIActions_GameServices s_instance;

	/////////////////////////////////////////////////////////////////////////////////////////
	//
	// METHODS
	//
	/////////////////////////////////////////////////////////////////////////////////////////
	public void Awake()
	{
		if(s_instance == null)
		{
			s_instance = this;
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public static UIActions_GameServices GetInstance()
	{
		return s_instance;
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void ConfigureFacebookLogin()
	{
		// Stops here when offline, because ReportedFacebookConnectivity has already queued the
		// no-connection dialog.
		if(ReportedFacebookConnectivity())
		{
			return;
		}

		// Works as a toggle: a logged-in user is logged out, and anyone else is sent to login.
		bool bIsLoggedIn = PTFacebook.IsLoggedIn();
		if(bIsLoggedIn)
		{
			PTFacebook.Logout();
		}
		else
		{
			PTFacebook.Login();
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void ConfigureGPGSLogin()
	{
		PTGPGServicesManager gpgsMgr = PTGPGServicesManager.GetInstance();
		// When offline this method does nothing and shows no dialog, unlike the Facebook handlers.
		if(PTInternet.IsConnected())
		{
			if(gpgsMgr.IsAuthenticated())
			{
				// Signing out through this button is recorded as a cancel in player data, and an
				// explicit sign-in clears that flag. The flag is written before the sign-out or
				// authenticate call is made.
				GameData.GetInstance().GetPlayerData().SetHasEverCancelledGPGSLogin(true);
				gpgsMgr.SignOut();
			}
			else
			{
				GameData.GetInstance().GetPlayerData().SetHasEverCancelledGPGSLogin(false);
				gpgsMgr.Authenticate(true);
			}	
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void FacebookLoginOrInvite()
	{
		if(ReportedFacebookConnectivity())
		{
			return;
		}

		bool bIsLoggedIn = PTFacebook.IsLoggedIn();
		if(bIsLoggedIn)
		{
			PTFacebook.InviteFriends();
		}
		else
		{
			PTFacebook.Login();
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	private bool ReportedFacebookConnectivity()
	{
		// Returns true when there is no internet connection, after queuing the listed
		// no-connection dialog over a blurred background. Callers treat true as "stop".
		bool bConnecting = !PTInternet.IsConnected();
		if(bConnecting)
		{
			PTUIDialogDefinition dialogDef = PTUIDialogManager.GetListedDialogDef("DialogDef_NoConnectionToFacebook");
			PTUIDialogManager.QueueDialog(dialogDef, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
		}
		return bConnecting;
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void EnterAchievements()
	{
		print("Starting Achievements process... ");
		if(PTInternet.IsConnected())
		{
			// An unauthenticated player is sent to authentication instead, and this call does not
			// show achievements afterwards.
			if(PTGPGServicesManager.GetInstance().IsAuthenticated())
			{
				AchievementManager.ShowAchievements();
			}
			else
			{
				PTGPGServicesManager.GetInstance().Authenticate(true);
			}
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void EnterLeaderboards()
	{
		print("Starting Leaderboards process... ");

		if(PTInternet.IsConnected())
		{
			// Works the same way as EnterAchievements: leaderboards are shown only to an
			// authenticated player, and anyone else is sent to authenticate.
			if(PTGPGServicesManager.GetInstance().IsAuthenticated())
			{
				LeaderboardManager.ShowLeaderboards();
			}
			else
			{
				PTGPGServicesManager.GetInstance().Authenticate(true);
			}
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	private void PromptGameCenterDisabled()
	{
		UIScreen_Settings uissInst = PTUIScreenManager.GetInstance().GetCurrentScreen() as UIScreen_Settings;
		if(uissInst != null)
		{
			uissInst.TriggerNetworkServicesErrorDialog();
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	private void ReAuthenticateGameCenter()
	{
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void ConfigureTwitterLogin()
	{
		print("Starting Twitter log in/out process... ");
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void SignInOutOfPlatformServices()
	{
		print("Starting platform services log in/out process... ");
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void OpenDevicePlatformServices() 
	{
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void InviteFBFriends()
	{
		// Calls invite directly, without the connectivity and login checks that
		// FacebookLoginOrInvite makes.
		PTFacebook.InviteFriends();
	}
}
