using UnityEngine;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// A model of the player's lightning cannon.
/// </summary>
public class PlayerLightningCannon : PlayerCannon
{
	/// <summary>
	/// Amount of time each shot represents for the looping audio effect.
	/// </summary>
	const float TIME_PER_SHOT_IN_LOOPING_SOUND = 0.1f;
	
	[SerializeField]
	private float m_targetConeAngle = 6.5f;		// Acceptable range when targeting
	
	[SerializeField]
	private AttackDef m_attackDefinition = null;
	
	[SerializeField]
	private AudioClip m_AimingLoop = null;
	
	[SerializeField]
	private string m_FirePulseID = null;
	
	[SerializeField]
	private GameObject m_ImpactEffectPrefab = null;
	
	[SerializeField]
	private PTPointLight m_LightSource = null;
	
	private bool m_isFiring;									// A shot is charging and not yet finished.
	private Matrix4x4 m_Matrix;
	private bool m_bValidHit;
	private RaycastHit m_ValidHit = new RaycastHit();
	
    private LightningCannonAudioState m_currentAudioState;	// State of the cannon's audio system.
	private LightningCannonAudioState m_prevAudioState;		// Track previous state - for interrupting.
	private AudioSource m_audioSrc;							// Audio source for LIGHT_CANNON_SFX.
	private float m_audioPitch;
	
	private int m_currentShotCount;		// In the current burst, how many pulses have fired.
	private float m_pulsesRemaining;	// In the current burst, how many shots with damage remain.
	private float m_timePerPulse;		// How much time has elapsed per pulse.
	private float m_timeToNextPulse;	// How much time until the next pulse.
	private static float s_pulsesPerCharge = 6.0f;	// The number of pulses that are allowed per charge.

	// Lightning effects.
	private PlayerShotRaycaster m_shotRaycaster = new PlayerShotRaycaster();
	private GameObject m_ImpactEffectInstance;
	private List<ParticleSystem> m_ImpactEffectParticles = new List<ParticleSystem>();
	private float m_fChargeDuration = 1.0f;		// Time in seconds that the lightning cannon requires to charge.
	private float m_baseLightIntensity = 1.0f;
	private float m_lightFlickerTimer;
	private float m_lightIntensity;
	
#region PlayerCannon implementation
	// Attributes.
	public override bool AllowSingleTouch { get { return true; } }
	
	public static float GetPulseDamageScale()
	{
		return 1.0f / s_pulsesPerCharge;
	}
	
	/// <summary>
	/// Initialise the cannon object.
	/// </summary>
	/// <param name="capacity">Capacity.</param>
	/// <param name="timePerShotReloaded">Time per shot reloaded.</param>
	protected override void Init(int capacity, float timePerShotReloaded)
	{
		base.Init(capacity, timePerShotReloaded);

		m_audioSrc = GetComponent<AudioSource>();
		
		m_prevAudioState = LightningCannonAudioState.Idle;
		m_currentAudioState = LightningCannonAudioState.Idle;
		
		AudioBankSetup bank = GetComponent<AudioBankSetup>();
		if( bank != null )
		{
			bank.Initialize();
		}

		// Energy charge data.
		m_timePerPulse = m_fChargeDuration/s_pulsesPerCharge;
		m_pulsesRemaining = s_pulsesPerCharge;
		
		if( m_MuzzleFlash != null )
		{
			m_MuzzleFlash.Init();
		}
		
		m_baseLightIntensity = m_LightSource.LightData.fIntensity;
	}
	
	// for preview
	public override void BeginAiming()
	{
		if (m_currentAudioState == LightningCannonAudioState.Idle || m_currentAudioState == LightningCannonAudioState.DryFire)
		{
			SwitchAudioState(LightningCannonAudioState.AimStart);
			LightningAudio();
		}
	}
	
	/// <summary>
	/// Actual method to fire a shell.
	/// </summary>
	protected override void FireShot()
	{
		m_isFiring = true;
		m_pulsesRemaining = s_pulsesPerCharge;
		m_timeToNextPulse = 0;
		
		// Force usage of cooldown.
		m_CoolDown.ConsumeCharge();
		
		m_lightFlickerTimer = 0f;
		
		if ( m_currentAudioState == LightningCannonAudioState.AimStart || m_currentAudioState == LightningCannonAudioState.AimLoop || m_currentAudioState == LightningCannonAudioState.Fire )
		{
			SwitchAudioState(LightningCannonAudioState.Fire);
			LightningAudio();
		}
		
		if( m_Recoil != null )
		{
			m_Recoil.Trigger();
		}
	}
	
	/// <summary>
	/// Responsible for updating cooldown process.
	/// </summary>
	/// <param name="timeStep">Indicates the elapsed time.</param>
	protected override void LateUpdate_Internal(float timeStep)
	{
		if( !m_isFiring )
		{
			// Update cooldown process for every frame.
			m_CoolDown.Process(timeStep, true /* isActive */, false /*hijackLeastCooldown*/);
		}
	}
	
	/// <summary>
	/// When the lightning correctly aims at an target object, this function is
	/// responsible for fire multiple shots with an appropriate frequency.
	/// </summary>
	/// <param name="fTimeStep">time elapsed.</param>
	protected override void Update_Internal( float fTimeStep )
	{
		// Handle per-shot actions
		UpdateFiringInternal(fTimeStep);
		
		// State specific functionality update.
		if ( m_currentAudioState == LightningCannonAudioState.AimStart || m_currentAudioState == LightningCannonAudioState.DryFire )
		{
			if ( m_audioSrc.clip.length - m_audioSrc.time <= .05f )
			{
				if ( m_currentAudioState == LightningCannonAudioState.AimStart )
				{
					SwitchAudioState(LightningCannonAudioState.AimLoop);
					LightningAudio();
				}
				else if ( m_currentAudioState == LightningCannonAudioState.DryFire )
				{
					SwitchAudioState(LightningCannonAudioState.Idle);
				}
			}
		}
	}
	
