using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

/// <summary>
/// The game's wrapper around the GameSparks connection: it signs the player in, keeps who is
/// signed in, and turns the game's server calls into GameSparks requests (custom ones as log
/// events) and their replies into the game's own types. A request that fails gives each caller
/// its failure answer: a null or empty result, false, a fail callback, or a score post reported as
/// timed out (to retry) or removed.
/// </summary>
public class GSManager
{
	protected static TalroLor s_log = TalroLor.Create("GSManager");

	private const string k_deviceOS = "ANDROID";
	private const string k_campaignPostType = "Campaign";
	private const string k_periodicChallengePostType = "PeriodicChallenge";

	private static GSManager s_instance = null;

	private static GameSparksActivationStatus s_activationStatus = GameSparksActivationStatus.Unset;
	private static GameSparksActivationStatus s_previousActivationStatus = GameSparksActivationStatus.Unset;

	private Action<bool> m_onAvailable = null;
	private Action<string> m_onPostScoreTimedOut = null;
	private Action<int> m_onPostScoreSuccess = null;
	private Action<int> m_onRemovePostScoreAttempt = null;

	private GameObject m_connectionObject = null;
	private bool m_isSupported = true;
	private bool m_authenticated = false;
	private string m_userID = string.Empty;
	private string m_userDisplayName = string.Empty;

	#region Creation
	/// <summary>
	/// Creates the one instance and the object that hosts the connection; later calls only swap
	/// in the new callbacks.
	/// </summary>
	public static void Init(Action<GSMessage> onMessage, Action<bool> onAvailable, Action<string> onPostScoreTimedOut, Action<int> onPostScoreSuccess, Action<int> onRemovePostScoreAttempt)
	{
		if (s_instance == null)
		{
			s_instance = new GSManager();
			s_instance.m_connectionObject = new GameObject("GameSparks");
			s_instance.m_connectionObject.AddComponent<GameSparksUnity>();
			UnityEngine.Object.DontDestroyOnLoad(s_instance.m_connectionObject);
		}

		GSMessageHandler._AllMessages = onMessage;
		GS.GameSparksAvailable = s_instance.OnAvailabilityChanged;
		s_instance.m_onAvailable = onAvailable;
		s_instance.m_onPostScoreTimedOut = onPostScoreTimedOut;
		s_instance.m_onPostScoreSuccess = onPostScoreSuccess;
		s_instance.m_onRemovePostScoreAttempt = onRemovePostScoreAttempt;
	}

	/// <summary>
	/// Null until Init has run.
	/// </summary>
	public static GSManager GetInstance()
	{
		return s_instance;
	}

	public static bool IsInstantiated()
	{
		return s_instance != null;
	}

	private void OnAvailabilityChanged(bool available)
	{
		if (!available)
		{
			m_authenticated = false;
		}

		if (m_onAvailable != null)
		{
			m_onAvailable(available);
		}
	}
	#endregion Creation

	#region Status
	/// <summary>
	/// Why the online services are active or blocked; kept even while no instance exists.
	/// </summary>
	public static GameSparksActivationStatus ActivationStatus
	{
		get
		{
			return s_activationStatus;
		}
		set
		{
			s_previousActivationStatus = s_activationStatus;
			s_activationStatus = value;
		}
	}

	/// <summary>
	/// True when the last status set moved the status to this one from another.
	/// </summary>
	public static bool ActivationStatusHasJustChangedTo(GameSparksActivationStatus status)
	{
		return s_activationStatus == status && s_previousActivationStatus != status;
	}

	/// <summary>
	/// Campaign scores are posted as "LevelID_ChallengeID"; any other ID (a periodic challenge's)
	/// comes back whole as the challenge ID with a null level ID. The split is taken only when
	/// both parts name a level and one of its challenges.
	/// </summary>
	public static void ParseLevelAndChallengeStringIDFromFriendBeaten(string friendBeatenID, out string levelID, out string challengeID)
	{
		levelID = null;
		challengeID = friendBeatenID;

		if (string.IsNullOrEmpty(friendBeatenID))
		{
			return;
		}

		int separator = friendBeatenID.IndexOf('_');
		if (separator <= 0 || separator >= friendBeatenID.Length - 1)
		{
			return;
		}

		string level = friendBeatenID.Substring(0, separator);
		string challenge = friendBeatenID.Substring(separator + 1);
		GameDataLevel levelData = GameData.GetInstance().GetLevelByID(level);
		if (levelData != null && levelData.GetChallenge(challenge) != null)
		{
			levelID = level;
			challengeID = challenge;
		}
	}

