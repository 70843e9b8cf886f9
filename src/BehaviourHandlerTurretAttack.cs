/*
 * Aims a two-axis turret at a selected target and fires, using a four-state machine stepped from
 * Update_Attacking. Idle waits for a ready, enabled weapon and a burst to spend. Tracking eases
 * yaw and pitch from their start angles toward the target and decides when to fire, Firing holds
 * aim until the weapon stops, and Recentering eases back to the rest pose. CalculateDesiredAngles
 * turns the target point into limited angles and a rate scale, and the result is written to
 * YRotNode (yaw) and XRotNode (pitch) at the end of every update. With StopWhenAttack, a waypoint
 * command halts movement and OnFinishShooting restores it.
 */
using UnityEngine;

public class BehaviourHandlerTurretAttack : BehaviourHandlerAttack
{
	private enum EState
	{
		Idle,
		Tracking,
		Firing,
		Recentering
	};

	public GameObject YRotNode;
	public GameObject XRotNode;
	public float XRotMin = 20.0f;
	public float XRotMax = 20.0f;
	public float YRotMin = -180.0f;
	public float YRotMax = 180.0f;

	public float TrackingRate;
	public bool StopWhenAttack;

	private EState  m_eState;
	/// <summary>
	/// Set on the first Init, so rest angles are read from the nodes only once; later Inits push
	/// the nodes back to those angles.
	/// </summary>
	private bool m_bInitialised;
	private bool m_bEnabled;
	/// <summary>
	/// True when the yaw range covers a full turn, as the default -180 to 180 does, letting yaw
	/// wrap instead of being clamped.
	/// </summary>
	private bool m_bUnconstrainedY;

	private float m_fCurrentXRot;
	private float m_fCurrentYRot;
	private float m_fSourceXRot;
	private float m_fSourceYRot;
	private float m_fTargetXRot;
	private float m_fTargetYRot;
	private float m_fInitialXRot;
	private float m_fInitialYRot;

	/// <summary>
	/// Runs from 1 down to 0 over one move. Its eased inverse is how far the current angles have
	/// moved from source to target.
	/// </summary>
	private float m_fTrackingTimer;
	/// <summary>
	/// Pace of the current move, 90 / (largest angle change + 45).
	/// </summary>
	private float m_TrackingRateScale;

	private Vector3 m_vTarget;
	private Vector3 m_vTargetDir;
    private bool m_bHasFired;

	private BehaviourHandlerWaypointMovement m_movementBH;

