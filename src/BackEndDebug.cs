/*
 * Shows a rich-text diagnostic panel in a TextMeshPro label, rebuilt every frame while the static
 * ShowBackEndDebug flag is set and hidden otherwise. Awake starts the label empty and disabled.
 * Update then either hides it and returns, or refills one reused StringBuilder and finally writes
 * the text and enables the label. The text covers GameSparks login state, version numbers,
 * server-settings and notification status, an optional patrol seed, the bundle version and the
 * friends list. The flag is static, so toggling it affects every instance at once.
 */
using UnityEngine;
using System.Text;

public class BackEndDebug : MonoBehaviour
{
	[SerializeField]
	TMPro.TextMeshProUGUI	m_label;

	// Static.
	static bool m_showBackEndDebug = false;

	// Constants.
	string white = "<#ffffff>";
	/// <summary>
	/// TextMeshPro colour tags; each stays in effect until the next tag, so most label/value pairs
	/// switch colour twice within one line.
	/// </summary>
	string yellow = "<#ffff00>";
	string green = "<#40ff40>";
	string red = "<#ff4040>";
	// Vars.
	StringBuilder m_stringBuilder = new StringBuilder();

	// Properties.
	public static bool ShowBackEndDebug { get{ return m_showBackEndDebug; } set{ m_showBackEndDebug = value; } }

	// Use this for initialization
	void Awake ()
	{
		// Start empty and hidden so nothing appears until the first Update that finds the flag
		// set.
		m_label.text = string.Empty;
		m_label.enabled = false;
	}