	/// <summary>
	/// Determines if the cannon can fire at the player's current target.
	/// </summary>
	/// <param name="fTimeStep">The elapsed time since the last update.</param>
	private void UpdateFiringInternal(float fTimeStep)
	{
		// Player attempts to fire the cannon.
		if( m_isFiring )
		{
			// Update timers.
			m_timeToNextPulse -= Time.deltaTime;
			m_lightFlickerTimer += Time.deltaTime;
			
			// Fire loop.
			while(m_timeToNextPulse <= 0.0f)
			{
				// Trigger heat glow components
				if( m_HeatGlow != null )
				{
					m_HeatGlow.Trigger();
				}
				
				// Fire projectile.
				GameObject projectile = PTPoolManager.AllocFromPool(m_ProjectilePrefab, PTPoolManager.EObjectType.Projectile);
				
				// Launch projectile.
				Player player = Game.GetInstance().GetPlayer();
				Projectile proj = projectile.GetComponent<Projectile>();
				proj.Launch(m_EndOfBarrel.transform.position, m_vNewPos, Vector3.zero, player, Vector3.zero, FactionType.DarkAngel);
				
				// Projectiles can be destroyed on impact, but we need to know the launch position.
				proj.SetLaunchTransform(m_EndOfBarrel.transform);
				
				// Update loop.
				m_timeToNextPulse += m_timePerPulse;
				m_pulsesRemaining -= 1.0f;
				
				// Play FX
				PTAudio.GetInstance().Play(m_FirePulseID,transform.position,false);
				
				m_lightIntensity = Mathf.Clamp01(m_lightIntensity + (Time.deltaTime * 6f));
			}
			
			// Update cooldown.
			if( m_pulsesRemaining <= 0 )
			{
				CancelFiring();
			}
		}
		else
		{
			m_lightIntensity = Mathf.Clamp01(m_lightIntensity - Time.deltaTime * 2.0f);
		}
		
		float lightFlicker = 0.7f + Mathf.Sin( m_lightFlickerTimer * 19f ) * 0.2f * Mathf.Cos( m_lightFlickerTimer * 35f ) * 0.4f;
		UpdateLightSource (m_baseLightIntensity * m_lightIntensity * lightFlicker);
	}
	
	private void UpdateLightSource(float intensity)
	{
		bool isActive = intensity > 0f;
		
		if(m_LightSource)
		{
			if(m_LightSource.gameObject.activeSelf != isActive)
			{
				m_LightSource.gameObject.SetActive(isActive);
			}
			m_LightSource.LightData.fIntensity = intensity * m_baseLightIntensity;
		}
	}
	
	private void SwitchAudioState(LightningCannonAudioState newState)
	{
		if ( m_prevAudioState != m_currentAudioState )
		{
			m_prevAudioState = m_currentAudioState;
		}
		m_currentAudioState = newState;
	}
	
	private void LightningAudio()
	{
		switch ( m_currentAudioState )
		{
		case LightningCannonAudioState.AimStart:
			float value = 0.0f;
			if ( m_prevAudioState == LightningCannonAudioState.DryFire )
			{
				value = 1.0f - (m_audioSrc.time/m_audioSrc.clip.length);
			}
			
			m_audioSrc.clip = m_AimingSound;
			m_audioSrc.time = (value * m_audioSrc.clip.length);
			m_audioSrc.loop = false;
			
			break;
		case LightningCannonAudioState.AimLoop:                
			m_audioSrc.clip = m_AimingLoop;
			m_audioSrc.loop = true;
			break;
		case LightningCannonAudioState.Fire:
			m_audioSrc.clip = m_FireSound;
			m_audioSrc.loop = false;
			SwitchAudioState(LightningCannonAudioState.Idle);
			break;
		case LightningCannonAudioState.DryFire:
			m_audioSrc.clip = m_DryFireSound;
			m_audioSrc.loop = false;
			SwitchAudioState(LightningCannonAudioState.Idle);
			break;
		}
		m_audioSrc.Play();
	}
	
	/// <summary>
	/// Set the cannon in dry-fire state.
	/// </summary>
	public override void DryFire()
	{
		if( m_currentAudioState == LightningCannonAudioState.AimStart || m_currentAudioState == LightningCannonAudioState.AimLoop )
		{
			SwitchAudioState(LightningCannonAudioState.DryFire);
			LightningAudio();
		}
		CancelFiring();
	}
	
	/// <summary>
	/// Resets all the element of the cannon machine.
	/// <remarks>This function doesn't care about current phase.</remarks>
	/// </summary>
	public override void CancelFiring()
	{
		m_isFiring = false;
		UpdateAiming(false, Vector3.zero);
	}
	
	public override void SetCrosshairState(bool isActive, Vector2 screenPos, float colorLerp, float overheatFactor = 0.0f, float zoomTimer = -1f)
	{
		Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.GatlingCannon,isActive, screenPos, colorLerp, overheatFactor, zoomTimer);
	}
#endregion
#region Debugging
#if UNITY_EDITOR
	// These things are hidden in Release Version.
	// Exposed it for analysis perspective.
	// Please don't change anything from the inspector side.
	// If you need to change something for Developing,
	// try another debugging way.
	public bool m_IsFiring { get { return m_isFiring; } }					// Actual firing, i.e. not because of player's finger leaving the screen, but because it has charged a shot.
	public override int m_CurrentShotCount { get { return m_currentShotCount; } }
#endif
#endregion
	public override void OnEnterPause()
	{
		m_audioSrc.Pause();
	}
}
