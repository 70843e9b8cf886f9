/*
 * Enables or disables tapping on the player's threat indicators according to m_enabled and
 * completes immediately. This stage does not undo the setting on exit.
 */
using UnityEngine;

public class BaseTutorial_ToggleThreatIndicatorInteraction : PTTutorialStage
{

	#region PTTutorialStage implementation
	[SerializeField] bool m_enabled = true;

	public override void OnEnter ()
	{
		base.OnEnter ();
		Game.GetInstance().GetPlayer().SetThreatIndicatorTapEnabled(m_enabled);
		OnSucceeded();
	}
	
	public override bool Process (float fTimeStep)
	{
		return GetStageIsCompleted();
	}
	
	public override void OnExit ()
	{
		base.OnExit ();
	}
	#endregion
}
