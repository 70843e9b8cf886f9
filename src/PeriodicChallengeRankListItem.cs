/*
 * Shows one rank tier's top-X-players text and, while highlighted, pulses the title and percentage
 * text between two colours. Update advances a timer that wraps within one second and samples the
 * fade curve to blend the colours.
 */
using UnityEngine;

public class PeriodicChallengeRankListItem : MonoBehaviour
{
	[SerializeField] private PTTextMeshPro m_topXTitle = null;
	public PTTextMeshPro m_topXPercentText = null;

	[SerializeField] private AnimationCurve m_highlightinFadeCurve = null;
	/// <summary>
	/// Only entries 0 and 1 are read, as the start and end colours of the blend.
	/// </summary>
	[SerializeField] private Color[] m_highlightingColors = null;

	private bool m_highlighted = false;

	private float m_highlightTimer = 0.0f;

	public void SetTopXPercentText( PeriodicChallengeRewards rewards, int tier )
	{
		m_topXPercentText.text = rewards.GetTopPlayersString( 
			PeriodicChallengeRewards.StringType.TopXPlayers, 
			tier );
	}

	/// <summary>
	/// Only sets the flag; turning it off stops the pulse but leaves the last blended colour on the
	/// text.
	/// </summary>
	public void SetHighlighted(bool highlightingActive)
	{
		m_highlighted = highlightingActive;
	}

	void Update()
	{
		if( m_highlighted )
		{
			m_highlightTimer += Time.deltaTime;
			// Subtracting one keeps the timer within about 0 to 1 so the curve repeats each
			// second, e.g. 1.02 becomes 0.02.
			if (m_highlightTimer > 1.0f)
			{
				m_highlightTimer--;
			}

			float t = m_highlightinFadeCurve.Evaluate( m_highlightTimer );

			m_topXTitle.color = Color.Lerp( m_highlightingColors[0], m_highlightingColors[1], t );
			if( null != m_topXPercentText )
			{
				m_topXPercentText.color = Color.Lerp( m_highlightingColors[0], m_highlightingColors[1], t );
			}
		}
	}
}
