/*
 * Waits for the player to fire the configured weapon. On entry it subscribes to the default-weapon
 * event for MeltaGun or to the cannon event for the three cannon types, and it removes the same
 * handler on exit. Input succeeds the stage; otherwise the stage fails once accumulated time
 * reaches the time-out.
 */
using UnityEngine;
using Prime31;

public class WeaponTutorial_WaitForWeaponInput : PTTutorialStage 
{
	[SerializeField]
	private TutorialWeaponType m_tutorialWeapon;
	
	private bool m_bInputSuccessful;

	[SerializeField]
	private float m_timeOut;
	private float m_timeOutTimer;
	
	public override void OnEnter()
	{
		base.OnEnter();
		m_bInputSuccessful = false;
		m_timeOutTimer = 0f;

		PlayerWeaponControl weaponControl = PlayerWeaponControl.GetInstance();

		// Weapon types outside these cases subscribe to nothing, so the stage can then end only by
		// time-out.
		switch( m_tutorialWeapon )
		{
			case TutorialWeaponType.MeltaGun:
				weaponControl.OnDefaultWeaponBegin += OnTapToHideInfo;
				break;
			case TutorialWeaponType.GatlingCannon:
			case TutorialWeaponType.ThermalCannon:
			case TutorialWeaponType.BattleCannon:
				weaponControl.OnCannonWeaponBegin += OnTapToHideInfo;
				break;
		}
	}

	public override bool Process(float fTimeStep) 
	{
		// This timer adds the fTimeStep argument rather than Time.unscaledDeltaTime.
		m_timeOutTimer += fTimeStep;
		if( m_bInputSuccessful )
		{
			OnSucceeded();
		}
		else if( m_timeOutTimer >= m_timeOut )
		{
			OnFailed();
		}
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();

		PlayerWeaponControl weaponControl = PlayerWeaponControl.GetInstance();
		
		switch( m_tutorialWeapon )
		{
		case TutorialWeaponType.MeltaGun:
			weaponControl.OnDefaultWeaponBegin -= OnTapToHideInfo;
			break;
		case TutorialWeaponType.GatlingCannon:
		case TutorialWeaponType.ThermalCannon:
		case TutorialWeaponType.BattleCannon:
			weaponControl.OnCannonWeaponBegin -= OnTapToHideInfo;
			break;
		}
	}
	
	public override void Hide()
	{
		
		TutorialHUD tutHud = Game.GetInstance().GetTutorialHUD();
		tutHud.ToggleInfoDialogOverTarget(false, Vector2.zero, string.Empty);
		tutHud.ToggleWeaponFingerAnim(false, Vector2.zero, m_tutorialWeapon);
	}
	
	public void OnTapToHideInfo()
	{
		m_bInputSuccessful = true;
	}

}
