/*
 * Fills the rank list rows. RefreshRankTierData shows one row per reward tier, capped by the
 * number of rank items, highlights the player's tier and hides the rest. RefreshRankTierRewards
 * hands three reward slots per tier to the matching reward-tier view.
 */
using UnityEngine;

public class PeriodicChallengeRankList : MonoBehaviour
{
	[SerializeField] private GameObject[] rowItems = null;
	[SerializeField] private PeriodicChallengeRankListItem[] rankItems = null;
	[SerializeField] private PeriodicChallengeRewardTier[] rankRewardItems = null;

	public void RefreshRankTierData(int playerRank, PeriodicChallengeRewards rewards)
	{
		int numRewards = Mathf.Min(rankItems.Length, rewards.Tiers.Count);

		for (int i = 0; i < numRewards; ++i)
		{
			rowItems[i].SetActive(true);

			// playerRank is 1-based, so rank 1 highlights row 0, and a rank of 0 or below
			// highlights no row.
			bool highlightActive = i == (playerRank - 1);

			rankItems[i].SetHighlighted(highlightActive);
			rankItems[i].SetTopXPercentText(rewards, i);
		}

		// rowItems is indexed up to numRewards - 1 in the first loop, so it needs at least that
		// many entries; every row from numRewards on is hidden.
		for (int i = numRewards; i < rowItems.Length; ++i)
		{
			rowItems[i].SetActive(false);
		}
	}

	public void RefreshRankTierRewards(System.Collections.Generic.List<System.Collections.Generic.List<RewardInstance>> rewardInstanceList, uint? itemGenSeed)
	{
		int numRewards = UnityEngine.Mathf.Min(rankRewardItems.Length, rewardInstanceList.Count);

		for (int i = 0; i < numRewards; ++i)
		{
			// Always three slots per tier; a slot past the tier's reward count gets null, which
			// hides that view.
			for (int j = 0; j < 3; ++j)
			{
				if (j < rewardInstanceList[i].Count)
				{
					rankRewardItems[i].SetupRewardView(j, rewardInstanceList[i][j], itemGenSeed);
				}
				else
				{
					rankRewardItems[i].SetupRewardView(j, null, itemGenSeed);
				}
			}
		}
	}
}
