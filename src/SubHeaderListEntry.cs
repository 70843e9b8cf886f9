/*
 * Pooled list row that shows a localized heading looked up by its string id.
 */
using UnityEngine;

using UnityEngine.UI;

public class SubHeaderListEntry : PTPoolable {

	[SerializeField] private PTTextMeshPro  m_text;

	public void SetTitle( string strID )
	{
		m_text.text = GameText.Get( strID );
	}
}
