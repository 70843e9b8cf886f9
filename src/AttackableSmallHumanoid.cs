/*
 * Drives a pooled ground-troop NPC through two state machines stepped every frame: a behaviour
 * state (idle, preparing to attack, attacking, dying) and a movement state (following the spawner
 * path, navmesh pathfinding to a cover destination, holding, jumping between waypoints, waiting at
 * or jumping out of a vehicle spawn). Init caches clip and bone indices and weapons, and OnSpawn
 * sets colliders and the hitbox layer. Update runs the behaviour step, then the movement step,
 * then pins the attack collider to the animated hips bone. Commands at the end of a path segment
 * route the unit into Holding or PreparingToMove, and attacks begin only from Holding. A killed
 * unit either explodes and returns to the pool at once, or falls as a ragdoll, dissolves and
 * returns after five seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackableSmallHumanoid : AttackableWaypointNPC
{
	/// <summary>
	/// Converts movement speed into walk clip playback speed: at speed 5 the clip plays at 10.
	/// Waypoint following feeds it the eased current speed, and pathfinding feeds it the navmesh
	/// agent's actual velocity.
	/// </summary>
	public float WalkCycleSpeedScale = 2f;
	/// <summary>
	/// Init draws the base speed uniformly between these two bounds, once per Init.
	/// </summary>
	public float MinWalkSpeed = 4.5f;
	public float MaxWalkSpeed = 6f;
	/// <summary>
	/// Clip indices stay at -1 until Init looks up the named clips.
	/// </summary>
	protected int m_iWalkAnimIdx = -1;
	protected int m_iWalkToAttackAnimIdx = -1;
	protected int m_iAttackAnimIdx = -1;
	protected int m_iSecondaryAttackAnimIdx = -1;
	protected int m_iAttackIdleAnimIdx = -1;
	protected int m_iJumpAnimIdx = -1;
	protected PTKeyframeAnim m_Animation;
	private int m_iMuzzleBoneIdx = -1;
	private int m_iHipsBoneIdx = -1;
	/// <summary>
	/// Slots for the Death, Death1, Death2 and Death3 clips, in that order. Only the leading run of
	/// found clips is counted, so a missing Death1 also excludes Death2 and Death3.
	/// </summary>
	private int[] m_aDeathAnimIdxs = new int[4];
	public NPCWeapon PrimaryWeapon = null;
	/// <summary>
	/// Seconds that Update_Attacking counts down after an attack sequence starts, before the
	/// primary weapon fires and before the primary attack clip plays.
	/// </summary>
	public float WeaponFireDelay = 0f;
	public float AttackAnimDelay = 0f;

	public NPCWeapon SecondaryWeapon = null;
	/// <summary>
	/// Used in place of the primary delays whenever the current weapon is not PrimaryWeapon.
	/// </summary>
	public float SecondaryWeaponFireDelay = 0f;
	public float SecondaryAttackAnimDelay = 0f;

	/// <summary>
	/// AttackCollider is the hitbox while alive and follows the hips bone. RigidBodyCollider is
	/// enabled only for ragdoll death.
	/// </summary>
	public UnityEngine.Collider AttackCollider = null;
	public UnityEngine.Collider RigidBodyCollider = null;
	/// <summary>
	/// When set, a killed unit explodes instead of dying as a ragdoll one time in three.
	/// </summary>
	public UnityEngine.GameObject ExplosionPrefab = null;
	public UnityEngine.GameObject ProjectilePrefab = null;
	/// <summary>
	/// Played on landing from both the waypoint jump and the vehicle jump. Null plays nothing.
	/// </summary>
	public string JumpAudioID = null;

	private enum EBehaviourState
	{
		Idle,
		PrepareAttack,
		Attacking,
		Dying
	}

	protected enum EMovementState
	{
		PreparingToMove,
		WaypointFollowing,
		Pathfinding,
		Holding,
		Jumping,
		StandingStillAtSpawn,
		JumpOutOfVehicle,
		None
	}

	protected string str_Race = null;

	// Internal
	private int m_lookatCounter;
	private AttackableSmallHumanoid.EBehaviourState m_eBehaviourState;
	protected AttackableSmallHumanoid.EMovementState m_eMovementState;
	private EDestination m_eNextDestinationType;
	private ECoverPointGroup m_eCoverPointGroup;
	/// <summary>
	/// Update_Pathfinding reads this without a null check, so it must be set before the state
	/// becomes Pathfinding. Prepare_PathFinding enters that state only after finding a destination.
	/// </summary>
	private SmallHumanoidDestination m_Destination = null;
	private NavMeshAgent m_NavMeshAgent = null;
	private NPCWeapon m_CurrentWeapon;
	private AttackableObjectReference m_TargetObjRef;
	
	/// <summary>
	/// Progress of a hold turn, from 1 down to 0. Update_PositionFacing slerps from the Src
	/// rotation at 1 to the Dst rotation at 0.
	/// </summary>
	private float m_fAttackPosLerp;
	private Quaternion m_qAttackPosLerpDst;
	private Quaternion m_qAttackPosLerpSrc;
	
	// Speeds
	private float m_fBaseSpeed;
	/// <summary>
	/// The target is base speed times the multiplier. The current speed eases toward it each frame.
	/// </summary>
	private float m_fTargetSpeed;
	private float m_fCurrentSpeed;
	protected float m_fSpeedMultiplier;
	
	// Hitbox
	private Vector3 m_vOriginalHitboxExtents;
	private Vector3 m_vOriginalHitboxCenter;
	/// <summary>
	/// The layer before OnSpawn overrides it. Prepare_Death(false) restores this value.
	/// </summary>
	private int m_iOriginalLayer;
	
	// Death
	private float m_fDeathTimer;
	private float m_fDeathBloodTimer;
	
	// Attack
	private float m_fAmountOfBurstsToFire;
	/// <summary>
	/// Countdown while Holding. The unit cannot leave the hold until it reaches 0.
	/// </summary>
	protected float m_fTimeToPause;
	private bool m_bHasStartedAttackSequence;
	/// <summary>
	/// Lifts the debug line slightly off the ground.
	/// </summary>
	private static Vector3 c_vDebugLineOfs = new Vector3(0,0.1f,0);
	private float m_fAttackAnimCountdown;
	private float m_fWeaponFireDelay;
	private bool m_bHasAttacked;
	
	// Jump
	private Vector3 m_vJumpSrc;
	private Vector3 m_vJumpDst;
	private float m_fJumpTimer;
	private float m_fJumpSpeedScale;
	
	/// <summary>
	/// Easing rate per second for the current speed.
	/// </summary>
	private const float c_fAcceleration = 2f;
	private const int c_lookatCounter = 3;
	/// <summary>
	/// Compared against a squared flat distance. Since the square root of 1 is 1, the unit stops
	/// within 1 unit of its target point.
	/// </summary>
	private const float c_fStoppingRadius = 1.0f;
	/// <summary>
	/// How far ahead along the path the steering target is sampled.
	/// </summary>
	private const float c_fSteeringTargetDistFowards = 3;
	private const float c_fTurnRate = 150f; // Degrees per second
	/// <summary>
	/// The jump only moves the body between 18% and 65% of its duration. Before that it stays at
	/// the source, and after that it stays at the destination, which leaves time for the crouch and
	/// landing parts of the clip.
	/// </summary>
	private const float c_fJumpAnimStartT = 0.18f;
	private const float c_fJumpAnimEndT = 0.65f;
	private bool m_bEnablePathFinding = false;
	private string m_sDestID = null;
	private int m_iNumDeathAnims;
	/// <summary>
	/// While listening and still waiting for a key event response, Prepare_ExitHold keeps the unit
	/// held.
	/// </summary>
	private bool m_bKeyEventListening = false;
	private bool m_bWaitingKeyEventResponse = false;

	
	/// <summary>
	/// Ensures that each waypoint's key events are set up only once, even if several commands are
	/// processed there.
	/// </summary>
	private int m_iLastProcessedWaypoint = -1;

	/// <summary>
	/// The vehicle-spawn countdown only runs once this flag is set.
	/// </summary>
	private bool m_bCanStartMovingFromSpawn;
	private float m_fTimeBeforeMovingFromSpawn;

	private Vector3 m_v3JumpOutOfVehicleStartPosition = Vector3.zero;
	private Vector3 m_v3JumpOutOfVehicleEndPosition = Vector3.zero;
	/// <summary>
	/// Spawn and landing points are pushed this far along the spawn location's forward axis.
	/// </summary>
	private float m_fSpawnPosZoffset;
	private CustomSpawnLocationData m_cCustomSpawnLocData = null;
	private bool m_bIsCurrentlyInVehicle;
	private float m_fTotalTimeToJumpOutOfVehicle;
	private float m_fTimeRemainingToJumpOutOfVehicle;
	private AnimationCurve m_jumpOutOfVehicleJumpHeightCurve;
	private int m_iCustomSpawnLocIndex;
	/// <summary>
	/// When set, the next time the walk clip starts it jumps to a random position, so that units do
	/// not walk in step.
	/// </summary>
	private bool m_bDesyncWalkCycle = false;

	public Vector3 m_MuzzleFlashOrientationOffset = new Vector3 (0, 90, 0);

	public bool IsCurrentlyInVehicle
	{
		get{return m_bIsCurrentlyInVehicle; }
		set{m_bIsCurrentlyInVehicle = value; }
	}

	public override AttackableLockType BaseType
	{
		get { return AttackableLockType.GroundTroop; }
	}

	protected override void Init()
	{
		base.Init();
		m_NavMeshAgent = GetComponent<NavMeshAgent>();

		m_Animation = GetComponent<PTKeyframeAnim>();
		// The animation drives this unit's instanced materials, which the death dissolve changes
		// later.
		m_Animation.SetMaterials(m_Materials.GetInstancedMaterials().ToArray());
		m_iWalkAnimIdx = m_Animation.FindClip("Walk", true);
		m_iWalkToAttackAnimIdx = m_Animation.FindClip("WalkToAttack", true);
		m_iAttackIdleAnimIdx = m_Animation.FindClip("AttackIdle", true);
		m_iAttackAnimIdx = m_Animation.FindClip("Attack", true);
		m_iSecondaryAttackAnimIdx = m_Animation.FindClip("SecondaryAttack", false);
		m_iJumpAnimIdx = m_Animation.FindClip("Jump", true);
		m_aDeathAnimIdxs[0] = m_Animation.FindClip("Death", true);
		m_aDeathAnimIdxs[1] = m_Animation.FindClip("Death1", false);
		m_aDeathAnimIdxs[2] = m_Animation.FindClip("Death2", false);
		m_aDeathAnimIdxs[3] = m_Animation.FindClip("Death3", false);
		m_iMuzzleBoneIdx = m_Animation.FindTrackedBone("Muzzle", true);
		m_iHipsBoneIdx = m_Animation.FindTrackedBone("Hips", true);

		// Counts the death clips found. The count stops at the first missing slot or at 4.
		while ((m_iNumDeathAnims < 4) && (m_aDeathAnimIdxs[m_iNumDeathAnims] >= 0))
		{
			m_iNumDeathAnims++;
		}
		// Falls back to an NPCWeapon on the same GameObject when none is assigned.
		if (PrimaryWeapon == null)
		{
			PrimaryWeapon = GetComponent<NPCWeapon>();
		}
		m_CurrentWeapon = null;
		if (PrimaryWeapon != null)
		{
			PrimaryWeapon.Init(this);
		}
		if (SecondaryWeapon != null)
		{
			SecondaryWeapon.Init(this);
		}

		m_eBehaviourState = AttackableSmallHumanoid.EBehaviourState.Idle;
		m_eMovementState = AttackableSmallHumanoid.EMovementState.PreparingToMove;
		m_bDesyncWalkCycle = true;
		m_eNextDestinationType = EDestination.NearestCover;
		m_Destination = null;
		
		// The agent stays off until pathfinding starts, so that it does not move the transform
		// while the unit follows waypoints.
		m_NavMeshAgent.enabled = false;
		m_iLastWaypointPassed = -1;
		// Every speed starts at the same random base value, so the first walk has no ease-in.
		m_fCurrentSpeed = m_fTargetSpeed = m_fBaseSpeed = Random.Range(MinWalkSpeed, MaxWalkSpeed);
		m_fSpeedMultiplier = 1f;

		m_eCoverPointGroup = ECoverPointGroup.None;
		
		// Pathfinding
		m_bEnablePathFinding = false;
		m_sDestID = null;
		m_bKeyEventListening = false;
		m_bWaitingKeyEventResponse = false;

		// Hostile units aim at the player from the start. Friendly units pick a target later in
		// SelectTarget.
		if (IsFriendly())
		{
			m_TargetObjRef = null;
		}
		else
		{
			m_TargetObjRef = Game.GetInstance().GetPlayer().Ref;
		}
	}

	/// <summary>
	/// Prepares a unit taken from the pool. Physics collision stays off and the hitbox is enabled
	/// only when damage is enabled. The hitbox layer is then set by allegiance, after the original
	/// layer has been recorded.
	/// </summary>
	public override void OnSpawn(Spawner sp)
	{
		base.OnSpawn(sp);
		RigidBodyCollider.enabled = false;

		if (m_bEnableDamage)
		{
			AttackCollider.enabled = true;
		}
		m_iOriginalLayer = gameObject.layer;
		m_eCoverPointGroup = sp.GetCoverPointGroup();
		m_bKeyEventListening = false;

		if (Friendly)
		{
			int FriendlyLayer = LayerMask.NameToLayer("Hitbox - FriendlySmallHumanoid");
			SetLayerRecursively(gameObject, FriendlyLayer);
		}
		else
		{
			int HostileLayer = LayerMask.NameToLayer("Hitbox - SmallHumanoid");
			SetLayerRecursively(gameObject, HostileLayer);	
		}
	}

	public override void OnReturnToPool()
	{
		// After the base handling, Prepare_Death(false) makes the body kinematic again and
		// restores the layer. It also leaves the behaviour state at Dying and the movement state
		// at None.
		base.OnReturnToPool();
		m_Animation.Stop();
		m_Destination = null;
		Prepare_Death(false);
	}
	
	protected override void Update()
	{
		// Because the behaviour step runs first, a movement change made in Update_Attacking (for
		// example, back to Holding) takes effect in the same frame. Idle, PrepareAttack and None
		// have no step of their own.
		base.Update();

		float fTimeStep = Time.deltaTime;
		
		switch (m_eBehaviourState)
		{
			case EBehaviourState.Attacking:
				Update_Attacking();
				break;
			case EBehaviourState.Dying:
				Update_Dying();
				break;
		}

		switch(m_eMovementState)
		{
			case EMovementState.PreparingToMove:
				Update_PreparingToMove();
				break;
			case EMovementState.WaypointFollowing:
				Update_WaypointFollowing(fTimeStep);
				break;
			case EMovementState.Pathfinding:
				Update_Pathfinding();
				break;
			case EMovementState.Holding:
				Update_Holding();
				break;
			case EMovementState.Jumping:
				Update_Jumping();
				break;
			case EMovementState.StandingStillAtSpawn:
				Update_StandingStillAtSpawn();
				break;
			case EMovementState.JumpOutOfVehicle:
				Update_JumpOutOfVehicle();
				break;
		}

		if (m_Animation.IsPlaying())
		{
			// The hips bone's animated local position moves the hitbox, so the hitbox follows the
			// body during crouches and falls.
			PTKeyframeAnimBoneTranform bt = m_Animation.GetTrackedBoneTransform(m_iHipsBoneIdx);
			AttackCollider.transform.localPosition = bt.vPos;
		}
	}

	private void Update_PreparingToMove()
	{
		// Waits for any clip other than Walk to finish, such as WalkToAttack after leaving a hold,
		// before choosing how to move.
		if (m_Animation.IsPlaying() && (m_Animation.CurrentIndex != m_iWalkAnimIdx))
		{
			return;
		}

		// A path tracker without a pathfinding request resumes waypoint following. A pathfinding
		// request looks for a destination. Otherwise the unit holds in place.
		if (m_PathTracker != null && !m_bEnablePathFinding)
		{
			m_eMovementState = EMovementState.WaypointFollowing;
		}
		else if (m_bEnablePathFinding)
		{
			Prepare_PathFinding();
		}
		else
		{
			Prepare_EnterHold();
		}
	}

	private void Update_StandingStillAtSpawn()
	{
		m_bDesyncWalkCycle = false;
		// The unit is pinned to its spawn slot every frame. The index wraps by the slot count, so
		// index 5 with 4 slots uses slot 1.
		m_cachedTrans.position = m_cCustomSpawnLocData.GetWorldPositionOfSpawnLocation(m_iCustomSpawnLocIndex % m_cCustomSpawnLocData.iSpawnPoints) + m_cCustomSpawnLocData.transform.forward * m_fSpawnPosZoffset;
		m_cachedTrans.localRotation = m_cCustomSpawnLocData.transform.rotation;

		
		if (m_bCanStartMovingFromSpawn)
		{
			m_fTimeBeforeMovingFromSpawn -= Time.deltaTime;

			if (m_fTimeBeforeMovingFromSpawn <= 0)
			{
				m_fTotalTimeToJumpOutOfVehicle = m_cCustomSpawnLocData.GetJumpTime();
				m_fTimeRemainingToJumpOutOfVehicle = m_fTotalTimeToJumpOutOfVehicle;
				m_jumpOutOfVehicleJumpHeightCurve = m_cCustomSpawnLocData.GetJumpHeightCurve();
				m_v3JumpOutOfVehicleStartPosition = m_cachedTrans.position;
				m_v3JumpOutOfVehicleEndPosition = m_cCustomSpawnLocData.GetWorldPositionOfJumpEndLocation(m_iCustomSpawnLocIndex % m_cCustomSpawnLocData.iSpawnPoints) + m_cCustomSpawnLocData.transform.forward * m_fSpawnPosZoffset;

				m_Animation.Pause(false);
				m_Animation.Play(m_iJumpAnimIdx);
				// Stretches the clip over the jump time. For example, a 1.2 s clip over a 0.6 s
				// jump plays at speed 2.
				float speed = m_Animation.m_CurrentClip.GetDuration() / m_fTotalTimeToJumpOutOfVehicle;
				m_Animation.Speed = speed;
				m_eMovementState = EMovementState.JumpOutOfVehicle;
			}
		}
	}

	private void Update_JumpOutOfVehicle()
	{
		m_fTimeRemainingToJumpOutOfVehicle -= Time.deltaTime;
		// Elapsed fraction of the jump, remapped into the moving window. For example, halfway
		// gives (0.5 − 0.18) / 0.47 ≈ 0.68 of the way along.
		float jumpt = 1.0f - m_fTimeRemainingToJumpOutOfVehicle / m_fTotalTimeToJumpOutOfVehicle;
		jumpt = Mathf.Clamp((jumpt - c_fJumpAnimStartT) / (c_fJumpAnimEndT - c_fJumpAnimStartT), 0.0f, 1.0f);
		Vector3 tpos = Vector3.Lerp(m_v3JumpOutOfVehicleStartPosition, m_v3JumpOutOfVehicleEndPosition, jumpt);
		// The sine term is 0 at both ends, so the curve-scaled height only lifts the body
		// mid-jump.
		tpos.y += Mathf.Sin(Mathf.PI * jumpt) * m_jumpOutOfVehicleJumpHeightCurve.Evaluate(jumpt);
		m_cachedTrans.position = tpos;

		if (m_fTimeRemainingToJumpOutOfVehicle <= 0)
		{
			if (JumpAudioID != null)
			{
				PTAudio.GetInstance().Play(JumpAudioID, m_cachedTrans.position);
			}
			// After landing, PreparingToMove chooses waypoints, pathfinding or a hold.
			m_eMovementState = EMovementState.PreparingToMove;
		}
	}
	private void Prepare_PathFinding()
	{
		// An explicit cover ID takes priority. Otherwise a destination is found by type and by the
		// spawner's cover point group.
		if (!string.IsNullOrEmpty(m_sDestID))
		{
			m_Destination = SmallHumanoidManager.FindDestinationById(this, m_sDestID);
		}
		else
		{
			m_Destination = SmallHumanoidManager.FindDestination(this, m_eNextDestinationType, m_eCoverPointGroup);
		}

		Vector3 vPos, vDir;
		// If no destination or target point is found, the state stays PreparingToMove and the
		// pathfinding flag stays set, so the search is retried next frame.
		if (m_Destination != null)
		{
			if (m_Destination.GetTargetPoint(this, out vPos, out vDir))
			{
				m_NavMeshAgent.enabled = true;
				m_NavMeshAgent.updatePosition = true;
				m_NavMeshAgent.updateRotation = true;
				m_NavMeshAgent.SetDestination(vPos);
				m_NavMeshAgent.speed = m_fCurrentSpeed;
				
				// Starts the agent at the current speed along the flat facing, so it does not
				// accelerate from rest or turn sharply.
				Vector3 minorly = m_cachedTrans.forward;
				minorly.y = 0;
				m_NavMeshAgent.velocity = minorly.normalized * m_fCurrentSpeed;
				
				m_eMovementState = EMovementState.Pathfinding;
				// Clears the request so that a later PreparingToMove does not search again.
				m_bEnablePathFinding = false;
			}
		}
	}

	private void Update_WaypointFollowing( float fTimeStep)
	{

		if (!m_Animation.IsPlaying())
		{
			m_Animation.Play(m_iWalkAnimIdx);
			if (m_bDesyncWalkCycle)
			{
				m_bDesyncWalkCycle = false;
				m_Animation.JumpToRandomPos();
			}
		}

		// Eases toward the target speed. For example, with current 4, target 6 and dt 0.02, the
		// step factor is 0.04, giving 4.08.
		m_fTargetSpeed = m_fBaseSpeed * m_fSpeedMultiplier;
		m_fCurrentSpeed = Mathf.Lerp(m_fCurrentSpeed, m_fTargetSpeed, Time.deltaTime * c_fAcceleration);
		m_Animation.Speed = m_fCurrentSpeed * WalkCycleSpeedScale;

		float fDistRemaining = m_PathTracker.GetDistance();
		// Steers toward a path point 3 units ahead of the tracked distance.
		float fFacingMargin = fDistRemaining + c_fSteeringTargetDistFowards;

		SpawnerPathSample fs = m_Spawner.SampleAtDistance(fFacingMargin, m_vSpawnOfs);
		
			Debug.DrawLine (m_cachedTrans.position + c_vDebugLineOfs, fs.vPos + c_vDebugLineOfs, Color.cyan);

		// Rotate towards fFacingMargin
		Vector3 vForward = m_cachedTrans.forward;
		Vector3 vTarget = (fs.vPos - m_cachedTrans.position).normalized;
		float XZRotation = PTMath.XZAngleBetweenVectors(vForward, vTarget);
		// The heading error maps to a signed fraction that is clamped at ±45° and then squared
		// while keeping its sign. At 22.5° the fraction is 0.5 and turns at 0.25 × 150 = 37.5°/s,
		// while 45° or more turns at the full 150°/s.
		float YawSteeringAlpha = Mathf.Clamp(-XZRotation / 45, -1, 1);
		float YawChangeSteeringAlpha = YawSteeringAlpha * Mathf.Abs(YawSteeringAlpha);
		float YawRate = c_fTurnRate * YawChangeSteeringAlpha * fTimeStep;
		m_cachedTrans.Rotate(new Vector3(0, YawRate, 0));

		// Moves along the facing, then takes only the height from the path at the newly tracked
		// distance, so the unit stays on the ground.
		Vector3 vPos = m_cachedTrans.position + m_cachedTrans.forward * fTimeStep * m_fCurrentSpeed;
		m_PathTracker.Update(m_cachedTrans.position);
		Vector3 vSplinePos = m_Spawner.SampleAtDistance(m_PathTracker.GetDistance(), m_vSpawnOfs).vPos;
		vPos.y = vSplinePos.y;
		m_cachedTrans.position = vPos;
		
		if (m_PathTracker.EndReached() && m_eMovementState == EMovementState.WaypointFollowing)
		{
			// The state is set before the commands run, so a command can replace it. The commands
			// come from the last waypoint of the spawner path.
			m_eMovementState = EMovementState.PreparingToMove;

			// Process waypoint commands
			List<WaypointCommand> l = m_Spawner.GetWayPoint(m_Spawner.GetWaypoints().Count - 1).lWaypointCommand;
			foreach (WaypointCommand wpComm in l)
			{
				ProcessCommand(wpComm);
			}
			m_PathTracker = null;
		}
	}
	/// <summary>
	/// Runs one waypoint command unless a cancel is pending, in which case that one command is
	/// dropped and the flag is cleared. Each newly passed waypoint then has its key event listener
	/// set up once.
	/// </summary>
	public override void ProcessCommand(WaypointCommand wpComm)
	{
		if (!m_bCancelCommands)
		{
			switch (wpComm.eWaypointCommand)
			{
			case EWPCommand.PrimaryWeapon:
			case EWPCommand.SecondaryWeapon:
			case EWPCommand.TertiaryWeapon:
			case EWPCommand.QuaternaryWeapon:
				HandleWaypointCommand_Weapon(wpComm);
				break;
			case EWPCommand.Despawn:
				HandleWaypointCommand_Despawn(wpComm);
				break;
			case EWPCommand.Jump:
				Prepare_Jump(wpComm);
				break;
			case EWPCommand.SetMovementSpeed:
				HandleWaypointCommand_SetSpeed(wpComm);
				break;
			case EWPCommand.Pause:
				HandleWaypointCommand_Pause(wpComm);
				break;
			}
		}
		else
		{
			m_bCancelCommands = false;
		}

		if (m_iLastProcessedWaypoint < m_iLastWaypointPassed)
		{
			// Process keyevent
			SpawnerWaypoint w = m_Spawner.GetWayPoint(m_iLastWaypointPassed);
			m_iLastProcessedWaypoint = m_iLastWaypointPassed;
			Prepare_KeyEvents(w.GetKeyEventResponder().GetListenerID(), w.GetKeyEventResponder().GetKeyEventSubs());
		}
	}

	/// <summary>
	/// Switches the unit toward attacking. Tertiary and quaternary commands keep the current
	/// weapon. A positive parameter sets the burst count, -1 means unlimited bursts, and 0 or any
	/// other negative value keeps the existing count.
	/// </summary>
	private void HandleWaypointCommand_Weapon(WaypointCommand wpComm)
	{
		m_eBehaviourState = EBehaviourState.PrepareAttack;
		m_fTimeToPause = 0f;
		TargetID = wpComm.sTargetIDParam;

		// Specify weapon to use from the commands
		if (wpComm.eWaypointCommand == EWPCommand.PrimaryWeapon)
		{
			m_CurrentWeapon = PrimaryWeapon;
		}
		else if (wpComm.eWaypointCommand == EWPCommand.SecondaryWeapon)
		{
			m_CurrentWeapon = SecondaryWeapon;
		}

		// free the movement speed upon Stopping to attack
		m_fTargetSpeed = m_fBaseSpeed * 1f;

		string CoverID = wpComm.sCommandObjParam;
		bool bGoToCoverPoint = wpComm.bCommandObjParam;
		// When set, the unit keeps attacking its target until no object with the target ID remains
		// (see SelectTarget).
		bool bOnlyStopAttackingOnTargetDeath = wpComm.bCommandObjParam2;

		Prepare_Attacking(bGoToCoverPoint, CoverID);
		SetStayOnTargetAttack(bOnlyStopAttackingOnTargetDeath);
		
		if (wpComm.fCommandParam > 0)
		{
			m_fAmountOfBurstsToFire = wpComm.fCommandParam;
		}
		else if (wpComm.fCommandParam == 0)
		{
			//Stay forever until enemy leaves line of sight
		}
		else if (wpComm.fCommandParam == -1f)
		{
			m_fAmountOfBurstsToFire = wpComm.fCommandParam;
		}
	}
	
	/// <summary>
	/// Parameter 0 marks the unit for despawn, 1 despawns it at once, and any other value does
	/// nothing.
	/// </summary>
	private void HandleWaypointCommand_Despawn(WaypointCommand wpComm)
	{
		if (wpComm.fCommandParam == 0)
		{
			MarkForDespawn();
		}
		else if (wpComm.fCommandParam == 1)
		{
			DespawnNow();
		}
	}
	
	/// <summary>
	/// Only positive multipliers apply. Any attack is cancelled and the pause is cleared. At the
	/// first waypoint (index 0) the new speed takes effect immediately instead of easing in.
	/// </summary>
	private void HandleWaypointCommand_SetSpeed(WaypointCommand wpComm)
	{
		if (wpComm.fCommandParam > 0)
		{
			if (m_eMovementState == EMovementState.Holding)
			{
				// A unit leaving a hold should not resume its walk cycle in step with the others.
				m_bDesyncWalkCycle = true;
			}
			// force the unit to stop attacking instantly
			StopAttacking (null);

			m_fTimeToPause = 0f;
			m_fSpeedMultiplier = wpComm.fCommandParam;

			if (m_iLastWaypointPassed == 0)
			{
				m_fCurrentSpeed = m_fBaseSpeed * m_fSpeedMultiplier;
			}
		}
	}

	private void HandleWaypointCommand_Pause(WaypointCommand wpComm)
	{
		if (wpComm.fCommandParam > 0)
		{
			Prepare_Pause(wpComm.fCommandParam, wpComm.bCommandObjParam, wpComm.sCommandObjParam);
		}
	}

	/// <summary>
	/// Without cover, Prepare_EnterHold holds the unit where it stands and replaces the movement
	/// state with Holding. With cover, the unit pathfinds to the given cover ID, or to the nearest
	/// cover by type when the ID is empty.
	/// </summary>
	private void Prepare_Attacking(bool bGoToCoverPoint, string CoverID)
	{
		if (!bGoToCoverPoint)
		{
			m_bEnablePathFinding = false;
			m_eMovementState = EMovementState.WaypointFollowing;
			Prepare_EnterHold();
		}
		else
		{
			m_bEnablePathFinding = true;
			m_sDestID = CoverID;
			m_eMovementState = EMovementState.PreparingToMove;

			// Go to the cover point in walking to attack position/pose
			if (m_Animation.CurrentIndex == m_iWalkToAttackAnimIdx)
			{
				m_Animation.Speed = 1;
				m_Animation.Play(m_iWalkToAttackAnimIdx, true);
			}
		}
	}

	private void Prepare_Pause(float fTimePause, bool bGoToCoverPoint, string sCoverpointID)
	{
		// The pause only counts down in Update_Holding, so while pathfinding to cover it starts
		// once the unit arrives.
		m_fTimeToPause = fTimePause;
		if (!bGoToCoverPoint)
		{
			m_bEnablePathFinding = false;
			Prepare_EnterHold();
		}
		else
		{
			m_bEnablePathFinding = true;
			m_sDestID = sCoverpointID;
			m_eMovementState = EMovementState.PreparingToMove;
		}
	}

	private void Update_Pathfinding()
	{
		Vector3 vPos, vDir;
		// The destination is fixed, but its target point is queried again every frame.
		m_Destination.GetTargetPoint(this, out vPos, out vDir);

		if (!m_Animation.IsPlaying())
		{
			m_Animation.Play(m_iWalkAnimIdx);

		}
		float currentSpeed = m_NavMeshAgent.velocity.magnitude;

		m_Animation.Speed = currentSpeed * WalkCycleSpeedScale;

		Vector3 vTarget, vPosition;
		vTarget = vPos;
		vPosition = m_cachedTrans.position;

		// Flat distance check. For example, offsets of 0.8 and 0.5 give 0.64 + 0.25 = 0.89 < 1, so
		// the unit stops and holds.
		vTarget.y = vPosition.y = 0;
		if ((vTarget - vPosition).sqrMagnitude < c_fStoppingRadius)
		{
			m_NavMeshAgent.updateRotation = false;
			Prepare_EnterHold();
		}
	}


	/// <summary>
	/// Starts a hold and turns toward the target. The current facing becomes the turn source and
	/// the flat direction to the target becomes the destination. With no valid target, the
	/// destination equals the current facing and no turn happens.
	/// </summary>
	private void Prepare_EnterHold()
	{
		SelectTarget();
		Vector3 vDir = m_cachedTrans.forward;
		if (m_TargetObjRef != null && m_TargetObjRef.IsValid())
		{
			vDir = m_TargetObjRef.Attackable.transform.position;
			vDir -= m_cachedTrans.position;
			vDir.y = 0;
		}
		
		
		m_fAttackPosLerp = 1f;
		m_qAttackPosLerpSrc = Quaternion.LookRotation(m_cachedTrans.forward);
		m_qAttackPosLerpDst = Quaternion.LookRotation(vDir);
		
		m_eMovementState = EMovementState.Holding;

		// Play the walk to attack animation. speed 1, not get any closer
		if (m_eMovementState == EMovementState.Holding)
		{
			m_Animation.Speed = 1;
			m_Animation.Play(m_iWalkToAttackAnimIdx);
		}
	}
	/// <summary>
	/// While a key event response is pending, this returns without effect. Update_Holding calls it
	/// again every frame until the response arrives.
	/// </summary>
	private void Prepare_ExitHold()
	{
		if (m_bKeyEventListening)
		{
			if (!m_bWaitingKeyEventResponse)
			{
				m_bKeyEventListening = false;
				m_bWaitingKeyEventResponse = false;
				ExitHold();
			}
		}
		else
		{
			ExitHold();
		}
	}
	/// <summary>
	/// Turns back toward the path direction at the tracked distance and hands control back to
	/// waypoint movement. The speed is reset to 0 so the walk eases in. PreparingToMove then waits
	/// for the restarted WalkToAttack clip before walking.
	/// </summary>
	private void ExitHold()
	{
		m_Animation.Play(m_iWalkToAttackAnimIdx, true);

		Vector3 vDir = m_Spawner.SampleAtDistance(m_PathTracker.GetDistance(), Vector3.zero).vDir;
		vDir.y = 0;
		
		m_fAttackPosLerp = 1f;
		m_qAttackPosLerpSrc = Quaternion.LookRotation(m_cachedTrans.forward);
		m_qAttackPosLerpDst = Quaternion.LookRotation(vDir);
		
		m_NavMeshAgent.enabled = false;
		m_fCurrentSpeed = 0f;
	
		SmallHumanoidManager.RemoveHumanoid(this);
		OnStartMoving();
		m_eMovementState = EMovementState.PreparingToMove;
	}

	private void Update_Holding()
	{
		if (!LookedAt)
		{
			LookedAt = true;
		}
		Update_PositionFacing();

		m_fTimeToPause -= Time.deltaTime;
		// The hold ends only when the pause has elapsed, no bursts remain (and the count is not
		// unlimited), and path remains ahead. Meeting these conditions also blocks a pending
		// attack from starting. The exit itself also waits until the turn is finished and the unit
		// is not attacking.
		if (m_fTimeToPause <= 0f && m_fAmountOfBurstsToFire <= 0f && m_fAmountOfBurstsToFire != -1
			&& m_PathTracker != null && !m_PathTracker.EndReached())
		{
			if (m_fAttackPosLerp <= 0 && m_eBehaviourState != EBehaviourState.Attacking)
			{
				Prepare_ExitHold();
			}
			return;
		}
		
		// Units with no path left, or with bursts pending, stay held and keep trying to start an
		// attack.
		if (m_eBehaviourState == EBehaviourState.PrepareAttack)
		{
			Prepare_EnterAttack();
		}
	}

	private void Update_PositionFacing()
	{
		// A nonzero counter skips facing updates until it climbs to 3 and resets to 0.
		if (m_lookatCounter > 0)
		{
			m_lookatCounter++;
			if (m_lookatCounter >= 3)
			{
				m_lookatCounter = 0;
			}
			return;
		}

		Vector3 vPos = m_cachedTrans.position;
		SelectTarget();
		Vector3 vDir = m_cachedTrans.forward;
		if (m_TargetObjRef != null && m_TargetObjRef.IsValid())
		{
			vDir = m_TargetObjRef.Attackable.transform.position;
			vDir -= vPos;
			vDir.y = 0;
		}

		
		vDir.y = 0f;

		// Rotate to target
		if (m_fAttackPosLerp > 0)
		{
			// The turn progresses at 1.5 per second, so it completes in about 0.67 s. Smoothstep
			// eases the start and end of the turn.
			m_fAttackPosLerp = Mathf.Max(0, m_fAttackPosLerp - Time.deltaTime * 1.5f);
			m_cachedTrans.rotation = Quaternion.Slerp(m_qAttackPosLerpDst, m_qAttackPosLerpSrc, Mathf.SmoothStep(0, 1, m_fAttackPosLerp));

			if (m_fAttackPosLerp <= 0)
			{
				// Once the turn ends, the agent is switched off so that it stops steering the
				// transform.
				m_NavMeshAgent.enabled = false;
			}
		}
		else
		{
			// After the turn, the facing keeps blending toward the target at 4 × dt per frame.
			vDir = Vector3.Lerp(m_cachedTrans.forward, vDir, Time.deltaTime * 4f);
			m_cachedTrans.LookAt(vPos + vDir);
		}
	}

	/// <summary>
	/// Keeps m_TargetObjRef pointing at a usable target. A named ID takes priority, and a random
	/// object with that ID is chosen again when the current one is invalid or changed. When no
	/// object has that ID, the ID is cleared and one recursive call falls through to the
	/// nearest-target branch. Hostile units then target the player, and friendly units pick a
	/// random waypoint NPC.
	/// </summary>
	private void SelectTarget()
	{
		
		if (GetStayOnTargetAttack() && (AttackableObjectManager.GetActiveObjectCountWithID( TargetID ) == 0))
		{
			SetStayOnTargetAttack(false);
		}

		if (TargetID != string.Empty)
		{
			if ((m_TargetObjRef == null) || !m_TargetObjRef.IsValid() || TargetHasChanged())
			{
				AttackableObjectReference NewTarget = AttackableObjectManager.GetRandomObjectRefWithID(TargetID);
				if (NewTarget != null)
				{
					m_TargetObjRef = NewTarget;
				}
				else
				{
					TargetID = string.Empty;
					SelectTarget();
				}
			}
			
			
		}
		else // Harass nearest target
		{
			if (m_TargetObjRef == null || !m_TargetObjRef.IsValid() || m_TargetObjRef.Attackable.IsDead())
			{
				if (!IsFriendly())
				{
					m_TargetObjRef = Game.GetInstance().GetPlayer().Ref;
				}
				else
				{
					m_TargetObjRef = AttackableObjectManager.GetRandomAttackableOfType<AttackableWaypointNPC>( true, true );
				}
			}
		}


	}

	private void Prepare_EnterAttack()
	{
		// Starts AttackIdle when no clip is playing, and waits while WalkToAttack is still
		// playing.
		if (!m_Animation.IsPlaying())
		{
			m_Animation.Play(m_iAttackIdleAnimIdx);
		}
		else
		{
			bool bPlayingWalkToAttack = m_Animation.CurrentIndex == m_iWalkToAttackAnimIdx;
			if (bPlayingWalkToAttack)
			{
				return;
			}
		}

		

		if (m_CurrentWeapon != null)
		{
			SelectTarget();
			if (m_TargetObjRef != null && m_TargetObjRef.IsValid())
			{
				Vector3 vTargetPos = m_TargetObjRef.Attackable.GetLocalTargetPoint();
				// Attacking starts only when the weapon reports it can fire at the target's local
				// target point. Otherwise the unit stays in PrepareAttack and Update_Holding
				// retries next frame.
				if (m_CurrentWeapon.CanFire(m_TargetObjRef, vTargetPos))
				{
					m_eBehaviourState = EBehaviourState.Attacking;
					m_bHasAttacked = false;
					m_bHasStartedAttackSequence = false;
				}
			}
		}
	}

	private void Update_Attacking()
	{
		float fTimeStep = Time.deltaTime;
		bool bImmediateWeaponFire = false;
		
		if (m_Animation.IsPlaying())
		{
			// Set the weapon's launch position from the animated muzzle bone
			Vector3 Where = transform.TransformPoint (m_Animation.GetTrackedBoneTransform(m_iMuzzleBoneIdx).vPos);
			m_CurrentWeapon.ShotLaunchDataList[0].LaunchTransform.position = Where;
		}

		if (!m_bHasAttacked)
		{
			if (!m_bHasStartedAttackSequence)
			{
				// We need to hack this in there, since there will be a pause before actually firing because of the cocking gun delay.
				// So to make sure we don't spawn the visual effects before, we add this. Probably do it somewhere else in future
				if (m_CurrentWeapon == PrimaryWeapon)
				{
					m_fAttackAnimCountdown = AttackAnimDelay;
					m_fWeaponFireDelay = WeaponFireDelay;
				}
				else
				{
					m_fAttackAnimCountdown = SecondaryAttackAnimDelay;
					m_fWeaponFireDelay = SecondaryWeaponFireDelay;
				}
				
				// Only positive counts are decremented, so -1 never runs out.
				if (m_fAmountOfBurstsToFire > 0f)
				{
					m_fAmountOfBurstsToFire--;
				}
	
				if (m_CurrentWeapon.UseThreatIndicator)
				{
					// Delays the attack clip by the threat indicator time. For example, a speed of
					// 2 adds 0.5 s.
					m_fAttackAnimCountdown += (1f / m_CurrentWeapon.ThreatIndicatorSpeed);
				}

				m_bHasStartedAttackSequence = true;
				// Forces both countdowns to tick on the first frame, so a zero delay fires or
				// plays straight away instead of being skipped.
				bImmediateWeaponFire = true;
			}
			
			// Each countdown acts once per sequence. After it crosses 0, its block no longer runs.
			if ((m_fWeaponFireDelay > 0f) || bImmediateWeaponFire)
			{
				m_fWeaponFireDelay -= fTimeStep;
				if (m_fWeaponFireDelay <= 0f)
				{
					if (m_Animation.IsPlaying())
					{
						// Keep resetting the fire data so we have it always updated. This allows the muzzle position to change
						// due to animation!
						Vector3 Where = transform.TransformPoint (m_Animation.GetTrackedBoneTransform(m_iMuzzleBoneIdx).vPos);
						m_CurrentWeapon.ShotLaunchDataList[0].LaunchTransform.position = Where;
					}
					m_CurrentWeapon.Fire();
				}
			}
			
			if ((m_fAttackAnimCountdown > 0f) || bImmediateWeaponFire)
			{
				m_fAttackAnimCountdown -= fTimeStep;
				if (m_fAttackAnimCountdown <= 0f)
				{
					if (m_CurrentWeapon == PrimaryWeapon)
						{
						m_Animation.Play(m_iAttackAnimIdx);
						}
					else
						{
						m_Animation.Play(m_iSecondaryAttackAnimIdx);
						}
				}
			}
			
			if (m_fAttackAnimCountdown <= 0f && m_fWeaponFireDelay <= 0f)
			{
				m_bHasAttacked = true;
			}
		}
		else if (!m_CurrentWeapon.IsActive() && !IsDead())
		{
			if (m_fAmountOfBurstsToFire != -1f && m_fAmountOfBurstsToFire <= 0)
			{
				StopAttacking(null);
				m_eMovementState = EMovementState.Holding;
				
			}
			else
			{
				m_eBehaviourState = EBehaviourState.PrepareAttack;
				m_eMovementState = EMovementState.Holding;
			}
		}
	}

	private void Update_Dying()
	{
		m_fDeathTimer += Time.deltaTime;
		
		if (m_fDeathBloodTimer > 0.0f)
		{
			// The blood pool appears once the body has moved slower than 1 unit/s for a total of
			// 0.2 s.
			if (m_cachedRB.velocity.sqrMagnitude < 1f)
			{
				m_fDeathBloodTimer -= Time.deltaTime;
				if (m_fDeathBloodTimer <= 0.0f)
				{
					Vector3 vp = m_cachedTrans.position;
					vp.y += 0.5f;
					DecalManager.SpawnDecal("GroundBlood_Pool", vp, Vector3.up, 2.5f);
				}
			}
		}
		
		 // Dissolve
		if (m_fDeathTimer > 3f)
		{
			// The dissolve runs from 0 at 3 s to 1 at 5 s, and the unit returns to the pool at
			// that point.
			float fDissolveAmt = (m_fDeathTimer - 3f) * 0.5f;
			m_Materials.UseInstancedMaterials();
			m_Materials.SetShaderVariant("_Dissolve");
			m_Materials.SetFloat("_DissolveAmount", fDissolveAmt);
		}

		if (m_fDeathTimer > 5.0f)
		{
			PTPoolManager.ReturnToPool(gameObject);
		}
	}

	/// <summary>
	/// Jumps from the current position to the next waypoint, keeping the unit in its lane across
	/// the path. This is skipped when the last waypoint has already been reached.
	/// </summary>
	private void Prepare_Jump(WaypointCommand wpComm)
	{
		// Don't jump to the last waypoint
		if (m_iLastWaypointPassed < m_Spawner.GetWaypoints().Count - 1)
		{
			m_eMovementState = EMovementState.Jumping;
			m_fCurrentSpeed = 0f;
			m_vJumpSrc = m_cachedTrans.position;

			// Destination is the next waypoint
			SpawnerPathSample sNextWaypointSample = m_Spawner.SampleAtWayPoint(m_iLastWaypointPassed+1);
			sNextWaypointSample.vDir.y = 0;
			sNextWaypointSample.vDir.Normalize();

			m_vJumpDst = sNextWaypointSample.vPos;
			// Offsets sideways along the flat perpendicular of the path direction. For example,
			// with direction (1,0,0), a spawn offset x of 0.5 and a half width of 2, x changes by
			// 0 and z by −1.
			m_vJumpDst.x += m_vSpawnOfs.x * sNextWaypointSample.vDir.z * sNextWaypointSample.fHalfWidth;
			m_vJumpDst.z += m_vSpawnOfs.x * -sNextWaypointSample.vDir.x * sNextWaypointSample.fHalfWidth;

			m_fJumpTimer = 1f;

			{
				// We hit our target durtation by calculating the speed
				m_fJumpSpeedScale = 0.75f;
				m_Animation.Play(m_iJumpAnimIdx);
				m_Animation.Speed = m_fJumpSpeedScale * m_Animation.m_CurrentClip.GetDuration() / m_fJumpTimer;
			}
		}
	}

	private void Update_Jumping()
	{
		// The arc height is 35% of the vertical gap, so a 4-unit drop arcs 1.4 units and a level
		// jump has no arc.
		float fMaxHeight = Mathf.Abs(m_vJumpSrc.y - m_vJumpDst.y) * 0.35f;
	
		float fTimeStep = Time.deltaTime * m_fJumpSpeedScale;
		
		m_fJumpTimer -= fTimeStep;

		float t = 1.0f - m_fJumpTimer;
		t = Mathf.Clamp((t - c_fJumpAnimStartT) / (c_fJumpAnimEndT - c_fJumpAnimStartT), 0.0f, 1.0f);

		Vector3 vPos = Vector3.Lerp(m_vJumpSrc, m_vJumpDst, t);
		vPos.y += Mathf.Sin(Mathf.PI * t) * fMaxHeight;
		m_cachedTrans.position = vPos;
		
		// Rotate towards the jump destination
		Vector3 vForward = m_cachedTrans.forward;
		Vector3 vTarget = m_vJumpDst - m_vJumpSrc;
		vTarget.y = 0;
		float XZRotation = PTMath.XZAngleBetweenVectors(vForward, vTarget.normalized);
		float YawSteeringAlpha = Mathf.Clamp(-XZRotation / 45, -1, 1);
		float YawChangeSteeringAlpha = YawSteeringAlpha * Mathf.Abs(YawSteeringAlpha);
		float YawRate = 300f * YawChangeSteeringAlpha * fTimeStep;
		m_cachedTrans.Rotate(new Vector3(0, YawRate, 0));
		
		if (m_fJumpTimer <= 0f)
		{
			if (JumpAudioID != null)
			{
				PTAudio.GetInstance().Play(JumpAudioID, m_cachedTrans.position);
			}
			// Speed was set to 0 at takeoff, so walking eases back in after landing.
			m_eMovementState = EMovementState.WaypointFollowing;
		}
	}

	/// <summary>
	/// Unregisters the unit and leaves a blood splat. If an explosion prefab is set, one time in
	/// three the unit is replaced by an explosion and returned to the pool. Otherwise it dies as a
	/// ragdoll with an impulse away from the attacker, plays a random death clip and enters Dying.
	/// </summary>
	public override void OnKilled(AttackInfo atk)
	{
		base.OnKilled(atk);

		Vector3 vp = m_cachedTrans.position;
		vp.y += 0.5f;
		DecalManager.SpawnDecal("GroundBlood_Splat", vp, Vector3.up, 2.5f);

		SmallHumanoidManager.RemoveHumanoid(this);


		bool bCanExplode = ExplosionPrefab != null;
		bool bIsExploding = bCanExplode && Random.Range(0f, 1f) < 0.33f;
		
		if (bIsExploding)
		{
			GameObject goExplosion = PTPoolManager.AllocFromPool(ExplosionPrefab, PTPoolManager.EObjectType.FX) as GameObject;
			goExplosion.transform.position = m_cachedTrans.position + new Vector3(0f, 0f, 0f);
			
			PTPoolManager.ReturnToPool(base.gameObject);
		}
		else
		{
			Prepare_Death(true);
			m_cachedTrans.Rotate(Vector3.up * Random.Range(-45f, 45f));
			Vector3 vForce = Vector3.zero;
			
			if (atk.DirectHit)
			{
				vForce = m_cachedTrans.position - atk.SourcePos;
			}
			else
			{
				vForce = m_cachedTrans.position - atk.HitPos;
			}
			vForce.Normalize();
			float turnrate = c_fTurnRate;
			turnrate = Random.Range(75, 175);
			// The normalized flat push gets a fixed upward component, and then the whole vector is
			// scaled by an integer from 75 to 174. For example, (1,0,0) with 100 gives
			// (100,100,0).
			vForce.y = 1f;
			vForce *= turnrate;
			m_cachedRB.AddForce(vForce, ForceMode.Impulse);
			m_eBehaviourState = EBehaviourState.Dying;
			m_fDeathTimer = 0f;
			m_fDeathBloodTimer = 0.2f;
			m_Animation.Speed = 0.75f;
			// The integer range excludes its upper bound, so only the counted death clips can be
			// picked.
			int DeathAnim = m_aDeathAnimIdxs[Random.Range(0,m_iNumDeathAnims)];
			m_Animation.Play(DeathAnim);

		}
	}


	/// <summary>
	/// True switches to a physics corpse: corpse layer, no hitbox, gravity on and velocity zeroed.
	/// False restores the kinematic, hitbox-enabled setup on the recorded layer. Both set the
	/// behaviour state to Dying and the movement state to None.
	/// </summary>
	private void Prepare_Death(bool bEnable)
	{
		m_eBehaviourState = EBehaviourState.Dying;
		m_eMovementState = EMovementState.None;

		if (bEnable)
		{
			gameObject.layer = LayerHelper.GetCorpseLayer();
			m_NavMeshAgent.enabled = false;
			AttackCollider.enabled = false;
			RigidBodyCollider.enabled = true;
			m_cachedRB.isKinematic = false;
			m_cachedRB.velocity = Vector3.zero;
			m_cachedRB.useGravity = true;
			m_cachedRB.drag = 0.0f;
		}
		else
		{
			gameObject.layer = m_iOriginalLayer;
			m_cachedRB.isKinematic = true;
			m_cachedRB.useGravity = false;
			RigidBodyCollider.enabled = false;
			AttackCollider.enabled = true;
		}


	}

	/// <summary>
	/// Has an effect only while preparing to attack or attacking. It clears the remaining bursts
	/// and returns the unit to Idle.
	/// </summary>
	public void StopAttacking(object target, string data = "")
	{
		if (m_eBehaviourState == EBehaviourState.PrepareAttack || m_eBehaviourState == EBehaviourState.Attacking)
		{
			m_Animation.Speed = 1;

			if (m_eMovementState == EMovementState.Holding) // remain in Holding state when interrupted
				{
					m_Animation.Play(m_iWalkToAttackAnimIdx, true);

				}

			m_fAmountOfBurstsToFire = 0;
			m_eBehaviourState = EBehaviourState.Idle;
		}

	}

	public void SetTimeBeforeMovingFromSpawn(float fTime)
	{
		m_fTimeBeforeMovingFromSpawn = fTime;
	}

	/// <summary>
	/// Parks the unit at a vehicle spawn slot with the jump clip paused, and draws a random delay
	/// before it moves. The countdown starts only after SetAllowedToStartMovingFromSpawn(true) is
	/// called.
	/// </summary>
	public void SetUnitToWaitAtSpawn(CustomSpawnLocationData cCustomSpawnLocData, int iCustomSpawnLocIndex, float fSpawnPosZOffset)
	{
		m_eMovementState = EMovementState.StandingStillAtSpawn;
		SetAllowedToStartMovingFromSpawn(false);
		m_Animation.Play(m_iJumpAnimIdx);
		m_Animation.Pause(true);
		m_cCustomSpawnLocData = cCustomSpawnLocData;
		SetTimeBeforeMovingFromSpawn(Random.Range(cCustomSpawnLocData.GetMinMoveDelay(), cCustomSpawnLocData.GetMaxMoveDelay()));
		m_iCustomSpawnLocIndex = iCustomSpawnLocIndex;	
		m_fSpawnPosZoffset = fSpawnPosZOffset;
	}

	public void SetAllowedToStartMovingFromSpawn(bool bVal)
	{
		m_bCanStartMovingFromSpawn = bVal;
	}
	
	public bool GetAllowedToStartMovingFromSpawn()
	{
		return m_bCanStartMovingFromSpawn;
	}

	protected override void ApplyArmorBuff(AttackInfo attInfo)
	{ 
		// For units in a vehicle, only AOE damage is reduced. Otherwise all damage is reduced. For
		// example, a factor of 2 turns 40 damage into 20.
		if (IsCurrentlyInVehicle)
		{
			// only occupants in vehicles is Type_GroundTroops; this is an if-statement in case that should change
			if (attInfo.DamageType == AttackDamageType.AOE)
			{
				//only apply armor buff to AOE (not also Ballistic) damage
				attInfo.Damage /= m_fActiveArmorBuffFactor;
			}
		}
		else
		{
			attInfo.Damage /= m_fActiveArmorBuffFactor;
		}
	}

	protected override void HandleQuestEvent()
	{
		GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Kill, QuestTypeKill.EType.SmallHumanoid);
	}

	public override void OnAttacked(AttackInfo atk)
	{
		base.OnAttacked(atk);

		{
			// An idle unit in a hold retaliates against the unit that attacked it, using the
			// primary weapon and unlimited bursts.
			if ((m_eMovementState == EMovementState.Holding) && (m_eBehaviourState == EBehaviourState.Idle))
			{
				m_eBehaviourState = EBehaviourState.PrepareAttack;
				TargetID = atk.SourceUnitID;
				m_CurrentWeapon = PrimaryWeapon;
				m_fAmountOfBurstsToFire = -1f;
			}
		}

	}
}
