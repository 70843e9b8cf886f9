/*
 * Sets up one tier element of the reward tier bar from a 0-based tier index: the rank icon for
 * that index, the top-X text, and the short rank name keyed from index plus one. It turns the
 * highlight root and the sheen effect on or off together.
 */
using UnityEngine;
using UnityEngine.UI;

public class PeriodicChallengeRewardTierBarTier : MonoBehaviour
{
	[SerializeField] protected GameObject m_HighlightRoot       = null;
	[SerializeField] protected Image m_RankIcon                 = null;
	[SerializeField] protected PTTextMeshPro m_RankName         = null;
	[SerializeField] protected PTTextMeshPro m_RankInfo         = null;
	[SerializeField] protected PTImageSheen m_SheenEffect       = null;

    protected int m_tierIdx;
    protected float m_topNValue;

    public void Init(int tierIdx, PeriodicChallengeRewards rewards, bool highlighted = false)
    {
		m_tierIdx =  tierIdx;

		m_RankIcon.sprite = UIIcons.GetInstance().GetChallengeRankIcon(m_tierIdx);

		m_RankInfo.text = rewards.GetTopPlayersString( PeriodicChallengeRewards.StringType.TopX, tierIdx );
		// The text key counts from 1, so tier 0 uses STR_DAILY_RANK_1_SHORT.
		m_RankName.text = GameText.Get(string.Format("STR_DAILY_RANK_{0}_SHORT", tierIdx + 1));

		m_HighlightRoot.SetActive(highlighted);

		m_SheenEffect.enabled = highlighted;
    }
}
