/*
 * Lets a hovering NPC descend to the ground for an attack. When a cycle starts it measures the
 * height to the terrain and passes it to BehaviourHandlerMovementHoverToLand. After shooting ends,
 * it re-enables that movement component once the Animator's "Height" parameter is back at 0.
 */
using UnityEngine;

public class BehaviourHandlerFaceTargetAttackWithLanding : BehaviourHandlerFaceTargetAttack {

	[SerializeField]
	private BehaviourHandlerMovementHoverToLand m_movementBH;
	
	[SerializeField]
	private Vector3 m_rayCastOriginOffset = Vector3.zero;

	private bool m_needToReEnableMovementAtEndOfTakeOffAnim = false;

	private Animator m_animator;

	public override void Init ()
	{
		base.Init();
		m_animator = GetComponent<Animator>();
	}

	protected override void OnBeginAttack ()
	{
		RaycastHit hitInfo;

		if (Physics.Raycast(transform.position + m_rayCastOriginOffset, Vector3.down, out hitInfo, 50000, LayerHelper.TerrainAlignmentLayerMask()))
		{
			// Subtracting the offset's height gives the distance from the NPC's origin. Example:
			// an offset y of 2 and a hit at 12 gives 10.
			m_movementBH.SetDistanceToGround( hitInfo.distance - m_rayCastOriginOffset.y );
		}
		else
		{
			// On a miss the stored ground distance stays unchanged; the ray is only drawn for 5
			// seconds to help debugging.
			Debug.DrawRay( transform.position, Vector3.down * 5000, Color.blue, 5 );
		}

	}
	
	protected override void OnFinishShooting ()
	{
		base.OnFinishShooting ();

		m_needToReEnableMovementAtEndOfTakeOffAnim = true;
	}
	
	protected override void Process_PreparingAttacking ()
	{
		base.Process_PreparingAttacking ();

		// Checked only while the behaviour state is PreparingAttack, because that is the only
		// state that calls this method.
		if( m_needToReEnableMovementAtEndOfTakeOffAnim  && m_animator.GetFloat ("Height") == 0)
		{
			m_movementBH.enabled = true;
		}
	}
}
