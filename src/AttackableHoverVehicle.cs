/*
 * Flying waypoint enemy whose death is a small state machine stepped from Update. OnKilled records
 * the kill position and then either starts a crash, light or heavy depending on the weapon, or
 * goes straight to Dead. In every case it spawns a first explosion, shakes the camera and stops
 * waypoint movement. Each crash state spins the body and moves it from the kill position to a
 * raycast-chosen crash point, over a time equal to distance divided by crash speed. On arrival a
 * second explosion deals area damage, and the Dead state despawns the vehicle on the next Update.
 */
using UnityEngine;
//-----------------------------------------------
public class AttackableHoverVehicle : AttackableWaypointNPC
{
    public GameObject m_FirstExplosionPrefab = null;
    public GameObject m_SecondExplosionPrefab = null;

    public LayerMask m_CollisionMask = 0;
    public bool      m_EnableCrash = true;
    public float     m_LightImpactCrashSpeed = 10.0f;
    public float     m_HeavyImpactCrashSpeed = 20.0f;
    [SerializeField]
    private float     m_fCrashingRotationSpeed = 15.0f;

    /// <summary>
    /// Scales attack damage into the length of the heavy-crash raycast; damage 60 searches 120
    /// units.
    /// </summary>
    private const float c_HeavyCrashDistanceFactor = 2.0f;
    
    /// <summary>
    /// Not means alive, the two crashing states move the body each frame, and Dead despawns on the
    /// next Update.
    /// </summary>
    enum EDyingState
    {
        Not,
        Crashing_LightDamage,
        Crashing_HeavyDamage,
        Dead
    }
    private EDyingState m_DyingState = EDyingState.Not;

    private Vector3 m_v3KilledPosition = Vector3.zero;
    private Vector3 m_v3CrashPos = Vector3.zero;
    private float   m_fCrashingCurrentTimer = 0.0f;
    /// <summary>
    /// Crash duration in seconds. A crash setup whose ray finds nothing keeps the current value,
    /// which is 3 until a hit has set it.
    /// </summary>
    private float   m_fCrashingTotalTimer = 3.0f;
    private bool    m_bPlayedCrashedExplosion = false;

    private Vector3 m_v3HeavyCrashRotAxis = Vector3.zero;
    //-----------------------------------------------

    public override AttackableLockType BaseType
    {
        get
        {
            return AttackableLockType.Flying;
        }
    }

    //-----------------------------------------------
    
    protected override void Init()
    {
        // Clears the dying state and explosion flag, and re-enables the waypoint movement that
        // OnKilled turns off.
        base.Init();

        m_DyingState = EDyingState.Not;
        m_bPlayedCrashedExplosion = false;
        GetComponent<BehaviourHandlerWaypointMovement>().enabled = true;
    }

    //-----------------------------------------------
    
    public override void OnSpawn( Spawner sp )
    {
        base.OnSpawn( sp );
    }
	
   public override void OnReturnToPool()
    {
        base.OnReturnToPool();
    }

	protected override void Update ()
	{
		base.Update ();

        float fTimeStep = Time.deltaTime;
        switch ( m_DyingState )
        {
            case EDyingState.Not:
                break;
            case EDyingState.Crashing_LightDamage:
                Update_LightDamage_Crashing( fTimeStep );
                break;
            case EDyingState.Crashing_HeavyDamage:
                Update_HeavyDamage_Crashing( fTimeStep );
                break;
            case EDyingState.Dead:
                Update_Dead( fTimeStep );
                break;
        }
	}

    //-----------------------------------------------
    
