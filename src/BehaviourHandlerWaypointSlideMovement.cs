using UnityEngine;

/// <summary>
/// Waypoint movement for vehicles that slide sideways through turns. The slide is how far the
/// move direction is turned from the facing, as the sine of the angle between them (0 straight
/// on, 1 fully sideways), eased at SlideBlendRate; the direction is +1 when the vehicle moves
/// to its right of its facing and -1 to its left.
/// </summary>
public class BehaviourHandlerWaypointSlideMovement : BehaviourHandlerWaypointMovement
{
	public float SlideBlendRate = 4f;

	private float m_fSlideAmount = 0f;
	private float m_fSlideDirection = 1f;

	public float SlideAmount
	{
		get { return m_fSlideAmount; }
	}

	public float SlideDirection
	{
		get { return m_fSlideDirection; }
	}

	public override void Init()
	{
		base.Init();
		m_fSlideAmount = 0f;
		m_fSlideDirection = 1f;
	}

	protected override void Update()
	{
		base.Update();
		Update_Slide(Time.deltaTime);
	}

	private void Update_Slide(float fTimeStep)
	{
		Vector3 vFacing = transform.forward;
		vFacing.y = 0f;
		Vector3 vMove = TargetMoveDir;
		vMove.y = 0f;

		float fTargetSlide = 0f;
		if (vFacing.sqrMagnitude > 0f && vMove.sqrMagnitude > 0f)
		{
			vFacing.Normalize();
			vMove.Normalize();
			float fCross = Vector3.Cross(vFacing, vMove).y;
			fTargetSlide = Mathf.Abs(fCross);
			if (fCross != 0f)
			{
				m_fSlideDirection = Mathf.Sign(fCross);
			}
		}

		m_fSlideAmount = Mathf.Lerp(m_fSlideAmount, fTargetSlide, Mathf.Clamp01(fTimeStep * SlideBlendRate));
	}
}