	// Update is called once per frame
	void Update ()
	{
		if(m_showBackEndDebug == false)
		{
			// Hidden on every frame the flag is off; the old text is kept and is replaced on the
			// next frame the flag is on.
			m_label.enabled = false;

			return;
		}

		string strUsername = string.Empty;
		string strDisplayToken = string.Empty;
		string strScreenName = string.Empty;
		string strDisplayName = string.Empty;

		string gsStatus = GSManager.ActivationStatus.ToString();
		string loginType = string.Empty;
		PTVersionNumber reqVer = ServerSettingsInterface.GetInstance().GetGamesparksRequiredClientVersion();
		PTVersionNumber serVer = ServerSettingsInterface.GetInstance().GetGamesparksServerVersion();
		PTVersionNumber curVer = PTVersionNumber.GetCurrentVersionNumber();
		PTVersionNumber latestVer = ServerSettingsInterface.GetInstance().GetVersionNumber("LatestVersion", new PTVersionNumber(0, 0, 0, 0, false));
		// Clearing the builder reuses its buffer instead of allocating a new one per frame;
		// without this, each frame's text would be appended after the last.
		m_stringBuilder.Length = 0;
		// User details are fetched only while GameSparks is active; otherwise the activation
		// status itself is shown as the reason.
		if(GSManager.ActivationStatus == GameSparksActivationStatus.Active)
		{
			// Get user details.
			BackEnd.GetInstance().TestGetGSDetails(ref strUsername, ref strScreenName, ref strDisplayName, ref strDisplayToken, ref loginType);

			// Display display name above all else.
			m_stringBuilder.AppendFormat("{0}FB.IsLoggedIn: {1}{2}\n", white, yellow, FB.IsLoggedIn);
			m_stringBuilder.AppendFormat("{0}UserID: {1}{2}\n", white, yellow, strUsername);
			m_stringBuilder.AppendFormat("{0}Display Name: {1}{2}\n", white, yellow, strDisplayToken);

			// Display whether we're logged in or not.
			if(BackEnd.GetInstance().IsGameSparksLoggedIn)
			{
				// Preview builds are tagged green and live builds red.
				string colour = GameSparksSettings.PreviewBuild ? green : red;
				string serverName = GameSparksSettings.PreviewBuild ? "Preview Server" : "Live Server";
				m_stringBuilder.AppendFormat("{0}Logged In: {1}{2} {3}({4})\n", white, green, strScreenName, colour, serverName);
				m_stringBuilder.AppendFormat("{0}Login Type: {1}{2}\n", white, yellow, loginType);
			}
			else
			{
				m_stringBuilder.AppendFormat("{0}Available: {1}{2}, {3}Logged In: {4}{5}\n", white, green, strDisplayName, white, red, strScreenName);
				m_stringBuilder.AppendFormat("{0}Prev Login: {1}{2}\n", white, yellow, loginType);
			}

			// Stats
			m_stringBuilder.AppendFormat("{0}Activation Status: {1}{2}\n", white, yellow, gsStatus);
		}
		else
		{
			m_stringBuilder.AppendFormat("{0}GameSparks Not Active\n", red);
			m_stringBuilder.AppendFormat("{0}Reason: {1}{2}\n", white, red, GSManager.ActivationStatus);
		}

		// Add a few breaks.
		m_stringBuilder.AppendFormat("\n");
		m_stringBuilder.AppendFormat("{0}Versions:{1} Client: {2}, RequiredClient: {3}, Server: {4}, LatestClient: {5}\n", white, yellow, curVer.ToString(), reqVer.ToString(), serVer.ToString(), latestVer.ToString());
		m_stringBuilder.AppendFormat("{0}PTAntiCheatTime: {1}{2}\n", white, yellow, PTAntiCheatTime.GetDeviceDateTimeUTC().ToString());
		m_stringBuilder.AppendFormat("{0}ServerSettings: {1}Cached: {2}, Server: {3}, {4}{5}\n", white, yellow, ServerSettingsInterface.GetInstance().GetServerSettingsVersionLocal(), ServerSettingsInterface.GetInstance().GetServerSettingsVersionServer(), white, ServerSettingsInterface.GetInstance().GetCheckStatus());
		m_stringBuilder.AppendFormat("{0}Remote Notifications Enabled: {1}\n", white, PTNotifications.GetInstance().IsRegisteredForRemoteNotifications() ? (green + "Yay!") : (red + "Nope!"));
		m_stringBuilder.AppendFormat("{0}Local Notifications Enabled: {1}\n", white, PTNotifications.GetInstance().IsRegisteredForLocalNotifications() ? (green + "Yay!") : (red + "Nope!"));
		m_stringBuilder.AppendFormat("{0}Push Token: {1}{2}\n", white, yellow, PTNotifications.GetInstance().GetDeviceTokenInfo());

		// The seed section is skipped when no PatrolManager instance exists.
		if(PatrolManager.GetInstance() != null)
		{
			// And a slightly bigger break.
			m_stringBuilder.AppendFormat("\n");
			m_stringBuilder.AppendFormat("{0}Patrol Seed: {1}{2}\n", white, yellow, PatrolManager.GetInstance().Seed.ToString());
		}
		string bundleVersion = PTVersionNumber.GetCurrentVersionNumber().ToString();
		if( string.IsNullOrEmpty(bundleVersion) == false)
		{
			m_stringBuilder.AppendFormat("\n");
			// No trailing newline here, so the friends section opens with its own line break.
			m_stringBuilder.AppendFormat("{0}Bundle Version: {1}{2}", white, yellow, bundleVersion);
		}



		if(BackEnd.GetInstance().GetFriends() != null)
		{
			System.Collections.Generic.List<BackEndFriend> friends = BackEnd.GetInstance().GetFriends().GetFriends();

			m_stringBuilder.AppendFormat("\n");
			m_stringBuilder.AppendFormat("{0}Friends List\n", white);

			bool bAtLeastOneFriend = false;

			foreach(BackEndFriend be in friends)
			{
				// Tags start as a single space and accumulate; for the local player the tags so
				// far are replaced by ME!. A Facebook friend with an avatar gives [ FB pic ], and
				// the local player with one gives [ME! pic ].
				string platform = " ";
				if(be.strGameCenterID != string.Empty)
				{
					platform += "GC ";
				}
				if(be.strFacebookID != string.Empty)
				{
					platform += "FB ";
				}
				if(be.bIsLocalPlayer)
				{
					platform = "ME! ";
				}
				if(be.texAvatar != null)
				{
					platform += "pic ";
				}

				string line = "[" + platform + "] - <lv" + be.iLevel.ToString() + "> GS:" + be.iGearRating.ToString() + "  " + be.strDisplayName + "  ID: " + be.strUID;

				// Only non-local entries count, so a list holding just the local player still
				// prints the no-friends line.
				if(!be.bIsLocalPlayer)
				{
					bAtLeastOneFriend = true;
				}

				m_stringBuilder.AppendFormat("{0}{1}\n", yellow, line);
			}

			if(!bAtLeastOneFriend)
			{
				m_stringBuilder.AppendFormat("{0}You have no friends :(\n", red);
			}
		}

		m_label.text = m_stringBuilder.ToString();
		m_label.enabled = true;
	}
}
