/*
 * Tutorial stage that shows the pencil-versus-finger popup on entry and completes when the primary
 * button or touch is held after a minimum display time.
 */
using UnityEngine;

public class iPadProControlOptionsPopup : PTTutorialStage
{
	private TutorialHUD m_tutHud;

	[SerializeField]private float m_minimumDisplayTime = 0.75F;
	/// <summary>
	/// MaxValue until OnEnter runs, so elapsed time stays negative and no press can complete the
	/// stage before then.
	/// </summary>
	private float m_displayTime = float.MaxValue;

	public override void OnEnter()
	{
		base.OnEnter ();		
		m_displayTime = Time.realtimeSinceStartup;
		m_tutHud = Game.GetInstance().GetTutorialHUD();
		m_tutHud.TogglePencilVersusFingerPopup(true); 
	}
	
	public override bool Process(float fTimeStep)
	{
		float timeSinceDisplay = Time.realtimeSinceStartup - m_displayTime;
		if(Input.GetMouseButton(0) && timeSinceDisplay >= m_minimumDisplayTime)
		{
			Hide();
			OnSucceeded();
		}
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
	}

	public override void Hide()
	{
		base.Hide ();		
		m_tutHud.TogglePencilVersusFingerPopup(false);
	}
}
