/*
 * Loops a HUD indicator animation on unscaled time, so it keeps playing while the game's time
 * scale is zero. Start fetches the CanvasGroup and starts the cycle. Each Update then fades the
 * whole group in, pulses, fades and rotates the chevrons, and runs a one-second timer down. When
 * that timer reaches -0.5, RestartAnim resets it and the pulse, so one cycle lasts 1.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDAnimatedMeleeIndicator : MonoBehaviour
{
	/// <summary>
	/// Rises from 0 to 1 at 4 per second (0.25 s) and is never reset by RestartAnim, so the fade-in
	/// happens only once.
	/// </summary>
	private float		m_fFade	= 0.0f;
	private float		m_fTimer = 0.0f;
	private CanvasGroup	m_CanvasGroup;
	private float		m_fFirePulseTimer = 1.0f;
	[SerializeField]
	private Image		m_Ring;
	[SerializeField]
	private GameObject	m_IconParent;
	[SerializeField]
	private Image [] 			m_aChevrons;
	[SerializeField]
	private RectTransform [] 	m_aChevronRotations;

	// Use this for initialization
	void    Start()
	{
		m_CanvasGroup	= GetComponent< CanvasGroup >();
		RestartAnim();
	}
	
	// Update is called once per frame
	void    Update ()
	{
		float fDelta	= Time.unscaledDeltaTime;

		m_fFade = Mathf.Clamp( m_fFade + fDelta * 4.0f, 0.0f, 1.0f );

		if ( m_fTimer <= 0.0f )
		{
			// The pulse counts down only after the main timer has passed zero, going from 1 to 0
			// in one sixth of a second.
			m_fFirePulseTimer = Mathf.Max( 0.0f, m_fFirePulseTimer - ( fDelta * 6.0f ) );
		}

		float fTimer	= Mathf.Clamp( m_fTimer, 0.0f, 1.0f );

		float	fRingScale	= 1.0f;
		float	fIconScale	= 1.0f;
		float	fShotScale	= 1.0f;

		fShotScale	= m_fFade * fRingScale;

		m_Ring.rectTransform.localScale = new Vector3( fShotScale, fShotScale, 1.0f );

		m_IconParent.transform.localScale = new Vector3( fIconScale, fIconScale, 1.0f );

		m_CanvasGroup.alpha = m_fFade;

		Color colShot		= m_Ring.color;

		colShot.a		= 1.0f;

		// Sin of pulse times PI gives scale 0.5 at pulse 1 and at pulse 0, and a peak of 1.0 at
		// pulse 0.5.
		float fTargetScale		= 0.5f + Mathf.Sin( m_fFirePulseTimer * Mathf.PI ) * 0.5f;

		// Lerp(4, 0, t) is 0 at fTimer 1 and reaches 1 at fTimer 0.75, so the chevrons fade in
		// during the first quarter second and then stay opaque.
		colShot.a		= colShot.a * Mathf.Min( 1.0f, Mathf.Lerp( 4.0f, 0.0f, fTimer ) );

		for ( int i = 0; i < m_aChevrons.Length; ++i )
		{
			m_aChevrons[ i ].color	= colShot;

			m_aChevrons[ i ].rectTransform.localScale	= new Vector3( fTargetScale, fTargetScale, 1.0f );
		}

		// The swing is 60 degrees at the start of the countdown and closes to 0 as fTimer reaches
		// zero.
		float	fChevronRotation	= fTimer * 60.0f;

		// Needs at least four rotation transforms, and each pair turns in mirrored directions.
		m_aChevronRotations[ 0 ].localRotation	=
			Quaternion.Euler( 0.0f, 0.0f, 180.0f + fChevronRotation );
		m_aChevronRotations[ 1 ].localRotation	=
			Quaternion.Euler( 0.0f, 0.0f, 180.0f - fChevronRotation );
		m_aChevronRotations[ 2 ].localRotation	=
			Quaternion.Euler( 0.0f, 0.0f, 000.0f + fChevronRotation );
		m_aChevronRotations[ 3 ].localRotation	=
			Quaternion.Euler( 0.0f, 0.0f, 000.0f - fChevronRotation );

		m_fTimer -= fDelta;

		if ( m_fTimer <= -0.5f )
		{
			RestartAnim();
		}
	}

	void	RestartAnim()
	{
		m_fTimer		= 1.0f;

		m_fFirePulseTimer = 1.0f;
	}
}
