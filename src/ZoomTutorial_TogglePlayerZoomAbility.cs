/*
 * Turns the player's zoom ability on or off according to toggle, and completes immediately.
 */
using UnityEngine;

public class ZoomTutorial_TogglePlayerZoomAbility : PTTutorialStage
{
	[SerializeField]
	private bool toggle = true;

	#region PTTutorialStage implementation
	public override void OnEnter ()
	{
		base.OnEnter();
		GameFeatures.GetInstance().SetZoomAvailability(toggle);
		OnSucceeded();
	}
	#endregion
}