	public bool IsSupported
	{
		get
		{
			return m_isSupported;
		}
		set
		{
			m_isSupported = value;
		}
	}

	/// <summary>
	/// The server can be reached and the back end is allowed to use it.
	/// </summary>
	public bool IsAvailable()
	{
		return m_isSupported && GS.Available;
	}

	/// <summary>
	/// The connection holds a sign-in that this manager made.
	/// </summary>
	public bool IsAuthenticated()
	{
		return m_authenticated && GS.Authenticated;
	}

	public bool IsLoggedIn()
	{
		return IsAvailable() && IsAuthenticated();
	}

	public string UserID
	{
		get
		{
			return m_userID;
		}
	}

	public string UserDisplayName
	{
		get
		{
			return m_userDisplayName;
		}
	}
	#endregion Status

	#region Connection
	public void Reconnect()
	{
		GS.Reconnect();
	}

	/// <summary>
	/// Ends the server session and forgets the signed-in player.
	/// </summary>
	public void LogOut()
	{
		if (m_authenticated)
		{
			new EndSessionRequest().Send(null);
		}
		ClearUser();
	}

	public void Disconnect()
	{
		GS.Disconnect();
		ClearUser();
	}

	private void ClearUser()
	{
		m_authenticated = false;
		m_userID = string.Empty;
		m_userDisplayName = string.Empty;
	}

	public void FacebookConnectionRequest(string accessToken, Action<AuthenticationResponse> onSuccess, Action<AuthenticationResponse> onFail)
	{
		new FacebookConnectRequest().SetAccessToken(accessToken).Send(response => OnAuthenticationResponse(response, response.UserId, response.DisplayName, onSuccess, onFail));
	}

	/// <summary>
	/// With register set, the account is first registered, and signed in to when the name is
	/// already taken; otherwise it is only signed in to.
	/// </summary>
	public void UsernamePasswordAuthenticationRequest(Action<AuthenticationResponse> onSuccess, Action<AuthenticationResponse> onFail, string userName, string password, string displayName, bool register)
	{
		string safePassword = password ?? string.Empty;
		if (!register)
		{
			SendAuthenticationRequest(userName, safePassword, onSuccess, onFail);
			return;
		}

		new RegistrationRequest().SetUserName(userName).SetPassword(safePassword).SetDisplayName(displayName).Send(response =>
		{
			if (response.HasErrors && response.Errors.GetString("USERNAME") == "TAKEN")
			{
				SendAuthenticationRequest(userName, safePassword, onSuccess, onFail);
				return;
			}
			OnAuthenticationResponse(new AuthenticationResponse(response.BaseData), response.UserId, response.DisplayName, onSuccess, onFail);
		});
	}

	private void SendAuthenticationRequest(string userName, string password, Action<AuthenticationResponse> onSuccess, Action<AuthenticationResponse> onFail)
	{
		new AuthenticationRequest().SetUserName(userName).SetPassword(password).Send(response => OnAuthenticationResponse(response, response.UserId, response.DisplayName, onSuccess, onFail));
	}

	private void OnAuthenticationResponse(AuthenticationResponse response, string userID, string displayName, Action<AuthenticationResponse> onSuccess, Action<AuthenticationResponse> onFail)
	{
		if (response.HasErrors || string.IsNullOrEmpty(userID))
		{
			s_log.Write("Authentication failed: " + response.JSONString, PTLogLevel.Warning);
			ClearUser();
			if (onFail != null)
			{
				onFail(response);
			}
			return;
		}

		m_authenticated = true;
		m_userID = userID;
		m_userDisplayName = displayName ?? string.Empty;
		if (onSuccess != null)
		{
			onSuccess(response);
		}
	}
	#endregion Connection

	#region PlayerDetails
	public void SetPlayerLanguage(string language)
	{
		SendEvent(NewEvent("SET_LANGUAGE").SetEventAttribute("language", language), null);
	}

	public void SetClientVersion(string clientVersion)
	{
		SendEvent(NewEvent("SET_CLIENT_VERSION").SetEventAttribute("version", clientVersion), null);
	}

	public void SetVIPLevel(int vipLevel)
	{
		SendEvent(NewEvent("SET_VIP_LEVEL").SetEventAttribute("vipLevel", vipLevel), null);
	}

