/*
 * Takes the string ID at the current index from a list, then refreshes through the base lookup.
 */
using UnityEngine;

public class PTUIIndexBasedTextFromList : PTUIIndexBasedTextBase
{
	[SerializeField] private string[] m_stringIDs;

	public override void RefreshTextFromStringID()
	{
		m_stringID = m_stringIDs[m_index];
		base.RefreshTextFromStringID();
	}

	public void SetStringList(string[] stringIDs)
	{
		m_stringIDs = stringIDs;
	}
}
