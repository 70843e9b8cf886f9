/*
 * Succeeds on entry and, on exit, hides the background hole, the info dialog and the finger
 * animation for the configured weapon. Its OnSucceeded override also increments the saved hint
 * show count for that weapon and requests a game save.
 */
using UnityEngine;

public class WeaponTutorial_HideWeaponInfoOverEnemy : PTTutorialStage 
{
	[SerializeField]
	private TutorialWeaponType m_tutorialWeapon;
	
	private TutorialHUD m_tutHud;

	public override void OnEnter()
	{
		base.OnEnter();
		m_tutHud = Game.GetInstance().GetTutorialHUD();
		OnSucceeded();
	}

	public override bool Process(float fTimeStep) 
	{
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		m_tutHud.ToggleBackgroundWithHole(false, Vector2.zero, ETutorialBackgroundHoleScale.Big);
		m_tutHud.ToggleInfoDialogOverTarget(false, Vector2.zero, string.Empty);
		m_tutHud.ToggleWeaponFingerAnim(false, Vector2.zero, m_tutorialWeapon);
		base.OnExit();
	}

	protected override void OnSucceeded()
	{
		base.OnSucceeded();
		GameDataTutorials tutorials = GameData.GetInstance().GetTutorials();
		switch( m_tutorialWeapon )
		{
		case TutorialWeaponType.GatlingCannon:
			tutorials.WeaponTutorial_GatlingCannonHintShowCount++;
			break;
		case TutorialWeaponType.ThermalCannon:
			tutorials.WeaponTutorial_ThermalCannonHintShowCount++;
			break;
		case TutorialWeaponType.MeltaGun:
			tutorials.WeaponTutorial_MeltaGunHintShowCount++;
			break;
		// Other weapon types, such as BattleCannon, have no counter and only trigger the save.
		default:
			break;
		}
		GameData.GetInstance().RequestSaveGame();
	}
};
