/*
 * Drives a continuous-fire cannon that simulates its bullet stream in fixed 1/60 s ticks. FireShot
 * arms a full burst and consumes a cooldown charge. Each update then runs as many ticks as elapsed
 * time covers; each tick casts a small random cone of rays through CheckForHit, applies damage
 * scaled to the fraction of a bullet the tick stands for, and drains burst ammo until CancelFiring
 * stops it. An audio state machine, shared by BeginAiming, FireShot, DryFire and the update
 * methods, moves between spin-up, aim loop, fire loop, tail and dry-fire clips. Cooldown recharge
 * runs only while not firing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class PlayerGatlingCannon : PlayerCannon
{
	public override bool AllowSingleTouch { get { return true; } }

	[SerializeField]
	private AttackDef m_attackDefinition;

	private const float TIME_PER_SHOT_IN_LOOPING_SOUND = 0.1f;

	/// <summary>
	/// Full cone angle in degrees that CheckForHit spreads its four sample rays across. It is
	/// halved before the tangent is taken, so 6.5 gives a maximum sideways offset of about 0.057
	/// per unit of ray direction.
	/// </summary>
	[SerializeField] private float m_targetConeAngle = 6.5f;
	[SerializeField] private float m_tracerLife = 0.05f;
	[SerializeField] private float m_tracerWidth = 1.0f;
	
	[SerializeField] private AudioClip m_AimingLoop;
	[SerializeField] private AudioClip m_FireLoop;
	[SerializeField] private AudioClip m_FireTail;
	
	[SerializeField] private Mesh m_tracerRenderMesh;
	[SerializeField] private Material m_tracerRenderMaterial;
	
	[SerializeField] private GameObject m_ImpactEffectPrefab;
	
	[SerializeField] private BulletDef 	m_TracerBulletDef;
	
	[SerializeField]
	private GunGatlingSpin m_BarrelSpinner;
	
	private bool m_isFiring = false;
	private float m_timeToNextShot = 0.0f;
	private float m_timePerShot = 0.0f;
	private GatlingCannonAudioState m_currentAudioState = GatlingCannonAudioState.Idle;
	private GatlingCannonAudioState m_prevAudioState = GatlingCannonAudioState.Idle;
	private AudioSource m_audioSrc;
	private float m_audioPitch = 1.0f;
	private PlayerShotRaycaster m_shotRaycaster = new PlayerShotRaycaster();
	
	private Matrix4x4 m_Matrix;
	
	/// <summary>
	/// Result of the most recent tick's hit test, overwritten every tick whether or not anything
	/// was hit.
	/// </summary>
	private RaycastHit	m_ValidHit = new RaycastHit();
	private bool		m_bValidHit = false;
	
	/// <summary>
	/// Length of one burst in seconds; together with the equipped weapon's attack rate it sets how
	/// many bullets a burst holds.
	/// </summary>
	private float m_fBurstDuration = 1.0f;
	private float m_bulletsPerBurst = 2000.0f;
	/// <summary>
	/// Counts simulated ticks across all bursts. It only paces the muzzle flash and is never reset.
	/// </summary>
	private int m_currentShotCount = 0;
	
	/// <summary>
	/// Fractional bullets left in the current burst. FireShot refills it, and each tick subtracts
	/// m_bulletsPerShot, floored at zero.
	/// </summary>
	private float m_currentAmmoCount = 0.0f;
	/// <summary>
	/// How many bullets one 1/60 s tick stands for; it scales both per-tick damage and ammo drain.
	/// </summary>
	private float m_bulletsPerShot = 10.0f;
	
	private GameObject				m_ImpactEffectInstance;
	private List<ParticleSystem>	m_ImpactEffectParticles = new List<ParticleSystem>();
	
	protected override void Init(int capacity, float timePerShotReloaded)
	{
		base.Init(capacity, timePerShotReloaded);
		
		m_audioSrc = GetComponent<AudioSource>();
		// Set from the serialized default before m_bulletsPerBurst is recomputed below; FireShot
		// later refills it from the recomputed value.
		m_currentAmmoCount = m_bulletsPerBurst;
		
		m_prevAudioState = GatlingCannonAudioState.Idle;
		m_currentAudioState = GatlingCannonAudioState.Idle;
		
		InventoryItem item = GameData.GetInstance().GetActiveKnightState().GetEquippedItem(ItemSlot.Weapon_Cannon);
		// The attack rate is read as milliseconds per bullet. Example: 50 ms gives 0.05 s, so a 1
		// s burst holds round(1 / 0.05) = 20 bullets.
		float timePerShot = item.GetStats().m_fAttackRate/1000.0f;
		m_bulletsPerBurst = Mathf.Round(m_fBurstDuration / timePerShot);
		
		// The tick is fixed at 1/60 s whatever the attack rate, so each tick carries a fraction of
		// a bullet. With 20 bullets per 1 s burst that is 20 / 1 * 1/60 ≈ 0.333 bullets per tick,
		// and the burst empties after 60 ticks.
		m_timePerShot = 0.0166666668f;
		m_bulletsPerShot = m_bulletsPerBurst / m_fBurstDuration * m_timePerShot;
		
		// One impact effect is created here and moved to each hit. Its particle systems are
		// gathered from the root and its direct children only; deeper descendants are not
		// searched.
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
		
		if (m_MuzzleFlash != null)
			m_MuzzleFlash.Init();
	}
	
	/// <summary>
	/// The spin-up starts only from Idle or DryFire, so calling this again while aiming or firing
	/// leaves the audio alone.
	/// </summary>
	public override void BeginAiming()
	{
		if ((m_currentAudioState == GatlingCannonAudioState.Idle) ||  (m_currentAudioState == GatlingCannonAudioState.DryFire))
		{
			SwitchAudioState(GatlingCannonAudioState.AimStart);
			GatlingAudio();
		}
	}
	
	protected override void FireShot()
	{
		m_isFiring = true;
		// Each shot refills the burst completely rather than adding to what remains.
		m_currentAmmoCount = m_bulletsPerBurst;
		
		m_CoolDown.ConsumeCharge();
		
		// The fire loop starts only from an aiming or firing state; from Idle or DryFire the audio
		// state is left unchanged.
		if ((m_currentAudioState == GatlingCannonAudioState.AimStart)
			|| (m_currentAudioState == GatlingCannonAudioState.AimLoop)
			|| (m_currentAudioState == GatlingCannonAudioState.FireLoop))
		{
			SwitchAudioState(GatlingCannonAudioState.FireLoop);
			GatlingAudio();
		}
	}
	
	protected override void LateUpdate_Internal(float timeStep)
	{
		// Recharge is suspended for the whole burst, so charges come back only after CancelFiring
		// clears m_isFiring.
		if (!m_isFiring)
		{
			m_CoolDown.Process(timeStep,true,false);
		}
	}
	
	protected override void Update_Internal(float fTimeStep)
	{
		UpdateFiringInternal(fTimeStep);
		// update audio
		if ((m_currentAudioState == GatlingCannonAudioState.AimStart) || (m_currentAudioState == GatlingCannonAudioState.DryFire))
		{
			// Within 0.05 s of the clip's end, the one-shot spin-up hands over to the aim loop.
			// This runs after UpdateFiringInternal, which may already have moved the state to
			// FireLoop.
			if ((m_audioSrc.clip.length - m_audioSrc.time) <= 0.05f)
			{
				if (m_currentAudioState == GatlingCannonAudioState.AimStart)
				{
					SwitchAudioState(GatlingCannonAudioState.AimLoop);
					GatlingAudio();
				}
				else if (m_currentAudioState == GatlingCannonAudioState.DryFire)
				{
					SwitchAudioState(GatlingCannonAudioState.Idle);
				}
			}
		}
	}
	
	void UpdateFiringInternal(float fTimeStep)
	{
		if (m_isFiring)
		{
			// The timer counts down by the frame's real delta, and the loop below adds one tick
			// per pass, so leftover time carries into the next frame. Example: with 0.01 s left
			// and a 0.04 s frame, the timer goes to -0.03 and fires, then to -0.0133 and fires,
			// then to +0.0033 and stops after two ticks.
			m_timeToNextShot -= Time.deltaTime;
			
			if ( m_BarrelSpinner != null )
			{
				m_BarrelSpinner.Spin( fTimeStep );
			}
			
			while(m_timeToNextShot <= 0)
			{
				if (m_HeatGlow != null)
				{
					m_HeatGlow.Trigger();
				}
				
				if (m_ShellEjector != null)
				{
					m_ShellEjector.SetContinuousEjection(true);
				}
				
				AttackableObject attackable = null;
				RaycastHit rh = new RaycastHit();
				m_bValidHit = CheckForHit(ref attackable, ref rh);
				m_ValidHit = rh;

				// Damage is the attack's per-bullet value times the bullets this tick stands for,
				// e.g. a third of it at 20 bullets per second.
				if (m_bValidHit && attackable != null)
				{
					AttackInfo ai = m_shotRaycaster.m_AttackInfo;
					ai.Damage = ai.Damage * m_bulletsPerShot;
					ai.SourceFaction = FactionType.DarkAngel;
					attackable.OnAttacked(ai);
				}
				
				// Flash on every third simulated shot only, when a muzzle flash is configured.
				if (m_MuzzleFlash != null && (m_currentShotCount % 3) == 0)
				{
					m_MuzzleFlash.Play();
				}
				m_currentShotCount++;
				
				// Ammo is clamped at zero, and the burst ends only after the tick loop finishes.
				// Ticks still due in that frame therefore fire and deal damage.
				m_currentAmmoCount = Mathf.Max(0.0f, m_currentAmmoCount-m_bulletsPerShot);
				
				m_timeToNextShot += m_timePerShot;
			}
			
			if (m_currentAmmoCount <= 0.0f)
			{
				CancelFiring();
			}
		}
		else
		{
			if (m_ShellEjector != null)
			{
				m_ShellEjector.SetContinuousEjection(false);
			}
			
			// Once firing stops, the fire loop returns to the aim loop while both touches are
			// still held; otherwise it plays the tail clip.
			if (m_currentAudioState == GatlingCannonAudioState.FireLoop)
			{
				if(PlayerInputControl.GetInstance().CurrentTouchState() == TouchState.DualTouchHeld)
				{
					SwitchAudioState(GatlingCannonAudioState.AimLoop);
					GatlingAudio();
				}
				else
				{
					SwitchAudioState(GatlingCannonAudioState.FireTail);
					GatlingAudio();
				}
			}
		}
		
		
	}
	
	/// <summary>
	/// Assigning an equal value would change nothing, so after this call m_prevAudioState holds the
	/// state that was current before it.
	/// </summary>
	void SwitchAudioState(GatlingCannonAudioState newState)
	{
		if (m_prevAudioState != m_currentAudioState)
		{
			m_prevAudioState = m_currentAudioState;
		}
		
		m_currentAudioState = newState;
	}
	
	void GatlingAudio()
	{
		// Play runs after every case. FireTail and DryFire move straight to Idle once their clip
		// is set, so m_prevAudioState then holds that state.
		switch (m_currentAudioState)
		{
			case GatlingCannonAudioState.AimStart:
			{
				// The spin-up resumes from the mirror of how far the previous clip had played,
				// which is read before the clip is swapped. Example: 0.5 s into a 2 s clip gives 1
				// - 0.25 = 0.75 of the way into the aim clip.
				float startTime = 0.0f;
				if (m_prevAudioState == GatlingCannonAudioState.DryFire)
				{
					startTime = 1.0f - (m_audioSrc.time/m_audioSrc.clip.length);
				}
				
				m_audioSrc.clip = m_AimingSound;
				m_audioSrc.time= startTime*m_audioSrc.clip.length;
				m_audioSrc.loop = false;
				break;
			}
			case GatlingCannonAudioState.AimLoop:
			{
				m_audioSrc.clip = m_AimingLoop;
				m_audioSrc.loop = true;
				break;
			}
			case GatlingCannonAudioState.FireLoop:
			{
				m_audioSrc.clip = m_FireLoop;
				m_audioSrc.loop = true;
				break;
			}
			case GatlingCannonAudioState.FireTail:
			{
				m_audioSrc.clip = m_FireTail;
				m_audioSrc.loop = false;
				
				SwitchAudioState(GatlingCannonAudioState.Idle);
				break;
			}
			case GatlingCannonAudioState.DryFire:
			{
				float startTime = 0.0f;
				if (m_prevAudioState == GatlingCannonAudioState.AimStart)
				{
					// This mirrors progress through the spin-up but never starts earlier than
					// halfway. Example: 20% through gives 0.8, while 70% through gives 0.3, which
					// is raised to 0.5.
					startTime = Mathf.Max(1.0f - (m_audioSrc.time/m_audioSrc.clip.length), 0.5f);
				}
				
				m_audioSrc.clip = m_DryFireSound;
				m_audioSrc.time= startTime*m_audioSrc.clip.length;
				m_audioSrc.loop = false;
				SwitchAudioState(GatlingCannonAudioState.Idle);
				break;
			}
		}
		
		m_audioSrc.Play ();
	}
	
	void SpawnImpactEffect(Vector3 vPos, Vector3 vNormal)
	{
		if (m_ImpactEffectInstance != null)
		{
			// The effect is offset 0.05 units along the normal so it sits just off the surface,
			// and every gathered particle system restarts at the new spot.
			m_ImpactEffectInstance.transform.position = vPos + (vNormal * 0.05f);
			
			for (int i = 0; i < m_ImpactEffectParticles.Count; i++)
			{
				m_ImpactEffectParticles[i].Play();
			}
		}
	}
	
	/// <summary>
	/// Only an aiming state switches to the dry-fire clip; firing is cancelled in every case.
	/// </summary>
	public override void DryFire ()
	{
		if ((m_currentAudioState == GatlingCannonAudioState.AimStart) || (m_currentAudioState == GatlingCannonAudioState.AimLoop))
		{
			SwitchAudioState(GatlingCannonAudioState.DryFire);
			GatlingAudio();
		}
		CancelFiring();
	}
	
	/// <summary>
	/// Aiming is also reset through the base class's UpdateAiming with no target.
	/// </summary>
	public override void CancelFiring ()
	{
		m_isFiring = false;
		UpdateAiming(false, Vector3.zero);
	}
	
	public override void SetCrosshairState (bool isActive, Vector2 screenPos, float colorLerp, float overheatFactor = 0.0f, float zoomTimer = -1.0f)
	{
		Game.GetInstance ().GetHUD().SetCrosshairState(HUD.ECrosshairType.GatlingCannon, isActive, screenPos, colorLerp, overheatFactor, zoomTimer, false);
	}

	bool CheckForHit(ref AttackableObject attackable, ref RaycastHit rh)
	{
		Ray r = new Ray(m_EndOfBarrel.transform.position, m_vNewPos - m_EndOfBarrel.transform.position);

		//clipping upVec w/ ray dir
		Vector3 rayDir = r.direction;
		// The two cross products give rightVec and upVec perpendicular to the ray, so the offsets
		// below push the ray sideways without changing its forward component.
		Vector3 upVec = new Vector3(0, 1, 0);
		Vector3 rightVec = Vector3.Cross(upVec, rayDir);
		upVec = Vector3.Cross(rayDir, rightVec);

		// Four rays are spaced a quarter turn apart from a random starting angle, each with a
		// random radius up to the cone's tangent. The vertical offset is halved, so the spread is
		// twice as wide as it is tall.
		int numSamples = 4;
		float coneAngle = m_targetConeAngle;
		float aOffset = UnityEngine.Random.Range(0, Mathf.PI * 2);
		float d = Mathf.Tan(Mathf.Deg2Rad * coneAngle * 0.5f);

		bool didHit = false;
		bool foundHit = false;

		for (int i = 0; i < numSamples; ++i)
		{
			float radius = d * UnityEngine.Random.Range(0.0f, 1.0f );
			float a = aOffset + (float)(i) / (float)numSamples * Mathf.PI * 2.0f;

			float sinA = Mathf.Sin(a);
			float cosA = Mathf.Cos(a);
			Vector3 newRayDir = rayDir + (sinA * radius * 0.5f * upVec) + (cosA * radius * rightVec);
			newRayDir.Normalize();
			r.direction = newRayDir;

			// didHit accumulates across samples. rh and attackable are passed by ref, so they hold
			// whatever the raycaster last wrote.
			didHit |= m_shotRaycaster.Fire(m_attackDefinition, r, ref rh, ref attackable);

			// Only the first sample draws a tracer and impact effect, and only when the hit point
			// is more than 3 units from the barrel. The first sample also places a decal when the
			// collider is on the default layer.
			if(!foundHit)
			{
				foundHit = true;
				if(Vector3.Distance(r.origin, rh.point) > 3)
				{
					SpawnTracer(r.origin, rh.point);
					SpawnImpactEffect(rh.point, rh.normal);
				}

				if(rh.collider != null && rh.collider.gameObject.layer == LayerHelper.GetDefaultLayer())
				{
					DecalManager.SpawnDecal("TestDecal", rh.point, rh.normal, rh.collider);
				}
			}


			if (attackable != null)
			{
				//break out early if we hit
				if(didHit)
					return didHit;
			}
		}

		return didHit;
	}
	
	void SpawnTracer(Vector3 startPos, Vector3 destPos )
	{
		// Tracers are launched through BulletManager with the player as owner and the DarkAngel
		// faction.
		BulletManager.GetInstance().Launch(m_TracerBulletDef,  startPos, destPos, Game.GetInstance().GetPlayer(), 0, false, FactionType.DarkAngel );
	}



	/// <summary>
	/// This override only pauses the audio source; firing state and timers are left as they are.
	/// </summary>
	public override void OnEnterPause()
	{
		m_audioSrc.Pause ();
	}
}
