/*
 * An attackable flying NPC that follows its spawner's waypoint path and, when killed, crashes
 * instead of vanishing. OnSpawn places it at the start of the spline. Update despawns it at the
 * path end unless the furthest passed waypoint carries a Despawn command. Once OnKilled sets the
 * state to Dead, Update drives the crash: the first Dead frame calls SetupCrash to pick a crash
 * point and turn off waypoint movement, later frames lerp toward that point while rolling, and
 * arrival spawns the second explosion and despawns. OnReturnToPool turns movement back on, and
 * Init clears the crash fields so a pooled instance starts fresh.
 */
using UnityEngine;

public class AttackableAirVehicle: AttackableWaypointNPC
{
	public GameObject m_FirstExplosionPrefab = null;
	public GameObject m_SecondExplosionPrefab = null;
	public float SpinSpeed = 5.0f;

	private enum EState
	{
		Flying,
		Dead
	}

	/// <summary>
	/// Each turret is re-initialised in Init together with the vehicle.
	/// </summary>
	public Turret[] m_Turrets = null;
	private	EState	m_eState = EState.Flying;
	
	/// <summary>
	/// Roll angle in degrees applied around the forward axis while crashing.
	/// </summary>
	private float	m_fSpin = 0.0f;

	// Crash Specific Stuff
	public LayerMask RaycastMask = new LayerMask();
	private Vector3 CrashStartPos = Vector3.zero;
	/// <summary>
	/// Vector3.zero doubles as "crash not set up yet"; Update calls SetupCrash while it is still
	/// zero.
	/// </summary>
	private Vector3 CrashPos = Vector3.zero;
	private float CrashTimeLeft = 0.0f;
	/// <summary>
	/// Zero means explode at once: Update then treats crash progress as 1.
	/// </summary>
	private float CrashTotalTime = 0.0f;

	public override AttackableLockType BaseType 
	{
		get
		{
			return AttackableLockType.Flying;
		}
	}

	protected override void Init()
	{
		base.Init();
		
		m_eState = EState.Flying;
		
		m_fSpin = 0.0f;
		
		// Crash Stuff
		CrashStartPos = Vector3.zero;
		CrashPos = Vector3.zero;
		CrashTimeLeft = 0.0f;
		CrashTotalTime = 0.0f;
		
		for (int i = 0; i < m_Turrets.Length; ++i)
		{
			m_Turrets[i].Init();
		}
	}

	public override void OnSpawn (Spawner sp)
	{
		base.OnSpawn (sp);
		MoveToStartOfSpline();
	}

	public override void OnReturnToPool ()
	{
		base.OnReturnToPool ();

		// restore the movement
		GetComponent<BehaviourHandlerWaypointMovement>().enabled = true;
	}

	protected override void Update()
	{
		base.Update();

		// at the end of the path, despawn unless a despawn command at the last waypoint handles it
		if ( m_PathTracker.EndReached() )
		{
			// Looks at the commands on the furthest waypoint passed, not on the last waypoint of
			// the path.
			int furthestPoint = m_PathTracker.GetFurthestWaypointPassed();
			var spawnerWaypoints = m_Spawner.GetWayPoint( furthestPoint ).lWaypointCommand;

			bool canDespawn = false;

			foreach( var waypointEvent in spawnerWaypoints )
			{
				// The OR accumulates, so a single Despawn command anywhere in the list is enough.
				canDespawn |= waypointEvent.eWaypointCommand == EWPCommand.Despawn;
			}

			if( !canDespawn )
				DespawnNow();
		}
		
		// handle spinning after bieng killed
		if (m_eState == EState.Dead)
		{
			if (CrashPos == Vector3.zero)
			{
				SetupCrash();
			}

			// Adds 360 degrees per second to the current roll; at a 0.02 s frame that is 7.2
			// degrees.
			m_fSpin = transform.eulerAngles.z + Time.deltaTime * 360.0f;
			
			// spin we are still partially in the air still
			if (CrashTotalTime > 0.0f)
			{
				// Faces along the line toward the crash point, then applies the roll on top.
				transform.localRotation = Quaternion.LookRotation( (CrashPos-transform.position).normalized ) * Quaternion.Euler(0, 0, m_fSpin);
			}

			// count down
			CrashTimeLeft -= Time.deltaTime;

			// fall
			float CrashTime;

			if (CrashTotalTime > 0.0f)
			{
				// Fraction of the fall done, e.g. total 2 s with 0.5 s left gives 0.75.
				CrashTime = (CrashTotalTime - CrashTimeLeft) / CrashTotalTime;
			}
			else
			{
				CrashTime = 1.0f;
			}
			
			if (CrashTime < 1.0f)
			{
				// Lerps from the fixed start point, so each frame's position depends only on
				// elapsed time.
				transform.position = Vector3.Lerp(CrashStartPos, CrashPos, CrashTime);
			}
			else // crash and burn
			{
				GameObject explosion = PTPoolManager.AllocFromPool(m_SecondExplosionPrefab, PTPoolManager.EObjectType.FX); 
				explosion.transform.position = transform.position;
				explosion.transform.rotation = transform.rotation;

				Game.GetInstance().GetCameraManager().TriggerSmallShake();

				ExplosionPooled aoeExplosion = explosion.GetComponent<ExplosionPooled>();

				if( null !=  aoeExplosion)
				{
					// The blast covers the segment from where the crash began to the crash point,
					// scaled by level.
					aoeExplosion.ApplyBlastAOE( CrashStartPos, CrashPos, m_iLevel);
				}
				
				DespawnNow();
			}
		}
	}