	/// <summary>
	/// Sends the knight with the local player's profile stats; KnightProfile reads them back.
	/// </summary>
	public void SendKnightProfile(string profile, int playerLevel, int gearScore)
	{
		KnightProfileStats stats = new KnightProfileStats();
		stats.PopulateForLocalPlayer();
		GSRequestData statsData = new GSRequestData();
		stats.Serialise(statsData);

		LogEventRequest request = NewEvent("SET_KNIGHT_PROFILE")
			.SetEventAttribute("profile", profile)
			.SetEventAttribute("level", playerLevel)
			.SetEventAttribute("gearScore", gearScore)
			.SetEventAttribute("stats", statsData);
		SendEvent(request, null);
	}

	/// <summary>
	/// Answers with the player's profile, or null when it could not be had.
	/// </summary>
	public void RequestKnightProfile(string playerId, Action<KnightProfile> onReceived)
	{
		SendEvent(NewEvent("GET_KNIGHT_PROFILE").SetEventAttribute("playerId", playerId), scriptData =>
		{
			KnightProfile profile = null;
			if (scriptData != null && scriptData.ContainsKey("profile"))
			{
				KnightState knight = new KnightState();
				if (knight.DeserialiseFromBase64EncodedXML(scriptData.GetString("profile")))
				{
					KnightProfileStats stats = new KnightProfileStats();
					stats.Deserialise(scriptData.GetGSData("stats") ?? new GSData());
					profile = new KnightProfile(knight, stats, scriptData);
				}
			}

			if (onReceived != null)
			{
				onReceived(profile);
			}
		});
	}

	/// <summary>
	/// Registers the device's push token; without a token nothing is sent.
	/// </summary>
	public void SendPushRegistrationRequest()
	{
		string deviceToken = PTNotifications.GetInstance().GetCurrentDeviceToken();
		if (string.IsNullOrEmpty(deviceToken))
		{
			return;
		}

		new PushRegistrationRequest().SetPushId(deviceToken).SetDeviceOS(k_deviceOS).Send(response =>
		{
			if (response.HasErrors)
			{
				s_log.Write("Push registration failed: " + response.JSONString, PTLogLevel.Warning);
			}
		});
	}

	/// <summary>
	/// The name is kept only once the server has taken it.
	/// </summary>
	public void RequestChangeDisplayName(string displayName)
	{
		new ChangeUserDetailsRequest().SetDisplayName(displayName).Send(response =>
		{
			if (!response.HasErrors)
			{
				m_userDisplayName = displayName;
			}
		});
	}
	#endregion PlayerDetails

	#region Friends
	/// <summary>
	/// Answers with the friends as string-keyed dictionaries, or null when they could not be had.
	/// </summary>
	public void RequestFriends(string facebookID, string displayName, string gameCenterID, string externalFriends, List<string> externalFriendIDs, Action<IList> onReceived)
	{
		GSRequestData externalIDs = new GSRequestData();
		externalIDs.AddStringList("ids", externalFriendIDs);

		LogEventRequest request = NewEvent("GET_FRIENDS")
			.SetEventAttribute("facebookId", facebookID ?? string.Empty)
			.SetEventAttribute("displayName", displayName ?? string.Empty)
			.SetEventAttribute("gameCenterId", gameCenterID ?? string.Empty)
			.SetEventAttribute("externalFriends", externalFriends ?? string.Empty)
			.SetEventAttribute("externalFriendIds", externalIDs);
		SendEvent(request, scriptData =>
		{
			if (onReceived != null)
			{
				onReceived(scriptData == null ? null : ToDictionaryList(scriptData.GetGSDataList("friends")));
			}
		});
	}
	#endregion Friends

	#region Leaderboards
	/// <summary>
	/// Answers with the rows, or an empty list when none could be had. A partition picks the
	/// leaderboard "ID.partitionName.partitionKey".
	/// </summary>
	public void RequestLeaderboardData(string leaderboardID, string partitionName, string partitionKey, int maxEntries, LeaderboardView view, Action<List<LeaderboardUser>> onReceived)
	{
		string shortCode = leaderboardID;
		if (!string.IsNullOrEmpty(partitionName) && !string.IsNullOrEmpty(partitionKey))
		{
			shortCode = leaderboardID + "." + partitionName + "." + partitionKey;
		}

		if (view == LeaderboardView.MyScore)
		{
			new AroundMeLeaderboardRequest().SetLeaderboardShortCode(shortCode).SetEntryCount(maxEntries).Send(response => OnLeaderboardData(response, onReceived));
		}
		else
		{
			new LeaderboardDataRequest().SetLeaderboardShortCode(shortCode).SetEntryCount(maxEntries).SetSocial(view == LeaderboardView.Friends).Send(response => OnLeaderboardData(response, onReceived));
		}
	}

