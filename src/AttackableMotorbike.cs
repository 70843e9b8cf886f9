/*
 * A motorbike enemy that feeds its tilt movement state into Animator parameters every frame and
 * shares aiming between the fork and the turret. When it first stops, it rolls once for a wheelie
 * and hands aiming back to the turret after any extra fork rotation has eased to zero. At low
 * speed with a multiplier of at least 0.6, turret tracking stops and the fork takes over from the
 * turret's current angle. Extra fork rotation eases toward zero by one degree per frame.
 */
using UnityEngine;

public class AttackableMotorbike : AttackableGroundVehicle {	
	private UnityEngine.Animator				m_animator;
	/// <summary>
	/// Nothing sets this back to true, so the wheelie roll happens only at the first stop.
	/// </summary>
	private bool								m_needToDecideIfDoingWheelie = true;
	
	[SerializeField] private BehaviourHandlerWaypointTiltMovement	m_tiltMovementBehaviour;
	[SerializeField] private BehaviourHandlerTurretAttack	m_turretAttackBehaviour;


	public bool m_ForceWheelie;

	public override AttackableLockType BaseType { get { return AttackableLockType.GroundFastMover; } }
	
	protected override void Init() {
		base.Init();
		m_animator = GetComponent<Animator>();
	}
	
	protected override void Update ()
	{
		base.Update();

		m_animator.SetFloat("Speed",m_tiltMovementBehaviour.BaseSpeed * m_tiltMovementBehaviour.CurrentSpeedMultiplier);	
		m_animator.SetBool("SpeedingUp",m_tiltMovementBehaviour.IsSpeedingUp());
		m_animator.SetFloat("Direction",-m_tiltMovementBehaviour.TurnDirection);

		if(m_tiltMovementBehaviour.CurrentSpeedMultiplier == 0f) {
			if(m_needToDecideIfDoingWheelie) {
				// Range(0,100) gives 0 to 99, so 34 of the 100 values lead to a wheelie.
				var randomvalue = Random.Range(0,100);
				if(randomvalue <= 33 || m_ForceWheelie) {
					m_animator.SetBool ("Wheelie",true);
				}else {
					m_animator.SetBool ("Wheelie",false);
				}
				
				m_needToDecideIfDoingWheelie = false;
			}

			var tiltMovemetAdditionalRot = m_tiltMovementBehaviour.AdditionalForkRotation;

			// Aiming passes back only once the extra fork rotation has eased to exactly zero.
			if(tiltMovemetAdditionalRot.y == 0f && m_turretAttackBehaviour.WeaponActive && m_tiltMovementBehaviour.ForkRotationEnabled) {
				UpdateForkLocalAngle();
				
				m_turretAttackBehaviour.TrackingRate = 1f;
				m_tiltMovementBehaviour.ForkRotationEnabled = false;
			}
		}

		if(m_tiltMovementBehaviour.CurrentSpeedMultiplier * m_tiltMovementBehaviour.BaseSpeed < 10f &&
		    m_tiltMovementBehaviour.CurrentSpeedMultiplier >= 0.6f &&
		    !m_tiltMovementBehaviour.ForkRotationEnabled) 
		{
			m_turretAttackBehaviour.TrackingRate = 0f;
			m_tiltMovementBehaviour.ForkRotationEnabled = true;
			UpdateForkLocalAngle();
		}
		
		var add_rot = m_tiltMovementBehaviour.AdditionalForkRotation;
		// Steps of one degree per frame with values inside ±2 snapped to zero; for example -5 goes
		// -4, -3, -2, then 0.
		if(add_rot.y < -2f) {
			m_tiltMovementBehaviour.AdditionalForkRotation += new Vector3(0f,1f,0f);
		}else if(m_tiltMovementBehaviour.AdditionalForkRotation.y > 2f) {
			m_tiltMovementBehaviour.AdditionalForkRotation -= new Vector3(0f,1f,0f);
		}else {		
			m_tiltMovementBehaviour.AdditionalForkRotation = Vector3.zero;
		}
	}

	private void UpdateForkLocalAngle() {

		var localAngle = m_turretAttackBehaviour.YRotNode.transform.localEulerAngles;
		// Local Euler angles lie in [0, 360); values above 180 become negative, so 350 becomes
		// -10.
		if(localAngle.y > 180f) {localAngle -= new Vector3(0f,360f,0f);}

		m_tiltMovementBehaviour.AdditionalForkRotation = localAngle;
	}
	
};
