/*
 * Advances shared U and V offsets by their speeds each frame, wraps each by one whenever it leaves
 * -1 to 1, and writes both to the material of every listed renderer.
 */
using UnityEngine;

public class UVScroll : MonoBehaviour 
{
	public float m_USpeed = 0.25f;
	public float m_VSpeed;
	public Renderer[] m_Renderers;
	
	private float u_scroll;
	private float v_scroll;

	void Update () 
	{
		u_scroll += Time.deltaTime * m_USpeed;
		if(u_scroll > 1.0f)
			u_scroll--;
		if(u_scroll < -1.0f)
			u_scroll++;

		v_scroll += Time.deltaTime * m_VSpeed;
		if(v_scroll > 1.0f)
			v_scroll--;
		if(v_scroll < -1.0f)
			v_scroll++;

		for(int i = 0; i < m_Renderers.Length; i++)
		{
			Vector2 scroll = m_Renderers[i].material.mainTextureOffset;
			scroll.x = u_scroll;
			scroll.y = v_scroll;
			m_Renderers[i].material.mainTextureOffset = scroll;
		}
	}
}