	private void OnLeaderboardData(LeaderboardDataResponse response, Action<List<LeaderboardUser>> onReceived)
	{
		List<LeaderboardUser> users = new List<LeaderboardUser>();
		if (!response.HasErrors)
		{
			BackEndFriends friends = BackEnd.GetInstance().GetFriends();
			foreach (LeaderboardData row in response.Data)
			{
				LeaderboardUser user = new LeaderboardUser();
				user.strUID = row.UserId ?? user.strUID;
				user.strDisplayName = row.UserName ?? user.strDisplayName;
				user.iRank = row.Rank ?? 0;
				user.iScore = row.GetNumberValue("SCORE") ?? 0;
				user.iLevel = (int)(row.GetNumberValue("LEVEL") ?? user.iLevel);
				user.iGearRating = (int)(row.GetNumberValue("GEAR") ?? 0);
				user.bIsLocalPlayer = user.strUID == m_userID;
				user.bIsFriend = friends.GetFriendByUserID(user.strUID) != null;
				users.Add(user);
			}
		}

		if (onReceived != null)
		{
			onReceived(users);
		}
	}

	public void SyncLeaderboards()
	{
		SendEvent(NewEvent("SYNC_LEADERBOARDS"), null);
	}
	#endregion Leaderboards

	#region Scores
	/// <summary>
	/// Reports the post through Init's callbacks: success, timed out (sent again later) or removed
	/// (the server refused it); friends whose scores were beaten go to onFriendBeaten.
	/// </summary>
	public void PostScore(int score, string challengeID, int level, List<BackEndFriend> friends, Action<string, string> onFriendBeaten)
	{
		LogEventRequest request = NewEvent("POST_SCORE")
			.SetEventAttribute("SCORE", score)
			.SetEventAttribute("challengeId", challengeID)
			.SetEventAttribute("LEVEL", level)
			.SetEventAttribute("friends", FriendIDs(friends));
		request.Send(response =>
		{
			if (!OnScorePostResponse(response, k_campaignPostType, score))
			{
				return;
			}
			ReportFriendsBeaten(response.ScriptData, challengeID, onFriendBeaten);
		});
	}

	/// <summary>
	/// Asks for the player's rank, tier and the number taking part, posting the score first when
	/// one is given (-1 for none). The answer goes to onReceived(rank, tier, participants, score)
	/// only on success; the post itself is reported as in PostScore.
	/// </summary>
	public void RequestPeriodicChallengeRankAndTierAndParticipantCountAndOptionallyPostScore(string periodicChallengeID, int periodicChallengeIndex, Action<int, int, int, int> onReceived, int optionalScore, List<BackEndFriend> friends, Action<string, string> onFriendBeaten)
	{
		LogEventRequest request = NewEvent("PERIODIC_CHALLENGE_RANK")
			.SetEventAttribute("challengeId", periodicChallengeID)
			.SetEventAttribute("challengeIndex", periodicChallengeIndex)
			.SetEventAttribute("SCORE", optionalScore)
			.SetEventAttribute("friends", FriendIDs(friends));
		request.Send(response =>
		{
			if (!OnScorePostResponse(response, k_periodicChallengePostType, optionalScore))
			{
				return;
			}

			GSData scriptData = response.ScriptData ?? new GSData();
			if (onReceived != null)
			{
				onReceived(GSDataHelper.GetIntWithDefault(scriptData, "rank", -1), GSDataHelper.GetIntWithDefault(scriptData, "tier", -1), GSDataHelper.GetIntWithDefault(scriptData, "participants", 0), GSDataHelper.GetIntWithDefault(scriptData, "score", optionalScore));
			}
			ReportFriendsBeaten(scriptData, periodicChallengeID, onFriendBeaten);
		});
	}

	/// <summary>
	/// A reply that never reached the server (a timeout, or no server) counts as timed out, any
	/// other error as refused. Returns whether the post succeeded.
	/// </summary>
	private bool OnScorePostResponse(LogEventResponse response, string postType, int score)
	{
		if (!response.HasErrors)
		{
			if (m_onPostScoreSuccess != null)
			{
				m_onPostScoreSuccess(score);
			}
			return true;
		}

		GSData errors = response.Errors ?? new GSData();
		if (errors.ContainsKey("timeout") || errors.ContainsKey("server"))
		{
			if (m_onPostScoreTimedOut != null)
			{
				m_onPostScoreTimedOut(postType);
			}
		}
		else if (m_onRemovePostScoreAttempt != null)
		{
			m_onRemovePostScoreAttempt(score);
		}
		return false;
	}

