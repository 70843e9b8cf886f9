/*
 * Sets the attached renderer's sorting layer and order at start, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PTSetSortingLayer : MonoBehaviour
{
	public string m_sortingLayerName = string.Empty;
	public int m_sortingOrder;

	// Use this for initialization
	void Start () 
	{
		ApplyLayer();
	}

	void ApplyLayer()
	{
		Renderer rRenderer = renderer;
		if( rRenderer != null )
		{
			// An empty name keeps the current layer, while the order is always written.
			if( m_sortingLayerName != string.Empty )
			{
				rRenderer.sortingLayerName = m_sortingLayerName;
			}

			rRenderer.sortingOrder = m_sortingOrder;
		}
	}
}
