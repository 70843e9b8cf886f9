/*
 * Pooled text popup that lives two seconds: it pops in scale during its first quarter second,
 * fades in its last second and then returns itself to the pool. Init sets only the text and
 * colour, and the timer is restored on return.
 */
using UnityEngine;
using TMPro;

public class HUDFloatingText : PTPoolable
{
	const float	c_fDuration = 2.0f;

	public TextMeshProUGUI Label;

	float	m_fTimer	= c_fDuration;

	public void	Init( string strText, Color col )
	{
		Label.color			= col;
		Label.text = strText;
	}

	void	Update()
	{
		// At timer 2 the ramp is 1 and scale is 1; at 1.875 the ramp is 0.5 and scale is 1.5; from
		// 1.75 down the scale stays 1.
		float	fScale		= Mathf.Clamp( ( m_fTimer - ( c_fDuration - 0.25f ) ) * 4.0f, 0.0f, 1.0f );

		fScale				= 1.0f + Mathf.Sin( fScale * Mathf.PI ) * 0.5f;

		this.transform.localScale	 = new Vector3( fScale, fScale, 1.0f );

		m_fTimer			-= Time.deltaTime;

		Color	col			= Label.color;
		// Alpha equals the remaining seconds, clamped to 1, so the fade covers the last second.
		col.a				= Mathf.Clamp( m_fTimer, 0.0f, 1.0f );

		Label.color			= col;

		if ( m_fTimer < 0.0f )
		{
			PTPoolManager.ReturnToPool( this.gameObject );
		}
	}

	public override void OnReturnToPool()
	{
		m_fTimer = c_fDuration;
	}
}
