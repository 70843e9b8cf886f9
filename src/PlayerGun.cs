/*
 * Runs the player's small rapid-fire gun, which fires at most one hitscan shot per frame at a
 * target supplied through UpdateFiring. Start reads capacity, fire rate and reload rate from the
 * equipped weapon and derives two ammo levels. Below the slowdown level, shots slow and the loop
 * sound drops in pitch. At or below the overheat level, reload slows and firing cannot restart
 * until the cooldown refills. Update drives the cooldown and clears overheat. LateUpdate turns the
 * gun toward the target, refills ammo while idle, fires, and fades the muzzle light.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerGun : MonoBehaviour
{
	/// <summary>
	/// Slerp rates per second: the first tracks the target while firing, the second recentres to
	/// the rest pose when not.
	/// </summary>
	private const float c_fTrackingSpeed = 10.0f;
	private const float c_fRecenterSpeed = 4.0f;
	/// <summary>
	/// Multiplier on time per shot once ammo drops below the slowdown level; 2.5 turns 0.1 s
	/// between shots into 0.25 s.
	/// </summary>
	private const float c_fOutOfAmmoFireRateScale = 2.5f;

	public AttackDef					AttackDefinition;
	
	[SerializeField]
	private GameObject					m_BeamPrefab;
	
	[SerializeField]
	private GameObject					m_MuzzleEndMarker;
	
	public MuzzleFlash					m_MuzzleFlash;
	public PTPointLight					m_MuzzleFlashLight;
	
	public GameObject					m_ImpactEffectPrefab;
	
	public BulletDef 					m_TracerBulletDef;
	
	public AudioClip 					LoopingSound;
	public AudioClip					EndSound;
	
	public AudioClip					OverheatSound;
	public AudioClip					OverheatLoop;
	
	[SerializeField]
	GunBarrelHeatGlow					m_HeatGlow = null;
	
	
	/// <summary>
	/// Fraction of capacity used before the fire rate slows; Start turns it into
	/// m_iSlowdownAmmoCapacity.
	/// </summary>
	[SerializeField]
	private float						m_SlowdownThreshold = 0.5f;
	/// <summary>
	/// Multiplier on reload time while overheated; 4 makes each round take four times as long to
	/// come back.
	/// </summary>
	[SerializeField]
	private float						m_OverheatReloadModifier = 4.0f;
	
	private GunAudioState		m_currentAudioState = GunAudioState.Idle;
	private GunAudioState		m_prevAudioState = GunAudioState.Idle;
	
	private PlayerShotRaycaster	m_ShotRaycaster	= new PlayerShotRaycaster();
	
	private AudioSource			m_AudioSrc				= null;
	
	private bool				m_bFiring				= false;
	
	private Vector3				m_vTargetPos			= Vector3.zero;
	
	private float				m_fTimePerShot			= 1.0f / 15.0f;
	private float				m_fTimeToNextShot		= 0.0f;

	private float				m_fTimePerShotReloaded			= 1.0f / 15.0f;
	/// <summary>
	/// Default only. Start replaces it with the weapon's reload time times m_OverheatReloadModifier
	/// when an item is equipped.
	/// </summary>
	private float				m_fTimePerShotReloadedOverheat	= 1.0f / 30.0f;
	
	/// <summary>
	/// Fraction of capacity used before overheating. It is read once in Start, so later changes do
	/// not move the derived level.
	/// </summary>
	public float				m_OverheatThreshold = 0.5f;
		
	private int					m_iAmmoCapacity			= 100;
	private int					m_iAmmo					= 100;
	
	/// <summary>
	/// Ammo counts at or below which the gun overheats, and below which it slows; Start sets both
	/// from capacity.
	/// </summary>
	private int					m_iOverheatAmmoCapacity = 100;
	private int					m_iSlowdownAmmoCapacity = 100;
	
	/// <summary>
	/// Muzzle light strength, set to 1 on each shot and faded in LateUpdate.
	/// </summary>
	private float				m_fFlash				= 0.0f;
	
	private float				m_fReloadTimer			= 0.0f;
	
	protected float				m_fPresetAudioPitch		= 1.0f;
	/// <summary>
	/// Time per shot the looping clip matches; dividing it by the actual time per shot gives the
	/// playback pitch.
	/// </summary>
	public	float				m_fTimePerShotInLoopingSound = 1.0f / 15.0f;
	protected float				m_fAudioPitch			= 1.0f;
	protected float				m_fPresetVolume			= 0.6f;
	
	/// <summary>
	/// Shots left before the next tracer. It is zeroed while not firing, so the first shot of each
	/// burst carries a tracer.
	/// </summary>
	private int					m_shotsUntilTracer		= 0;
	private int					m_shotsPerTracer		= 2;
	
	private Quaternion			m_qPrevWorldRot			= Quaternion.identity;
	
	private PlayerCooldown 		m_CoolDown				= new PlayerCooldown( );
	/// <summary>
	/// Seconds to restore one round while not firing; it switches between the normal and overheat
	/// reload times as ammo changes.
	/// </summary>
	private float				m_fReloadShotTime		= 1.0f;
	
	private bool m_bIsOverheated = false;
	
	private GameObject			m_ImpactEffectInstance;
	private List<ParticleSystem>	m_ImpactEffectParticles = new List<ParticleSystem>();

	private Player m_player;
	
	public PlayerCooldown GetCooldown()					{ return m_CoolDown; }
	/// <summary>
	/// True while any cooldown charge is missing.
	/// </summary>
	public bool IsRecharging()							{ return m_CoolDown.GetNumCharges() < m_CoolDown.GetMaxCharges(); }
	public bool IsFiring()								{ return m_bFiring; }
	
	public bool IsOverheated()							{ return m_bIsOverheated; }
	
	/// <summary>
	/// Registers this gun on the player when the given root has a Player component; otherwise does
	/// nothing.
	/// </summary>
	public void OnAttach( GameObject playerRoot )
	{
		Player player = playerRoot.GetComponent( typeof( Player ) ) as Player;
		if ( player != null )
		{
			player.m_SmallGun = this;
		}
	}
	
	void Start ()
	{
		m_player = Game.GetInstance().GetPlayer();

		if (m_ImpactEffectPrefab != null)
		{
			m_ImpactEffectInstance = Instantiate(m_ImpactEffectPrefab) as GameObject;
			if(m_ImpactEffectInstance != null)
			{
				m_ImpactEffectInstance.name = "PlayerGun Impact FX";
				ParticleSystem particles = m_ImpactEffectInstance.GetComponent<ParticleSystem>();
				if (particles != null)
				{
					m_ImpactEffectParticles.Add(particles);
				}
				for ( int i = 0; i < m_ImpactEffectInstance.transform.childCount; i++ )
				{
					particles = m_ImpactEffectInstance.transform.GetChild(i).GetComponent<ParticleSystem>();
					if (particles != null)
					{
						m_ImpactEffectParticles.Add(particles);
					}
				}
			}
		}
		
		m_MuzzleFlashLight.enabled = false;
		
		m_AudioSrc = GetComponent<AudioSource>();
		
		if (m_AudioSrc != null)
		{
			m_fPresetAudioPitch = m_AudioSrc.pitch;
			m_AudioSrc.volume = m_fPresetVolume;
		}
		
		InventoryItem item = GameData.GetInstance().GetActiveKnightState().GetEquippedItem(ItemSlot.Weapon_Gun);
		
		if(item != null)
		{
			m_iAmmoCapacity = (int)item.GetStats().m_fWeaponCapacity;
			m_iAmmo = m_iAmmoCapacity;
			
			// Attack and reload rates are stored as milliseconds and converted to seconds here.
			m_fTimePerShot = (float)item.GetStats().m_fAttackRate/1000.0f;
			m_fTimePerShotReloaded = (float)item.GetStats().m_fReloadRate/1000.0f;
			m_fTimePerShotReloadedOverheat = m_fTimePerShotReloaded*m_OverheatReloadModifier;
			
			// Example: capacity 100 with an overheat threshold of 0.75 and a slowdown threshold of
			// 0.5 gives an overheat level of 25 and a slowdown level of 50. The overheat level is
			// at least 1, so even a tiny magazine has one.
			m_iOverheatAmmoCapacity = Mathf.Max((int)((float)m_iAmmoCapacity * (1.0f-m_OverheatThreshold)),1);
			m_iSlowdownAmmoCapacity = (int)((float)m_iAmmoCapacity * (1.0f - m_SlowdownThreshold));
			m_fReloadShotTime = m_fTimePerShotReloaded;
		}
		
		m_CoolDown.Init(m_iAmmoCapacity, m_fTimePerShotReloaded, 1, 1.0f - m_OverheatThreshold, 1.0f - m_SlowdownThreshold);
		if (m_MuzzleFlash != null)
			m_MuzzleFlash.Init();
	}
	void Update()
	{
		m_CoolDown.Process(Time.deltaTime,!m_bFiring,m_bIsOverheated);
		
		// Overheat clears only once every cooldown charge is back. If the overheat loop was
		// playing, it is stopped, the state returns to Idle and a ready cue plays.
		if (m_bIsOverheated && !IsRecharging())
		{
			if(m_currentAudioState == GunAudioState.Overheat)
			{
				m_AudioSrc.Stop ();
				m_AudioSrc.loop = false;
				
				SwitchState(GunAudioState.Idle);
				PTAudio.GetInstance ().Play ("Player_SecondaryReady", transform.position, false);
			}
			
			m_bIsOverheated = false;
		}
		
	}
	
	void LateUpdate()
	{
		float fTimeStep = Time.deltaTime;
		
		UpdateGunTracking( fTimeStep );
		
		if (!m_bFiring)
		{
			// Example: with m_fReloadShotTime at 0.05 and an empty timer, a 0.12 s frame restores
			// two rounds and carries 0.02 s. Firing zeroes the timer, so reload restarts from
			// nothing after each release.
			m_fReloadTimer += fTimeStep;
			// Loops so a long frame restores several rounds; it compares against and subtracts
			// m_fReloadShotTime.
			while(m_fReloadTimer > m_fReloadShotTime)
			{
				m_fReloadTimer -= m_fReloadShotTime;
				m_iAmmo = Mathf.Min(m_iAmmo + 1, m_iAmmoCapacity);
			}
		}
		else
		{
			m_fReloadTimer = 0.0f;
		}
		
		UpdateFiringInternal( fTimeStep );
		
		// The light stays on while m_fFlash is positive and is switched off on the first frame it
		// is not. Intensity is twice m_fFlash and fades at 7.5 per second, so each shot's flash
		// lasts about 0.13 s.
		if(m_fFlash > 0 || m_MuzzleFlashLight.enabled)
		{
			m_MuzzleFlashLight.enabled = m_fFlash > 0;
			m_MuzzleFlashLight.LightData.fIntensity = m_fFlash * 2.0f;
			m_fFlash -= Time.deltaTime * 7.5f;
		}
	}
	
	void UpdateGunTracking( float fTimeStep )
	{
		if ( m_bFiring )
		{
			// While firing, the world rotation turns toward the target by fTimeStep * 10 of the
			// remaining angle, about 0.17 at 60 fps; the clamp makes a long frame snap fully.
			Quaternion qDesRot = Quaternion.identity;
			Vector3 vDir = m_vTargetPos - transform.position;
			qDesRot = Quaternion.LookRotation( vDir );
			
			float fSlerpAmt = Mathf.Clamp( fTimeStep * c_fTrackingSpeed, 0.0f, 1.0f );
			m_qPrevWorldRot = transform.rotation;
			transform.rotation = Quaternion.Slerp( m_qPrevWorldRot, qDesRot, fSlerpAmt );
		}
		else
		{
			// When not firing, the local rotation eases back to identity at the slower recentre
			// rate.
			Quaternion qDesRot = Quaternion.identity;
			float fSlerpAmt = Mathf.Clamp( fTimeStep * c_fRecenterSpeed, 0.0f, 1.0f );
			transform.localRotation = Quaternion.Slerp( transform.localRotation, qDesRot, fSlerpAmt );
			m_qPrevWorldRot = transform.rotation;
		}
	}
	
	void UpdateFiringInternal( float fTimeStep )
	{
		if ( m_bFiring )
		{

			Ray r = new Ray( transform.position, m_vTargetPos - transform.position );

			m_fTimeToNextShot -= Time.deltaTime;
			
			// The timer is checked once per frame, so at most one shot fires. A frame longer than
			// the interval leaves the timer negative, and the next frame fires right away.
			if ( m_fTimeToNextShot <= 0.0f )
			{
				if (m_HeatGlow != null)
				{
					m_HeatGlow.Trigger();
				}
				
				// With m_shotsPerTracer at 2, a tracer goes with the first shot and every second
				// one after. Without a tracer definition none launch, though the counter keeps
				// counting down.
				m_shotsUntilTracer--;
				if ((m_TracerBulletDef != null) && (m_shotsUntilTracer <= 0))
				{
					BulletManager.GetInstance().Launch(m_TracerBulletDef,  transform.position, m_vTargetPos, m_player, 0, false, FactionType.DarkAngel );
					m_shotsUntilTracer = m_shotsPerTracer;
				}
				
				if(m_currentAudioState != GunAudioState.Loop)
				{
					SwitchState(GunAudioState.Loop);
					GunAudio();	
				}

				RaycastHit rh = new RaycastHit();
				
				AttackableObject attackable = null;
				// With a beam prefab, hits and misses both launch a beam to rh.point and no attack
				// is applied here. Without one, damage goes straight to the attackable. The impact
				// effect plays on any hit.
				if ( m_ShotRaycaster.Fire( AttackDefinition, r, ref rh, ref attackable ) == true )
				{
					if ( m_BeamPrefab != null )
					{
						FireBeam( rh.point );
					}
					else if ( attackable != null )
					{
						AttackInfo ai = m_ShotRaycaster.m_AttackInfo;
						ai.SourceFaction = FactionType.DarkAngel;
						attackable.OnAttacked(ai);
					}
					
					SpawnImpactEffect(rh.point, rh.normal, rh.collider);
				}
				else if ( m_BeamPrefab != null )
				{
					FireBeam( rh.point );
				}
				
				if ( m_MuzzleFlash != null )
				{
					m_MuzzleFlash.Play();
				}
				
				// Ammo never goes below zero, and each shot spends one cooldown charge.
				m_iAmmo = Mathf.Max(0, m_iAmmo-1);
				m_CoolDown.ConsumeCharges(1);
				
				float	fCurTimePerShot = 0.0f;
				// This branch leaves fCurTimePerShot at 0, so the shot timer does not advance and
				// the next frame fires again. It also records overheat analytics on every shot
				// taken at that level.
				if (m_iAmmo <= m_iOverheatAmmoCapacity)
				{
					m_CoolDown.SetCooldownTime(m_fTimePerShotReloadedOverheat);
					m_fReloadShotTime = m_fTimePerShotReloadedOverheat;
					m_bIsOverheated = true;
					Analytics analytics = Analytics.GetCastedInstance();
					analytics.GetStatsTracker().OnOverheat();
					analytics.RecordEvent_Overheat();
				}
				else if (m_iAmmo < m_iSlowdownAmmoCapacity)
				{
					// The slowdown branch keeps whatever reload time was last set. It eases pitch
					// toward the target by fTimeStep * 20, a blend Mathf.Lerp caps at 1. Example:
					// a 1/15 s loop at pitch 1 with 0.25 s between shots gives a target pitch of
					// about 0.27.
					fCurTimePerShot = m_fTimePerShot * c_fOutOfAmmoFireRateScale;

					float fAudioPitch = (m_fTimePerShotInLoopingSound * m_fPresetAudioPitch) / fCurTimePerShot;
					
					m_fAudioPitch = Mathf.Lerp( m_fAudioPitch, fAudioPitch, fTimeStep * 20.0f );
				}
				else
				{
					// Full rate restores the normal reload times and sets pitch directly; 0.1 s
					// between shots with a 1/15 s loop gives about 0.67.
					m_CoolDown.SetCooldownTime(m_fTimePerShotReloaded);
					m_fReloadShotTime = m_fTimePerShotReloaded;
					fCurTimePerShot = m_fTimePerShot;

					m_fAudioPitch = (m_fTimePerShotInLoopingSound * m_fPresetAudioPitch) / fCurTimePerShot;
				}
				
				m_fTimeToNextShot += fCurTimePerShot;
				m_AudioSrc.pitch = m_fAudioPitch;
				Game.GetInstance ().GetCameraManager().TriggerWobble();
				m_fFlash = 1.0f;
			}
		}
		else
		{
			m_shotsUntilTracer = 0;
		}
	}
	
	public void UpdateFiring( bool bFiring, Vector3 vTarget )
	{
		// The target updates on every call. Starting is refused while overheated, and the first
		// shot waits 0.1 s. Stopping plays the overheat loop if overheated, otherwise the tail if
		// the loop was playing.
		m_vTargetPos = vTarget;
		
		if ( bFiring != m_bFiring )
		{
			if ( bFiring == true && !m_bIsOverheated)
			{
				m_bFiring = bFiring;
				m_fTimeToNextShot = 0.1f;
				// Idle here makes the first shot switch to the loop clip and start it.
				SwitchState( GunAudioState.Idle );
			}
			else  if( bFiring == false)
			{
				m_bFiring = bFiring;
				
				if (m_bIsOverheated)
				{
					SwitchState(GunAudioState.Overheat);
					GunAudio ();
				}
				else if(m_currentAudioState == GunAudioState.Loop)
				{
					SwitchState( GunAudioState.Tail );
					GunAudio ();
				}
			}
			
		}
	}
	
	public float GetLowAmmoWarningValue()
	{
		// Returns 0 while at least a quarter of capacity remains, rising linearly to 1 at empty;
		// 10% ammo gives 1 - 0.4 = 0.6.
		float fAmmoPercent = (float)m_iAmmo / (float)m_iAmmoCapacity;
		return (1.0f - Mathf.Clamp01( fAmmoPercent * 4.0f ));
	}
	public int GetAmmo()
	{
		return m_iAmmo;	
	}
	public float GetAmmoPercentage()
	{
		float a = (float)m_iAmmo / (float)m_iAmmoCapacity;
		return a;
	}
	
	public float GetOverHeatAmmoCapacity()
	{
		return m_iOverheatAmmoCapacity;	
	}
	
	void SwitchState( GunAudioState newState )
	{
		// After this call, m_prevAudioState holds the state that was current before it.
		if (m_prevAudioState != m_currentAudioState)
		{
			m_prevAudioState = m_currentAudioState;
		}
		
		m_currentAudioState = newState;
	}
	
	void GunAudio()
	{
		switch( m_currentAudioState )
		{
		case GunAudioState.Loop:
			{
				m_AudioSrc.clip = LoopingSound;
				m_AudioSrc.loop = true;
				break;
			}
		case GunAudioState.Tail:
			{
				m_AudioSrc.clip = EndSound;
				m_AudioSrc.loop = false;
				// Tail drops to Idle once its clip is set, while Play below still starts the tail
				// clip.
				SwitchState(GunAudioState.Idle);
				break;
			}
		case GunAudioState.Overheat:
			{
				m_AudioSrc.clip = OverheatLoop;
				m_AudioSrc.loop = true;
				break;
			}
		}
		m_AudioSrc.Play ();
	}
	
	void SpawnImpactEffect(Vector3 vPos, Vector3 vNormal, Collider col)
	{
		if (m_ImpactEffectInstance != null )
		{
			m_ImpactEffectInstance.transform.position = vPos + (vNormal * 0.05f);
			
			for (int i = 0; i < m_ImpactEffectParticles.Count; i++)
			{
				m_ImpactEffectParticles[i].Play();
			}
			
			// The decal sits inside the instance check, so without an impact effect prefab no
			// decal is spawned either.
			if(col != null && col.gameObject.layer == LayerHelper.GetDefaultLayer())
			{
				DecalManager.SpawnDecal("TestDecal", vPos, vNormal, col);
			}
		}
	}
	
	void FireBeam( Vector3 targetPos )
	{
		// Beams come from the projectile pool and start at the muzzle marker rather than at the
		// gun's own position.
		GameObject go = (GameObject)PTPoolManager.AllocFromPool( m_BeamPrefab, PTPoolManager.EObjectType.Projectile );
		
		Player player = Game.GetInstance().GetPlayer ();
		go.GetComponent<Projectile>().Launch( m_MuzzleEndMarker.transform.position, targetPos, Vector3.zero, player, Vector3.zero, FactionType.DarkAngel, 0, false, 1.0f );
	}
	
	public	void	OnEnterPause()
	{
		// Only the audio source is paused; firing state and timers are left as they are.
		m_AudioSrc.Pause ();
	}
}
