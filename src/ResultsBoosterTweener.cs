/*
 * Tweener that pops a booster icon in: it fades the image in along an ease-in curve and swells its
 * scale, and Play adds an optional sound and particles.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ResultsBoosterTweener : PTTweener 
{
	public Image m_image;
	public PTPauseFriendlyParticleSystem[] m_particles;

	public string m_audioID = string.Empty;

	public void Init( bool active)
	{
		gameObject.SetActive(active);
		Reset();
	}

	public override void Play(bool bForward)
	{
		// Boosters hidden by Init stay silent and unplayed.
		if(gameObject.activeSelf)
		{
			base.Play(bForward);
			if( m_audioID != string.Empty )
			{
				PTAudio.GetInstance().Play2D( m_audioID );
			}
			foreach( PTPauseFriendlyParticleSystem particle in m_particles )
			{
			   particle.Play();
			}
		}
	}

	public override void ApplyValue()
	 {
		Color col = m_image.color;
		col.a = PTMath.EaseIn(m_fValue);
		m_image.color = col;

		// Sine hump: scale is 1 at values 0 and 1 and peaks at 1.3 at 0.5.
		float scale = 1f + Mathf.Sin( m_fValue * (float)(Math.PI)) * 0.3f;
		Vector3 scaleVector = new Vector3(scale, scale, scale);
		m_image.transform.localScale = scaleVector;
	}
}
