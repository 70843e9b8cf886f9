using UnityEngine;

/// <summary>
/// Waypoint movement for vehicles that lean into turns, such as bikes and skimmers. The turn
/// direction runs from -1 (full left) to 1 (full right): the angle from the facing to the move
/// direction over FullTurnAngle, eased at TurnBlendRate. The body leans by it, scaled by speed,
/// and while fork rotation is enabled the fork steers by it on top of AdditionalForkRotation.
/// </summary>
public class BehaviourHandlerWaypointTiltMovement : BehaviourHandlerWaypointMovement
{
	public Transform TiltTransform;
	public Transform ForkTransform;

	public float FullTurnAngle = 45f;
	public float MaxTiltAngle = 20f;
	public float MaxForkAngle = 30f;
	public float TurnBlendRate = 4f;

	private float m_fTurnDirection = 0f;
	private bool m_bForkRotationEnabled = true;
	private Vector3 m_vAdditionalForkRotation = Vector3.zero;

	public float TurnDirection
	{
		get { return m_fTurnDirection; }
	}

	public bool ForkRotationEnabled
	{
		get { return m_bForkRotationEnabled; }
		set { m_bForkRotationEnabled = value; }
	}

	/// <summary>
	/// Euler angles added to the fork's steering, so the fork can take over from another
	/// controller without a jump.
	/// </summary>
	public Vector3 AdditionalForkRotation
	{
		get { return m_vAdditionalForkRotation; }
		set { m_vAdditionalForkRotation = value; }
	}

	public override void Init()
	{
		base.Init();
		m_fTurnDirection = 0f;
	}

	protected override void Update()
	{
		base.Update();
		Update_Tilt(Time.deltaTime);
	}

	private void Update_Tilt(float fTimeStep)
	{
		Vector3 vFacing = transform.forward;
		vFacing.y = 0f;
		Vector3 vMove = TargetMoveDir;
		vMove.y = 0f;

		float fTargetTurn = 0f;
		if (vFacing.sqrMagnitude > 0f && vMove.sqrMagnitude > 0f && FullTurnAngle > 0f)
		{
			float fAngle = Mathf.Atan2(Vector3.Cross(vFacing, vMove).y, Vector3.Dot(vFacing, vMove)) * Mathf.Rad2Deg;
			fTargetTurn = Mathf.Clamp(fAngle / FullTurnAngle, -1f, 1f);
		}

		m_fTurnDirection = Mathf.Lerp(m_fTurnDirection, fTargetTurn, Mathf.Clamp01(fTimeStep * TurnBlendRate));

		TiltTransform.localRotation = Quaternion.Euler(0f, 0f, -m_fTurnDirection * MaxTiltAngle * CurrentSpeedMultiplier);

		if (m_bForkRotationEnabled)
		{
			ForkTransform.localRotation = Quaternion.Euler(m_vAdditionalForkRotation + new Vector3(0f, m_fTurnDirection * MaxForkAngle, 0f));
		}
	}
}
