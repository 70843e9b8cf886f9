/*
 * Holds an inspector-set ID and title text for one supply run locator.
 */
using UnityEngine;

public class UISupplyRunLocator : MonoBehaviour {

	[SerializeField]private int					m_ID;
	[SerializeField]private PTTextMeshPro		m_titleText;

	public int GetID() { return m_ID; }

	public PTTextMeshPro GetTitleText() { return m_titleText; }
}