	public override void Init()
	{
		base.Init();

		m_TargetObjRef = null;
        m_vAttackPosOnTarget = Vector3.zero;

		if(!m_bInitialised)
		{
			m_fInitialXRot = XRotNode.transform.localRotation.eulerAngles.x;
			m_fInitialYRot = YRotNode.transform.localRotation.eulerAngles.y;
			// Euler angles read back as 0 to 360. Values above 180 become negative, so 350 becomes
			// -10, matching the signed limits and the lerps.
			if(m_fInitialXRot > 180.0f)
			{
				m_fInitialXRot = - (360.0f - m_fInitialXRot);
			}
			if(m_fInitialYRot > 180.0f)
			{
				m_fInitialYRot = - (360.0f - m_fInitialYRot);
			}
			m_fCurrentXRot = m_fInitialXRot;
			m_fCurrentYRot = m_fInitialYRot;
			m_bInitialised = true;
		}
		else
		{
			m_fCurrentXRot = m_fInitialXRot;
			m_fCurrentYRot = m_fInitialYRot;
			XRotNode.transform.localRotation = Quaternion.Euler(new Vector3(m_fCurrentXRot, 0.0f, 0.0f));
			YRotNode.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, m_fCurrentYRot, 0.0f));
		}
		m_fSourceXRot = m_fTargetXRot = m_fInitialXRot;
		m_fSourceYRot = m_fTargetYRot = m_fInitialYRot;
	
		m_fTrackingTimer = 0.0f;
		m_eState = EState.Idle;

		m_bEnabled = false;
		// The default -180 and 180 span 360, so yaw is unconstrained; a range of -90 to 90 spans
		// 180 and is clamped.
		m_bUnconstrainedY = (YRotMax - YRotMin >= 359.0f);

		if(StopWhenAttack)
		{
            m_movementBH = GetComponent<BehaviourHandlerWaypointMovement>();
		}
	}

	protected override void HandleWaypointCommand_Weapon(WaypointCommand waypComm)
	{
		base.HandleWaypointCommand_Weapon(waypComm);

		// A non-zero parameter stops the movement handler with a SetMovementSpeed command of 0.
		if(StopWhenAttack && (null != m_movementBH) && (waypComm.fCommandParam != 0.0f))
		{
			WaypointCommand waypCommMov = new WaypointCommand(EWPCommand.SetMovementSpeed,0.0f);
			m_movementBH.ProcessCommand(waypCommMov);
		}

	}

	protected override void OnFinishShooting()
	{
		base.OnFinishShooting();

		if(StopWhenAttack && (null != m_movementBH))
		{
			m_movementBH.SetTargetSpeedMultiplier(1.0f);
		}
	}

	protected override void Update_Attacking() 
	{
		switch(m_eState)
		{
			case EState.Idle:
			{
				if(Weapon.IsReady() && (m_bWeaponActive))
				{
					// Any non-zero count allows a new burst. A negative count is never
					// decremented, so it never runs out.
					if(m_iNumBurstsToFire > 0 || m_iNumBurstsToFire < 0)
					{
						SelectTarget();

						if(m_TargetObjRef != null && m_TargetObjRef.IsValid())
						{
							if(m_iNumBurstsToFire > 0)
							{
								m_iNumBurstsToFire--;
							}

                            m_vAttackPosOnTarget = m_TargetObjRef.Attackable.GetLocalTargetPoint();
							m_fSourceXRot = m_fCurrentXRot;
							m_fSourceYRot = m_fCurrentYRot;
							// bNewMovement sets m_TrackingRateScale for this move, and may shift
							// source and current yaw by 360 so the turn takes the short way.
							CalculateDesiredAngles(true);
	
							m_fTrackingTimer = 1.0f;
							m_eState = EState.Tracking;
							m_bHasFired = false;

							m_fSourceXRot = m_fCurrentXRot;
							m_fSourceYRot = m_fCurrentYRot;
						}
					}
				}
			}
			break;
		
			case EState.Tracking:
			{
				CalculateDesiredAngles();
				// The timer drains at TrackingRate × scale per second. With TrackingRate 1, a 45
				// degree move (scale 1) takes 1 second and a 135 degree move (scale 0.5) takes 2.
				m_fTrackingTimer = Mathf.Max(0,m_fTrackingTimer - Time.deltaTime * TrackingRate * m_TrackingRateScale);

				// SmoothStep(1,0,timer) rises from 0 to 1 with eased ends as the timer falls.
				// Target angles are recomputed each frame, so a moving target is followed.
				m_fCurrentXRot = Mathf.Lerp(m_fSourceXRot, m_fTargetXRot, Mathf.SmoothStep(1,0,m_fTrackingTimer));
				m_fCurrentYRot = Mathf.Lerp(m_fSourceYRot, m_fTargetYRot, Mathf.SmoothStep(1,0,m_fTrackingTimer));

				if(!m_bHasFired)
				{
					if(!m_bWeaponActive)
					{
						/* Cease fire! */
						BeginRecentering();
					}
					else
					{
						float fTrackingPercentLeft = 0.0f;
						if(TrackingRate == 0.0f)
						{
							fTrackingPercentLeft = 0.0f;
						}
						else
						{
							// Dividing the timer by its drain rate gives seconds left: a timer of
							// 0.5 at a rate of 1 leaves 0.5 seconds. A zero TrackingRate counts as
							// nothing left, which avoids division by zero.
							fTrackingPercentLeft = m_fTrackingTimer / (TrackingRate * m_TrackingRateScale);
						}
						bool fFireWeapon = false;
						if(Weapon.UseThreatIndicator)
						{
							// The shot is released once fewer than 1 / ThreatIndicatorSpeed
							// seconds remain; with speed 2 it fires in the last half second.
							fFireWeapon = fTrackingPercentLeft < 1.0f / Weapon.ThreatIndicatorSpeed;
						}
						else
						{
							fFireWeapon = fTrackingPercentLeft <= 0.0f;
						}

                        // Fire only while the target is still valid and can be hit
                        if (fFireWeapon && m_TargetObjRef.IsValid() && Weapon.CanFire(m_TargetObjRef, m_vAttackPosOnTarget))
                        {
                            Weapon.Fire();
                            m_bHasFired = true;
                        }
					}
				}

				// If the move ends without a shot, for example because CanFire kept failing, the
				// state returns to Idle to try again.
				if(m_fTrackingTimer <= 0)
				{
					if(m_bHasFired)
					{
						m_eState = EState.Firing;
					}
					else
					{
						m_eState = EState.Idle;
					}
				}
			}
			break;

			case EState.Firing:
			{
				CalculateDesiredAngles();

				// While the weapon is active, aim snaps to the target each frame instead of
				// easing.
				m_fCurrentXRot = m_fTargetXRot;
				m_fCurrentYRot = m_fTargetYRot;

				if(!Weapon.IsActive())
				{
					// After the last burst the weapon is disabled and shooting is finished before
					// recentering. With bursts left, or a negative count, the turret returns to
					// Idle for the next burst.
					if(m_iNumBurstsToFire == 0)
					{
						/* Weapon no longer active, return to idle */
						m_bWeaponActive = false;
						OnFinishShooting();
					}

					if(!m_bWeaponActive)
					{
						BeginRecentering();
					}
					else
					{
						m_eState = EState.Idle;
					}
				}
			}
			break;

			case EState.Recentering:
			{
				m_fTrackingTimer = Mathf.Max(0,m_fTrackingTimer - Time.deltaTime * TrackingRate * m_TrackingRateScale);

				m_fCurrentXRot = Mathf.Lerp(m_fSourceXRot, m_fTargetXRot, Mathf.SmoothStep(1,0,m_fTrackingTimer));
				m_fCurrentYRot = Mathf.Lerp(m_fSourceYRot, m_fTargetYRot, Mathf.SmoothStep(1,0,m_fTrackingTimer));

				if(m_fTrackingTimer <= 0 || m_bEnabled)
				{
					m_eState = EState.Idle;
				}
			}
			break;
				
			default:
				break;
		}

		// Each node gets a single-axis local rotation taken from the current angles the states
		// above left.
		XRotNode.transform.localRotation = Quaternion.Euler(new Vector3(m_fCurrentXRot, 0.0f, 0.0f));
		YRotNode.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, m_fCurrentYRot, 0.0f));
	}

	void BeginRecentering()
	{
		m_fSourceXRot = m_fCurrentXRot;
		m_fSourceYRot = m_fCurrentYRot;
		m_fTargetXRot = m_fInitialXRot;
		m_fTargetYRot = m_fInitialYRot;

		float fMaxAngleDiff = Mathf.Max(Mathf.Abs(m_fTargetXRot - m_fSourceXRot), Mathf.Abs(m_fTargetYRot - m_fSourceYRot));
		// Same pacing as a tracking move: a 45 degree return gives scale 1, and 0 degrees gives 2.
		m_TrackingRateScale = 90.0f / (fMaxAngleDiff + 45.0f);

		m_eState = EState.Recentering;
		m_fTrackingTimer = 1.0f;
	}

	void CalculateDesiredAngles(bool bNewMovement = false)
	{
        // If the target is no longer valid, the last world point is kept, so the turret holds its
        // aim where the target was.
        if(m_TargetObjRef.IsValid())
        {
            m_vTarget = m_TargetObjRef.Attackable.transform.TransformPoint(m_vAttackPosOnTarget);
        }
        m_vTargetDir = (m_vTarget - XRotNode.transform.position).normalized;

        // The direction is expressed in the yaw node's parent space, so the yaw is relative to the
        // mount and matches the node's local rotation.
        Vector3 vLocalDir = YRotNode.transform.parent.InverseTransformDirection(m_vTargetDir);
		float fDesiredYRot = PTMath.XZAngleBetweenVectors(vLocalDir, Vector3.forward);

        float fAngleDiff;
		if(m_bUnconstrainedY)
		{
			m_fTargetYRot = fDesiredYRot;
			fAngleDiff = Mathf.Abs(fDesiredYRot - m_fCurrentYRot);
			// Current and source shift by a full turn when that brings them closer, so the lerp
			// takes the short way. Current 170 and desired -170 differ by 340, but 170 - 360 =
			// -190 is only 20 away, so both shift to -190.
			if(Mathf.Abs(fDesiredYRot - (m_fCurrentYRot + 360.0f)) < fAngleDiff)
			{
				m_fSourceYRot += 360.0f;
				m_fCurrentYRot += 360.0f;
			}
			if(Mathf.Abs(fDesiredYRot - (m_fCurrentYRot - 360.0f)) < fAngleDiff)
			{
				m_fSourceYRot -= 360.0f;
				m_fCurrentYRot -= 360.0f;
			}
		}
		else
		{
			m_fTargetYRot = Mathf.Clamp(fDesiredYRot, YRotMin, YRotMax);
		}
		// Removing the mount rotation and the unclamped desired yaw leaves only elevation. The
		// acos of its dot with forward gives the pitch size, and a target above (y > 0) gets a
		// negative angle.
		Vector3 vDirTransformed = Quaternion.Inverse(YRotNode.transform.parent.rotation * (Quaternion.Euler(0.0f,fDesiredYRot,0.0f))) * m_vTargetDir;
        float fDot = Vector3.Dot(vDirTransformed.normalized, Vector3.forward);
        float fDesiredXRot = Mathf.Acos(fDot) * Mathf.Rad2Deg;
        if (vDirTransformed.y > 0.0f)
        {
            fDesiredXRot = -fDesiredXRot;
        }

        m_fTargetXRot = Mathf.Clamp(fDesiredXRot, XRotMin, XRotMax);
		// The rate scale is set only at the start of a move, from the largest angle between source
		// and target, so the pace stays fixed while the target moves.
		if(bNewMovement)
		{
			float fMaxAngleDiff = Mathf.Max(Mathf.Abs(m_fTargetXRot - m_fSourceXRot), Mathf.Abs(m_fTargetYRot - m_fSourceYRot));
			m_TrackingRateScale = 90.0f / (fMaxAngleDiff + 45.0f);
		}
	}
}
