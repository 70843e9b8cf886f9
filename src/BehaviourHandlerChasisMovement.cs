/*
 * Tilts and shakes a chassis transform each frame to match the slide movement behaviour. Pitch
 * comes from the speed multiplier and roll from slide amount, direction and speed. Both are
 * clamped, then blended toward their targets, and a vertical rumble is added around the rest
 * position that Awake records.
 */
using UnityEngine;

/// <summary>
/// Implements a component behaviour for shifting the chasis around to give some kind of visual representation of movement.
/// </summary>
public class BehaviourHandlerChasisMovement : BehaviourHandlerBase 
{
	[SerializeField]
	Transform	m_chasisTransform;
	[SerializeField]
	BehaviourHandlerWaypointSlideMovement	m_movementBehaviour;

	float		m_pitch;
	float		m_roll;
	bool		m_initialised;
	Vector3		m_chassisLocalPos;
	[SerializeField]
	float m_ChasisRollMovementFactor = 2.0f;
	[SerializeField]
	float m_ChasisPitchMovementFactor = 1.0f;
	[SerializeField]
	float m_RollLimit = 8.0f;
	[SerializeField]
	float m_PitchLimit = 8.0f;
	[SerializeField]
	float m_BlendRate = 6.0f;
	[SerializeField]
	bool m_RollWobble = true;

	[SerializeField]
	float m_Rumble = 0.06f;

	/// <summary>
	/// Called when the script gets initialised
	/// </summary>
	public void Awake() 
	{
		// The guard records the rest position only once, and the rumble offsets from it.
		if(!m_initialised)
		{
			m_chassisLocalPos = m_chasisTransform.localPosition;
			m_initialised = true;
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update ()
	{
		base.Update ();

		// A NaN slide amount skips the whole frame, so the chassis holds its last pose.
		if(!float.IsNaN(m_movementBehaviour.SlideAmount))
		{
			// A multiplier of 0.7 gives zero pitch, and with the default factor a multiplier of
			// 1.0 gives -0.3 degrees.
			float pitch = -(m_movementBehaviour.CurrentSpeedMultiplier - 0.7f) * m_ChasisPitchMovementFactor;
			float roll 	= -(m_movementBehaviour.SlideAmount * m_movementBehaviour.SlideDirection) * m_ChasisRollMovementFactor * m_movementBehaviour.CurrentSpeedMultiplier;
			pitch 		= Mathf.Clamp(pitch, -m_PitchLimit, m_PitchLimit);
			roll 		= Mathf.Clamp(roll, -m_RollLimit, m_RollLimit); 
			// At 60 fps with a rate of 6 the factor is about 0.1, so each frame moves roughly a
			// tenth of the way to the target.
			m_pitch 	= Mathf.Lerp(m_pitch, pitch, Time.deltaTime * m_BlendRate);
			m_roll 		= Mathf.Lerp(m_roll, roll, Time.deltaTime * m_BlendRate);
			// With wobble on, roll is scaled by a value between 0 and 1 that swings 12 radians per
			// second. With wobble off, the full roll is used.
			float rollWobble = m_RollWobble == true ? Mathf.Sin(Time.timeSinceLevelLoad * 12.0f) * 0.5f + 0.5f : 1.0f;
			m_chasisTransform.localRotation = Quaternion.Euler(new Vector3( m_pitch, 0.0f, rollWobble * m_roll));

			if(m_Rumble > 0.0f)
			{
				// Two sines at different rates give an irregular jitter within plus or minus
				// m_Rumble.
				float rumble = Mathf.Sin(Time.timeSinceLevelLoad * 40.0f) * Mathf.Sin(Time.timeSinceLevelLoad * 27.0f);
				Vector3 rumbleOffset = Vector3.zero;
				rumbleOffset.Set(0.0f, rumble * m_Rumble, 0.0f);
				m_chasisTransform.localPosition = m_chassisLocalPos + rumbleOffset;
			}
		}
	}
}
