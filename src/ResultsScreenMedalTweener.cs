/*
 * Fills a row of medals toward a fractional target. Init stores it and empties all medals;
 * ApplyValue eases a running total from 0 to the target and gives medal i the part above i. Skip
 * jumps to the final fills and plays the last whole medal's sound.
 */
using UnityEngine;

public class ResultsScreenMedalTweener : PTTweener 
{
	public ResultsScreenMedal[] m_medals;

	private float m_targetMedals;

	public void Init(float medalsAwardedWithFraction)
	{
		m_targetMedals = medalsAwardedWithFraction;

		for( int i=0; i<m_medals.Length; i++)
		{
			m_medals[i].SetFillState( 0f, true );
		}
	}

	public override void Play(bool bForward)
	{
		base.Play(bForward);
	}

	public override void Skip()
	{
		m_fValue = 1f;
		m_fRate = 0f;

		int index = 0;
		while(index < m_medals.Length)
		{
			float linearFill = Mathf.Clamp01( m_targetMedals - (float) index );	
			m_medals[index].SetFillState( linearFill, true );
			index++;
		}

		// Target 2.5 gives index 1; targets below 2 give index 0.
		int medalIndex = Mathf.Max(0,Mathf.FloorToInt(m_targetMedals)-1);
		if( medalIndex < m_medals.Length )
		{
			PTAudio.GetInstance().Play2D( m_medals[medalIndex].m_audioID );
		}
	}

	public override void ApplyValue ()
	{
		float fValue = Mathf.SmoothStep(0f, m_targetMedals, m_fValue);
		for( int i=0; i<m_medals.Length; i++)
		{
			float linearFill = Mathf.Clamp01( m_targetMedals - (float) i);
			float scaleFill = 1.0f;
			// A medal ending 90–99% full is scaled down, e.g. target 2.95 leaves medal 2 at 0.855.
			if( linearFill > 0.9f && linearFill < 1.0f )
			{
				scaleFill = 0.9f;
			}



			float currFill = Mathf.Clamp01( fValue - (float) i );
			m_medals[i].SetFillState( currFill * scaleFill );
		}
	}
}
