/*
 * Moves a path-following unit along its spawner's path each frame. It also steers and tilts the
 * body, spins and turns the wheels, and drives a looping engine sound. Update runs four steps in a
 * fixed order: advance the path tracker and pick a normalized move direction, move and orient the
 * transform (directly or through the animator), ease the current speed multiplier toward the
 * target, then set the engine pitch and volume from that speed. Waypoint commands arriving through
 * ProcessCommand, and the coroutines they start, change the target speed and the forward/reverse
 * mode that the per-frame steps read. SetSpawner and SetPathTracker must be called before the
 * first Update, because the frame steps read both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BehaviourHandlerWaypointMovement : BehaviourHandlerBase
{
	public bool MecanimDrivenMovement;

	public float ChasisMovementAmount;

	public Transform Chasis;

	/// <summary>
	/// Smoothed gap between the target and current speed multipliers. It is used only to pitch the
	/// chassis while the unit accelerates or brakes.
	/// </summary>
	private float m_currentDiffSpeedMultiplier;

	[HideInInspector]
	public bool EnableMovement = true;

	/// <summary>
	/// Path distance ahead of the tracker that is sampled to aim movement and orientation.
	/// </summary>
	public float m_fDistanceLookingForwardForOrientation = 4f;

	public EAlignToTerrain m_alignToTerrain;

	/// <summary>
	/// Half width of the footprint used to place the terrain probe rays.
	/// </summary>
	public float m_alignToTerrainHW = 3f;

	/// <summary>
	/// Half length of the footprint used to place the terrain probe rays.
	/// </summary>
	public float m_alignToTerrainHL = 4.5f;

	public Transform[] NotOrientatedWheels;

	public Transform[] OrientatedWheelsYTransforms;

	public Transform[] OrientatedWheelsXTransforms;

	public float BaseSpeed = 1f;

	[Range(0f, 5f)]
	public float AccelerationFactor = 0.3f;

	private const float c_fAcceleration = 2f;

	/// <summary>
	/// Largest chassis pitch, in degrees, in either direction.
	/// </summary>
	public float ChasisRotLimit = 5f;

	public float MaxRotationSpeed = 1f;

	protected SpawnerPathTracker m_PathTracker;

	protected Spawner m_Spawner;

	/// <summary>
	/// Value that m_CurrentSpeedMultiplier is eased toward: 0 means stop and 1 is normal speed.
	/// </summary>
	protected float m_TargetSpeedMultiplier = 1f;

	protected BehaviourHandlerWaypointMovement.EBHMovementType m_CurrentMovementType = BehaviourHandlerWaypointMovement.EBHMovementType.Forward;

	protected float m_CurrentSpeedMultiplier = 1f;

	protected AttackableWaypointNPC AttackableWaypNPC;

	[HideInInspector]
	public BehaviourHandlerWaypointMovement.EFaceDir FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.Forward;

	public bool SteerOnXEnabled;

	public bool StopAttackingWhenStartMoving;

	/// <summary>
	/// Highest waypoint index whose key events were handed to the NPC. At -1 the first command
	/// prepares whatever waypoint the tracker has passed.
	/// </summary>
	private int LastWaypointProcessed = -1;

	protected float m_chassisRot;

	/// <summary>
	/// Last frame's steered-wheel angles. Each frame blends from these toward the new aim, so wheel
	/// steering is smoothed.
	/// </summary>
	private Vector3 m_lastFrameOrientatedWheelEuler = Vector3.forward;

	/// <summary>
	/// Ground pose found by UpdateAlignToTerrain. It is used only while m_groundPosValid is set
	/// that frame.
	/// </summary>
	protected Vector3 m_groundPos = Vector3.zero;

	protected Quaternion m_groundRot = Quaternion.identity;

	protected bool m_groundPosValid;

	public string m_StopAudioID = string.Empty;

	public string m_LoopingVehicleSound = string.Empty;

	public float m_VehicleSoundPitch = 1f;

	private AudioSource m_AudioSrcLooping;

	/// <summary>
	/// Volume the engine loop started with. The source is then muted, and Update_EngineLoop fades
	/// back up to this value.
	/// </summary>
	protected float m_PresetAudioVolume = 1f;

	/// <summary>
	/// When set, the Forward facing mode flattens the move direction to horizontal before looking
	/// along it.
	/// </summary>
	private bool m_ignoreYInOrientationTowardMoveDir;

	public Vector3 TargetMoveDir
	{
		get;
		set;
	}

	public Vector3 TargetFaceDir
	{
		get;
		set;
	}

	public float CurrentSpeedMultiplier
	{
		get
		{
			return this.m_CurrentSpeedMultiplier;
		}
		set
		{
			// Negative values are stored as 0, so setting -0.5 gives 0. Code inside the class
			// writes the field directly and bypasses this clamp.
			this.m_CurrentSpeedMultiplier = Mathf.Max(value, 0f);
		}
	}

	/// <summary>
	/// Resets to forward motion at full speed with the forward facing mode. It starts the engine
	/// loop muted and gives every spinning wheel a random start roll between -180 and 180 degrees.
	/// </summary>
	public override void Init()
	{
		base.Init();
		this.TargetMoveDir = base.transform.forward;
		this.TargetFaceDir = this.TargetMoveDir;
		this.m_CurrentMovementType = BehaviourHandlerWaypointMovement.EBHMovementType.Forward;
		this.AttackableWaypNPC = base.GetComponent<AttackableWaypointNPC>();
		this.EnableMovement = true;
		this.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.Forward;
		this.LastWaypointProcessed = -1;
		this.m_TargetSpeedMultiplier = 1f;
		this.m_CurrentSpeedMultiplier = 1f;
		this.m_chassisRot = 0f;
		if (!string.IsNullOrEmpty(this.m_LoopingVehicleSound))
		{
			this.m_AudioSrcLooping = PTAudio.GetInstance().Play(this.m_LoopingVehicleSound, Vector3.zero, 1f, true, base.transform, false);
		}
		// The engine setup runs only when a looping source exists, so units without a loop sound
		// skip it.
		if (this.m_AudioSrcLooping != null)
		{
			this.m_PresetAudioVolume = this.m_AudioSrcLooping.volume;
			this.m_AudioSrcLooping.pitch = this.m_VehicleSoundPitch;
			this.m_AudioSrcLooping.volume = 0f;
		}
		Transform[] notOrientatedWheels = this.NotOrientatedWheels;
		for (int i = 0; i < notOrientatedWheels.Length; i++)
		{
			Transform wheel = notOrientatedWheels[i];
			wheel.Rotate(new Vector3(UnityEngine.Random.Range(-180f, 180f), 0f, 0f));
		}
		notOrientatedWheels = this.OrientatedWheelsXTransforms;
		for (int i = 0; i < notOrientatedWheels.Length; i++)
		{
			Transform wheel = notOrientatedWheels[i];
			wheel.Rotate(new Vector3(UnityEngine.Random.Range(-180f, 180f), 0f, 0f));
		}
	}

	public override void UnInit()
	{
		base.UnInit();
	}

	/// <summary>
	/// A dead unit's loop is cut at once; otherwise it fades out.
	/// </summary>
	public void UnInitAudio(bool dead)
	{
		if (this.m_AudioSrcLooping != null)
		{
			if (dead)
			{
				PTAudio.GetInstance().StopLoopingSound(this.m_AudioSrcLooping);
			}
			else
			{
				PTAudio.GetInstance().FadeOutLoopingSound(this.m_AudioSrcLooping);
			}
		}
	}

	/// <summary>
	/// The direction is computed first so Update_Movement uses this frame's path state. Speed
	/// blending runs after movement, so movement uses the previous frame's multiplier.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		this.Update_TargetMoveDirection();
		this.Update_Movement();
		this.Update_BlendToTargetSpeed();
		this.Update_EngineLoop();
	}

	protected virtual void Update_Movement()
	{
		float deltaTime = Time.deltaTime;
		if (!this.SteerOnXEnabled)
		{
			if (this.Chasis != null && this.ChasisMovementAmount > 0f)
			{
				// Blends 30% per frame, independent of frame time. Example: target 1, current 0.5,
				// ChasisMovementAmount 20 gives a tilt of -10, clamped to -5 by a ChasisRotLimit
				// of 5.
				this.m_currentDiffSpeedMultiplier = Mathf.Lerp(this.m_currentDiffSpeedMultiplier, this.m_TargetSpeedMultiplier - this.m_CurrentSpeedMultiplier, 0.3f);
				float chassisTilt = Mathf.Clamp(-this.m_currentDiffSpeedMultiplier * this.ChasisMovementAmount, -this.ChasisRotLimit, this.ChasisRotLimit);
				this.m_chassisRot = Mathf.Lerp(this.m_chassisRot, chassisTilt, deltaTime * 6f);
				this.Chasis.transform.rotation = base.transform.rotation * Quaternion.Euler(this.m_chassisRot, 0f, 0f);
			}
		}
		else
		{
			this.SteerOnXAlongSpline();
		}
		// In animator mode only the signed walk speed is sent and the transform is not moved here.
		// Otherwise the unit moves along TargetMoveDir at BaseSpeed times the multiplier, in units
		// per second.
		if (this.MecanimDrivenMovement)
		{
			this.m_Animator.SetFloat("WalkSpeed", this.BaseSpeed * this.m_CurrentSpeedMultiplier * this.GetCurrentDirectionMultiplier());
		}
		else
		{
			Vector3 normalized = this.TargetMoveDir.normalized;
			base.transform.position += normalized * (deltaTime * (this.BaseSpeed * this.m_CurrentSpeedMultiplier));
		}
		// Terrain alignment wins when it finds ground: rotation and position are pulled toward the
		// ground pose, and the facing branches are skipped. The ground pose already contains the
		// facing choice.
		if (!this.SteerOnXEnabled)
		{
			this.UpdateAlignToTerrain();
			if (this.m_groundPosValid)
			{
				base.transform.rotation = Quaternion.Slerp(base.transform.rotation, this.m_groundRot, UnityEngine.Time.deltaTime * this.MaxRotationSpeed);
				base.transform.position = Vector3.Lerp(base.transform.position, this.m_groundPos, UnityEngine.Time.deltaTime * this.MaxRotationSpeed);
			}
			else if (this.FaceTargetState == BehaviourHandlerWaypointMovement.EFaceDir.TowardsTarget)
			{
				base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.LookRotation(this.TargetFaceDir.normalized, Vector3.up), UnityEngine.Time.deltaTime * this.MaxRotationSpeed);
			}
			else if (this.FaceTargetState == BehaviourHandlerWaypointMovement.EFaceDir.Forward)
			{
				Vector3 faceDir = Vector3.one;
				if (this.m_ignoreYInOrientationTowardMoveDir)
				{
					faceDir = this.TargetMoveDir;
					faceDir.y = 0f;
					faceDir.Normalize();
				}
				else
				{
					faceDir = this.TargetMoveDir.normalized;
				}
				base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.LookRotation(faceDir, Vector3.up), UnityEngine.Time.deltaTime * this.MaxRotationSpeed);
			}
		}
		// Wheels roll 45 degrees per second per unit of speed, and the roll is negated in reverse.
		// For example, BaseSpeed 2 at multiplier 1 gives 90 degrees per second.
		Transform[] notOrientatedWheels = this.NotOrientatedWheels;
		for (int i = 0; i < notOrientatedWheels.Length; i++)
		{
			Transform wheel = notOrientatedWheels[i];
			float wheelTurn = UnityEngine.Time.deltaTime * 45f;
			wheel.Rotate(new Vector3(wheelTurn * this.BaseSpeed * this.m_CurrentSpeedMultiplier * this.GetCurrentDirectionMultiplier(), 0f, 0f));
		}
		notOrientatedWheels = this.OrientatedWheelsXTransforms;
		for (int i = 0; i < notOrientatedWheels.Length; i++)
		{
			Transform wheel = notOrientatedWheels[i];
			float wheelTurn = UnityEngine.Time.deltaTime * 45f;
			wheel.Rotate(new Vector3(wheelTurn * this.BaseSpeed * this.m_CurrentSpeedMultiplier * this.GetCurrentDirectionMultiplier(), 0f, 0f));
		}
		// Steered wheels aim at the path point 4 units ahead, flipped in reverse. Their yaw is
		// blended 20% per frame toward that aim and kept within 45 degrees of the body's yaw.
		// Every wheel after the first copies the first wheel's rotation.
		if (this.OrientatedWheelsYTransforms.Length > 0)
		{
			float distance = this.m_PathTracker.GetDistance();
			SpawnerPathSample spawnerPathSample = this.m_Spawner.SampleAtDistance(distance + 4f, this.AttackableWaypNPC.GetSpawnOfset());
			Vector3 forward = (spawnerPathSample.vPos - base.transform.position) * this.GetCurrentDirectionMultiplier();
			Quaternion wheelRotation = Quaternion.LookRotation(forward);
			Vector3 eulerAngles = Vector3.Lerp(this.m_lastFrameOrientatedWheelEuler, wheelRotation.eulerAngles, 0.2f);
			// Example: body yaw 90 and blended yaw 30 differ by 60, so the yaw is set to 45.
			if (base.transform.rotation.eulerAngles.y - eulerAngles.y > 45f)
			{
				eulerAngles.y = base.transform.rotation.eulerAngles.y - 45f;
			}
			if (base.transform.rotation.eulerAngles.y - eulerAngles.y < -45f)
			{
				eulerAngles.y = base.transform.rotation.eulerAngles.y - -45f;
			}
			wheelRotation.eulerAngles = eulerAngles;
			this.OrientatedWheelsYTransforms[0].rotation = wheelRotation;
			for (int j = 1; j < this.OrientatedWheelsYTransforms.Length; j++)
			{
				this.OrientatedWheelsYTransforms[j].rotation = this.OrientatedWheelsYTransforms[0].rotation;
			}
			this.m_lastFrameOrientatedWheelEuler = eulerAngles;
		}
	}

	protected virtual void Update_TargetMoveDirection()
	{
		// The tracker is advanced with the current position first, so the distance and waypoint
		// index read below are up to date.
		this.m_PathTracker.Update(base.transform.position);
		if (this.m_PathTracker.EndReached())
		{
			this.TargetMoveDir = this.CalculateTargetMoveDirOverShooting();
		}
		else
		{
			this.TargetMoveDir = this.CalculateTargetMoveDir();
		}
	}

	/// <summary>
	/// Normally aims from the unit toward the path point one lookahead distance ahead. If the next
	/// waypoint (index clamped to the list) carries a Pause or a SetDirection of -1, it aims along
	/// the straight segment from the passed waypoint to that next waypoint instead. The unit then
	/// heads at the stop rather than toward path points beyond it.
	/// </summary>
	protected Vector3 CalculateTargetMoveDir()
	{
		float distance = this.m_PathTracker.GetDistance();
		SpawnerPathSample spawnerPathSample = this.m_Spawner.SampleAtDistance(distance + this.m_fDistanceLookingForwardForOrientation, this.AttackableWaypNPC.GetSpawnOfset());
		List<SpawnerWaypoint> waypoints = this.m_Spawner.GetWaypoints();
		int furthestWaypointPassed = this.m_PathTracker.GetFurthestWaypointPassed();
		Vector3 moveDir;
		if (this.ContainsCommand(waypoints[Mathf.Max(0, Mathf.Min(furthestWaypointPassed + 1, waypoints.Count - 1))].lWaypointCommand, EWPCommand.Pause) || this.ContainsCommand(waypoints[Mathf.Max(0, Mathf.Min(furthestWaypointPassed + 1, waypoints.Count - 1))].lWaypointCommand, EWPCommand.SetDirection, -1f))
		{
			SpawnerPathSample nextWaypointSample = this.m_Spawner.SampleAtDistance(waypoints[Mathf.Max(0, Mathf.Min(furthestWaypointPassed + 1, waypoints.Count - 1))].m_fDistance, this.AttackableWaypNPC.GetSpawnOfset());
			SpawnerPathSample passedWaypointSample = this.m_Spawner.SampleAtDistance(waypoints[Mathf.Max(0, Mathf.Min(furthestWaypointPassed, waypoints.Count - 1))].m_fDistance, this.AttackableWaypNPC.GetSpawnOfset());
			moveDir = nextWaypointSample.vPos - passedWaypointSample.vPos;
		}
		else
		{
			moveDir = spawnerPathSample.vPos - base.transform.position;
		}
		return moveDir.normalized;
	}

	/// <summary>
	/// Past the path end, this sets the target speed to 0 so the unit brakes, and keeps heading
	/// along the last segment from the previous waypoint to the furthest passed one. The index
	/// arithmetic needs at least one earlier waypoint, so the furthest passed index must be 1 or
	/// more.
	/// </summary>
	protected Vector3 CalculateTargetMoveDirOverShooting()
	{
		this.m_TargetSpeedMultiplier = 0f;
		List<SpawnerWaypoint> waypoints = this.m_Spawner.GetWaypoints();
		int furthestWaypointPassed = this.m_PathTracker.GetFurthestWaypointPassed();
		SpawnerPathSample passedWaypointSample = this.m_Spawner.SampleAtDistance(waypoints[furthestWaypointPassed].m_fDistance, this.AttackableWaypNPC.GetSpawnOfset());
		SpawnerPathSample previousWaypointSample = this.m_Spawner.SampleAtDistance(waypoints[furthestWaypointPassed - 1].m_fDistance, this.AttackableWaypNPC.GetSpawnOfset());
		Vector3 lastSegment = passedWaypointSample.vPos - previousWaypointSample.vPos;
		Vector3 normalized = (lastSegment * this.m_fDistanceLookingForwardForOrientation).normalized;
		return normalized;
	}

	/// <summary>
	/// Eases by a fraction of deltaTime times AccelerationFactor per frame. For example, factor 0.3
	/// at 50 fps moves 0.6% of the gap each frame.
	/// </summary>
	private void Update_BlendToTargetSpeed()
	{
		// While disabled or paused, speed decays toward 0 and snaps to 0 once below 0.1.
		if (!this.EnableMovement || this.IsPaused())
		{
			this.m_CurrentSpeedMultiplier = Mathf.Lerp(this.m_CurrentSpeedMultiplier, 0f, UnityEngine.Time.deltaTime * this.AccelerationFactor);
			if (Mathf.Abs(this.m_CurrentSpeedMultiplier) < 0.1f)
			{
				this.m_CurrentSpeedMultiplier = 0f;
			}
		}
		else
		{
			this.m_CurrentSpeedMultiplier = Mathf.Lerp(this.m_CurrentSpeedMultiplier, this.m_TargetSpeedMultiplier, UnityEngine.Time.deltaTime * this.AccelerationFactor);
			if (this.m_TargetSpeedMultiplier > 0f)
			{
				// Snaps to the target once within 0.1 of it. For example, current 0.95 with target
				// 1 becomes 1. Negative targets match neither snap branch and are only eased.
				if (this.m_CurrentSpeedMultiplier + 0.1f > this.m_TargetSpeedMultiplier)
				{
					this.m_CurrentSpeedMultiplier = this.m_TargetSpeedMultiplier;
				}
			}
			else if (this.m_TargetSpeedMultiplier == 0f && this.m_CurrentSpeedMultiplier < this.m_TargetSpeedMultiplier + 0.1f)
			{
				this.m_CurrentSpeedMultiplier = this.m_TargetSpeedMultiplier;
			}
		}
	}

	private void Update_EngineLoop()
	{
		if (this.m_AudioSrcLooping != null)
		{
			// Pitch rises by 0.3 per unit of speed, so a preset pitch of 1 at multiplier 1 plays
			// at 1.3. Volume moves a deltaTime fraction toward the preset each frame.
			this.m_AudioSrcLooping.pitch = this.m_VehicleSoundPitch + this.m_CurrentSpeedMultiplier * 0.3f;
			this.m_AudioSrcLooping.volume = Mathf.Lerp(this.m_AudioSrcLooping.volume, this.m_PresetAudioVolume, UnityEngine.Time.deltaTime);
		}
	}

	private bool ContainsCommand(List<WaypointCommand> wpCommlist, EWPCommand comm)
	{
		foreach (WaypointCommand current in wpCommlist)
		{
			if (current.eWaypointCommand == comm)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Matches both the command type and its exact parameter, which is used to find a reversing
	/// SetDirection of -1.
	/// </summary>
	private bool ContainsCommand(List<WaypointCommand> wpCommlist, EWPCommand comm, float arg)
	{
		foreach (WaypointCommand current in wpCommlist)
		{
			if (current.eWaypointCommand == comm && current.fCommandParam == arg)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Turns about world up only. The XZ angle to the target (flipped in reverse unless
	/// bIgnoreReverse) is divided by 45, clamped to plus or minus MaxRotationSpeed, and squared
	/// with its sign kept. The result is then scaled by 250 degrees per second. Example: an angle
	/// of 22.5 gives 0.5, then 0.25, then 62.5 degrees per second times fTimeStep.
	/// </summary>
	public void SteerTowards(Vector3 vDirToTarget, float fTimeStep, bool bIgnoreReverse = false)
	{
		Vector3 forward = base.transform.forward;
		float directionSign = (!bIgnoreReverse) ? this.GetCurrentDirectionMultiplier() : 1f;
		float angleToTarget = PTMath.XZAngleBetweenVectors(forward, vDirToTarget * directionSign);
		float turnFraction = Mathf.Clamp(-angleToTarget / 45f, -this.MaxRotationSpeed, this.MaxRotationSpeed);
		float easedTurn = turnFraction * Mathf.Abs(turnFraction);
		float yawStep = 250f * easedTurn * fTimeStep;
		base.transform.Rotate(Vector3.up, yawStep, Space.World);
	}

	/// <summary>
	/// Sets the local rotation straight to the path tangent at the lookahead point, using the
	/// spawner's up. In Update_Movement this replaces chassis tilt and terrain alignment.
	/// </summary>
	private void SteerOnXAlongSpline()
	{
		if (this.SteerOnXEnabled)
		{
			float distance = this.m_PathTracker.GetDistance();
			SpawnerPathSample spawnerPathSample = this.m_Spawner.SampleAtDistance(distance + this.m_fDistanceLookingForwardForOrientation, this.AttackableWaypNPC.GetSpawnOfset());
			base.transform.localRotation = Quaternion.LookRotation(spawnerPathSample.vDir, this.m_Spawner.transform.up);
		}
	}

	/// <summary>
	/// Returns +1 forward and -1 in reverse. It signs the animator speed, wheel spin, wheel aim and
	/// the Forward facing direction.
	/// </summary>
	protected int GetCurrentDirectionMultiplier()
	{
		return (this.m_CurrentMovementType != BehaviourHandlerWaypointMovement.EBHMovementType.Forward) ? -1 : 1;
	}

	public void SetSpawner(Spawner sp)
	{
		this.m_Spawner = sp;
	}

	public Spawner GetSpawner()
	{
		return this.m_Spawner;
	}

	public void SetPathTracker(SpawnerPathTracker PathTracker)
	{
		this.m_PathTracker = PathTracker;
	}

	public virtual void OnSpawned()
	{
	}

	/// <summary>
	/// Resuming from a pause always restores full target speed, whatever the target was before.
	/// </summary>
	protected override void OnComingOutOfPause()
	{
		this.m_TargetSpeedMultiplier = 1f;
	}

	public override void ProcessCommand(WaypointCommand waypComm)
	{
		base.ProcessCommand(waypComm);
		switch (waypComm.eWaypointCommand)
		{
		case EWPCommand.SetDirection:
			this.HandleWaypointCommand_SetDirection(waypComm);
			break;
		case EWPCommand.SetMovementSpeed:
			this.HandleWaypointCommand_SetMovementSpeed(waypComm);
			break;
		case EWPCommand.Pause:
			this.HandleWaypointCommand_Pause(waypComm);
			break;
		}
		// Only the furthest passed waypoint has its key events prepared. Waypoints passed in
		// between, between two commands, are not handed over one by one.
		if (this.LastWaypointProcessed < this.m_PathTracker.GetFurthestWaypointPassed())
		{
			SpawnerWaypoint wayPoint = this.m_Spawner.GetWayPoint(this.m_PathTracker.GetFurthestWaypointPassed());
			this.LastWaypointProcessed = this.m_PathTracker.GetFurthestWaypointPassed();
			this.AttackableWaypNPC.Prepare_KeyEvents(wayPoint.GetKeyEventResponder().GetListenerID(), wayPoint.GetKeyEventResponder().GetKeyEventSubs());
		}
	}

	/// <summary>
	/// A parameter of 1 means forward and -1 means reverse; any other value is ignored. Both
	/// switches go through the stop-and-resume coroutine.
	/// </summary>
	protected virtual void HandleWaypointCommand_SetDirection(WaypointCommand waypComm)
	{
		if (waypComm.fCommandParam == 1f)
		{
			base.StartCoroutine(this.SlowDownAndResumeSpeedForReverse(BehaviourHandlerWaypointMovement.EBHMovementType.Forward));
		}
		else if (waypComm.fCommandParam == -1f)
		{
			base.StartCoroutine(this.SlowDownAndResumeSpeedForReverse(BehaviourHandlerWaypointMovement.EBHMovementType.Reverse));
		}
	}

	/// <summary>
	/// Clears an indefinite pause. A positive speed can stand down all four weapons, and zero plays
	/// the stop sound. The parameter then becomes the target directly, bypassing
	/// SetTargetSpeedMultiplier, which would play the sound a second time.
	/// </summary>
	protected virtual void HandleWaypointCommand_SetMovementSpeed(WaypointCommand waypCom)
	{
		this.m_bIndefinitePause = false;
		if (waypCom.fCommandParam > 0f && this.StopAttackingWhenStartMoving)
		{
			WaypointCommand stopPrimary = new WaypointCommand(EWPCommand.PrimaryWeapon, 0f);
			WaypointCommand stopSecondary = new WaypointCommand(EWPCommand.SecondaryWeapon, 0f);
			WaypointCommand stopTertiary = new WaypointCommand(EWPCommand.TertiaryWeapon, 0f);
			WaypointCommand stopQuaternary = new WaypointCommand(EWPCommand.QuaternaryWeapon, 0f);
			this.m_Attackable.ProcessCommand(stopPrimary);
			this.m_Attackable.ProcessCommand(stopSecondary);
			this.m_Attackable.ProcessCommand(stopTertiary);
			this.m_Attackable.ProcessCommand(stopQuaternary);
		}
		if (waypCom.fCommandParam == 0f && !string.IsNullOrEmpty(this.m_StopAudioID))
		{
			PTAudio.GetInstance().Play(this.m_StopAudioID, base.transform.position, false);
		}
		this.m_TargetSpeedMultiplier = waypCom.fCommandParam;
	}

	protected virtual void HandleWaypointCommand_Pause(WaypointCommand waypCom)
	{
		this.m_TargetSpeedMultiplier = 0f;
		if (!string.IsNullOrEmpty(this.m_StopAudioID))
		{
			PTAudio.GetInstance().Play(this.m_StopAudioID, base.transform.position, false);
		}
	}

	/// <summary>
	/// Stops at once by zeroing both multipliers, with no braking. It waits 0.5 s before switching
	/// direction and another 0.5 s before resuming full speed, so the whole change takes 1 s.
	/// </summary>
	private IEnumerator SlowDownAndResumeSpeedForReverse(BehaviourHandlerWaypointMovement.EBHMovementType dir)
	{
		this.m_TargetSpeedMultiplier = 0f;
		this.m_CurrentSpeedMultiplier = 0f;
		yield return new WaitForSeconds(0.5f);
		this.m_CurrentMovementType = dir;
		yield return new WaitForSeconds(0.5f);
		this.SetTargetSpeedMultiplier(1f);
		yield break;
	}

	protected virtual Vector3 GetTargetMoveDir()
	{
		return this.TargetMoveDir;
	}

	public bool IsSpeedingUp()
	{
		// A zero target never counts as speeding up.
		return this.m_CurrentSpeedMultiplier < this.m_TargetSpeedMultiplier && this.m_TargetSpeedMultiplier != 0f;
	}

	public bool IsSlowingDown()
	{
		return this.m_CurrentSpeedMultiplier > this.m_TargetSpeedMultiplier;
	}

	public void SetTargetSpeedMultiplier(float fVal)
	{
		this.m_TargetSpeedMultiplier = fVal;
		if (fVal == 0f && !string.IsNullOrEmpty(this.m_StopAudioID))
		{
			PTAudio.GetInstance().Play(this.m_StopAudioID, base.transform.position, false);
		}
	}

	public void StartMovingAfterDelay(float fTime)
	{
		// Started by method name, so a StopCoroutine call with the same string can cancel it.
		base.StartCoroutine("StartMovingAfterDelayCo", fTime);
	}

	private IEnumerator StartMovingAfterDelayCo(float time)
	{
		yield return new WaitForSeconds(time);
		this.SetTargetSpeedMultiplier(1f);
		yield break;
	}

	/// <summary>
	/// Casts a ray down from approxHeight above the pivot, reaching 3 times approxHeight below it.
	/// For example, a height of 2 gives a ray of length 8. Without a hit, m_groundPosValid stays
	/// false for this frame.
	/// </summary>
	protected void UpdateAlignToTerrain()
	{
		this.m_groundPosValid = false;
		if (this.m_alignToTerrain != EAlignToTerrain.None)
		{
			float approxHeight = this.m_Attackable.ApproxHeight;
			float maxDistance = approxHeight * 3f;
			Vector3 position = base.transform.position;
			RaycastHit hit;
			if (Physics.Raycast(position + Vector3.up * approxHeight, -Vector3.up, out hit, approxHeight + maxDistance, LayerHelper.TerrainAlignmentLayerMask()))
			{
				Vector3 point = hit.point;
				Vector3 normal = hit.normal;
				// Both four-point modes cast three probes: front right, front left and rear
				// centre. A plane is fitted only when all three hit.
				if (this.m_alignToTerrain == EAlignToTerrain.FourPointTank || this.m_alignToTerrain == EAlignToTerrain.FourPointWheeled)
				{
					Vector3[] groundPoints = new Vector3[3];
					int groundHits = 0;
					for (int i = 0; i < 3; i++)
					{
						Vector3 probePosition = position;
						if (i == 0)
						{
							probePosition = probePosition + base.transform.forward * this.m_alignToTerrainHL + base.transform.right * this.m_alignToTerrainHW;
						}
						if (i == 1)
						{
							probePosition = probePosition + base.transform.forward * this.m_alignToTerrainHL - base.transform.right * this.m_alignToTerrainHW;
						}
						if (i == 2)
						{
							probePosition -= base.transform.forward * this.m_alignToTerrainHL;
						}
						if (Physics.Raycast(probePosition + Vector3.up * approxHeight, -Vector3.up, out hit, approxHeight + maxDistance, LayerHelper.TerrainAlignmentLayerMask()))
						{
							groundHits++;
							groundPoints[i] = hit.point;
						}
					}
					if (groundHits == 3)
					{
						// With this point order the normal points up on level ground: rear to
						// front-left crossed with rear to front-right gives +Y.
						Plane plane = new Plane(groundPoints[2], groundPoints[1], groundPoints[0]);
						float distance = 0f;
						Vector3 rayStart = position + Vector3.up * approxHeight;
						if (plane.Raycast(new Ray(rayStart, -Vector3.up), out distance))
						{
							Vector3 planePoint = rayStart - Vector3.up * distance;
							Debug.DrawLine(planePoint, planePoint + plane.normal * 6f, Color.magenta);
							// The tank mode keeps the centre hit when the plane passes below it.
							// The wheeled mode always takes the plane.
							if (planePoint.y >= point.y || this.m_alignToTerrain != EAlignToTerrain.FourPointTank)
							{
								point = planePoint;
								normal = plane.normal;
							}
						}
					}
				}
				// The UnChanged facing mode keeps the current forward.
				Vector3 facing = base.transform.forward;
				if (this.FaceTargetState == BehaviourHandlerWaypointMovement.EFaceDir.TowardsTarget)
				{
					facing = this.TargetFaceDir.normalized;
				}
				else if (this.FaceTargetState == BehaviourHandlerWaypointMovement.EFaceDir.Forward)
				{
					facing = this.TargetMoveDir.normalized * this.GetCurrentDirectionMultiplier();
				}
				// The two cross products project the facing onto the ground plane. Example: with
				// normal up and facing (0, 0.5, 1), side is (-1, 0, 0) and the ground forward is
				// (0, 0, 1).
				Vector3 side = Vector3.Cross(facing, normal);
				side.Normalize();
				Vector3 groundForward = Vector3.Cross(normal, side);
				groundForward.Normalize();
				Quaternion groundRotation = Quaternion.LookRotation(groundForward, normal);
				this.m_groundPos = point;
				this.m_groundRot = groundRotation;
				this.m_groundPosValid = true;
			}
		}
	}

	public void SetIgnoreYInDirectionOrentation(bool val)
	{
		this.m_ignoreYInOrientationTowardMoveDir = val;
	}

	public enum EBHMovementType
	{
		Forward,
		Reverse
	}

	/// <summary>
	/// With UnChanged, Update_Movement applies no facing rotation unless terrain alignment found
	/// ground.
	/// </summary>
	public enum EFaceDir
	{
		UnChanged,
		Forward,
		TowardsTarget
	}
}
