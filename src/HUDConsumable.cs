/*
 * Tags a HUD object with a consumable, which HUDBuffBar.Process uses to show or hide that object.
 */
using UnityEngine;

public class HUDConsumable : MonoBehaviour
{
	public EConsumable	m_consumable;
}
