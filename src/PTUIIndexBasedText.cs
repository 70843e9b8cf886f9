/*
 * Builds text from index plus offset. It either appends that number to the root ID, so "item" with
 * index 2 and offset 1 gives "item3", or it formats the root string with the number as {0}.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTUIIndexBasedText : PTUIIndexBasedTextBase
{
	[SerializeField] private string m_rootStringID;
	[SerializeField] private bool m_appendIndexToStringId;
	[SerializeField] private int m_indexOffset;

	public override void RefreshTextFromStringID()
	{
		if(m_appendIndexToStringId)
		{
			m_stringID = m_rootStringID + (m_index + m_indexOffset);
			base.RefreshTextFromStringID();
		}
		else
		{
			m_TMProObject.text = string.Format( PTText.Get( m_textBlock, m_rootStringID ), m_index + m_indexOffset );
            m_TMProObject.ForceMeshUpdate();
		}
	}
}
