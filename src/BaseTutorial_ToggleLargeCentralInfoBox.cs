/*
 * Shows or hides the tutorial HUD's large central dialog with the text ID StringID and completes
 * immediately. Hide always closes the dialog, even if this stage was the one that opened it.
 */
using UnityEngine;

public class BaseTutorial_ToggleLargeCentralInfoBox : PTTutorialStage
{

	#region PTTutorialStage implementation
	[SerializeField] bool visible = true;
	[SerializeField] string StringID = string.Empty;

	public override void OnEnter ()
	{
		base.OnEnter ();
		Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(visible, StringID);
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
	
	public override void Hide()
	{
		base.Hide();
		//just to be safe
		Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(false, string.Empty);
	}
	#endregion
}
