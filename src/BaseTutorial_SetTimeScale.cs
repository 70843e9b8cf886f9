/*
 * Sets Unity's global Time.timeScale to m_timeScale and completes on entry. Hide puts the scale
 * back to 1, so the change does not outlast a hidden tutorial.
 */
using UnityEngine;

public class BaseTutorial_SetTimeScale : PTTutorialStage
{
	[SerializeField] float m_timeScale = 1f;
	#region PTTutorialStage implementation
	public override void OnEnter ()
	{
		base.OnEnter ();
		Time.timeScale = m_timeScale;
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
		Time.timeScale = 1f;
	}
	#endregion
}
