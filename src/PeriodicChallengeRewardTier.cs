/*
 * Shows a tier's rewards in a fixed set of reward views. The challenge overloads resolve each
 * reward ID of the requested tiers through ServerRewardManager with the challenge seed. They pass
 * the first instance to SetupRewardView, which shows or hides the view at that index; subclasses
 * can override each step.
 */
using System.Collections.Generic;
using UnityEngine;

public class PeriodicChallengeRewardTier : MonoBehaviour
{
	public UIRewardView[] m_rewardViews;

	public virtual void SetupRewardsFromChallenge(PeriodicChallengeData challengeData, int rewardTier)
	{
		SetupRewardsFromChallenge(challengeData, new int[] { rewardTier });
	}

	/// <summary>
	/// With several tiers, later tiers write to the same view indices and overwrite earlier ones; a
	/// tier outside the reward table hides every view.
	/// </summary>
	public virtual void SetupRewardsFromChallenge(PeriodicChallengeData challengeData, int[] rewardTiers)
	{
		foreach (int tier in rewardTiers) {
			PeriodicChallengeRewards challengeRewards = challengeData.m_ChallengeRewards;
			if (tier >= 0 && tier < challengeRewards.Rewards.Count) {
				for (int reward = 0; reward < challengeRewards.Rewards[tier].Count; ++reward)
				{
					int itemGenSeed = challengeData.m_ChallengeState.Seed;
					List<RewardInstance> rids = ServerRewardManager.GetInstance().GetRewardInstanceForRewardID(challengeRewards.Rewards[tier][reward], itemGenSeed);
					// Only the first instance per reward ID is shown; an ID resolving to none
					// leaves its view as it was.
					if (rids.Count > 0) {
						SetupRewardView(reward, rids[0], (uint)itemGenSeed);
					}
				}
			} else {
				for (int reward = 0; reward < m_rewardViews.Length; ++reward) {
					SetupRewardView(reward, null, 0);
				}
			}
		}
	}

	public virtual void SetupRewardView(int index, RewardInstance rid, uint? itemGenSeed)
	{
		// Indices past the view array are ignored rather than throwing.
		if( index >= m_rewardViews.Length )
		{
			return;
		}

		if( rid != null )		
		{
			m_rewardViews[index].gameObject.SetActive( true );
			m_rewardViews[index].ShowReward( rid, itemGenSeed );
		}
		else
		{
			m_rewardViews[index].gameObject.SetActive( false );
		}
	}
}
