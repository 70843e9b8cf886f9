/*
 * Drives the player health HUD from Process, which the owner calls each frame: it eases the bar's
 * displayed fill toward the player's fill value, recolours the bar and pulses the edge vignette
 * below the low and critical thresholds with a warning sound per pulse, and keeps a particle
 * emitter at the bar's fill edge. TriggerHitFlash and TriggerWarningFlash only set timers and
 * intensities, which Process then decays into vignette flash, particle emission, bar shake and a
 * pulsing warning colour. Awake records the shake root's resting position, which the shake offsets
 * from and Reset restores.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDHealthBar : MonoBehaviour
{
	/// <summary>
	/// Its anchored position at Awake is the rest point that shake offsets are added to.
	/// </summary>
	public RectTransform m_healthBarShakeRoot;
	public Image[] m_colourableImages;
	public Image m_barFill;
	public RawImage[] m_edgeVignetteImages;

	public Color m_barColorNormal;
	public Color m_barColorLowHealth;

	public Color m_vignetteColorNormal;
	public Color m_vignetteColorHitFlash;
	public Color m_vignetteColorLowHealth;

	/// <summary>
	/// Both thresholds are compared with the player's raw fill value, not the remapped bar fill;
	/// the critical test only runs inside the low-health branch.
	/// </summary>
	public   float m_lowHealthThreshold		= 0.4f;
	public   float m_criticalHealthThreshold= 0.2f;
	/// <summary>
	/// Remap the 0..1 fill into the bar's fillAmount range; with 0 and 1 the bar shows the fill
	/// value unchanged.
	/// </summary>
	public   float m_fillValueMin			= 0;
	public   float m_fillValueMax			= 1.0f;
	/// <summary>
	/// Radians per second added to the pulse timer: at 6 one sine cycle, and one warning sound,
	/// takes about 1.05 s; at 10 about 0.63 s.
	/// </summary>
	public   float m_lowHealthPulseRate		= 6.0f;
	public   float m_criticalHealthPulseRate= 10.0f;

	public ParticleSystem m_healthLossParticles;
	public AnimationCurve m_healthLossParticlesWidth;
	public AnimationCurve m_healthLossParticlesXOfs;
	public Color m_particleStartColorRed;
	public Color m_particleStartColorGreen;

	private float m_fHitFlash = 0;
	private float m_fHitFlashSmall = 0;
	/// <summary>
	/// Negative means no fill has been shown yet, so the next Process snaps to the target instead
	/// of easing.
	/// </summary>
	private float m_currentFill = -1;
	private float m_particleTimer = 0;
	private float m_lowHealthPulseTimer = 0;
	/// <summary>
	/// Set when a threshold is first crossed and never cleared here, so the last chosen sound keeps
	/// playing on each pulse cycle.
	/// </summary>
	private string m_strAudioID = null;
	private bool m_lowHealthReached = false;
	private bool m_criticalHealthReached = false;
	private float m_healthBarShakeTime = 0;
	private float m_shakeTimer = 0;
	private float m_structuralIntegrityWarningPulseTimer;
	private const float m_structuralIntegrityWarningTime = 3f;
    [SerializeField] private Color m_structuralIntegrityWarningDarkColor = Color.black;
    [SerializeField] private Color m_structuralIntegrityWarningLightColor = Color.red;
	[SerializeField] private float m_IntegrityWarningPulseRate = 15f;

	private Vector3 m_healthBarAnchoredPos;

    protected AudioSource m_audioSrc;
	private void Awake()
	{
		m_healthBarAnchoredPos = m_healthBarShakeRoot.anchoredPosition;
	}

	public void Process(Player player)
	{
		// Hit flash decays at 3 per second, so a full flash of 1.0 fades out in about 0.33 s.
		m_fHitFlash = Mathf.Max(0, m_fHitFlash - (Time.deltaTime * 3.0f));
		m_fHitFlashSmall = Mathf.Max(0, m_fHitFlashSmall - (Time.deltaTime * 3.0f));

		//Update Healthbar
		float fFill = player.GetHealthBarFillValue();

		// With a min of 0.1 and max of 0.9, a fill of 0.5 gives 0.5 and 0.25 gives 0.3.
		float fLerped = Mathf.Lerp( m_fillValueMin, m_fillValueMax, fFill );
		// Updates stop once within 0.005 of the target, so the bar and particle placement can rest
		// up to that far from the exact value.
		if( Mathf.Abs( m_currentFill - fLerped ) > 0.005f )
		{
			// Otherwise ease by a frame-rate-scaled fraction of the gap: at a delta of 0.02 s each
			// frame closes 4% of the remaining distance.
			if( m_currentFill < 0 )
				m_currentFill = fLerped;
			else
				m_currentFill = Mathf.Lerp( m_currentFill, fLerped, Time.deltaTime * 2 );

			m_barFill.fillAmount = m_currentFill;

			//Update particles. These need to be rotated and positioned manually...
			float fBarHeight = m_barFill.rectTransform.sizeDelta.y;
			float fPartWidth  = m_healthLossParticlesWidth.Evaluate( m_currentFill );
			float fPartXOffs = m_healthLossParticlesXOfs.Evaluate( m_currentFill );

			Vector3 pos = m_healthLossParticles.transform.localPosition;
			Vector3 scale = m_healthLossParticles.transform.localScale;

			// Puts the emitter at the fill edge along the bar's height: a fill of 0.5 on a bar 200
			// high gives y = 100.
			pos.y = m_currentFill * fBarHeight;
			// x is the centre of a strip that starts at the curve's offset and spans the curve's
			// width, and the x scale stretches the emitter to that width.
			pos.x = fPartXOffs + ( fPartWidth * 0.5f );
			scale.x = fPartWidth;

			m_healthLossParticles.transform.localPosition = pos;
			m_healthLossParticles.transform.localScale = scale;

			// Green only before low health; the critical branch switches it to red.
			if( m_lowHealthReached == false )
				m_healthLossParticles.startColor = m_particleStartColorGreen;
		}

		// Hits extend this timer and emission is on only while it is above zero.
		m_particleTimer = Mathf.Max( 0, m_particleTimer - Time.deltaTime );
		m_healthLossParticles.enableEmission = m_particleTimer > 0;

		//Process low health warnings
		Color vignetteColorNew = m_vignetteColorNormal;
		Color barColorNew = m_barColorNormal;

		if( fFill < m_lowHealthThreshold )
		{
			// These flags are cleared only by Reset, so each threshold picks its sound once even
			// if health recovers and drops again.
			if( m_lowHealthReached == false )
			{
				m_strAudioID = "HUD_Health_Low";
				m_lowHealthReached = true;
			}
			if( fFill < m_criticalHealthThreshold )
			{
				if( m_criticalHealthReached == false )
				{
					m_strAudioID = "HUD_Health_Critical";
					m_criticalHealthReached = true;
					m_healthLossParticles.startColor = m_particleStartColorRed;
				}

				m_lowHealthPulseTimer += Time.deltaTime * m_criticalHealthPulseRate;
				barColorNew = m_barColorLowHealth;
			}
			else
				m_lowHealthPulseTimer += Time.deltaTime * m_lowHealthPulseRate;

			// Maps the sine into 0..1 for the vignette blend.
			float fPulse = (Mathf.Sin( m_lowHealthPulseTimer ) * 0.5f) + 0.5f;

			// After one full sine period the warning sound plays and the timer restarts, which
			// also restarts the pulse at its midpoint.
			if (m_lowHealthPulseTimer > 6.28318548f && m_strAudioID != null)
			{ 				
				PTAudio.GetInstance().Play2D(m_strAudioID, 1.0f);
				m_lowHealthPulseTimer = 0f;
			}

			vignetteColorNew = Color.Lerp( vignetteColorNew, m_vignetteColorLowHealth, fPulse );
		}
		else
		{
			// Restarting the timer means a later drop below the threshold begins a fresh cycle.
			m_lowHealthPulseTimer = 0f;
		}

		// For the 3 s after TriggerWarningFlash this overrides the bar and particle colours.
		// Color.Lerp clamps its factor, so the negative half of the sine holds the dark colour; at
		// rate 15 one cycle is about 0.42 s.
		if (m_structuralIntegrityWarningPulseTimer > 0f)
		{
			float fPulse = Mathf.Sin(m_structuralIntegrityWarningPulseTimer* m_IntegrityWarningPulseRate);
			barColorNew = Color.Lerp(m_structuralIntegrityWarningDarkColor, m_structuralIntegrityWarningLightColor, fPulse);
			m_healthLossParticles.startColor = barColorNew;
			m_structuralIntegrityWarningPulseTimer = m_structuralIntegrityWarningPulseTimer - Time.deltaTime;
		}
				
		// The hit flash is layered last, so it shows over both the normal and low-health vignette
		// colours.
		Color vignetteColor = Color.Lerp( vignetteColorNew, m_vignetteColorHitFlash, m_fHitFlash );

		//Apply colours
		for( int i = 0; i < m_colourableImages.Length; i++ )
		{
			m_colourableImages[i].color = barColorNew;
		}

		for( int i = 0; i < m_edgeVignetteImages.Length; i++ )
		{
			m_edgeVignetteImages[i].color = vignetteColor;
		}


		//Process shake FX
		if( m_healthBarShakeTime > 0 && Time.timeScale > 0 )
		{
			// Runs only while shake time remains and time scale is above zero, but advances on
			// real-time deltas.
			m_shakeTimer += RealTime.deltaTime;

			// Amplitude decays with the remaining time: a shake time of 1 starts at 5, and each
			// axis can move up to twice that because a sine and cosine are summed.
			float fAmp = 5f * m_healthBarShakeTime;
			m_healthBarShakeTime = Mathf.Max( 0, m_healthBarShakeTime - RealTime.deltaTime );

			// Summing waves of unrelated frequencies gives an irregular wobble rather than a
			// visible repeating loop.
			float fOfsX = (Mathf.Sin(m_shakeTimer * 45.0f) + Mathf.Cos(m_shakeTimer * 69.0f)) * fAmp;
			float fOfsY = (Mathf.Sin(m_shakeTimer * 23.0f) + Mathf.Cos(m_shakeTimer * 73.0f)) * fAmp;

			Vector3 pos = new Vector3 (fOfsX, fOfsY, 0);
			m_healthBarShakeRoot.anchoredPosition = m_healthBarAnchoredPos + pos;
		}
	}

	/// <summary>
	/// Returns the HUD to its initial state; the fill of -1 makes the next Process snap the bar
	/// instead of easing from an old value.
	/// </summary>
	public void Reset()
	{
		m_fHitFlash = 0.0f;
		m_fHitFlashSmall = 0.0f;
		m_currentFill = -1;
		m_lowHealthPulseTimer = 0;
		m_lowHealthReached = false;
		m_criticalHealthReached = false;
		m_healthBarShakeTime = 0f;
		m_particleTimer = 0f;
		m_healthLossParticles.enableEmission = false;
		m_healthLossParticles.Clear();

		if( m_audioSrc != null )
		{
			PTAudio.GetInstance().StopLoopingSound( m_audioSrc );
		}
		m_healthBarShakeRoot.anchoredPosition = m_healthBarAnchoredPos;
	}

	public void TriggerHitFlash(AttackInfo atk)
	{
		// A null attack is treated as an unblocked standard hit, but without the bar shake.
		if (atk == null)
		{
			// Environmental hit treat as a standard hit
			Game.GetInstance().GetCameraManager().TriggerSmallShake();			
			m_fHitFlash = 1.0f;
			m_particleTimer = Mathf.Max( m_particleTimer, 0.7f );
		}
		else
		{
			// Process as a standard hit
			if (atk.HitFlash == AttackHitFlash.Standard)
			{
				// Blocked standard hits skip the camera shake, full vignette flash and particles,
				// but still shake the bar for 1 s.
				if (!atk.Blocked)
				{
					Game.GetInstance().GetCameraManager().TriggerSmallShake();
					m_fHitFlash = 1.0f;
					m_particleTimer = Mathf.Max(m_particleTimer, 0.7f);
				}
				m_fHitFlashSmall = 1.0f;
				m_healthBarShakeTime = 1.0f;
			}
			// Process as a smaller hit, used for incoming projectiles and other low damage sources
			if (atk.HitFlash == AttackHitFlash.Small)
			{
				// Small hits shake the bar for half as long and emit particles for only 0.125 s
				// unless a longer burst is already running.
				m_fHitFlashSmall = 0.5f;
				m_healthBarShakeTime = 0.5f;
				m_particleTimer = Mathf.Max(m_particleTimer, 0.125f);
			}
		}
	}

	public void TriggerWarningFlash()
	{
		// Restarts the warning pulse for its full duration, so repeated calls extend it rather
		// than stack.
		m_structuralIntegrityWarningPulseTimer = m_structuralIntegrityWarningTime;
	}
}
