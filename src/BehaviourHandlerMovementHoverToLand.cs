/*
 * Waypoint movement for an NPC that lowers itself from hover toward the ground, driven by the
 * Animator's "Height" parameter. While Height is above 0, the NPC follows a tracked path at normal
 * speed and is pushed down by Height times the distance given through SetDistanceToGround. At
 * Height 0, ordinary waypoint movement takes over and the tracked position follows the real one.
 */
using UnityEngine;

public class BehaviourHandlerMovementHoverToLand : BehaviourHandlerWaypointMovement
{

	private Animator m_animator;

	Vector3 m_lastNormalMovementPosition = Vector3.zero;
	private float m_distanceToGroundFromAttackWaypoint = 0;
	private bool m_readyToMove = false;

	public bool ReadyToMoveAfterAttack
	{
		get { return m_readyToMove; }
		set { m_readyToMove = value; }
	}

	public override void Init ()
	{
		base.Init ();
		m_animator = GetComponent<Animator>();
	}

	protected override void Update_Movement ()
	{
		// Example: with a ground distance of 10 and Height 0.3, the NPC sits 3 units below the
		// tracked path; at Height 1 it reaches the ground.
		if (m_animator.GetFloat ("Height") > 0) 
		{
			Vector3 moveDir = TargetMoveDir.normalized;
			m_lastNormalMovementPosition +=  moveDir * (Time.deltaTime * ( BaseSpeed * m_CurrentSpeedMultiplier));
			
			
			transform.position = m_lastNormalMovementPosition + Vector3.down * m_animator.GetFloat ("Height") * m_distanceToGroundFromAttackWaypoint;
		} 
		else 
		{
			m_lastNormalMovementPosition = transform.position;
			base.Update_Movement ();
		}

		// Once ReadyToMoveAfterAttack is set and Height drops below 1, a halted target speed is
		// restored to full.
		if( m_TargetSpeedMultiplier == 0 && m_animator.GetFloat("Height") < 1 &&  m_readyToMove )
		{
			m_TargetSpeedMultiplier = 1f;
		}

	}

	public void SetDistanceToGround ( float Val )
	{
		m_distanceToGroundFromAttackWaypoint = Val;
	}
}
