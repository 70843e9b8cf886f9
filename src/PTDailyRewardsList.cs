using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PTDailyRewardsList
{
	/// <summary>
	/// Selects which window of days GetRewardsFromList returns relative to today.
	/// </summary>
	private enum RewardsQueryTypes
	{
		Past = 0,	/* <---- returns items in the experience timeline BEFORE today */
		Current,	/* <---- only returns a reward for today */
		Future		/* <---- returns items in the experience timeline AFTER today */
	}
	

	[System.Serializable]
	public class DailyRewardInfo
	{
		public bool IsSpecial;
		public string RewardID = string.Empty;
		public string VIPRewardID = string.Empty;
	}
	

	public List<DailyRewardInfo> RewardsList = new List<DailyRewardInfo>();


	public PTDailyRewardsList()
	{
	}
	
	public PTDailyRewardsList(List<DailyRewardInfo> rewardsList)
	{
		this.RewardsList = rewardsList;
	}

	
	/// <summary>
	/// Call to get the rewards that fall in the experience timeline BEFORE today.
	/// </summary>
	public List<DailyRewardInfo> GetPastRewards(int numberToGet, int todaysIndex)
	{
		// Returns the numberToGet days ending the day before todaysIndex.
		return GetRewardsFromList(todaysIndex, numberToGet, RewardsQueryTypes.Past);
	}
	
	
	/// <summary>
	/// Call to get today's reward (if it's within the timeline).
	/// </summary>
	public DailyRewardInfo GetTodaysReward(int todaysIndex)
	{
		List<DailyRewardInfo> results = GetRewardsFromList(todaysIndex, 1, RewardsQueryTypes.Current);
		// Any other result, including empty, yields null.
		if (results != null && results.Count == 1)
		{
			return results[0];
		}
		else
		{
			return null;
		}
	}
	
	
	/// <summary>
	/// Call to get the rewards that fall in the experience timeline AFTER today.
	/// </summary>
	public List<DailyRewardInfo> GetFutureRewards(int numberToGet, int todaysIndex)
	{
		// Starts the day after todaysIndex.
		return GetRewardsFromList(todaysIndex, numberToGet, RewardsQueryTypes.Future);
	}


	public string GetTodaysVIPReward(int todaysIndex)
	{
		List<DailyRewardInfo> results = GetRewardsFromList(todaysIndex, 1, RewardsQueryTypes.Current);
		// Returns an empty string instead of null when there is no reward.
		return (results != null && results.Count == 1) ? results[0].VIPRewardID : string.Empty;
	}


	// ---------------- Helpers
	
	private List<DailyRewardInfo> GetRewardsFromList(int todaysIndex, int numberToGet, RewardsQueryTypes queryType)
	{
		// Sanity checks
		List<DailyRewardInfo> rewardsAmount = new List<DailyRewardInfo>();
		// todaysIndex is 1-based, so 0 or below returns an empty list.
		if (todaysIndex <= 0)
		{
			return rewardsAmount;
		}
		if (RewardsList == null || RewardsList.Count == 0)
		{
			return rewardsAmount;
		}
		if (numberToGet <= 0)
		{
			return rewardsAmount;
		}
		
		// What's the starting index to look for?
		int startingIndex = 1;
		switch (queryType)
		{
			case RewardsQueryTypes.Past:
				// For example today 5, get 3: starts at day 2, giving days 2, 3 and 4.
				startingIndex = todaysIndex - numberToGet;
				break;
			
			case RewardsQueryTypes.Current:
				startingIndex = todaysIndex;
				break;
			
			case RewardsQueryTypes.Future:
				startingIndex = todaysIndex + 1;
				break;
		}
		// Our indices begin at 1, but List indices begin at 0, so:
		startingIndex -= 1;
		
		// Harvest the rewards, using a looping progression.
		for (int i=0; i < numberToGet; ++i)
		{
			// Mathf.Repeat wraps the index, including negatives, so rewards cycle; with 7 entries,
			// index -2 gives 5 and index 9 gives 2.
			int loopingIndex = (int)Mathf.Repeat((startingIndex+i), RewardsList.Count);
			rewardsAmount.Add(RewardsList[loopingIndex]);
		}
		// numberToGet is positive here, so the list is never empty at this point.
		return (rewardsAmount.Count > 0) ? rewardsAmount : null;
	}
}
