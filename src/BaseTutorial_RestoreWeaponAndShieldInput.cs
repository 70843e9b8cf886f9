/*
 * Reverses BaseTutorial_DisableWeaponAndShieldInput. It reads the settings saved on the parent
 * FB_BaseTutorial and sets each of the three weapon types back to its recorded availability. It
 * re-enables shield blocking and succeeds on its first processed frame.
 */
using UnityEngine;

public class BaseTutorial_RestoreWeaponAndShieldInput : PTTutorialStage
{

	#region PTTutorialStage implementation
	public override void OnEnter ()
	{
		base.OnEnter ();
		
		GameFeaturesData gameFeaturesPreTutorial = ((FB_BaseTutorial)m_parentTutorial).GameFeaturesAvailableBeforeTutorial;
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, gameFeaturesPreTutorial.BasicWeapon);
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, gameFeaturesPreTutorial.CannonWeapon);
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.CarapaceWeapon, gameFeaturesPreTutorial.CarapaceWeapon);
		
		// Shield blocking is switched on unconditionally rather than taken from the saved
		// settings.
		Game.GetInstance().GetHUD().ToggleAbilityToBlockWithShield(true);
	}
	
	public override bool Process (float fTimeStep)
	{
		OnSucceeded();
		
		return GetStageIsCompleted();
	}
	
	public override void OnExit ()
	{
		base.OnExit ();
	}
	#endregion
}
