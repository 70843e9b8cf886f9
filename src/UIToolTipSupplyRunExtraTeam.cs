/*
 * Returns false while the supply run screen's sequence is running. Otherwise, it shows the "not
 * yet" text while free salvage is still available, or the paid-team text once it is not, and
 * returns true.
 */
using UnityEngine;

public class UIToolTipSupplyRunExtraTeam : PTUIToolTip
{
	public override bool	SetUpPositionAndText()
	{
		if(UIScreen_SupplyRun.RunningSequence())
			return false;

		if(SupplyRun.IsFreeSalvageAvailable())
			m_text.text						= GameText.Get("STR_TOOLTIP_DEPLOY_PAID_TEAM_NOTYET");
		else
			m_text.text						= GameText.Get("STR_TOOLTIP_DEPLOY_PAID_TEAM");

		return true;
	}
}
