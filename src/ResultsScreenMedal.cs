/*
 * Shows one medal's fill on the results screen. Zero hides the fill, partial fills map into a
 * narrower range, and full fill shows the skull and, on its first reach, restarts the celebration
 * tweens.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultsScreenMedal : MonoBehaviour
{
	public Image			m_baseImage;
	public Image			m_filledImage;
	public Image			m_skull;

	public PTTweener[] 	m_tweenOnFilled;
	public PTPauseFriendlyParticleSystem[] m_particles;

	public string 			m_audioID;

	private void Awake()
	{
	}

	public void SetFillState(float fill, bool immediate = false)
	{
		if( fill <= 0f)
		{
			m_filledImage.enabled = false;
			m_skull.gameObject.SetActive(false);
		}
		else if( fill < 1f)
		{
			// Example: fill 0.1 gives 0.148 and 0.5 gives 0.5, so a partial medal never looks
			// empty or full.
			m_filledImage.fillAmount = Mathf.Lerp(0.06f, 0.94f, fill); // clamp these so they don't fill completly into the background
			m_filledImage.enabled = true;
			m_skull.gameObject.SetActive(false);
		}
		else
		{
			m_filledImage.fillAmount = 1f;
			m_filledImage.enabled = true;
			// The skull's active state stops repeated full-fill calls from replaying tweens;
			// immediate skips each tween with no sound or particles.
			if( !m_skull.gameObject.activeSelf )
			{
				m_skull.gameObject.SetActive(true);
				foreach(PTTweener tween in m_tweenOnFilled)
				{
					tween.Reset();
					tween.Play(true);
					if( immediate )
					{
						tween.Skip();
					}
					else 
					{
						PTAudio.GetInstance().Play2D( m_audioID );
						foreach( PTPauseFriendlyParticleSystem particle in m_particles )
						{
						   particle.Play();
						}
					}
				}
			}
		}
	}
}
