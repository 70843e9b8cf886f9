/*
 * Runs an NPC weapon as a small state machine: Init starts a Cooldown, Update counts it down to
 * Ready, and a caller then polls CanFire with a target and calls Fire. Fire either starts a
 * threat-indicator countdown, when the shield feature is available and CanFire set a duration, or
 * goes straight to Firing. In Firing, Update calls FireShot once per DelayBetweenShots until
 * ShotsPerBurst is reached and a new random cooldown begins. FireShot cycles through
 * ShotLaunchDataList and launches a bullet through BulletManager or a pooled Projectile, reporting
 * through OnShoot, OnProjectileShot and OnBurstFired. The component disables itself while Ready
 * once the muzzle flash timer has run out, and Fire enables it again.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPCWeapon : MonoBehaviour
{
	/// <summary>
	/// Height kept above the ground for snapped start and aim points; when the downward raycast
	/// misses, it becomes the absolute y instead.
	/// </summary>
	private const float k_snapToGroundDist = 0.5f;

	public GameObject ProjectilePrefab;
	public BulletDef BulletDefinition;
	/// <summary>
	/// FireShot uses one entry per shot in round-robin order, while the threat indicator and
	/// dual-linked aiming use the average position of all entries.
	/// </summary>
	public List<ShotLaunchData> ShotLaunchDataList;

	public LayerMask m_snapToGroundRaycastLayerMask = 0;
	public bool m_bSnapToGround = false;
	public string ShotAudioID;
	public bool OneSoundPerBurst = false;

	public int ShotsPerBurst;
	public float DelayBetweenShots;
	public float CooldownMin;
	public float CooldownMax;
	public float InaccuracyConeAngle;
	public bool CheckLOSFirst;
	/// <summary>
	/// Scales only the cooldown chosen by Init, so the first burst can come sooner or later than
	/// later bursts.
	/// </summary>
	public float CooldownScaleBeforeFirstShot = 1f;
	public string ThreatAudioID;
	public bool UseThreatIndicator;
	public float ThreatIndicatorSpeed = 1f;
	public float MuzzleFlashDuration = 0.2f;
	public bool DualLinked;

	public delegate void OnShootDelegate();
	public delegate void OnBurstFiredDelegate();
    public delegate void OnShootProjectile( Projectile p );

    public OnShootDelegate OnShoot = null;
	public OnBurstFiredDelegate OnBurstFired = null;
    public OnShootProjectile OnProjectileShot = null;

	private AttackableObject m_ParentAttackable;
	private enum EState
	{
		Ready,
		Cooldown,
		ThreatIndicator,
		Firing,
	};

    private EState m_eState;
	private float m_fCooldownTimer = 0f;
	private float m_fShotTimer = 0f;
	private int m_iShotsFired = 0;
	private bool m_bCanFire = false;
	private int m_NPCAttackID = 0;
	/// <summary>
	/// Shared by every NPCWeapon, so each successful CanFire across all weapons takes a new attack
	/// ID, which bullets, projectiles and the threat indicator then carry.
	/// </summary>
	private static int s_iNPCAttackIDCounter = 1;
	private float m_fThreatIndicatorTimer = 0f;
    private bool m_bMuzzleFlashActive = false;
	private float m_fMuzzleFlashTimer = 0f;

	private AttackableObjectReference m_TargetObjRef;
	private Vector3 m_vTargetLocalPos;

	/// <summary>
	/// World-space aim point, recomputed from the target's transform and m_vTargetLocalPos so it
	/// follows a moving target.
	/// </summary>
	private Vector3 m_vTarget;


	/// <summary>
	/// Kept between shots so that dual-linked launch points after the first reuse the first point's
	/// random rotation.
	/// </summary>
	private Quaternion m_qInaccuracyRot = Quaternion.identity;
	private float m_fThreatIndicatorDuration = 0f;
	private int m_iShotLaunchDataIndex = 0;
	private HUDThreatIndicator m_ThreatIndicator;
	private FactionType m_sourceFaction = FactionType.Ork;

	public void Awake()
	{
		m_ParentAttackable = GetComponentInParent<AttackableObject>();
	}

	public void Init( AttackableObject parent )
	{
		m_ParentAttackable = parent;
		m_eState = EState.Cooldown;
		// Example: with a scale of 0.5, CooldownMin 2 and CooldownMax 4, the first cooldown lies
		// between 1 and 2 seconds.
		m_fCooldownTimer = CooldownScaleBeforeFirstShot * Random.Range( CooldownMin, CooldownMax );
		m_fShotTimer = 0f;
		m_iShotsFired = 0;
		m_NPCAttackID = 0;
		m_ThreatIndicator = null;
		// Enabled so Update runs the cooldown, since the component may have disabled itself while
		// Ready.
		enabled = true;

		foreach( ShotLaunchData shotData in ShotLaunchDataList )
		{
			 if( shotData.MuzzleFlash != null )
			 {
			 	shotData.MuzzleFlash.Init();
			 }
		}
         m_bMuzzleFlashActive = false;
		m_iShotLaunchDataIndex = 0;
		// Needs a parent; the faction is captured once here and passed with every shot.
		m_sourceFaction = m_ParentAttackable.Faction;

	}

	/// <summary>
	/// Stores the target and aim offset for later frames and reports whether a burst can start now;
	/// Fire acts only when a CanFire call returned true. Returns false for an invalid target or in
	/// any state but Ready.
	/// </summary>
	public bool CanFire( AttackableObjectReference target, Vector3 vLocalPosOnTarget )
	{
		m_fThreatIndicatorDuration = 0f;
		m_TargetObjRef  = target;
		m_vTargetLocalPos = vLocalPosOnTarget;
		// Runs before the validity test, so an invalid target leaves the last aim point in place.
		UpdateTargetPosition();

		// Check for intersection if we still have something to set target on
		if( target == null || !target.IsValid() )
		{
			return false;
		}

		System.Type targetType = target.Attackable.GetType();
		if( targetType == typeof( Player ) )
		{
			bool bIsShieldOnCooldown = Game.GetInstance().GetPlayer().GetShield().IsOnCooldown();
			// The threat duration is set only for a Player target and stays 0 otherwise. Example:
			// ThreatIndicatorSpeed 2 gives a 0.5-second warning, or none while the shield is on
			// cooldown.
			m_fThreatIndicatorDuration = ( UseThreatIndicator && !bIsShieldOnCooldown ) ? ( 1f / ThreatIndicatorSpeed ) : ( 0f );
		}

		if( m_eState == EState.Ready )
		{
            bool bCanFire = true;
			if( CheckLOSFirst )
			{
				Vector3 vStart = ShotLaunchDataList[m_iShotLaunchDataIndex].LaunchTransform.position;
				Vector3 vDir = m_vTarget - vStart;
				float fDist = vDir.magnitude;
				vDir.Normalize();

                // Any collider on the LOS layer mask between the current launch point and the aim
                // point blocks the burst.
                if( Physics.Raycast( vStart, vDir, fDist, LayerHelper.GetLayerMaskForEnemyShotLOSTest() ) )
				{
                    bCanFire = false;
				}
			}

			m_bCanFire = bCanFire;
			if( m_bCanFire )
			{
				m_NPCAttackID = s_iNPCAttackIDCounter++;
			}
			return m_bCanFire;
		}

		return false;
	}

	public float GetThreatIndicatorDuration()
	{
		return m_fThreatIndicatorDuration;
	}

	public void ResetCooldown()
	{
		m_fCooldownTimer = 0f;
	}

	void UpdateTargetPosition()
	{
		if( m_TargetObjRef != null && m_TargetObjRef.IsValid() )
		{
			m_vTarget = m_TargetObjRef.Attackable.transform.TransformPoint( m_vTargetLocalPos );
		}
	}

	public void Fire()
	{
		if( m_bCanFire )
		{
			m_fShotTimer = 0f;
			m_iShotsFired = 0;
			enabled = true;

 			if( GameFeatures.GetInstance().IsShieldAvailable() && ( m_fThreatIndicatorDuration > 0f ) )
 			{
 				// Releases an indicator still held from an earlier burst before allocating a new
 				// one.
 				ReleaseThreatIndicator();

 				m_fThreatIndicatorTimer = m_fThreatIndicatorDuration;
				m_ThreatIndicator = Game.GetInstance().GetHUD().AllocThreatIndicator();
				m_ThreatIndicator.OnThreatStart( m_NPCAttackID, m_fThreatIndicatorDuration );
				UpdateThreatIndicator();
				m_eState = EState.ThreatIndicator;

				if( UseThreatIndicator )
				{
					PTAudio.GetInstance().Play( ThreatAudioID, transform.position );
				}
			}
 			else
 			{
 				m_eState = EState.Firing;

 				if( OneSoundPerBurst )
 				{
 					PTAudio.GetInstance().Play( ShotAudioID, transform.position );
 				}
 			}
		}
	}

	public void OnDisable()
	{
		ReleaseThreatIndicator();
	}

	/// <summary>
	/// Feeds the HUD indicator the average launch position and the share of threat time left, which
	/// goes from 1 at Fire down to 0 when firing starts.
	/// </summary>
	void UpdateThreatIndicator()
	{
		if( m_ThreatIndicator != null )
		{
			int numShots = ShotLaunchDataList.Count;
			Vector3 vCentroid = Vector3.zero;
			for( int i = 0; i < numShots; i++ )
			{
				vCentroid += ShotLaunchDataList[i].LaunchTransform.position;
			}
			vCentroid /= (float)numShots;
			float fStateRatio = m_fThreatIndicatorTimer / m_fThreatIndicatorDuration;
			m_ThreatIndicator.UpdateState( vCentroid, fStateRatio );
		}
	}

	void ReleaseThreatIndicator()
	{
		if( m_ThreatIndicator != null)
		{
			m_ThreatIndicator.OnThreatEliminated();
			m_ThreatIndicator = null;
		}
	}

	public bool IsActive()
	{
		return enabled && ( m_eState != EState.Cooldown );
	}

	public bool IsReady()
	{
		return m_eState == EState.Ready;
	}

	public bool IsThreatIndicatorActive()
	{
		return m_eState == EState.ThreatIndicator;
	}

	/// <summary>
	/// Advances the muzzle flash timer and the state machine once per frame, then refreshes or
	/// drops the threat indicator.
	/// </summary>
	void Update()
	{
		if( m_bMuzzleFlashActive )
		{
			m_fMuzzleFlashTimer -= Time.deltaTime;
			if( m_fMuzzleFlashTimer <= 0f )
			{
				m_bMuzzleFlashActive = false;
			}
		}

		// A dead parent drops any pending burst or cooldown by returning to Ready, which in turn
		// lets the component disable itself.
		if( ( null != m_ParentAttackable ) && m_ParentAttackable.IsDead() && ( m_eState != EState.Ready ) )
		{
			m_eState = EState.Ready;
			ReleaseThreatIndicator();
		}

		switch( m_eState )
		{
			case EState.Ready:
			{
                // Disabling waits for the muzzle flash timer so Update keeps counting it down.
                if( !m_bMuzzleFlashActive )
                {
                    enabled = false;
                }
			}
			break;

			case EState.Cooldown:
			{
				m_fCooldownTimer -= Time.deltaTime;
				if( m_fCooldownTimer <= 0f )
				{
					m_eState = EState.Ready;
				}
			}
			break;

			case EState.ThreatIndicator:
			{
				UpdateTargetPosition();

				if( m_ThreatIndicator != null )
				{
					m_fThreatIndicatorTimer = Mathf.Max( m_fThreatIndicatorTimer - Time.deltaTime, 0f );

					if( m_fThreatIndicatorTimer <= 0f )
					{
						// Timer expired so unblockable should start firing and release threat indicator
						m_eState = EState.Firing;

						if( OneSoundPerBurst )
						{
							PTAudio.GetInstance().Play( ShotAudioID, transform.position );
						}

						// If the indicator still reports the attack as blockable when the
						// countdown ends, the shield is told it failed to block.
						if( m_ThreatIndicator.IsStillBlockable() )
						{
							Game.GetInstance().GetPlayer().GetShield().OnFailedToBlockAttack();
						}
					}
				}
			}
			break;

			case EState.Firing:
			{
				// The shot timer starts at 0, so the first shot fires one frame after entering
				// Firing; later shots add DelayBetweenShots to the negative remainder, carrying
				// frame overshoot. Example: delay 0.1 and timer -0.02 after a shot leave 0.08
				// until the next.
				if( m_fShotTimer < 0f )
				{
					UpdateTargetPosition();
					FireShot();
					m_iShotsFired++;
					if( m_iShotsFired >= ShotsPerBurst )
					{
						m_eState = EState.Cooldown;
						m_fCooldownTimer = Random.Range( CooldownMin, CooldownMax );
						if( m_ThreatIndicator != null )
						{
							m_ThreatIndicator.OnThreatEnded();
						}

						// Fire callback triggered
						if( OnBurstFired != null )
						{
							OnBurstFired.Invoke();
						}
					}
					else
					{
						m_fShotTimer = m_fShotTimer + DelayBetweenShots;
					}
				}
				else
				{
					m_fShotTimer -= Time.deltaTime;
				}
			}
			break;
		}

		// A threat duration of 0, as left by a later CanFire on a non-player target, drops the
		// indicator instead of updating it.
		if( m_ThreatIndicator != null )
		{
			if( m_fThreatIndicatorDuration > 0f )
			{
				UpdateThreatIndicator();
			}
			else
			{
				ReleaseThreatIndicator();
			}
		}
	}

	/// <summary>
	/// Fires one shot from the current launch point toward m_vTarget after random spread and
	/// optional ground snapping, then moves on to the next launch point.
	/// </summary>
	void FireShot()
	{
		Transform shotLaunchTransform = ShotLaunchDataList[m_iShotLaunchDataIndex].LaunchTransform;
		Vector3 vStart = shotLaunchTransform.position;
		Vector3 vAt = m_vTarget;
        bool bEnemyShot = false;
        // The flag is true unless the target is the player's reference; it goes to both launchers,
        // and Projectile.Launch treats it as its switch for NPC damage modifiers.
        if( m_TargetObjRef == Game.GetInstance().GetPlayer().Ref )
        {
            bEnemyShot = false;
        }
        else
        {
            bEnemyShot = true;
        }

		if( InaccuracyConeAngle > 0f )
		{
			// Do not apply inaccuracy to 2nd launched shot to prevent penetration
			Vector3 vDirShotLocal = ( m_vTarget - vStart );
			if( !DualLinked || m_iShotLaunchDataIndex == 0 )
			{
				// Each Euler axis gets a uniform angle within half the cone, applied to the
				// start-to-target vector. Example: a 10 degree cone gives -5 to 5 degrees per
				// axis.
				float fInaccuracyAld = InaccuracyConeAngle * 0.5f;
				m_qInaccuracyRot = Quaternion.Euler( Random.Range( -fInaccuracyAld, fInaccuracyAld ),
													 Random.Range( -fInaccuracyAld, fInaccuracyAld ),
													 Random.Range( -fInaccuracyAld, fInaccuracyAld ) );
			}

			vDirShotLocal = m_qInaccuracyRot * vDirShotLocal;
			vAt = vStart + vDirShotLocal;
		}

		if( m_bSnapToGround )
		{
			RaycastHit hit;
			// Looks at most 50 units down; on a hit the start sits k_snapToGroundDist above the
			// ground point.
			if( Physics.Raycast( vStart, Vector3.down, out hit, 50f, m_snapToGroundRaycastLayerMask ) )
			{
				vStart = hit.point;
				vStart.y += k_snapToGroundDist;
			}
			else
			{
				vStart.y = k_snapToGroundDist;
			}
		}

        float fOffset = 0f;
		if( m_bSnapToGround )
		{
			RaycastHit hit;
			if( Physics.Raycast( vAt, Vector3.down, out hit, 50f, m_snapToGroundRaycastLayerMask ) )
			{
                // fOffset records how far the aim point was above the ground it was moved to, or
                // above y=0 on a miss; the projectile receives it as its collision Y offset.
                fOffset = vAt.y - hit.point.y;
				vAt = hit.point;
				vAt.y += k_snapToGroundDist;
			}
			else
			{
                fOffset = vAt.y;
				vAt.y = k_snapToGroundDist;
			}
		}

		if( BulletDefinition )
		{
			BulletManager.GetInstance().Launch( BulletDefinition, vStart, vAt, m_ParentAttackable, m_NPCAttackID, bEnemyShot, m_sourceFaction );

			if( !OneSoundPerBurst )
			{
					PTAudio.GetInstance().Play( ShotAudioID, vStart );
			}
		}
		else if( ProjectilePrefab )
		{
			if( !OneSoundPerBurst )
			{
				PTAudio.GetInstance().Play( ShotAudioID, vStart );
			}

			Vector3 vTargetVel = Vector3.zero;
			if( m_TargetObjRef != null && m_TargetObjRef.IsValid() )
			{
				vTargetVel = m_TargetObjRef.Attackable.GetVelocity();
			}

			// Expects the pooled prefab to carry a Projectile component; an AttackableProjectile
			// on it takes the parent's unit ID.
			GameObject projectileObj = PTPoolManager.AllocFromPool( ProjectilePrefab, PTPoolManager.EObjectType.Projectile );
			Projectile projectile = projectileObj.GetComponent<Projectile>() as Projectile;
			AttackableProjectile attackProj = projectile.gameObject.GetComponent<AttackableProjectile>();
			if( attackProj != null )
			{
				attackProj.UnitID = m_ParentAttackable.UnitID;
			}

			// Example: launch points at x=-1 and x=1 have centroid 0, so the shot from x=1 aims 1
			// unit right of vAt and both projectiles fly parallel.
			if( DualLinked )
			{
				// Shift vAt by offset to launch transform to points at center of mass
				Vector3 vLaunchAt = ShotLaunchDataList[m_iShotLaunchDataIndex].LaunchTransform.position;
				Vector3 vCM = Vector3.zero;
				for( int i = 0; i < ShotLaunchDataList.Count; ++i )
				{
					vCM += ShotLaunchDataList[i].LaunchTransform.position;
				}
				vCM /= (float)ShotLaunchDataList.Count;

				Vector3 vLaunchOffset = vLaunchAt - vCM;
				vAt += vLaunchOffset;
			}

			projectile.SetLaunchTransform( shotLaunchTransform );
			if( m_bSnapToGround )
			{
				projectile.SetCollisionYOffset( fOffset );
			}
			projectile.Launch( vStart, vAt, vTargetVel, m_ParentAttackable, Vector3.zero, m_sourceFaction, m_NPCAttackID, bEnemyShot );

			// Fire callback triggered
			if( OnProjectileShot != null )
			{
				OnProjectileShot.Invoke( projectile );
			}
		}


		if( ShotLaunchDataList[m_iShotLaunchDataIndex].MuzzleFlash != null )
		{
			Vector3 vDir = ( vAt - vStart ).normalized;
			ShotLaunchDataList[m_iShotLaunchDataIndex].MuzzleFlash.Play( vDir );
		}

		// The flash timer restarts on every shot, even for launch points without a MuzzleFlash,
		// which keeps Update from disabling the component for MuzzleFlashDuration.
		m_bMuzzleFlashActive = true;
		m_fMuzzleFlashTimer = MuzzleFlashDuration;

		// Advance to next shot firing structure
		m_iShotLaunchDataIndex++;
		if( m_iShotLaunchDataIndex >= ShotLaunchDataList.Count )
		{
			m_iShotLaunchDataIndex = 0;
		}

		// Fire callback triggered
		if( OnShoot != null )
		{
			OnShoot.Invoke();
		}
	}

	public Vector3 GetTargetPointOnPlayer()
	{
		// Each call returns a different point: the player's position raised 7.5 units plus a
		// random offset inside a sphere of radius 2.
		Vector3 vTargetPosn = Game.GetInstance().GetPlayer().GetPosition() + new Vector3( 0f, 7.5f, 0f );
		vTargetPosn += Random.insideUnitSphere * 2f;
		return( vTargetPosn );
	}

	public HUDThreatIndicator GetThreatIndicator()
	{
		return( m_ThreatIndicator );
	}
}
