/*
 * On entry, shows an info dialog and a weapon finger animation over the attackable object of the
 * parent FB_BaseTutorial, with an optional background hole, and succeeds on the first Process
 * call. Hide removes the dialog and the animation but not the hole.
 */
using UnityEngine;

public class WeaponTutorial_ShowWeaponInfoOverEnemy : PTTutorialStage 
{
	[SerializeField]
	private TutorialWeaponType m_tutorialWeapon;

	[SerializeField]
	private bool m_useBackgroundWithHole;

	private TutorialHUD m_tutHud;

	[SerializeField]
	private string m_InfoStringID = string.Empty;
	[SerializeField]
	private string m_InfoStringID_3DTouch = string.Empty;


	public override void OnEnter()
	{
		base.OnEnter();
		m_tutHud = Game.GetInstance().GetTutorialHUD();

		Vector3 ThreatPosition = ((FB_BaseTutorial)m_parentTutorial).AttackableObject.transform.position;
		// The point at half the object's approximate height is projected by the main camera to the
		// screen position shared by the hole, the dialog and the animation.
		Vector3 verticalOffset = Vector3.up * ( ((FB_BaseTutorial)m_parentTutorial).AttackableObject.ApproxHeight / 2 );
		ThreatPosition += verticalOffset;
		Vector2 threatScreenPos = (Vector2)Game.GetInstance().GetCameraManager().GetMainCamera().WorldToScreenPoint( ThreatPosition );
		m_tutHud.ToggleBackgroundWithHole(m_useBackgroundWithHole, threatScreenPos, ETutorialBackgroundHoleScale.Big);

		// The 3D Touch string is used only when force touch is active and that string is
		// non-empty; otherwise the default string is shown.
		string infoStringId = !ForceTouchProcessor.ForceTouchActive || string.IsNullOrEmpty(m_InfoStringID_3DTouch) ? m_InfoStringID : m_InfoStringID_3DTouch;
		m_tutHud.ToggleInfoDialogOverTarget(true, threatScreenPos, infoStringId);
		m_tutHud.ToggleWeaponFingerAnim(true, threatScreenPos, m_tutorialWeapon);
	}

	public override bool Process(float fTimeStep) 
	{
		OnSucceeded();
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
	
	
};
