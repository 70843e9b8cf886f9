/*
 * Keeps one lazily created shared instance that tracks which player abilities are on: the basic,
 * cannon and carapace weapons, shield, zoom and combat damage text, all held in one
 * GameFeaturesData field. Is* methods read the flags. Set* methods write one flag and then raise
 * OnGameFeaturesDataChanged, so listeners can re-read the state through GetGameFeaturesData.
 * Weapon changes also update the HUD cooldown set through Game before the event fires.
 */
using UnityEngine;

public class GameFeatures 
{
	private static GameFeatures m_instance;
	private GameFeaturesData m_playerCurrentAvailableAbilities;
	/// <summary>
	/// Raised after each Set* call but not after ResetAllWeaponsAndShield; handlers get no
	/// arguments and must query this object for the new state.
	/// </summary>
	public GameFeatures.OnChangeGameFeaturesData OnGameFeaturesDataChanged;

	public GameFeatures()
	{
	}

	public static GameFeatures GetInstance()
	{
		if (m_instance == null)
		{
			m_instance = new GameFeatures();
		}
		return m_instance;
	}

	public void Init()
	{
		// Acts on the shared instance rather than on this, turning on every weapon, zoom and
		// shield flag without raising the change event.
		m_instance.ResetAllWeaponsAndShield(true);
	}

	public bool IsWeaponAvailable(SelectedWeaponType weaponType)
	{	
		// Weapon types with no case below are reported as available.
		bool retVal = true;
		switch (weaponType)
		{
		case SelectedWeaponType.Default:
			retVal = m_playerCurrentAvailableAbilities.BasicWeapon;
			break;
		case SelectedWeaponType.PrimaryCannon:
			retVal = m_playerCurrentAvailableAbilities.CannonWeapon;
			break;
		case SelectedWeaponType.CarapaceWeapon:
			retVal = m_playerCurrentAvailableAbilities.CarapaceWeapon;
			break;
		}
		return retVal;
	}

	public bool IsShieldAvailable()
	{
		return m_playerCurrentAvailableAbilities.Shield;
	}


	public bool IsZoomAvailable()
	{
		return m_playerCurrentAvailableAbilities.BasicZoom;
	}

	public void SetWeaponAvailability(SelectedWeaponType weaponType, bool available)
	{
		switch (weaponType)
		{
		case SelectedWeaponType.Default:
			m_playerCurrentAvailableAbilities.BasicWeapon = available;
			break;
		case SelectedWeaponType.PrimaryCannon:
			m_playerCurrentAvailableAbilities.CannonWeapon = available;
			break;
		case SelectedWeaponType.CarapaceWeapon:
			m_playerCurrentAvailableAbilities.CarapaceWeapon = available;
			break;
		}

		// The HUD is told for every weaponType, including types with no matching flag above, and
		// always before listeners are notified.
		Game.GetInstance().GetHUD().ToggleCooldownSet(weaponType, available);

		if (OnGameFeaturesDataChanged != null) { OnGameFeaturesDataChanged(); }
	}

	public void SetShieldAvailability(bool available)
	{
		m_playerCurrentAvailableAbilities.Shield = available;
		if (OnGameFeaturesDataChanged != null) { OnGameFeaturesDataChanged(); }
	}

	public void SetZoomAvailability(bool available)
	{
		m_playerCurrentAvailableAbilities.BasicZoom = available;
		if (OnGameFeaturesDataChanged != null) { OnGameFeaturesDataChanged(); }
	}

	/// <summary>
	/// Sets five flags to the same value, leaves CombatDamageText as it is, and raises no
	/// OnGameFeaturesDataChanged, so listeners must refresh on their own.
	/// </summary>
	public void ResetAllWeaponsAndShield(bool available = true)
	{
		m_playerCurrentAvailableAbilities.BasicWeapon	= available;
		m_playerCurrentAvailableAbilities.BasicZoom		= available;
		m_playerCurrentAvailableAbilities.CannonWeapon	= available;
		m_playerCurrentAvailableAbilities.CarapaceWeapon	= available;
		m_playerCurrentAvailableAbilities.Shield			= available;
	}

	void PrintWeaponAvailability()
	{
	}

	public void SetCombatDamageText(bool available)
	{
		bool enabled = available;
		m_playerCurrentAvailableAbilities.CombatDamageText = enabled;
		if (OnGameFeaturesDataChanged != null) { OnGameFeaturesDataChanged(); }
	}

	public bool IsDamageTextEnabled()
	{
		return m_playerCurrentAvailableAbilities.CombatDamageText;
	}

	public GameFeaturesData GetGameFeaturesData() {
		return m_playerCurrentAvailableAbilities;
	}

	public 	delegate void OnChangeGameFeaturesData();
}