	private static void ReportFriendsBeaten(GSData scriptData, string challengeID, Action<string, string> onFriendBeaten)
	{
		if (scriptData == null || onFriendBeaten == null)
		{
			return;
		}

		List<string> beaten = scriptData.GetStringList("friendsBeaten");
		if (beaten == null)
		{
			return;
		}

		for (int i = 0; i < beaten.Count; ++i)
		{
			onFriendBeaten(beaten[i], challengeID);
		}
	}

	private static GSRequestData FriendIDs(List<BackEndFriend> friends)
	{
		List<string> ids = new List<string>();
		for (int i = 0; i < friends.Count; ++i)
		{
			if (!friends[i].bIsLocalPlayer)
			{
				ids.Add(friends[i].strUID);
			}
		}

		GSRequestData data = new GSRequestData();
		data.AddStringList("ids", ids);
		return data;
	}
	#endregion Scores

	#region PeriodicChallenges
	/// <summary>
	/// Answers with each challenge as a string-keyed dictionary; nothing is answered on failure,
	/// so the challenges already held stay as they are.
	/// </summary>
	public void RequestAllAvailablePeriodicChallenges(Action<List<object>> onReceived)
	{
		SendEvent(NewEvent("GET_PERIODIC_CHALLENGES"), scriptData =>
		{
			if (scriptData != null && onReceived != null)
			{
				onReceived(ToDictionaryList(scriptData.GetGSDataList("challenges")) ?? new List<object>());
			}
		});
	}

	/// <summary>
	/// Answers with the challenge's state on the day of the seed; nothing is answered on failure.
	/// </summary>
	public void GetPCStateForSpecificDate(string periodicChallengeID, int seed, Action<Dictionary<string, object>> onReceived)
	{
		LogEventRequest request = NewEvent("GET_PERIODIC_CHALLENGE_FOR_DATE")
			.SetEventAttribute("challengeId", periodicChallengeID)
			.SetEventAttribute("seed", seed);
		SendEvent(request, scriptData =>
		{
			GSData challenge = scriptData == null ? null : scriptData.GetGSData("challenge");
			if (challenge != null && onReceived != null)
			{
				onReceived(new Dictionary<string, object>(challenge.BaseData));
			}
		});
	}

	public void MarkTestEventCompleted()
	{
		SendEvent(NewEvent("MARK_TEST_EVENT_COMPLETED"), null);
	}
	#endregion PeriodicChallenges

	#region Rewards
	/// <summary>
	/// Answers with the rewards waiting on the server, or null when they could not be had.
	/// </summary>
	public void RequestPendingRewards(Action<List<GSRewardsData>> onReceived)
	{
		SendEvent(NewEvent("GET_PENDING_REWARDS"), scriptData =>
		{
			List<GSRewardsData> rewards = null;
			List<GSData> rewardList = scriptData == null ? null : scriptData.GetGSDataList("rewards");
			if (rewardList != null)
			{
				rewards = new List<GSRewardsData>();
				for (int i = 0; i < rewardList.Count; ++i)
				{
					rewards.Add(ToRewardsData(rewardList[i]));
				}
			}

			if (onReceived != null)
			{
				onReceived(rewards);
			}
		});
	}

	/// <summary>
	/// The reward may be given only once the server has removed it: onSuccess then, onFail with a
	/// message for the player otherwise.
	/// </summary>
	public void TryRemovingPendingRewards(GSRewardsData rewardsData, Action<string> onSuccess, Action<string> onFail)
	{
		LogEventRequest request = NewEvent("REMOVE_PENDING_REWARD").SetEventAttribute("rewardId", rewardsData.ServerRewardUID);
		request.Send(response =>
		{
			GSData scriptData = response.ScriptData;
			bool removed = !response.HasErrors && scriptData != null && scriptData.GetBoolean("removed") == true;
			if (removed)
			{
				if (onSuccess != null)
				{
					onSuccess(rewardsData.ServerRewardUID);
				}
			}
			else if (onFail != null)
			{
				onFail(GameText.Get("STR_SERVER_NOT_AVAILABLE_1"));
			}
		});
	}

