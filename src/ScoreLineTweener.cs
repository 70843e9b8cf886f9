/*
 * Reveals one score line on the results screen: a value text that fades in quickly while bouncing
 * in scale, and an optional stat text that fades in linearly. Init sets both texts; Play plays the
 * line's sound and starts each active booster tweener with it, and Reset resets them alongside the
 * base tween. Positions and scales are captured once, on the first InternalUpdate, before the base
 * tween steps.
 */
using UnityEngine;

public class ScoreLineTweener : PTTweener
{
	public PTTextMeshPro m_ScoreValue;
	public PTTextMeshPro m_ScoreStat;
	public string 		 m_audioID;

	public PTTweener[]	 m_boosterTweeners;

	private bool m_bInitialized = false;

	private Vector3 m_vOriginalScoreValuePos = Vector3.zero;
	private Vector3	m_vOriginalScoreValueScale = Vector3.one;
	private Vector3 m_vOriginalScoreStatPos = Vector3.zero;
	private Vector3	m_vOriginalScoreStatScale = Vector3.one;

	private RectTransform m_rectTransform;

	protected override void InternalUpdate(float fTimeStep)
	{
		if(!m_bInitialized)
		{
			if (m_ScoreValue != null)
			{
				m_rectTransform = m_ScoreValue.GetComponent<RectTransform>();
				m_vOriginalScoreValuePos = m_rectTransform.anchoredPosition;
				// The stored scale is this object's own localScale, not the text's; ApplyValue
				// multiplies it by the bounce.
				m_vOriginalScoreValueScale = transform.localScale;
			}
			if(m_ScoreStat != null)
			{
				m_rectTransform = m_ScoreStat.GetComponent<RectTransform>();
				m_vOriginalScoreStatPos = m_rectTransform.anchoredPosition;
				m_vOriginalScoreStatScale = transform.localScale;
			}
			m_bInitialized = true;
		}

		base.InternalUpdate(fTimeStep);
	}

	public void Init(string scoreValue, string scoreStat = "")
	{
		if (m_ScoreValue != null)
		{
			m_ScoreValue.text = scoreValue;
		}
		if(m_ScoreStat != null)
		{
			m_ScoreStat.text = scoreStat;
		}
	}

	public override void Play(bool bForward)
	{
		if(m_audioID != string.Empty)
		{
			PTAudio.GetInstance().Play2D( m_audioID );
		}
		// Only boosters left active by their Init are started, so hidden boosters don't play.
		foreach( PTTweener tween in m_boosterTweeners )
		{
			if(tween.gameObject.activeSelf)
			{
				tween.Play(true);
			}
		}
		base.Play(bForward);
	}

	public override void Reset()
	{
		foreach( PTTweener tween in m_boosterTweeners )
		{
			tween.Reset();
		}
		base.Reset();
	}

	public override void ApplyValue()
	{
		if(m_ScoreValue != null)
		{
			// Full alpha is reached at 40% of the tween (2.5 × 0.4 = 1).
			float fAlpha = Mathf.Clamp01(2.5f * m_fValue);
			Color newColor = m_ScoreValue.color;
			newColor.a = fAlpha;

			// Scale peaks at 1.5 at the midpoint and returns to the stored scale at 0 and 1.
			float scaleBounce = 1f + 0.5f * Mathf.Sin(Mathf.PI * m_fValue);
			m_ScoreValue.color = newColor;

			m_ScoreValue.transform.localScale = m_vOriginalScoreValueScale * scaleBounce;
		}
		if(m_ScoreStat != null)
		{
			float fAlpha = m_fValue;
			Color newColor = m_ScoreStat.color;
			newColor.a = fAlpha;
			m_ScoreStat.color = newColor;
		}
	}

}
