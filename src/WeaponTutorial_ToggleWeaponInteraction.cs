/*
 * Shows or hides an info dialog and a weapon finger animation at the screen centre on entry,
 * according to a serialized toggle, and succeeds at once. Hide turns both off.
 */
using UnityEngine;

public class WeaponTutorial_ToggleWeaponInteraction : PTTutorialStage 
{
	[SerializeField]
	private TutorialWeaponType m_tutorialWeapon;
	private TutorialHUD m_tutHud;
	
	[SerializeField]
	private string m_InfoStringID = string.Empty;
	[SerializeField]
	private string m_InfoStringID_3DTouch = string.Empty;
	
	[SerializeField]
	private bool m_toggle = true;
	
	public override void OnEnter()
	{
		base.OnEnter();
		m_tutHud = Game.GetInstance().GetTutorialHUD();
		// Integer division gives the centre; for example, a 1125x2436 screen yields (562, 1218).
		Vector2 v_centerScreenPosition = new Vector2( Screen.width / 2, Screen.height / 2 );

		bool bIsForceTouchEnabled = ForceTouchProcessor.ForceTouchActive;

		// This picks the 3D Touch string whenever force touch is active, even if that string is
		// empty.
		m_tutHud.ToggleInfoDialogOverTarget(m_toggle, v_centerScreenPosition, bIsForceTouchEnabled ? m_InfoStringID_3DTouch : m_InfoStringID);
		m_tutHud.ToggleWeaponFingerAnim(m_toggle, v_centerScreenPosition, m_tutorialWeapon);
		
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
		m_tutHud.ToggleInfoDialogOverTarget(false, Vector2.zero, string.Empty);
		m_tutHud.ToggleWeaponFingerAnim(false, Vector2.zero, m_tutorialWeapon);
	}
}