    public override void OnKilled( AttackInfo atk )
    {
        base.OnKilled( atk );
        m_bMarkedForDespawn = true;
        // Must be stored before SetupHeavyCrash, which aims from the attack origin toward this
        // point. It is also the start of the crash interpolation.
        m_v3KilledPosition = transform.position;

        if ( m_EnableCrash )
        {
            if ( IsHeavyDamage( atk ) )
            {
                m_DyingState = EDyingState.Crashing_HeavyDamage;
                SetupHeavyCrash( atk );
            }
            else
            {
                m_DyingState = EDyingState.Crashing_LightDamage;
                SetupLightCrash( atk );
            }
        }
        else
        {
            // With crashing turned off, the vehicle goes straight to Dead and despawns on the next
            // Update.
            OnAirDead();
        }

        // Explode
        GameObject fx = PTPoolManager.AllocFromPool( m_FirstExplosionPrefab, PTPoolManager.EObjectType.FX );
        fx.transform.position = this.transform.position;

        // Shake camera
        Game.GetInstance().GetCameraManager().TriggerSmallShake();
        // Path following is stopped once dying begins, by disabling the movement component and
        // processing a Pause command.
        GetComponent<BehaviourHandlerWaypointMovement>().enabled = false;
        WaypointCommand cpBPause = new WaypointCommand( EWPCommand.Pause, 0.0f );
        ProcessCommand( cpBPause );
    }

    private bool IsHeavyDamage( AttackInfo atk )
    {
        bool bHeavyDamage = false;
        // Cannon, rocket and missile hits give a heavy tumbling crash; gatling and every other
        // type give a light spinning drop.
        switch ( atk.Type )
        {
            case AttackType.ThermalCannon:
            case AttackType.BattleCannon:
            case AttackType.RocketLauncher:
            case AttackType.MissileLauncher:
                bHeavyDamage = true;
                break;
            case AttackType.GatlingCannon:
            default:
                bHeavyDamage = false;
                break;
        }
        return bHeavyDamage;
    }
    private void SetupLightCrash( AttackInfo atk )
    {
        // The ray points downward with a random horizontal tilt, and its length is the vector's
        // own magnitude, between 50 and about 86.6. A hit at 40 units gives a crash time of 40 /
        // 10 = 4 seconds; with no hit, the crash point is 20 units straight down.
        Vector3 v3ShakeDir = new Vector3( Random.Range( -50.0f, 50.0f ), -50.0f, Random.Range( -50.0f, 50.0f ) );
        RaycastHit hit;	
        if ( Physics.Raycast( transform.position, v3ShakeDir, out hit, v3ShakeDir.magnitude, (int)m_CollisionMask ) )
        {
            m_fCrashingTotalTimer = hit.distance / m_LightImpactCrashSpeed;
            if ( hit.distance < 200.0f ) // Cheated
            {
                m_v3CrashPos = hit.point;
                m_fCrashingCurrentTimer = m_fCrashingTotalTimer;
            }
            else
            {
                m_v3CrashPos = transform.position + Vector3.down * 20.0f;
                m_fCrashingCurrentTimer = m_fCrashingTotalTimer;
            }
        }
        else
        {
            m_v3CrashPos = transform.position + Vector3.down * 20.0f;
            m_fCrashingCurrentTimer = m_fCrashingTotalTimer;
        }
    }

    private void SetupHeavyCrash( AttackInfo atk )
    {
        // Get direction
        Vector3 v3OriginPos = atk.OriginPos;            
        // The origin is lowered or raised to the kill height, so the push direction runs
        // horizontally away from the shooter before the downward bias is added.
        v3OriginPos.y = m_v3KilledPosition.y;
        Vector3 v3ExplosionToPos = m_v3KilledPosition - v3OriginPos;
        v3ExplosionToPos += Vector3.down * 2.0f; // We want it to crash more in the global down direction, also more error margin
        RaycastHit hit;
        if ( Physics.Raycast( transform.position, v3ExplosionToPos, out hit, atk.Damage * c_HeavyCrashDistanceFactor, (int)m_CollisionMask ) )
        {
            // A hit at 60 units gives a crash time of 60 / 20 = 3 seconds.
            m_fCrashingTotalTimer = hit.distance / m_HeavyImpactCrashSpeed;
            
            if ( hit.distance < 200.0f ) // Cheated
            {
                m_v3CrashPos = hit.point;
                m_fCrashingCurrentTimer = m_fCrashingTotalTimer;
            }
            else
            {
                // Falls back to a point straight below: the ground if a downward ray finds it
                // within 20 units, else 20 units down.
                float fAltitudeDist = 20.0f;
                RaycastHit altitudeHit;
                if ( Physics.Raycast( transform.position, Vector3.down, out altitudeHit, fAltitudeDist, (int)m_CollisionMask ) )
                {
                    fAltitudeDist = altitudeHit.distance;
                }
                m_v3CrashPos = transform.position + Vector3.down * fAltitudeDist;
                m_fCrashingCurrentTimer = m_fCrashingTotalTimer;
            }
        }
        else
        {
            // Same fallback when the push ray finds nothing, though the crash time keeps its
            // current value.
            float fAltitudeDist = 20.0f;
            RaycastHit altitudeHit;
            if ( Physics.Raycast( transform.position, Vector3.down, out altitudeHit, fAltitudeDist, (int)m_CollisionMask ) )
            {
                fAltitudeDist = altitudeHit.distance;
            }
            m_v3CrashPos = transform.position + Vector3.down * fAltitudeDist;
            m_fCrashingCurrentTimer = m_fCrashingTotalTimer;
        }
        
        // Random spin axis in the local XY plane, used by the heavy crash rotation each frame.
        m_v3HeavyCrashRotAxis = new Vector3( Random.Range( 0.3f, 0.5f ), Random.Range( 0.5f, 1.0f ), 0 );
    }

