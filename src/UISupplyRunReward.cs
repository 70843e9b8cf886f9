/*
 * UI slot for one supply run reward. Other code assigns its RewardInstance, and SupplyRun reads it
 * back when summing weights. Refresh shows the rarity text that GameText derives from a weight.
 * ShowReward passes the instance to the reward view and skips this step when no view is assigned.
 */
using UnityEngine;

public class UISupplyRunReward : MonoBehaviour
{
	[SerializeField]private int					m_rewardID;
	[SerializeField]private PTTextMeshPro		m_chanceText;
	[SerializeField]private UIRewardView		m_rewardView;

	private RewardInstance						m_rewardInstance;

	public void Refresh(float itemWeight)
	{
		string chance					= GameText.GetRarityString(itemWeight);
		m_chanceText.text				= chance;
	}

	public void ShowReward()
	{
		if(m_rewardView != null)
		{
			m_rewardView.ShowReward(m_rewardInstance);
		}
	}

	public RewardInstance RewardInstance
	{
		get { return m_rewardInstance; }
		set { m_rewardInstance = value; }
	}

	public UIRewardView GetRewardView()	{ return m_rewardView; }

	public int GetID()	{ return m_rewardID; }
}