	private static GSRewardsData ToRewardsData(GSData data)
	{
		IDictionary<string, object> values = data.BaseData;
		GSRewardsData reward = new GSRewardsData();
		reward.ServerRewardUID = PTBackEndUtil.GetString(values, "ServerRewardUID", string.Empty);
		reward.PlayerID = PTBackEndUtil.GetString(values, "PlayerID", string.Empty);
		reward.RewardTimeStampRef = PTBackEndUtil.GetString(values, "RewardTimeStampRef", string.Empty);
		reward.RewardSource = PTBackEndUtil.GetString(values, "RewardSource", string.Empty);
		reward.ChallengeName = PTBackEndUtil.GetString(values, "ChallengeName", string.Empty);
		reward.RewardIDs = data.GetStringList("RewardIDs") ?? new List<string>();
		reward.PlayerRankTierAchieved = PTBackEndUtil.GetInt(values, "PlayerRankTierAchieved", 0);
		reward.PlayerLBRank = PTBackEndUtil.GetInt(values, "PlayerLBRank", 0);
		reward.NumParticipants = PTBackEndUtil.GetInt(values, "NumParticipants", 0);
		reward.PlayerScore = PTBackEndUtil.GetInt(values, "PlayerScore", 0);
		reward.BestPlayerName = PTBackEndUtil.GetString(values, "BestPlayerName", string.Empty);
		reward.BestPlayerScore = PTBackEndUtil.GetInt(values, "BestPlayerScore", 0);
		reward.isFromPeriodicChallenge = PTBackEndUtil.GetBool(values, "isFromPeriodicChallenge", false);
		return reward;
	}
	#endregion Rewards

	#region DailyRewards
	/// <summary>
	/// Answers with the day's rewards as the server has them, or null when they could not be had.
	/// </summary>
	public void CheckDailyRewards(Action<DailyRewardResponse> onReceived, int desiredReward, int additionalHours)
	{
		LogEventRequest request = NewEvent("CHECK_DAILY_REWARDS")
			.SetEventAttribute("desiredReward", desiredReward)
			.SetEventAttribute("additionalHours", additionalHours);
		SendEvent(request, scriptData =>
		{
			DailyRewardResponse dailyRewards = null;
			GSData data = scriptData == null ? null : scriptData.GetGSData("dailyRewards");
			if (data != null)
			{
				dailyRewards = JsonUtility.FromJson<DailyRewardResponse>(data.JSON);
			}

			if (onReceived != null)
			{
				onReceived(dailyRewards);
			}
		});
	}

	/// <summary>
	/// Answers true only when the server has recorded the claim.
	/// </summary>
	public void ClaimDailyRewardFromServer(Action<bool> onClaimed, bool claimRegular, bool claimVIP)
	{
		LogEventRequest request = NewEvent("CLAIM_DAILY_REWARD")
			.SetEventAttribute("claimRegular", claimRegular ? 1 : 0)
			.SetEventAttribute("claimVIP", claimVIP ? 1 : 0);
		SendEvent(request, scriptData =>
		{
			if (onClaimed != null)
			{
				onClaimed(scriptData != null && scriptData.GetBoolean("claimed") == true);
			}
		});
	}

	public void ResetDailyRewardValuesOnServer()
	{
		SendEvent(NewEvent("RESET_DAILY_REWARDS"), null);
	}
	#endregion DailyRewards

	#region Requests
	private static LogEventRequest NewEvent(string eventKey)
	{
		return new LogEventRequest().SetEventKey(eventKey);
	}

	/// <summary>
	/// Sends a custom event; onReply gets the reply's script data, or null when it failed.
	/// </summary>
	private static void SendEvent(LogEventRequest request, Action<GSData> onReply)
	{
		request.Send(response =>
		{
			GSData scriptData = null;
			if (response.HasErrors)
			{
				s_log.Write("Request failed: " + response.JSONString, PTLogLevel.Network);
			}
			else
			{
				scriptData = response.ScriptData ?? new GSData();
			}

			if (onReply != null)
			{
				onReply(scriptData);
			}
		});
	}

	private static List<object> ToDictionaryList(List<GSData> list)
	{
		if (list == null)
		{
			return null;
		}

		List<object> result = new List<object>(list.Count);
		for (int i = 0; i < list.Count; ++i)
		{
			result.Add(new Dictionary<string, object>(list[i].BaseData));
		}
		return result;
	}
	#endregion Requests
}
