/*
 * Draws the reward tier bar for a periodic challenge: a tier element per reward tier, an optional
 * reward-grid row per tier, and an arrow marking the player's position. Init must run first; it
 * stores the challenge, optionally resolves every tier's reward IDs into instances with the
 * challenge seed, and shows or hides tiers and rows. Update then reads the challenge's rank tier,
 * player rank and total ranked each frame. CalcRankArrowPos turns these into a fractional arrow
 * position, and Update maps it to the arrow's anchored Y.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PeriodicChallengeRewardTierBar : MonoBehaviour
{
    [SerializeField]
    protected PeriodicChallengeRewardTierBarTier[] m_tiers = null;

    [SerializeField]
    protected PeriodicChallengeRewardGridRow[] m_rewardRows = null;
    
    [SerializeField]
    protected bool m_hasRewardGrid;

    [SerializeField]
    protected Image m_rankArrowSprite = null;

	private GameDataPeriodicChallengeBase m_periodicChallenge = null;

	/// <summary>
	/// Fractional tier position: the integer part is the 0-based tier, the fraction is progress
	/// through it, and a negative value hides the arrow.
	/// </summary>
	private float m_rankArrowPos = -1;

	private int m_highlightedTier = -1;
	/// <summary>
	/// Number of tiers actually shown, used to place the arrow relative to the top of the bar.
	/// </summary>
	private int m_numTiers = 1;

	public void Init(GameDataPeriodicChallengeBase periodicChallenge, bool highlightImmediately = true)
	{
		m_periodicChallenge = periodicChallenge;
	
		List<List<RewardInstance>> rewardSetsOfInstances = new List<List<RewardInstance>>();
		// Rows are filled only from this list, so when the flag is off the list stays empty and a
		// grid row would have no entry to read.
		if (m_hasRewardGrid)
		{
			var rewardTable = periodicChallenge.GetChallengeData().m_ChallengeRewards.Rewards;
			for (int i = 0; i < rewardTable.Count; ++i)
			{
				List<string> rewardsPerTier = rewardTable[i];
				List<RewardInstance> instancesForTier = new List<RewardInstance>();
				foreach (string rewardId in rewardsPerTier)
				{
					// Every instance of every reward ID is kept, so a tier can hold more instances
					// than IDs.
					List<RewardInstance> rewardInstances = ServerRewardManager.GetInstance().GetRewardInstanceForRewardID(rewardId, periodicChallenge.Seed);
					instancesForTier.AddRange(rewardInstances);
				}
				rewardSetsOfInstances.Add(instancesForTier);
			}
		}

		PeriodicChallengeRewards rewards = periodicChallenge.GetChallengeData().m_ChallengeRewards;
		int numRewardsAvailable = rewards.Tiers.Count;
		m_numTiers = Mathf.Min( numRewardsAvailable, m_tiers.Length );

		int counter = 0;
		// counter is both the tier index and the reward row index, and runs over every tier
		// element, including ones that get hidden.
		foreach( PeriodicChallengeRewardTierBarTier periodicChallengeRewardTierBarTier in m_tiers ) 
		{
			PeriodicChallengeRewardGridRow rewardRow = null;
			if (counter < m_rewardRows.Length)
			{
				rewardRow = m_rewardRows[counter];
			}

			if(counter < numRewardsAvailable)
			{
				// The rank tier is compared 1-based, so tier 1 highlights element 0; with
				// highlightImmediately false nothing is highlighted here.
				bool highlighted = (highlightImmediately && ((counter + 1) == periodicChallenge.GetLBRankTier()));
				if (highlighted)
				{
					m_highlightedTier = counter;
				}
				periodicChallengeRewardTierBarTier.Init(counter, rewards, highlighted);
				periodicChallengeRewardTierBarTier.gameObject.SetActive(true);

				if (rewardRow != null)
				{
					rewardRow.Init(counter, rewards, rewardSetsOfInstances[counter], highlighted, (uint)m_periodicChallenge.Seed);
					rewardRow.gameObject.SetActive(true);
				}
			}
			else
			{
				periodicChallengeRewardTierBarTier.gameObject.SetActive(false);
				if (rewardRow != null)
				{
					rewardRow.gameObject.SetActive(false);
				}
			}

			counter++;
		}
	}

	void Update()
	{
		if (m_periodicChallenge != null)
		{
			if( m_highlightedTier != m_periodicChallenge.m_rankTier )
			{
				m_highlightedTier = m_periodicChallenge.m_rankTier;
			}

			CalcRankArrowPos();

			if( m_rankArrowPos < 0.0f )
			{
				m_rankArrowSprite.gameObject.SetActive( false );
			}
			else
			{
				m_rankArrowSprite.gameObject.SetActive( true );

				RectTransform rtf = m_rankArrowSprite.GetComponent<RectTransform>();

				// convert m_rankArrowPos to what we're going to set the anchoredPosition.y to

				Vector2 anchoredPositionNew = rtf.anchoredPosition;
				// Each tier slot is 110 units tall, with tier 0 at the top; with 4 tiers and
				// position 1.25 the floor is 1, so y = 440 - 110 - 55 = 275, the centre of slot 1.
				anchoredPositionNew.y = (110 * m_numTiers) - Mathf.Floor(m_rankArrowPos) * 110 - 55;
				
				float lerpValue = m_rankArrowPos - Mathf.Floor(m_rankArrowPos);
				// Moves within the slot from +68 at fraction 0 toward -68 near 1; for 1.25 the
				// offset is 68 - 34 = 34, giving y = 309.
				anchoredPositionNew.y += 68 - (lerpValue * 68 * 2);

				rtf.anchoredPosition = anchoredPositionNew;
			}
		}
    }

    private void CalcRankArrowPos()
	{
		PeriodicChallengeRewards challengeRewards = m_periodicChallenge.GetChallengeData().m_ChallengeRewards;
	
		int rank = m_periodicChallenge.m_rankTier;
		int playerRank = m_periodicChallenge.m_playerRank;

		int TotalRanked = m_periodicChallenge.m_totalRanked;
	
		// validate that our current rank is legit.
		if( rank < 1 || rank > challengeRewards.Tiers.Count )
		{
			// Rank tiers run from 1 to Tiers.Count; anything else gives -1 and hides the arrow.
			m_rankArrowPos = -1;
		}
		else if( TotalRanked == 1 )
		{
			// only one person in the world playing
			// arrow is on bottom.
			m_rankArrowPos = 0;
		}
		else
		{
			// this is our percentage %. Percentage is not how we place the arrow, but its good to calc
			float percentage = ( (float)(playerRank - 1)  / (float)(TotalRanked - 1)) * 100.0f;

			// lets say that tiers = 0 ... 0. Then, we're on the bottom still.
			float upper = rank <= 1 ? 0 : challengeRewards.Tiers[rank - 2];
			// A tier spans from the previous tier's bound (0 for tier 1) to its own; non-negative
			// bounds are percentages, negative ones are absolute ranks converted below.
			float lower = challengeRewards.Tiers[ rank - 1 ];

			// With 1001 ranked, a bound of -500 becomes (499 / 1000) * 100 = 49.9, the same scale
			// on which the player percentage maps rank 1 to 0 and the last rank to 100.
			if( upper < 0 )
			{
				// -500 to Rank 500 - we adjust the percentage
				// if we have 1000 entres, 10% to 500
				upper = ((-upper - 1)/(TotalRanked - 1)) * 100.0f; 
			}

			if( lower < 0 )
			{
				// -500 to Rank 500 - we adjust the percentage
				// if we have 1000 entres, 10% to 500
				lower = ((-lower - 1)/(TotalRanked - 1)) * 100.0f; 
			}
		
			float rankPercentage = 0;
			float diffPerct = lower - upper;
		
			// A tier with zero or negative width leaves the fraction at 0, which also avoids
			// dividing by zero.
			if(diffPerct > 0)
			{
				// With upper 10, lower 30 and percentage 15 the fraction is (15 - 10) / 20 = 0.25;
				// clamping pins players outside the bounds to an end of the tier.
				rankPercentage = Mathf.Clamp01((percentage - upper) / diffPerct );
			}

			// For rank tier 2 and fraction 0.25 this gives 1.25, a quarter of the way through slot
			// 1.
			m_rankArrowPos = rankPercentage + (rank - 1);	
		}
	}
}
