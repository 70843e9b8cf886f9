/*
 * Applies a serialized flag that enables or disables threat indicator taps on entry and succeeds
 * at once; Process only reports completion.
 */
using UnityEngine;

public class MeleeTutorial_ToggleMeleeIndicatorTap : PTTutorialStage 
{
	[SerializeField]
	private bool meleeIndicatorTapEnabled = true;
	
	public override void OnEnter()
	{
		base.OnEnter();

		Game.GetInstance().GetPlayer().SetThreatIndicatorTapEnabled(meleeIndicatorTapEnabled);
		OnSucceeded();
	}

	public override bool Process(float fTimeStep) 
	{
		return GetStageIsCompleted();
	}
};
