/*
 * Fills the tooltip with text from a UIRewardView on the same object when it is set up and each
 * time the object is enabled.
 */
using UnityEngine;

public class PTUIToolTipNew_Reward : PTUIToolTipNew
{
	public enum RewardSources
	{
		FromRewardObject
	}

	[SerializeField] private RewardSources m_rewardFrom;

	private UIRewardView m_rewardView;

	protected override void Start()
	{
		switch(m_rewardFrom)
		{
			case RewardSources.FromRewardObject:
				// Looked up before base.Start, because base.Start calls SetupVisuals, which reads
				// the view.
				m_rewardView = GetComponent<UIRewardView>();
				break;
		}

		base.Start();
	}

	protected override void SetupVisuals()
	{
		RefreshRewardString();
		base.SetupVisuals();
	}

	protected void OnEnable()
	{
		RefreshRewardString();
	}

	private void RefreshRewardString()
	{
		// The first OnEnable runs before Start has created the tooltip, so it returns here.
		if(m_createdTooltip == null || m_rewardView == null)
		{
			return;
		}

		switch(m_rewardFrom)
		{
			case RewardSources.FromRewardObject:
				m_createdTooltip.SetText(m_rewardView.GetToolTipString());
				break;
		}
	}
}
