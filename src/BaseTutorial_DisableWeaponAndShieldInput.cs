/*
 * Saves the current game-feature settings onto the parent tutorial. It then turns off the default,
 * primary cannon and carapace weapons, shield blocking and the crosshairs.
 * BaseTutorial_RestoreWeaponAndShieldInput later reads the saved settings to bring the weapons
 * back.
 */
using UnityEngine;

public class BaseTutorial_DisableWeaponAndShieldInput : PTTutorialStage
{

	#region PTTutorialStage implementation
	public override void OnEnter ()
	{
		base.OnEnter ();
		((FB_BaseTutorial)m_parentTutorial).GameFeaturesAvailableBeforeTutorial = GameFeatures.GetInstance().GetGameFeaturesData();

		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, false);
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, false);
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.CarapaceWeapon, false);
		
		Game.GetInstance().GetHUD().ToggleAbilityToBlockWithShield(false);
		
		PlayerWeaponControl.GetInstance().ForceHideCrosshairs();
	}
	
	public override bool Process (float fTimeStep)
	{
		// All the work happens in OnEnter, so the stage succeeds on its first processed frame.
		OnSucceeded();
		
		return GetStageIsCompleted();
	}
	
	public override void OnExit ()
	{
		base.OnExit ();
	}
	
	#endregion
}
