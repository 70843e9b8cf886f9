using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the friends list, refreshes it on a timer, loads avatars and queues score-beaten popups.
/// </summary>
public class BackEndFriends
{
	// GS friends list.

	// Vars.
	DateTime	m_nextFriendsListRefresh;
	List<BackEndFriend> m_friends = new List<BackEndFriend>();
	/// <summary>
	/// Avatar checks start due right away, so the first pass happens on the first Update after
	/// avatars are awaited.
	/// </summary>
	DateTime	m_nextAvatarCheck = System.DateTime.Now;
	DateTime	m_nextAvatarRecievedCheck = System.DateTime.Now;
	/// <summary>
	/// Two seconds between passes that only collect avatars already received, with no new requests.
	/// </summary>
	TimeSpan	m_avatarRecieveInterval = new TimeSpan(0, 0, 2);
	bool		m_isAwaitingAvatars = false;
	bool		m_refreshExternalFriends = false;
	bool		m_refreshRequested = false;

	// Constructor.
	public BackEndFriends()
	{
		// Refresh starts due, so the first Update asks for the list.
		m_nextFriendsListRefresh = System.DateTime.Now;
	}

	/// <summary>
	/// Resets this instance.
	/// </summary>
	public void Reset()
	{
		// Clears the list and flags and makes every timer due at once, like a fresh instance.
		m_friends.Clear();

		m_isAwaitingAvatars = false;
		m_refreshExternalFriends = false;
		m_refreshRequested = false;

		m_nextFriendsListRefresh = System.DateTime.Now;
		m_nextAvatarCheck = System.DateTime.Now;
		m_nextAvatarRecievedCheck = System.DateTime.Now;
	}

	/// <summary>
	/// Refreshs the friends list.
	/// </summary>
	/// <param name="bRefreshExternalFriends">If set to <c>true</c> refresh external friends.</param>
	public void RefreshFriendsList(bool bRefreshExternalFriends = false)
	{
		// Only marks the refresh; the request goes out from Update once the Facebook name is
		// known.
		m_refreshRequested = true;
		m_refreshExternalFriends = bRefreshExternalFriends;

		// Set next refresh time now.
		m_nextFriendsListRefresh = System.DateTime.Now + BackEnd.GetInstance().GetRefreshInterval(RefreshInterval.FriendsList);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		// Timed refresh; RefreshFriendsList moves the next refresh time forward, so this fires
		// once per interval.
		if(System.DateTime.Now > m_nextFriendsListRefresh)
		{
			RefreshFriendsList(true);
		}

		// No more external friend updating (we get updates from custom GS calls now).
		if(m_refreshExternalFriends)
		{
			// The external-refresh flag is cleared every frame and never read, so it has no
			// effect.
			m_refreshExternalFriends = false;
		}

		// If requested, check that all variables required for refresh are filled in.
		if(m_refreshRequested)
		{
			// Haven't got all the names we need to get a complete friends list yet.
			bool isWaitingOnName = false;
			// With Facebook logged in, the refresh waits until the user name arrives; otherwise it
			// runs now.
			if(PTFacebook.IsLoggedIn())
			{
				isWaitingOnName |= (PTFacebook.UserName == null);
			}

			if(!isWaitingOnName)
			{
				m_refreshRequested = false;
				GetFriendsList();
			}
		}

		// Check for avatars being loaded.
		if(m_isAwaitingAvatars)
		{
			// Full pass on the AvatarRequest interval: picks up cached textures and asks for the
			// rest.
			if(System.DateTime.Now > m_nextAvatarCheck)
			{
				m_nextAvatarCheck = System.DateTime.Now + BackEnd.GetInstance().GetRefreshInterval(RefreshInterval.AvatarRequest);
				GetAvatarPics();
			}
			// Faster pass every two seconds that only picks up textures already received.
			if(System.DateTime.Now > m_nextAvatarRecievedCheck)
			{
				m_nextAvatarRecievedCheck = System.DateTime.Now + m_avatarRecieveInterval;
				GetAvatarPics(true);
			}
		}

		// Display score beaten popups for any friends we've beaten since last checking.
		DisplayScoreBeatenPopups();
	}

