/*
 * Waits for the player to tap during melee while pulsing the first two chevrons of the HUD melee
 * timing indicator. The pulse scale comes from m_chevronScaleAnimCurve, sampled on a one-second
 * loop in unscaled time, so it keeps running when timeScale is 0. OnExit detaches the tap handler,
 * closes the central dialog and resets both chevrons to unit scale.
 */
using UnityEngine;

public class MeleeTutorial_MeleeTap : PTTutorialStage
{
	public AnimationCurve m_chevronScaleAnimCurve;
	bool m_bDidMeleeTap;
	float m_chevronScaleTimer;
	Transform[] MeleeBarIndicatorTops;
	
	#region PTTutorialStage implementation
	public override void OnEnter ()
	{
		base.OnEnter();
		m_chevronScaleTimer = 0f;
		m_bDidMeleeTap = false;

		MeleePlayer playerMelee = Game.GetInstance().GetPlayer().GetMeleePlayer();
		playerMelee.OnTapDuringMelee += OnMeleeTap;

		MeleeBarIndicatorTops = new Transform[2];
		MeleeBarIndicatorTops[0] = Game.GetInstance().GetHUD().m_MeleeTimingIndicator.m_AllChevrons[0].transform;
		MeleeBarIndicatorTops[1] = Game.GetInstance().GetHUD().m_MeleeTimingIndicator.m_AllChevrons[1].transform;
	}
	
	public override bool Process (float fTimeStep)
	{	
		Update_MeleeBarChevronScale();
		if(m_bDidMeleeTap)
		{
			OnSucceeded();
		}

		return GetStageIsCompleted();
	}
	
	public override void OnExit ()
	{
		base.OnExit();

		Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(false, string.Empty);
		MeleePlayer playerMelee = Game.GetInstance().GetPlayer().GetMeleePlayer();
		playerMelee.OnTapDuringMelee -= OnMeleeTap;

		MeleeBarIndicatorTops[0].localScale = Vector3.one;
		MeleeBarIndicatorTops[1].localScale = Vector3.one;
	}
	
	protected override void OnSucceeded ()
	{
		base.OnSucceeded ();
	}
	#endregion

	public void OnMeleeTap()
	{
		m_bDidMeleeTap = true;
	}

	void Update_MeleeBarChevronScale()
	{
		// The timer wraps by subtracting 1 rather than resetting to zero, which keeps the
		// overshoot. For example, 0.98 plus a 0.05 frame becomes 0.03, so the curve is sampled
		// roughly between 0 and 1.
		m_chevronScaleTimer += Time.unscaledDeltaTime;
		if(m_chevronScaleTimer > 1f)
		{
			m_chevronScaleTimer -= 1f;
		}
		MeleeBarIndicatorTops[0].localScale = Vector3.one * m_chevronScaleAnimCurve.Evaluate(m_chevronScaleTimer);
		MeleeBarIndicatorTops[1].localScale = Vector3.one * m_chevronScaleAnimCurve.Evaluate(m_chevronScaleTimer);
	}
}
