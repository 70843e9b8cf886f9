/*
 * Shows or hides the zoom tutorial HUD elements together with the background-with-hole overlay,
 * then completes at once. When showing, the giant hole is centred at 35% of screen width and 80%
 * of screen height, for example (672, 864) on a 1920x1080 screen.
 */
using UnityEngine;

public class ZoomTutorial_ToggleZoomTutorialUI : PTTutorialStage
{
	[SerializeField] private bool ToggleOnOrOff	= true;
	/// <summary>
	/// Set in OnEnter and used again by Hide, which closes both elements whatever the toggle, so
	/// Hide depends on OnEnter having run first.
	/// </summary>
	private TutorialHUD m_tutHud = null;

	#region PTTutorialStage implementation
	public override void OnEnter ()
	{
		base.OnEnter();

		m_tutHud = Game.GetInstance().GetTutorialHUD();
		if(ToggleOnOrOff)
		{
			m_tutHud.LoadZoomKnightImg();
			m_tutHud.ToggleZoomTutorialElements(true);
			m_tutHud.ToggleBackgroundWithHole(true, new Vector3(Screen.width * 0.35f, 
			                                                    Screen.height * 0.8f, 
			                                                    0f),
			                                  ETutorialBackgroundHoleScale.Giant);
		}
		else
		{
			m_tutHud.ToggleZoomTutorialElements(false);
			m_tutHud.ToggleBackgroundWithHole(false, Vector2.zero, ETutorialBackgroundHoleScale.Big);
		}
		OnSucceeded();
	}
	
	public override bool Process (float fTimeStep)
	{	
		return GetStageIsCompleted();
	}
	
	public override void OnExit ()
	{
		base.OnExit();
	}

	public override void Hide()
	{
		base.Hide();
		m_tutHud.ToggleBackgroundWithHole(false, Vector2.zero, ETutorialBackgroundHoleScale.Big);
		m_tutHud.ToggleZoomTutorialElements(false);
	}
	#endregion
}
