/*
 * Fills one reward-grid row for a tier with the top-X-players text, the short rank name, the
 * highlight state, and one reward view per reward instance.
 */
using UnityEngine;

public class PeriodicChallengeRewardGridRow : MonoBehaviour
{
    [SerializeField] protected UIRewardView[]   m_Rewards;
    [SerializeField] protected PTTextMeshPro    m_RankName;
    [SerializeField] protected PTTextMeshPro    m_RankInfo;
    [SerializeField] protected GameObject       m_HighlightRoot;

    public void Init(int tierIdx, PeriodicChallengeRewards rewards, System.Collections.Generic.List<RewardInstance> rewardInstances, bool highlighted = false, uint? itemGenSeed = null)
    {
        m_RankInfo.text = rewards.GetTopPlayersString(PeriodicChallengeRewards.StringType.TopXPlayers, tierIdx);
        // tierIdx is 0-based while the text keys count from 1, so tier 0 looks up
        // STR_DAILY_RANK_1_SHORT.
        m_RankName.text = GameText.Get(string.Format("STR_DAILY_RANK_{0}_SHORT", tierIdx + 1));
        m_HighlightRoot.SetActive(highlighted);
        
        // Views beyond the number of instances are hidden; instances beyond the number of views
        // are not shown.
        for (int i = 0; i < m_Rewards.Length; ++i)
        {
            if (i < rewardInstances.Count)
            {
                m_Rewards[i].ShowReward(rewardInstances[i], itemGenSeed);
                m_Rewards[i].gameObject.SetActive(true);
            }
            else
            {
                m_Rewards[i].gameObject.SetActive(false);
            }
        }
    }
}
