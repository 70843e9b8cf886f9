/*
 * Burst weapon on a rotating launcher that targets only flying attackables. Each FireBurst applies
 * damage based on the player's level straight to the current target through OnAttacked. It then
 * replays a single reused impact effect at the hit point, plays the next muzzle flash in turn and
 * the gun sound, and launches a tracer from that muzzle. It also sets a point-light flash that
 * Update_Internal fades out.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerAutoCannon : PlayerRotatingLauncher 
{
	[SerializeField]
	AttackDef		m_attackDef = null;

	[SerializeField]
	int				m_bulletsPerBurst = 3;

	[SerializeField]
	AudioClip		m_gunSound = null;

	[SerializeField]
	PTPointLight	m_muzzleFlashLight = null;

	[SerializeField]
	GameObject		m_ImpactEffectPrefab = null;

	[SerializeField]
	BulletDef		m_TracerBulletDef;

    [SerializeField]
    public MuzzleFlash[]  m_MuzzleFlashes;


	AudioSource		m_audioSrc;
	float			m_flash;
	/// <summary>
	/// Static, so every instance shares one counter and continues the muzzle rotation.
	/// </summary>
	static int		s_shotCount;
	/// <summary>
	/// One impact instance is moved and replayed for every hit, so a new hit restarts its particles
	/// at the new spot.
	/// </summary>
	GameObject m_ImpactEffectInstance = null;
	List<ParticleSystem> m_ImpactEffectParticles = new List<ParticleSystem>();

	public override AttackDef AmmoDef { get { return m_attackDef; } }

	public override AttackInfo GetBurstDamage()
	{
		// The info object is allocated once and refilled on every call; callers that keep the
		// returned object see it change.
		if ( m_attackInfo == null )
			m_attackInfo = new AttackInfo();

		Player player = Game.GetInstance().GetPlayer();
		int playerLevel = player.GetLevel();
		m_attackDef.GetAttackInfo( m_attackInfo, playerLevel );

		return m_attackInfo;
	}

	protected override void Init()
	{
		base.Init();

		m_audioSrc = GetComponent<AudioSource>();
		if ( m_muzzleFlashLight != null )
			m_muzzleFlashLight.enabled = false;

		if ( m_ImpactEffectPrefab != null ) 
		{
			m_ImpactEffectInstance = Instantiate( m_ImpactEffectPrefab ) as GameObject;
			if ( m_ImpactEffectInstance != null )
			{
				m_ImpactEffectInstance.name = "PlayerGun Impact FX";
				ParticleSystem particle = m_ImpactEffectInstance.GetComponent<ParticleSystem>();
				if ( particle != null )
					m_ImpactEffectParticles.Add( particle );
				
				// Only the root and its direct children are collected, so particle systems nested
				// deeper are not played.
				for ( int i = 0; i < m_ImpactEffectInstance.transform.childCount; i++ )
				{
					particle = m_ImpactEffectInstance.transform.GetChild(i).GetComponent<ParticleSystem>();
					if ( particle != null )
						m_ImpactEffectParticles.Add( particle );
				}
			}
		}

		// The loop has no null check, so m_MuzzleFlashes must be assigned.
		for ( int i = 0; i < m_MuzzleFlashes.Length; i++ )
			m_MuzzleFlashes[i].Init();
	}

	protected override void BeginFiring(PlayerAttackBurstTarget target)
	{
		base.BeginFiring(target);
		// For example, 4 bursts at 3 bullets each gives 12 shots, and the shot timer restarts for
		// the new engagement.
		m_totalShots = target.NumBursts * m_bulletsPerBurst;
		m_shotTimer = 0;
	}

	protected override bool WeaponCanTarget(AttackableObject obj)
	{
		if (obj.BaseType == AttackableLockType.Flying)
		{
			return true;
		}

		return false;
	}

	private void SpawnImpactEffect( Vector3 vPos, Vector3 vNormal )
	{
 		if( m_ImpactEffectInstance != null )
		{
			// Moves the effect 0.05 units along the surface normal, off the hit surface.
			m_ImpactEffectInstance.transform.position = vPos + vNormal * 0.05f;

			for (int i = 0; i < m_ImpactEffectParticles.Count; i++)
			{
				m_ImpactEffectParticles[i].Play();
			}
		}

	}

	protected override void Update_Internal()
	{
		base.Update_Internal();

		// The block also runs while the light is still on, so the frame after m_flash drops to
		// zero or below turns the light off.
		if (m_muzzleFlashLight != null && (m_flash > 0 || m_muzzleFlashLight.enabled))
		{
			m_muzzleFlashLight.enabled = (m_flash > 0);
			m_muzzleFlashLight.LightData.fIntensity = m_flash * 2.0f;
			// The flash starts at 1 (intensity 2) and drops 7.5 per second, so it lasts about 0.13
			// s.
			m_flash -= Time.deltaTime * 7.5f; 
		}
	}

	protected override void FireBurst()
	{
		Vector3 vTargetPosWorld = m_currentTarget.AttackRef.Attackable.GetLocalTargetPoint();
		// The target's local aim point is turned into world space and used for both the hit
		// position and the tracer end.
		vTargetPosWorld = m_currentTarget.AttackRef.Attackable.transform.TransformPoint( vTargetPosWorld );

		// Damage here uses the player's level, matching GetBurstDamage.
		m_attackDef.GetAttackInfo(m_attackInfo, Game.GetInstance().GetPlayer().GetLevel());
		m_attackInfo.HitPos = vTargetPosWorld;
		m_attackInfo.SourceFaction = FactionType.DarkAngel;
		m_currentTarget.AttackRef.Attackable.OnAttacked( m_attackInfo );

		SpawnImpactEffect( vTargetPosWorld, m_attackInfo.HitNormal );
        // Hack sequential muzzle flashes
        int index = (s_shotCount % m_MuzzleFlashes.Length );
        // With 3 flashes, shot 7 uses index 1; an empty array would make the modulo divide by
        // zero.
        m_MuzzleFlashes[index].Play();
		PlayGunSound();

		if (m_muzzleFlashLight != null)
        {
            m_muzzleFlashLight.transform.localPosition = m_MuzzleFlashes[index].transform.localPosition;
        }

        // The tracer starts at the world position of the chosen muzzle.
        SpawnTracer(m_MuzzleFlashes[index].transform.position, vTargetPosWorld);
        // The counter advances after use, so the next shot takes the next muzzle.
        s_shotCount++;
		// Each shot resets the flash to full.
		m_flash = 1.0f;
	}
	private void SpawnTracer(Vector3 startPos, Vector3 destPos)
	{
		BulletManager.GetInstance().Launch(m_TracerBulletDef, startPos, destPos, Game.GetInstance().GetPlayer(), 0, false, FactionType.DarkAngel);
	}

	private void PlayGunSound()
	{
		if (m_audioSrc != null)
		{
			// The clip is reassigned and restarted on each shot, which cuts off the previous
			// shot's sound.
			m_audioSrc.clip = m_gunSound;
			m_audioSrc.Play();
		}
	}
}
