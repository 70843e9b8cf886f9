/*
 * A tooltip whose text is the reward string built for the reward instance set through
 * SetRewardInstance.
 */
using TMPro;
using UnityEngine;

public class UIRewardToolTip : PTUIToolTip
{
    private RewardInstance m_rewardInstance = null;

    public override bool SetUpPositionAndText()
    {
        // With no reward set, the existing text is kept and true is still returned.
        if (m_rewardInstance != null)
        {
            m_text.text = GameText.GetTooltipRewardString(m_rewardInstance);
        }
        return true;
    }

    public void SetRewardInstance(RewardInstance rewardInstance)
    {
        m_rewardInstance = rewardInstance;
    }
}
