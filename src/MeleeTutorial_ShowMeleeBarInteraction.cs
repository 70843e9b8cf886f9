/*
 * Pauses play to demonstrate the melee bar interaction. It sets Time.timeScale to 0, sets
 * MeleeTutorialPause, hides the real melee bar and shows the tutorial HUD animation. It also marks
 * the parent MeleeTutorial so the hint counter is incremented later. Timing uses unscaled time
 * because the scale is 0. OnExit and Hide undo the same changes and set the time scale back to 1.
 */
using UnityEngine;

public class MeleeTutorial_ShowMeleeBarInteraction : PTTutorialStage
{
	[SerializeField] private float m_minTimeBeforeSkip = 2f;
	bool m_bDidTap;
	MeleePlayer m_meleePlayer;
	float skipTimer;
	
	#region PTTutorialStage implementation
	public override void OnEnter ()
	{
		base.OnEnter();
		m_bDidTap = false;
		skipTimer = 0f;

		Game.GetInstance().GetTutorialHUD().ToggleDemoText(true);

		Player playerScript = Game.GetInstance().GetPlayer();
		playerScript.m_onTapDel += OnTap;

		Time.timeScale = 0f;
		m_meleePlayer = Game.GetInstance().GetPlayer().GetMeleePlayer();
		m_meleePlayer.MeleeTutorialPause = true;

		Game.GetInstance().GetHUD().ToggleMeleeBar(false);

		Game.GetInstance().GetTutorialHUD().ToggleMeleeBarInteraction(true);
		((MeleeTutorial)m_parentTutorial).didShowMeleeBarInteractionHint = true;
	}
	
	public override bool Process (float fTimeStep)
	{	
		Update_MeleeBarInteractionAnim();
		
		// After m_minTimeBeforeSkip seconds the demo text is hidden, and from then on OnTap
		// accepts taps.
		skipTimer += Time.unscaledDeltaTime;
		if(skipTimer > m_minTimeBeforeSkip)
		{
			Game.GetInstance().GetTutorialHUD().ToggleDemoText(false);
		}

		if(m_bDidTap)
		{
			OnSucceeded();
		}

		return GetStageIsCompleted();
	}
	
	public override void OnExit ()
	{
		base.OnExit();

		Game.GetInstance().GetTutorialHUD().ToggleMeleeBarInteraction(false);

		Game.GetInstance().GetHUD().ToggleMeleeBar(true);
		Player playerScript = Game.GetInstance().GetPlayer();
		playerScript.m_onTapDel -= OnTap;
		
		Time.timeScale = 1f;
		m_meleePlayer.MeleeTutorialPause = false;
	}
	
	public override void Hide ()
	{
		base.Hide ();
		Game.GetInstance().GetTutorialHUD().ToggleMeleeBarInteraction(false);
		Game.GetInstance().GetHUD().ToggleMeleeBar(true);
		Player playerScript = Game.GetInstance().GetPlayer();
		playerScript.m_onTapDel -= OnTap;
		
		Time.timeScale = 1f;
		m_meleePlayer.MeleeTutorialPause = false;
	}
	#endregion

	public void OnTap()
	{
		// Early taps are dropped rather than remembered. With the default of 2, a tap at 1.5
		// seconds is ignored and the player must tap again.
		if(skipTimer >= m_minTimeBeforeSkip)
		{
			m_bDidTap = true;
		}
	}

	void Update_MeleeBarInteractionAnim()
	{
		TutorialHUD tutHud = Game.GetInstance().GetTutorialHUD();
		tutHud.UpdateMeleeBarInteractionAnim(Time.unscaledDeltaTime);
	}
}
