/*
 * Animates the patrol rank badge. Init stores the before and after rank texts and shows the first;
 * Play starts the tween and plays a rank-based medal sound and the particles. ApplyValue fades and
 * swells the image with the same curves as the booster tweener, and cross-fades the text, swapping
 * before for after at the halfway point.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ResultsScreenPatrolMedalTweener : PTTweener 
{
	private string m_audioID;

	public Image			m_image;
	public PTTextMeshPro	m_text;
	public PTPauseFriendlyParticleSystem[] m_particles;

	private string m_textAfter;
	private string m_textBefore;
	
	private PatrolRank m_patrolRank;

	public void Init(string textBefore, string textAfter, PatrolRank patrolRank)
	{
		m_textBefore = textBefore;
		m_textAfter = textAfter;
		m_text.text = m_textBefore;

		m_patrolRank = patrolRank;
	}

	public override void Play(bool bForward)
	{
		base.Play(bForward);

		// Ranks 1, 2 and any unlisted rank share the first sound; 3 and 4 the second; 5 the third.
		switch(m_patrolRank)
		{
		case PatrolRank.Rank1:
		case PatrolRank.Rank2:
		default:
				m_audioID = "InGameUI_Medal_1";
			break;
		case PatrolRank.Rank3:
		case PatrolRank.Rank4:
				m_audioID = "InGameUI_Medal_2";
			break;
		case PatrolRank.Rank5:
				m_audioID = "InGameUI_Medal_3";
			break;
		}

		if( m_audioID != string.Empty )
		{
			PTAudio.GetInstance().Play2D( m_audioID );
		}

		foreach( PTPauseFriendlyParticleSystem particle in m_particles )
		{
		   particle.Play();
		}
	}

	public override void ApplyValue()
	 {
		Color col = m_image.color;
		col.a = PTMath.EaseIn(m_fValue);
		m_image.color = col;

		float scale = 1f + Mathf.Sin( m_fValue * (float)(Math.PI)) * 0.3f;
		Vector3 scaleVector = new Vector3(scale, scale, scale);
		m_image.transform.localScale = scaleVector;

		col = m_text.color;
		// Alpha is 1 at both ends and 0 at 0.5, e.g. 0.25 gives 0.5, so the text swap happens
		// while the text is invisible.
		float textTransparency = Mathf.Abs(m_fValue - 0.5f) * 2f;
		col.a = textTransparency;
		m_text.text = m_fValue < 0.5f ? m_textBefore : m_textAfter;
		m_text.color = col;
	 }
}
