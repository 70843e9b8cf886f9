/*
 * Chooses which cooldown widget under this set is shown for a weapon subtype. SelectWeapon hides
 * every HUDCooldown child, then shows the match, falling back to the first child. A None subtype
 * hides the whole set and returns null.
 */
using UnityEngine;

public class HUDCooldownSet : MonoBehaviour
{
	public HUDCooldown SelectWeapon( ItemSubType weaponSubType )
	{
		HUDCooldown firstCD = null;
		HUDCooldown weaponCooldown = null;

		for( int i = 0; i < transform.childCount; i++ )
		{
			HUDCooldown cd  = transform.GetChild(i).GetComponent<HUDCooldown>();
			if (cd != null)
			{
				cd.gameObject.SetActive(false);
				if (firstCD == null)
					firstCD = cd;
				// Matches against the subtype's enum name lowercased.
				if( cd.m_WeaponSubType == weaponSubType.ToString().ToLower() )
					weaponCooldown = cd;
			}
		}

		//found the weapons we want
		if (weaponSubType == ItemSubType.None)
		{
			gameObject.SetActive(false);
			return null;
		}

		//default to first child
		if (weaponCooldown == null)
			weaponCooldown = firstCD;

		if (weaponCooldown != null)
		{
			weaponCooldown.gameObject.SetActive(true);
		}

		gameObject.SetActive(true);
		return weaponCooldown;
	}

	public void ToggleCooldownSet( bool enabled )
	{
		gameObject.SetActive( enabled );
	}
}
