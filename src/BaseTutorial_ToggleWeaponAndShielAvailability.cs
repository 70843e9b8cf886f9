/*
 * Sets all three weapon types and shield blocking to the single value m_available, then completes
 * on entry. It saves no earlier settings, so enabling turns on every weapon whatever its state was
 * before. The crosshairs are force-hidden only when disabling.
 */
using UnityEngine;

public class BaseTutorial_ToggleWeaponAndShielAvailability : PTTutorialStage
{
	[SerializeField] bool m_available = true;
	#region PTTutorialStage implementation
	public override void OnEnter ()
	{
		base.OnEnter ();
		
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, m_available);
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, m_available);
		GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.CarapaceWeapon, m_available);
		
		Game.GetInstance().GetHUD().ToggleAbilityToBlockWithShield(m_available);
		
		if(!m_available)
		{
			PlayerWeaponControl.GetInstance().ForceHideCrosshairs();
		}
		OnSucceeded();
	}
	
	public override bool Process (float fTimeStep)
	{	
		return GetStageIsCompleted();
	}
	
	public override void OnExit ()
	{
		base.OnExit ();
	}
	#endregion
}
