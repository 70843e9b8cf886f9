/*
 * Drives a pooled on-screen crosshair: an owner pushes position, color, overheat and zoom values
 * through SetState, and Update turns them into rotation, scale, alpha and tint each frame. While
 * active the widget spins and takes its alpha and scale from the zoom value. Once inactive, Update
 * hands over to SwitchOffBehaviour, which fades alpha out and returns the object to the pool when
 * alpha reaches zero. OnReturnToPool clears the per-use state so a reused instance starts hidden
 * and unrotated.
 */
using UnityEngine;

using UnityEngine.UI;
using TMPro;

public class BaseCrosshair : PTPoolable
{
	public float		m_fSpinUpDuration = 0.35f;
	/// <summary>
	/// Reciprocal of m_fSpinUpDuration, set in Awake; with the default 0.35 seconds it is about
	/// 2.86 per second.
	/// </summary>
	protected float		m_fOneOverSpinUpDuration = 1.0f;
	
	public CanvasGroup	m_CanvasGroup;
	public Image		m_surroundWidget;
	public Image[]		m_aImages;
	public bool			Spin;
	public GameObject	RotationParent;
	public Gradient		m_Grad;
	public TextMeshProUGUI	m_NoAmmoText;

	public float		m_maxRotSpeed  = 1.4f;
	public float		m_minRotSpeed  = 0.3f;

	public float		m_fRotAccel = 5.0f;
	public float		m_fMaxRotJigger = 3.0f;

	protected Vector3 	m_vPos;
	protected bool 		m_bActive;
	protected bool		m_bShowingSurround;
	protected float 	m_fAlpha;
	protected float 	m_fRot;
	protected float 	m_fRotSpeed;
	protected float 	m_fScale;
	protected float		m_fColorLerp;
	protected float		m_fOverheatFactor;
	protected float		m_fZoomTimer;
	protected bool		m_bSwitchingOff;
	protected float		m_fOffDelayTimer = 0.5f;

	void Awake()
	{
		m_fOneOverSpinUpDuration = 1.0f / m_fSpinUpDuration;
	}

	public override void OnReturnToPool()
	{
		m_bActive = false;
		m_bSwitchingOff = false;
		m_fAlpha = 0.0f;
		m_fRot = 0.0f;
		m_fRotSpeed = 0.0f;
		m_fScale = 0.0f;
		m_fOffDelayTimer = 0.5f;
	}
	
	/// <summary>
	/// Values are cached here and applied in the next Update; only the surround widget, the no-ammo
	/// text and an immediate switch-off take effect at once. Passing bActive false also sets the
	/// switching-off flag, so the tint keeps updating while the crosshair fades.
	/// </summary>
	public void SetState( bool bActive, Vector2 vPos, bool bShowSurroundNow, float fColorLerp, float fOverheatFactor, float fZoomTimer, string noAmmoID, bool deactivateImmediatly )
	{
		m_vPos.x = vPos.x;
		m_vPos.y = vPos.y;
		m_vPos.z = 0.0f;
		m_bActive = bActive;
		m_fColorLerp = fColorLerp;
		m_fOverheatFactor = fOverheatFactor;
		m_fZoomTimer = fZoomTimer;
		m_bSwitchingOff = !bActive;
		m_bShowingSurround = bShowSurroundNow;
		
		if ( m_surroundWidget != null )
		{
			m_surroundWidget.enabled = m_bShowingSurround;
		}

		if( m_NoAmmoText != null )
		{
			m_NoAmmoText.text = GameText.Get( noAmmoID );
		}

		if( deactivateImmediatly )
		{
			SwitchOffBehaviour( true );
		}
	}

	public virtual void Update()
	{
		if ( Spin && m_bActive )
		{
			// Overheat 0 aims for the max speed and 1 for the min, so overheat 0.5 with the
			// defaults aims for 0.85. Speed ramps up by m_fRotAccel per second, but because of Min
			// it drops straight to the target if it is above it.
			float fTargetRotSpeed = Mathf.Lerp( m_maxRotSpeed, m_minRotSpeed, m_fOverheatFactor );
			m_fRotSpeed = Mathf.Min( fTargetRotSpeed, ( m_fRotSpeed + RealTime.deltaTime * m_fRotAccel ) );

			// Random wobble grows with overheat, up to plus or minus 1.5 at overheat 0.5, and is
			// dropped when the speed is exactly zero.
			float fUseJigger = Mathf.Lerp( 0.0f, m_fMaxRotJigger, m_fOverheatFactor );
			float fRotJigger = UnityEngine.Random.Range( -fUseJigger, fUseJigger );
			if ( m_fRotSpeed == 0.0f )
			{
				fRotJigger = 0.0f;
			}

			// Speed is scaled by 180, so a speed of 1 turns 180 degrees per second; subtracting
			// makes the angle about z go negative.
			m_fRot -= RealTime.deltaTime * ( m_fRotSpeed + fRotJigger ) * 180.0f;

		}
		else
		{
			m_fRot = 0.0f;
		}

		if ( RotationParent != null )
		{
			RotationParent.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, m_fRot );
		}
		
		// Alpha
		if( m_bActive )
		{
			transform.localPosition = m_vPos;
			
			m_fAlpha = Mathf.Min( 1.0f, m_fAlpha + RealTime.deltaTime * m_fOneOverSpinUpDuration );
			m_fScale = Mathf.Min( 1.0f, m_fAlpha + RealTime.deltaTime * m_fOneOverSpinUpDuration );
			
			// Both values are then overwritten with the zoom timer, so the zoom value passed to
			// SetState sets visible alpha and scale while active.
			m_fAlpha = m_fScale = m_fZoomTimer;
		}
		else
		{		
			SwitchOffBehaviour();
		}

		// Scale
		float fScale = 1.0f + ( ( 1.0f - PTMath.EaseIn( m_fScale ) ) * 2.0f );
		// The scale shrinks as m_fScale eases toward full: an eased value of 1 gives scale 1, and
		// 0 gives scale 3.
		Vector3 vScale = new Vector3( fScale, fScale, fScale );
		transform.localScale = vScale ;

		m_CanvasGroup.alpha = m_fAlpha;

		// Color Lerp
		if( m_bActive || m_bSwitchingOff )
		{
			Color color = m_Grad.Evaluate( m_fColorLerp );
			for ( int i = 0; i < m_aImages.Length; i++ )
			{
				m_aImages[ i ].color = color;
			}

			if( m_NoAmmoText != null )
            {
                // The no-ammo text shows only once the gradient position reaches 1, and it takes
                // the same color as the images.
                if( m_fColorLerp >= 1.0f )
                {
                    m_NoAmmoText.enabled = true;
                    m_NoAmmoText.color = color;
                }
                else
                {
                    m_NoAmmoText.enabled = false;
                }
            }
		}
	}

	/// <summary>
	/// Called every frame while inactive. Alpha drops by 4 per second, so a fully visible crosshair
	/// is gone in a quarter second. With immediate set, alpha is zeroed first, so the object goes
	/// back to the pool in the same call.
	/// </summary>
	public virtual void SwitchOffBehaviour( bool immediate = false )
	{
		if ( immediate )
		{
			m_fAlpha = 0.0f; 
		}

		m_fAlpha -= RealTime.deltaTime * 4.0f;

		if ( m_fAlpha <= 0.0f )
		{
			PTPoolManager.ReturnToPool( gameObject );
		}
	}
}
