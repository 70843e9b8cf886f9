/*
 * Keeps this RectTransform's anchored x at the parent text's full width, which is twice its bounds
 * extent, so it sits just after the text in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ResultsBoosterAttachToText : MonoBehaviour
{
	PTTextMeshPro m_attachText;

	private void Update()
	{
		if( m_attachText == null || !Application.isPlaying )
		{
			m_attachText = transform.parent.GetComponent<PTTextMeshPro>();
		}

		if( m_attachText != null )
		{
			float xPos = m_attachText.bounds.extents.x * 2f;

			RectTransform rectTransfrom = this.GetComponent<RectTransform>();
			Vector2 anchoredPos = rectTransfrom.anchoredPosition;
			anchoredPos.x = xPos;
			rectTransfrom.anchoredPosition = anchoredPos;
		}
	}
}
