/*
 * Enables or disables blocking with the shield through the HUD on entry, then succeeds at once;
 * Process only reports completion.
 */
using UnityEngine;

public class ShieldTutorial_ToggleShieldAvailability : PTTutorialStage 
{
	[SerializeField]
	private bool m_available = true;
	
	public override void OnEnter()
	{
		base.OnEnter();
		Game.GetInstance().GetHUD().ToggleAbilityToBlockWithShield(m_available);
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
};
