/*
 * Shows or hides the targetless shield tap hint from a serialized flag. When hiding, it succeeds
 * at once. When showing, it animates the hint with unscaled time until the configured display time
 * has passed. OnExit hides the hint.
 */
using UnityEngine;

public class ShieldTutorial_ToggleBlockWithShieldInfoWithoutTarget : PTTutorialStage 
{
	[SerializeField]
	private bool m_enabled = true;

	private float m_timer;
	private TutorialHUD m_tutHud;

	public override void OnEnter()
	{
		base.OnEnter();

		m_tutHud = Game.GetInstance().GetTutorialHUD();

		m_tutHud.ToggleShieldTapInfoWithoutTarget(m_enabled);

		// animation end timer
		m_timer = 0.0f;

		if (!m_enabled)
		{
			OnSucceeded();
		}
	}

	public override bool Process(float fTimeStep) 
	{
		if (m_enabled)
		{
			m_tutHud.UpdateShieldTapInfoWithoutTargetAnim(Time.unscaledDeltaTime);
		}

		m_timer += Time.unscaledDeltaTime;

		if (m_timer > CoreValues.Get().Tutorials.DynamicShieldTutorialDisplayTime)
		{
			OnSucceeded();
		}

		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();

		m_tutHud.ToggleShieldTapInfoWithoutTarget(false);
	}
}
