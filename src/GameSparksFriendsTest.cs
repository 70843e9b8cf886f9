/*
 * Defines a reward record whose equality depends only on its server UID, and a behaviour that
 * copies the first friends' avatars and names into fixed UI slots each time the back end's
 * RetryLogin interval elapses. Start only schedules the first refresh, so nothing shows until one
 * interval has passed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine.UI;

public struct GSRewardsData : System.IEquatable<GSRewardsData>
{
	public string ServerRewardUID;
	public string PlayerID;
	public string RewardTimeStampRef;
	public string RewardSource;
	public string ChallengeName;
	public List<string> RewardIDs;
	public int PlayerRankTierAchieved;
	public int PlayerLBRank;
	public int NumParticipants;
	public int PlayerScore;
	public string BestPlayerName;
	public int BestPlayerScore;
	public bool isFromPeriodicChallenge;

	/// <summary>
	/// Reads the seed from the part after the first underscore, else from the whole string: "x_42"
	/// gives 42, "17" gives 17, and "x_y" gives -1 because the whole-string parse also fails.
	/// </summary>
	public int GetItemGenerationSeed()
	{
		var retVal = -1;

		// new style
		if(RewardTimeStampRef.Contains("_"))
		{
			var split = RewardTimeStampRef.Split('_');
			if(int.TryParse(split[1], out retVal))
			{
				return retVal;
			}
		}

		if(int.TryParse(RewardTimeStampRef, out retVal))
		{
			return retVal;
		}

		return -1;
	}

	public bool Equals(GSRewardsData other)
	{
		return ServerRewardUID == other.ServerRewardUID;
	}
}

public class GameSparksFriendsTest : MonoBehaviour 
{
	[SerializeField] List<RawImage> m_friendAvatars;
	[SerializeField] List<Text> m_friendNames;

	private DateTime m_nextFriendsListRefresh = new DateTime();

	// Use this for initialization
	void Start ()
	{
		m_nextFriendsListRefresh = DateTime.Now + BackEnd.GetInstance().GetRefreshInterval(RefreshInterval.RetryLogin);
	}

	
	// Update is called once per frame
	void Update () 
	{	
		//check if ready to refresh
		if(DateTime.Now > m_nextFriendsListRefresh)
		{
			m_nextFriendsListRefresh = DateTime.Now + BackEnd.GetInstance().GetRefreshInterval(RefreshInterval.RetryLogin);

			List<BackEndFriend> backEndFriends = BackEnd.GetInstance().TestGetBackEndFriends();

			if(backEndFriends != null && backEndFriends.Count > 0)
			{
				// Loops over the avatar slots, so m_friendNames needs at least as many entries;
				// slots beyond the friend count keep their previous contents.
				for(int friendIndex=0; friendIndex  < m_friendAvatars.Count; friendIndex++)
				{
					if(friendIndex < backEndFriends.Count)
					{
						m_friendAvatars[friendIndex].texture = backEndFriends[friendIndex].texAvatar;
						m_friendNames[friendIndex].text = backEndFriends[friendIndex].strDisplayName;
					}
				}
			}
		}
	}
}