	/// <summary>
	/// Gets the friends list.
	/// </summary>
	public void GetFriendsList()
	{
		BackEnd.GetInstance().RequestCombinedFriends(OnFriendsReceived);
	}

	/// <summary>
	/// Parses the friend data.
	/// </summary>
	/// <returns>The friend data.</returns>
	/// <param name="friendData">Friend data.</param>
	public void OnFriendsReceived(IList friendData)
	{
		// Free up any existing friends.
		m_friends.Clear();

		// Add ourselves to the top of the friends list.
		BackEndFriend myself = new BackEndFriend();
		myself.strUID = BackEnd.GetInstance().GameSparksUserID;
		myself.strDisplayName = BackEnd.GetInstance().GameSparksDisplayName;
		myself.strFacebookID = PTFacebook.UserID;
		myself.strGameCenterID = BackEnd.GetInstance().GameCenterPlayerID;
		myself.iLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
		myself.iGearRating = GameData.GetInstance().GetPlayerData().GetPlayerKnightGearScore();
		myself.iDefaultAvatar = 0;
		myself.bIsLocalPlayer = true;
		m_friends.Add(myself);

		// Parse friend data into a manageable format.
		if(friendData != null)
		{
			// Parse each friend.
			foreach(object entry in friendData)
			{
				// Each entry must be a string-keyed dictionary; anything else throws on the cast.
				IDictionary<string, object> obj = (IDictionary<string, object>) entry;

				BackEndFriend friend = new BackEndFriend();
				// Missing keys keep the BackEndFriend defaults, e.g. UID "NULL" and name
				// "UNKNOWN".
				friend.strUID = PTBackEndUtil.GetString(obj, "userId", friend.strUID);
				friend.strDisplayName = PTBackEndUtil.GetString(obj, "userName", friend.strDisplayName);
				friend.strFacebookID = PTBackEndUtil.GetString(obj, "facebookId", friend.strFacebookID);
				friend.strGameCenterID = PTBackEndUtil.GetString(obj, "gameCenterId", friend.strGameCenterID);
				friend.strFacebookName = PTBackEndUtil.GetString(obj, "facebookName", friend.strFacebookName);
				friend.strGameCenterName = PTBackEndUtil.GetString(obj, "gameCenterName", friend.strGameCenterName);
				friend.iLevel = PTBackEndUtil.GetInt(obj, "level", friend.iLevel);
				friend.iGearRating = PTBackEndUtil.GetInt(obj, "gearRating", friend.iGearRating);
				friend.iDefaultAvatar = PTBackEndUtil.GetInt(obj, "avatar", friend.iDefaultAvatar);
				m_friends.Add(friend);
			}
		}

		// Start Loading any needed avatars.
		GetAvatarPics();
	}

	/// <summary>
	/// Gets the number friends.
	/// </summary>
	/// <returns>The number friends.</returns>
	public int GetNumFriends()
	{
		return m_friends.Count;
	}

	/// <summary>
	/// Gets the friends.
	/// </summary>
	/// <returns>The friends.</returns>
	public List<BackEndFriend> GetFriends()
	{
		return m_friends;
	}

	/// <summary>
	/// Gets the friend by user ID.
	/// </summary>
	/// <returns>The friend by user ID.</returns>
	/// <param name="strUID">String User ID.</param>
	public BackEndFriend GetFriendByUserID (string strUID)
	{
		// Linear search returning the first match; null when the UID is absent.
		int friendCount = m_friends.Count;
		for(int j = 0; j < friendCount; j ++)
		{
			if (m_friends[j].strUID == strUID)
			{
				return m_friends[j];
			}
		}
		return null;
	}

