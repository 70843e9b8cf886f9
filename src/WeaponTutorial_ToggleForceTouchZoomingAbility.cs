/*
 * Applies a serialized flag that allows or blocks force touch zooming, then succeeds on entry.
 */
using UnityEngine;

public class WeaponTutorial_ToggleForceTouchZoomingAbility : PTTutorialStage
{
	[SerializeField]
	private bool m_forceTouchZoomingAllowed = true;


	
	public override void OnEnter()
	{
		base.OnEnter();

		PlayerWeaponControl.GetInstance().ForceTouchZoomingAllowed = m_forceTouchZoomingAllowed;

		OnSucceeded();
	}

}
