/*
 * Returns false while the supply run screen's sequence is running and true otherwise, leaving the
 * text unchanged.
 */
using UnityEngine;

public class UIToolTipSupplyRunFreeTeam : PTUIToolTip
{
	public override bool	SetUpPositionAndText()
	{
		if(UIScreen_SupplyRun.RunningSequence())
			return false;

		return true;
	}
}