    private void Update_LightDamage_Crashing( float fTimeStep )
    {
        // Spins about the local up axis by m_fCrashingRotationSpeed degrees each frame, not scaled
        // by frame time.
        transform.Rotate( Vector3.up, m_fCrashingRotationSpeed );

        m_fCrashingCurrentTimer -= fTimeStep;
        
        // t rises from 0 to 1 as the timer runs down; with a total of 4 and 1 second left, t =
        // 0.75. Lerp clamps t, so the body rests at the crash point after arrival.
        float t = 1.0f - m_fCrashingCurrentTimer / m_fCrashingTotalTimer;
        transform.position = Vector3.Lerp( m_v3KilledPosition, m_v3CrashPos, (t) );

        if ( t >= 1.0f && !m_bPlayedCrashedExplosion )
        {
            OnCrashDead();
        }
    }
    
    private void Update_HeavyDamage_Crashing( float fTimeStep )
    {
        transform.Rotate( m_v3HeavyCrashRotAxis, m_fCrashingRotationSpeed );

        m_fCrashingCurrentTimer -= fTimeStep;
        
        float t = 1.0f - m_fCrashingCurrentTimer / m_fCrashingTotalTimer;
        transform.position = Vector3.Lerp( m_v3KilledPosition, m_v3CrashPos, (t) );

        if ( t >= 1.0f && !m_bPlayedCrashedExplosion )
        {
            OnCrashDead();
        }
    }
    
    private void Update_Dead( float fTimeStep )
    {
        // Reached the frame after OnCrashDead or OnAirDead sets the state.
        DespawnNow();
    }

    private void OnCrashDead()
    {
        // The second explosion is raised one unit, and its area damage uses the kill and crash
        // positions as its two points.
        GameObject fx = PTPoolManager.AllocFromPool( m_SecondExplosionPrefab, PTPoolManager.EObjectType.FX );
        fx.transform.position = this.transform.position + new Vector3(0f, 1f, 0f);
        ExplosionPooled expl = fx.GetComponent<ExplosionPooled>();
        if ( null != expl )
        {
            expl.ApplyBlastAOE( m_v3KilledPosition, m_v3CrashPos, m_iLevel );
        }
        
        // Shake camera
        Game.GetInstance().GetCameraManager().TriggerSmallShake();
        // Setting the flag and leaving the crashing state keeps this from running twice.
        m_bPlayedCrashedExplosion = true;
        m_DyingState = EDyingState.Dead;
    }
    
    private void OnAirDead()
    {
        m_DyingState = EDyingState.Dead;
    }

    protected override void HandleQuestEvent()
    {
        // A kill of this vehicle is reported to the quest system as a vehicle kill.
        GameData.GetInstance().GetQuestSystem().HandleQuestEvent( EQuestEvent.Kill, QuestTypeKill.EType.Vehicle, null );
    }
}
