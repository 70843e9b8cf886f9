/*
 * Stores an index and then refreshes the text, so subclasses can use it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTUIIndexBasedTextBase : PTTextStringID
{
	protected int m_index;

	public void TriggerRefresh( int index )
	{
		m_index = index;
		RefreshTextFromStringID();
	}
}
