/*
 * Debug overlay that polls PTTouchUtil on each OnGUI call and draws every touch as a cross of two
 * GL quads using m_Material. Finger IDs 0, 1 and 2 are red, green and blue, and others are grey. A
 * touch flagged as pressed or released grows from a thin 100 by 10 cross into a filled 100 by 100
 * square.
 */
using UnityEngine;

//============================================================================
/**
 *  Debugging multi-touch
 * 
 * draws the current touches onscreen
 */

public class PTMultiTouchDebug : MonoBehaviour 
{
	private const float c_BoxSize = 100.0f;
	private const float c_CrossWidth = 10.0f;

	
	//Background material of the canvas
	public Material m_Material;
	/// <summary>
	/// Draws an axis-aligned quad of fW by fH pixels centred on vPos.
	/// </summary>
	private void DrawRect(Vector3 vPos, float fW, float fH, Color col)
		{
		float fHalfWidth = fW * 0.5f;
		float fHalfHeight = fH * 0.5f;

		// Flip the co-ordinates. Bottom-left to Top-left
		vPos.y = UnityEngine.Screen.height - vPos.y;

		m_Material.SetPass( 0 );
		
		GL.Color( col );
		GL.Begin(GL.QUADS);
		GL.Vertex3( vPos.x - fHalfWidth, vPos.y - fHalfHeight, 0 );
		GL.Vertex3( vPos.x + fHalfWidth, vPos.y - fHalfHeight, 0 );
		GL.Vertex3( vPos.x + fHalfWidth, vPos.y + fHalfHeight, 0 );
		GL.Vertex3( vPos.x - fHalfWidth, vPos.y + fHalfHeight, 0 );
		GL.End ();
			
		}




	private void OnGUI()
	{
		PTTouchUtil.Update();
		
		int iNumTouches = PTTouchUtil.GetNumTouches();
		
		for ( int iCount = 0; iCount < iNumTouches; iCount++ )
		{
			PTTouchUtil.Touch touch = PTTouchUtil.GetTouch(iCount);
			
			Color col = Color.grey;
			if ( touch.iFingerID == 0 )
			{
				col = Color.red;
			}
			if ( touch.iFingerID == 1 )
			{
				col = Color.green;
			}
			if ( touch.iFingerID == 2 )
			{
				col = Color.blue;
			}
			
			
			// Both quads are 100 pixels long; only their thickness changes, so equal sizes draw a
			// full square.
			float fHVsize = c_CrossWidth;
			if ( touch.bPressed || touch.bReleased )
			{
				fHVsize = c_BoxSize;
			}
			
			// horiz
			DrawRect( touch.vScreenPos, c_BoxSize, fHVsize, col );
			
			// vert 
			DrawRect( touch.vScreenPos, fHVsize, c_BoxSize, col );
		}
	}
}