	/// <summary>
	/// Setups the crash.
	/// </summary>
    private void SetupCrash()
	{
		// Tilts forward downward by a random 0.2 to 0.5 on y before normalising, so each crash
		// dives at a slightly different angle.
		Vector3 crashDirection = (transform.forward + new Vector3(0 ,UnityEngine.Random.Range(-0.5f, -0.2f), 0)).normalized;
		CrashStartPos = gameObject.transform.position;

		RaycastHit hitInfo = new RaycastHit();
		if (Physics.Raycast(transform.position, crashDirection, out hitInfo, 5000, RaycastMask))
		{
			// A hit on the player or shield layer skips the fall and explodes in place.
			if (hitInfo.collider.gameObject.layer == LayerHelper.GetPlayerLayer() || hitInfo.collider.gameObject.layer == LayerHelper.GetShieldLayer())
			{
				// Just blow up now it will hit the player
				SetupImmediateCrashExplosion();
			}
			else
			{
				CrashPos = hitInfo.point;
				// Fall time is distance over movement speed, e.g. 200 units at speed 40 gives 5 s.
				CrashTimeLeft = hitInfo.distance/GetComponent<BehaviourHandlerWaypointMovement>().BaseSpeed;
				CrashTotalTime = CrashTimeLeft;
			}
		}
		else
		{
			// With nothing hit within 5000 units, a fixed point is used instead.
			SetupFixedCrash();
		}

		// Waypoint movement is disabled so it does not fight the crash lerp; OnReturnToPool
		// re-enables it.
		GetComponent<BehaviourHandlerWaypointMovement>().enabled = false;
	}

	/// <summary>
	/// Setups the immediate crash explosion.
	/// </summary>
	private void SetupImmediateCrashExplosion()
	{
		// The crash point equals the start, and zero total time makes Update explode in the same
		// frame that SetupCrash ran.
		CrashPos = CrashStartPos;
		CrashTimeLeft = 0.0f;
		CrashTotalTime = 0.0f;
	}

	private void SetupFixedCrash()
	{
		// A point 100 units ahead and 50 below in the vehicle's own axes, reached in 5 s.
		CrashPos = transform.position + transform.forward*100 + -transform.up*50;
		CrashTimeLeft = 5.0f;
		CrashTotalTime = 5.0f;
	}

	private void MoveToStartOfSpline()
	{
		// Samples the path at distance 0, shifted by this unit's spawn offset.
		SpawnerPathSample sample = m_Spawner.SampleAtDistance(0, m_vSpawnOfs);
		
		transform.localPosition = sample.vPos;
		transform.localRotation = Quaternion.LookRotation(sample.vDir, m_Spawner.transform.up) * Quaternion.Euler(0, 0, 0);
	}

	public override void OnKilled( AttackInfo atk )
	{
		base.OnKilled( atk );

		// Set at death, while the crash itself still plays out in Update.
		m_bMarkedForDespawn = true;
		
		GameObject explosion_one = PTPoolManager.AllocFromPool(m_FirstExplosionPrefab, PTPoolManager.EObjectType.FX); 
		explosion_one.transform.position = transform.position;
		
		Game.GetInstance().GetCameraManager().TriggerSmallShake();
		
		// start the crash movement; the vehicle despawns once it hits the ground
		
		m_eState = EState.Dead;
	}

	protected override void HandleQuestEvent()
	{
		GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Kill, QuestTypeKill.EType.Vehicle);
	}
}
