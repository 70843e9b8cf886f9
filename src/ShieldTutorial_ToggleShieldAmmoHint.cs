/*
 * Sets the visibility of the HUD shield ammo hint from a serialized flag on entry and succeeds at
 * once; Process only reports completion.
 */
using UnityEngine;

public class ShieldTutorial_ToggleShieldAmmoHint : PTTutorialStage 
{
	[SerializeField]
	private bool visible = true;

	public override void OnEnter()
	{
		base.OnEnter();

		Game.GetInstance().GetHUD().ToggleShieldAmmoHint(visible);

		OnSucceeded();
	}

	public override bool Process(float fTimeStep) 
	{
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
	}
};
