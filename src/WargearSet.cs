using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A set of wargear items, the WargearItem components below it, with the levels it drops at.
/// </summary>
public class WargearSet : MonoBehaviour
{
	public int m_minLevel;
	public int m_maxLevel = 100;
	public bool m_namedItemsOnly;

	public List<WargearItem> m_Items = new List<WargearItem>();

	public void RescanData()
	{
		m_Items.Clear();
		m_Items.AddRange(GetComponentsInChildren<WargearItem>(true));
	}
}
