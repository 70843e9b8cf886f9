using UnityEngine;

/// <summary>
/// One-shot stage that scales the shield charge reload speed for the tutorial.
/// </summary>
public class ShieldTutorial_ModifyShieldChargeReloadSpeed : PTTutorialStage 
{
	[SerializeField]
	private float m_shieldChargeReloadModFactor = 1f;
	
	public override void OnEnter()
	{
		base.OnEnter();
		// A factor of 1 leaves the normal speed unchanged.
		Game.GetInstance().GetPlayer().GetShield().SetTutorialShieldChargeReloadFactor(m_shieldChargeReloadModFactor);
		OnSucceeded();
	}

	public override bool Process(float fTimeStep) 
	{
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
	}

	public override void Hide()
	{
		base.Hide();
		//Reset the factor to one on hide to avoid stage changes affecting it
		Game.GetInstance().GetPlayer().GetShield().SetTutorialShieldChargeReloadFactor(1f);
	}
};
