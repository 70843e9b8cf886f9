/*
 * Freezes game time by setting Time.timeScale to 0, then succeeds on the next processed frame. It
 * leaves restoring the time scale to other code.
 */
using UnityEngine;

public class MeleeTutorial_FailedToTapOnMeleeIndicator : PTTutorialStage
{

	#region PTTutorialStage implementation
	public override void OnEnter ()
	{
		base.OnEnter();
		Time.timeScale = 0f;
	}
	
	public override bool Process (float fTimeStep)
	{	
		OnSucceeded();
		return GetStageIsCompleted();
	}
	
	public override void OnExit ()
	{	
		base.OnExit();
	}
	#endregion
}
