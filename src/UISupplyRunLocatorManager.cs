/*
 * Holds the inspector-assigned locator objects and returns the same array.
 */
using UnityEngine;

public class UISupplyRunLocatorManager : MonoBehaviour {

	[SerializeField]private GameObject[]		m_locators;

	public GameObject[]		GetLocators() { return m_locators; }
}
