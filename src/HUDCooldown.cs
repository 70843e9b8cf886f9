/*
 * Base HUD widget for a player cooldown. Process rebinds through Init when handed a different
 * PlayerCooldown, decays the flash and times out the highlight animation. Callers or subclasses
 * then drive SetBarFill, SetColor and ToggleOutOfAmmoPanel. TriggerFlash sets the flash to 1,
 * which SetColor turns into a white tint and a scale bounce as it decays.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUDCooldown : MonoBehaviour
{
	// Constants
	private const float k_BarFillAlphaScale = 0.65f;

	/// <summary>
	/// The bounce root's scale peaks at 1.2 when the flash is halfway down.
	/// </summary>
	private const float k_fBounceScale = 0.2f;

	public string			m_WeaponSubType;


	protected PlayerCooldown	m_playerCooldown		= null;
	protected bool				m_isInitialised			= false;

	public Image[]				m_RecolourableImages;
	public Image				m_BarFill;
	public GameObject			m_BounceRoot;
	public GameObject			m_OutOfAmmoPanel;
	public Animation			m_highlightAnim;

	public float				m_fillMin = 0.0f;
	public float				m_fillMax = 1.0f;

	public Color				m_EmptyColor;
	public Color				m_AvailableColor;

	protected float			m_flash	= 0.0f;

	protected float			m_highlightDuration = 0;
	private bool m_highlightingEnabled = false;

	private void	Start()
	{
		// m_playerCooldown starts null, so the first Process call with a non-null cooldown runs
		// Init.
		m_isInitialised	= false;
	}

	protected virtual void	Init( PlayerCooldown cd )
	{
		m_playerCooldown			= cd;
		m_isInitialised 			= true;

		m_flash						= 0.0f;


	}

	public virtual void	Process( PlayerCooldown cd )
	{
		if ( m_playerCooldown != cd )
		{
			// Init
			Init( cd );
		}

		// The flash drops 2.5 per second, taking 0.4 s to go from 1 to 0.
		m_flash		= Mathf.Max( 0.0f, m_flash - Time.deltaTime * 2.5f );

		if (m_highlightingEnabled)
		{
			m_highlightDuration -= Time.deltaTime;

			if (m_highlightDuration <= 0)
			{
				m_highlightingEnabled = false;
				m_highlightAnim.Stop();
				m_highlightAnim.gameObject.SetActive(false);
			}
		}


		if ( m_playerCooldown == null )
		{
			return;
		}



	}


	public void		SetBarFill( float percent )
	{
		// Lerp clamps percent to 0 to 1 and maps it into the min to max range; for example, min
		// 0.1, max 0.9 and percent 0.5 give 0.5.
		m_BarFill.fillAmount	= Mathf.Lerp(m_fillMin, m_fillMax, percent);
	}

	public void		SetColor( bool empty )
	{
		for ( int i = 0; i < m_RecolourableImages.Length; ++i )
		{
			Color		col;

			if ( empty )
			{
				col	= m_EmptyColor;
			}
			else
			{
				col	= m_AvailableColor;
			}

			if ( m_flash > 0.0f )
			{
				// At flash 1 the colour is fully white, easing back to the base colour as the
				// flash decays.
				col	= Color.Lerp( col, Color.white, m_flash );
			}

			// The bar fill keeps only 65% of the chosen colour's alpha.
			if ( m_RecolourableImages[ i ] == m_BarFill )
			{
				col.a	*= k_BarFillAlphaScale;
			}

			m_RecolourableImages[ i ].color	= col;
		}

		float	fScale	= 1.0f;

		if ( m_flash > 0.0f )
		{
			fScale	= 1.0f + Mathf.Sin( m_flash * Mathf.PI ) * k_fBounceScale;
		}

		m_BounceRoot.transform.localScale	= Vector3.one * fScale;
	}
	protected void TriggerFlash()
	{
		m_flash = 1.0f;
	}

	public void ToggleOutOfAmmoPanel(bool enabled)
	{
		m_OutOfAmmoPanel.SetActive(enabled);
	}

	/// <summary>
	/// The duration is counted down in Process on scaled time, so the highlight ends only while
	/// Process keeps being called.
	/// </summary>
	public void TriggerHighlight(float fDuration)
	{
		m_highlightingEnabled = true;
		m_highlightDuration = fDuration;

		m_highlightAnim.gameObject.SetActive(true);
		m_highlightAnim.Play();
	}

}
