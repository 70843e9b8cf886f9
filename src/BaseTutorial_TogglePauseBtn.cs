/*
 * Turns the HUD pause button on or off according to toggle, and completes within OnEnter.
 */
using UnityEngine;

public class BaseTutorial_TogglePauseBtn : PTTutorialStage
{
	[SerializeField] bool toggle = true;

	#region PTTutorialStage implementation
	public override void OnEnter ()
	{
		base.OnEnter ();
		Game.GetInstance().GetHUD().GetPauseButton().ToggleButton(toggle);
		OnSucceeded();
	}
	#endregion
}
