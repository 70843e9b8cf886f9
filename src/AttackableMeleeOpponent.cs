/*
 * A melee opponent that follows the spawner's path when it has at least two waypoints, steering
 * toward a point 8 units further along. With no path, or once the path ends, it heads for a point
 * TargetDistanceFromPlayer ahead of the player. Its walk animation stops inside that distance of
 * the player. When HP reaches zero in any state it triggers the "Dead" animation and enters Dying;
 * Idle, Melee and Dying do no per-frame work.
 */
using UnityEngine;

public class AttackableMeleeOpponent : AttackableObject {
	private enum EState {
		Idle,
		WaypointFollowing,
		Melee,
		Dying,
	};

	/// <summary>
	/// Distance along the path beyond the tracked position that serves as the steering target.
	/// </summary>
	private const float c_fSteeringTargetDistFowards = 8.0f;

	private Animator		m_Animator;
	/// <summary>
	/// Both the target offset in front of the player and the stop-walking radius.
	/// </summary>
	public float			TargetDistanceFromPlayer = 10.0f;

	private SpawnerPathTracker	m_PathTracker;
	private EState				m_eState;

	private const float c_fTurnRate = 100.0f;

	protected override void Init() {
		base.Init();
		m_Animator = GetComponent<Animator>();
		m_PathTracker = null;
	}

	// Called after Init at time of spawn
	public override void OnSpawn(Spawner sp) {
		
		base.OnSpawn(sp);
		// With fewer than two waypoints m_PathTracker stays null, so the player-relative target is
		// used.
		if (sp.GetWaypoints().Count > 1) {
			m_PathTracker = new SpawnerPathTracker();
			m_PathTracker.Init(m_Spawner);
		}
		m_eState = EState.WaypointFollowing;
	}

	public override void OnReturnToPool() {
		base.OnReturnToPool();
	}

	void Update() {
		float fTimeStep = Time.deltaTime;

		switch(m_eState) {
		case EState.Idle:
		{
			Update_Idle();
			break;
		}
		case EState.WaypointFollowing:
		{
			Update_WaypointFollowing(fTimeStep);
			break;
		}
		case EState.Melee:
		{
			Update_Melee(fTimeStep);
			break;
		}
		case EState.Dying:
		{
			Update_Dying();
			break;
		}
		}

		// Checked after the state update; the animator speed is set back to 1 before the death
		// trigger.
		if (m_eState != EState.Dying && m_fCurrentHP <= 0f) {
			m_Animator.speed = 1f;
			m_Animator.SetTrigger("Dead");
			m_eState = EState.Dying;
		}

	}

	private static Vector3 c_vDebugLineOfs = new Vector3(0f, 0.1f, 0f);


	void Update_Idle() {

	}

	void Update_WaypointFollowing(float fTimeStep) {
		Player player = Game.GetInstance().GetPlayer();
		Transform playerT = player.GetTransform();

		Vector3 vTargetPos;
		if (m_PathTracker == null || m_PathTracker.EndReached()) {
			vTargetPos = playerT.position + playerT.forward * TargetDistanceFromPlayer;
		}
		else {
			m_PathTracker.Update(transform.position);

			float fDistOnPath = m_PathTracker.GetDistance();

			// Sampling with the spawn offset keeps each opponent on its own lateral line of the
			// path.
			SpawnerPathSample oSample = m_Spawner.SampleAtDistance(fDistOnPath + c_fSteeringTargetDistFowards, m_vSpawnOfs);

	

			vTargetPos = oSample.vPos;
		}

		Debug.DrawLine(transform.position + c_vDebugLineOfs, vTargetPos + c_vDebugLineOfs, Color.cyan);

		SteerTowardsTarget(vTargetPos, fTimeStep);

		m_Animator.SetFloat("WalkSpeed", 1f);
		// Squared distances avoid a square root; a radius of 10 compares against 100.
		if ((playerT.position - transform.position).sqrMagnitude < TargetDistanceFromPlayer * TargetDistanceFromPlayer) {
			m_Animator.SetFloat("WalkSpeed", 0f);
		}
	}

	private void SteerTowardsTarget(Vector3 vTargetPos, float fTimeStep) {
		Vector3 vFwd = transform.forward;
		Vector3 vDif = (vTargetPos - transform.position).normalized;
		float fRot = PTMath.XZAngleBetweenVectors(vFwd, vDif);

		// 45° or more of error turns at the full 100° per second, and 22.5° at 25°.
		float fSteer = Mathf.Clamp(-fRot / 45f, -1f, 1f);
		//	ease-in-out steering curve
		fSteer = fSteer * Mathf.Abs(fSteer);	//x * |x|
		float fDeltaRot = c_fTurnRate * fSteer * fTimeStep;
		transform.Rotate(new Vector3(0.0f, fDeltaRot, 0.0f));
	}

	void Update_Melee(float fTimeStep) {
		
	}

	void Update_Dying() {

	}

	public void PlaySoundEvent(string clipName) {
		PTAudio.GetInstance().Play(clipName, transform.position, false);
	}
	};