	/// <summary>
	/// With bOnlyCheckForRecieved, takes textures that have arrived but sends no new requests.
	/// </summary>
	protected void GetAvatarPics(bool bOnlyCheckForRecieved=false)
	{
		int friendsCount = m_friends.Count;

		int stillLoading = 0;

		// Check to see if any friends still need avatars.
		for(int j = 0; j < friendsCount; j ++)
		{
			BackEndFriend friend = m_friends[j];

			// Friends still on the default avatar are retried until a real texture arrives.
			if(friend.texAvatar == null || friend.bHasDefaultAvatar)
			{
				// Get the avatar if facebook.
				if(!string.IsNullOrEmpty(friend.strFacebookID) && (PTFacebook.IsLoggedIn()))
				{
					// Try and grab the cached friend texture first.
					Texture2D tex = PTFacebook.GetFriendAvatarTexture(friend.strFacebookID);
					if(tex != null)
					{
						// Clamp stops the edges of the picture tiling when it is drawn.
						tex.wrapMode = TextureWrapMode.Clamp;
						friend.texAvatar = tex;
						friend.bHasDefaultAvatar = false;
					}
					else if(!bOnlyCheckForRecieved)
					{
						PTFacebook.RequestFriendAvatar(friend.strFacebookID);
					}
				}
				else if(!string.IsNullOrEmpty(friend.strGameCenterID))
				{
					// GAME CENTER (iOS ONLY).
				}
				else if(friend.bIsLocalPlayer && string.IsNullOrEmpty(friend.strFacebookID) && PTGPGServicesManager.GetInstance().IsAuthenticated())
				{
					// OUR GOOGLE PLUS AVATAR (ANDROID ONLY).
					// Will need to do this at start-up, rather than waiting for friends list.
					Texture2D tex = PTGPGServicesManager.GetInstance().GetLocalPlayerImage();
					if(tex != null)
					{
						// This texture doesn't have linear wrapping. Set it so tiling won't appear on illustration near below.
						tex.wrapMode = TextureWrapMode.Clamp;
						friend.texAvatar = tex;
						friend.bHasDefaultAvatar = false;	// make sure no avatars is false
					}
				}
			}

			// A friend with no source, such as Game Center only, counts as loading on every pass,
			// which keeps the checks running.
			if(friend.texAvatar == null || friend.bHasDefaultAvatar)
			{
				stillLoading++;
			}
		}

		// Update status.
		m_isAwaitingAvatars = (stillLoading > 0);
	}

	/// <summary>
	/// Displays the score beaten popups.
	/// </summary>
	public void DisplayScoreBeatenPopups()
	{
		foreach(BackEndFriend friend in m_friends)
		{
			// Only friends marked by SetScoreBeat get a popup.
			if (friend.strScoreBeatChallengeId == null)
			{
				continue;
			}

			string strLevelID;
			string strChallengeID;
			GSManager.ParseLevelAndChallengeStringIDFromFriendBeaten(friend.strScoreBeatChallengeId, out strLevelID, out strChallengeID);

			PTUINotification notification = PTUINotificationManager.GetListedNotification("UIScoreBeatNotification");
			UIScoreBeatNotificationData data = null;
			// A null level ID means the challenge ID is shown as a localisation ID with no level
			// name.
			if(strLevelID != null)
			{
				GameDataLevel level = GameData.GetInstance().GetLevelByID(strLevelID);
				GameDataChallenge challenge = level.GetChallenge(strChallengeID);
				data = new UIScoreBeatNotificationData(notification, friend, level.GetName(), challenge.GetChallengeIdStringLocalisationId());
			}
			else
			{
				string strLocId = strChallengeID;

				data = new UIScoreBeatNotificationData(notification, friend, null, strLocId);
			}

			PTUINotificationManager.QueueEntry(data);
			// Cleared after queuing so each beaten score shows once.
			friend.strScoreBeatChallengeId = null;
		}
	}

	/// <summary>
	/// Sets the score beat.
	/// </summary>
	/// <param name="strFriendId">String friend identifier.</param>
	/// <param name="strChallengeId">String challenge identifier.</param>
	public void SetScoreBeat(string strFriendId, string strChallengeId)
	{
		// Marks every entry with that UID, not just the first.
		foreach(BackEndFriend friend in m_friends)
		{
			if (friend.strUID == strFriendId)
			{
				friend.strScoreBeatChallengeId = strChallengeId;
			}
		}
	}

/*------------------------------------------------------------------------------------------------*/

	/// <summary>
	/// Debugs the score beat notification display.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_LOCAL_SCORE_BEAT_NOTIFICATION_DISPLAY")]
	void Conditional_DebugLocalScoreBeatNotificationDisplay()
	{
	}
}
