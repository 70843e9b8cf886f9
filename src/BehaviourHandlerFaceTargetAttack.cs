/*
 * Runs an NPC attack as three small state machines that Update_Attacking advances every frame. The
 * behaviour state picks a target and decides when to start. The animation state waits out a delay
 * and then sets an Animator trigger. The weapon state waits out its own delay and then calls
 * Weapon.Fire. A waypoint weapon command arms the attack, and may halt movement. The weapon's
 * burst callback OnShootBurst counts bursts down and either re-arms or finishes. The per-weapon
 * *AnimFinished methods return the animation to Idle and tell the waypoint sequencer once no
 * bursts remain. Meanwhile the movement behaviour's facing is steered toward the target.
 */
using UnityEngine;

public class BehaviourHandlerFaceTargetAttack : BehaviourHandlerAttack
{
	protected enum EAnimState { Idle, PrepareAnimation, Active };
	protected enum EBehaviourState { Inactive, PreparingAttack, Attacking };
	private enum EWeaponState { Idle, PreparingShooting, Active };

	public string AnimTrigger = "Attack";
	public float WeaponDelay = 0.0f;

	public bool StopWhenAttack = true;
	/// <summary>
	/// Half-width of the firing cone: the signed XZ angle to the target must lie strictly between
	/// minus and plus this value before an attack can begin.
	/// </summary>
	public float m_acceptableAngleShot = 15.0f;

	// Internal Params
	protected BehaviourHandlerWaypointMovement m_MovementBehaviour = null;

	/// <summary>
	/// Recomputed at the end of every Update_Attacking from the animation and weapon states, so
	/// values written elsewhere only last until that recompute.
	/// </summary>
	protected EBehaviourState m_eBehaviourState;
	protected EAnimState m_eAnimState;
	private EWeaponState m_eWeaponState;

	protected float m_fAnimDelayTimer = 0.0f;
	protected float m_fWeaponDelayTimer = 0.0f;

	public override void Init()
	{
		m_eBehaviourState = EBehaviourState.Inactive;
		m_eAnimState = EAnimState.Idle;
		m_eWeaponState = EWeaponState.Idle;
		// Later code dereferences this without null checks, so a BehaviourHandlerWaypointMovement
		// must sit on the same GameObject.
		m_MovementBehaviour = GetComponent<BehaviourHandlerWaypointMovement> ();

		// Replaces any earlier callback on the weapon, so each burst the weapon fires reports back
		// through OnShootBurst.
		Weapon.OnBurstFired = new NPCWeapon.OnBurstFiredDelegate(OnShootBurst);

		base.Init();
	}

	protected override void Update_Attacking()
	{
		float fTimeStep = Time.deltaTime;

		// Order matters: the behaviour step may start an attack, and the animation and weapon
		// steps then begin counting its delays in the same frame; Update_BehaviourState runs last
		// so the next frame sees the result.
		switch (m_eBehaviourState)
		{
		case EBehaviourState.Attacking:
			Process_AttackingActive(fTimeStep);
			break;
		case EBehaviourState.PreparingAttack:
			Process_PreparingAttacking();
			break;
		case EBehaviourState.Inactive:
		default:
			Process_Inactive();
			break;
		}

		switch (m_eAnimState)
		{
		case EAnimState.PrepareAnimation:
			Update_PrepareAnim();
			break;
		case EAnimState.Active:
			Update_AnimActive();
			break;
		case EAnimState.Idle:
		default:
			Update_AnimIdle();
			break;
		}


		switch (m_eWeaponState)
		{
		case EWeaponState.PreparingShooting:
			Update_WeaponPreparingShooting();
			break;
		case EWeaponState.Active:
			Update_WeaponActive();
			break;
		case EWeaponState.Idle:
		default:
			Update_WeaponIdle();
			break;
		}

		Update_BehaviourState();
	}
	
	/// <summary>
	/// Mapping: both sub-states Active gives Attacking; either one still preparing gives Attacking;
	/// exactly one Active gives Inactive; both Idle with bursts left (or -1, unlimited) gives
	/// PreparingAttack; otherwise Inactive.
	/// </summary>
	protected virtual void Update_BehaviourState()
	{
		if( m_eAnimState == EAnimState.Active && m_eWeaponState == EWeaponState.Active)
		{
			m_eBehaviourState = EBehaviourState.Attacking;
		}
		else if( m_eAnimState == EAnimState.PrepareAnimation || m_eWeaponState == EWeaponState.PreparingShooting)
		{
			m_eBehaviourState = EBehaviourState.Attacking;
		}
		else if( m_eAnimState == EAnimState.Active || m_eWeaponState == EWeaponState.Active)
		{
			m_eBehaviourState = EBehaviourState.Inactive;
		}
		else if (m_iNumBurstsToFire > 0 || m_iNumBurstsToFire == -1) 
		{
			m_eBehaviourState = EBehaviourState.PreparingAttack;
		}
		else 
		{
			m_eBehaviourState = EBehaviourState.Inactive;
		}
	}

	private void UpdateTargetToFacePos()
	{
		if (m_TargetObjRef != null && m_TargetObjRef.IsValid ()) {
			// Aims at a local offset on the target, converted to world space, measured from the
			// weapon rather than from the NPC's origin.
			Vector3 targetPosition = m_TargetObjRef.Attackable.transform.TransformPoint(m_vAttackPosOnTarget);
			Vector3 faceDir = targetPosition - ((Component)Weapon).transform.position;
			faceDir.Normalize();

			m_MovementBehaviour.TargetFaceDir = faceDir;
			m_MovementBehaviour.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.TowardsTarget;

		}
	}

	protected override void HandleWaypointCommand_Weapon(WaypointCommand waypComm)
	{
		base.HandleWaypointCommand_Weapon(waypComm);

		// Stop moving while in attack mode
		if (StopWhenAttack)
		{
			// A non-zero command parameter starts an attack; zero ends shooting.
			if (waypComm.fCommandParam != 0f) 
			{
				m_eBehaviourState = EBehaviourState.PreparingAttack;

				// We need to set our speed multiplier to 0.0
				m_MovementBehaviour.SetTargetSpeedMultiplier(0.0f);

				// Falls back to the NPC's own forward when SelectTarget finds no valid target.
				Vector3 targetDir = transform.forward;

				SelectTarget ();
				if( (m_TargetObjRef != null) && m_TargetObjRef.IsValid() )
				{
					targetDir = (m_TargetObjRef.Attackable.transform.position - ((Component)m_Attackable).transform.position).normalized;
				}
				m_MovementBehaviour.TargetFaceDir = targetDir;
				m_MovementBehaviour.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.TowardsTarget;
			}
			else 
			{
				// If we are not attacking, but not intending to attack
				OnFinishShooting();
			}
		}
		else // Continue shooting while moving
		{
			if (waypComm.fCommandParam != 0f) 
			{	
				m_eBehaviourState = EBehaviourState.PreparingAttack;
				// When shooting on the move, the initial facing is the current forward, with no
				// target lookup.
				m_MovementBehaviour.TargetFaceDir = transform.forward;
				m_MovementBehaviour.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.TowardsTarget;
			} 
			else 
			{
				// If we are not attacking, but not intending to attack
				OnFinishShooting();
			}
		}
	}

	protected override void OnFinishShooting()
	{
		base.OnFinishShooting ();

		m_eWeaponState = EWeaponState.Idle;
		m_eBehaviourState = EBehaviourState.Inactive;

		// Clearing this stops Process_PreparingAttacking from starting another cycle until
		// OnShootBurst or the base class sets it again.
		m_bWeaponActive = false;
		
		if (StopWhenAttack)
		{
			m_MovementBehaviour.SetTargetSpeedMultiplier(1.0f);
		}
		if( (m_TargetObjRef != null) && m_TargetObjRef.IsValid() )
		{
			// Re-adjust target based on the location, but move it towards the object's position
			Vector3 targetPosition = m_TargetObjRef.Attackable.transform.TransformPoint(m_vAttackPosOnTarget);
			Vector3 faceDir = (targetPosition - this.transform.position);
			faceDir.Normalize();
			m_MovementBehaviour.TargetFaceDir = faceDir;
		}
		// The direction to the target is still stored, but the facing mode switches back to
		// Forward.
		m_MovementBehaviour.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.Forward;
		
	}

	private void OnShootBurst() 
	{
		// Example: starting with 3 bursts, the first two callbacks re-arm, giving 2 and then 1;
		// the third callback reaches 0 and ends shooting.
		if( m_iNumBurstsToFire > 0)
		{
			m_iNumBurstsToFire--;
			if (m_iNumBurstsToFire == 0) 
			{
				OnFinishShooting();
			}
			else
			{
				m_bWeaponActive = true;
				m_eWeaponState = EWeaponState.Idle;
			}
		}
		// -1 means unlimited bursts: the count never changes and the weapon is always re-armed.
		if( m_iNumBurstsToFire == -1)
		{
				m_bWeaponActive = true;
				m_eWeaponState = EWeaponState.Idle;
		}
	}

	private bool TargetIsInsideFacingAngle()
	{
		bool result = false;

		// Get target angle
		if (m_TargetObjRef.IsValid ()) 
		{
			Vector3 targetDirection = (m_TargetObjRef.Attackable.transform.position - transform.position).normalized;
			float currentAngle = PTMath.XZAngleBetweenVectors(transform.forward, targetDirection);
			
			if (currentAngle < m_acceptableAngleShot && currentAngle > -m_acceptableAngleShot) {
				result = true;
			}
		}

		return result;
	}

	void Update_AnimIdle() 
	{
	}
	
	void Update_PrepareAnim() 
	{
		m_fAnimDelayTimer -= Time.deltaTime;

		// When the delay runs out, a dead NPC, an empty trigger name or a missing Animator all
		// return to Idle without playing any animation.
		if (m_fAnimDelayTimer <= 0.0f) 
		{
			if (m_Attackable.IsDead ()) 
			{
				m_eAnimState = EAnimState.Idle;
			} 
			else if (string.IsNullOrEmpty (AnimTrigger)) 
			{
				m_eAnimState = EAnimState.Idle;
			} 
			else if (m_Animator != null) 
			{
				OnBeginAttackAnim ();
			} 
			else 
			{
				m_eAnimState = EAnimState.Idle;
			}
		}
	}
	
	void Update_AnimActive() 
	{
		
	}
	
	
	void Update_WeaponIdle() 
	{
	}
	
	void Update_WeaponPreparingShooting() 
	{
		m_fWeaponDelayTimer -= Time.deltaTime;

		// The weapon then stays Active until OnShootBurst puts it back to Idle or OnFinishShooting
		// ends the attack.
		if (m_fWeaponDelayTimer <= 0.0f) 
		{
			m_eWeaponState = EWeaponState.Active;
			Weapon.Fire();
		}
	}
	
	void Update_WeaponActive() 
	{
		
	}

	void Process_AttackingActive(float fTimeStep)
	{
		// While attacking we always orient toward the object

		UpdateTargetToFacePos ();
	}



	void Process_Inactive()
	{
		if (m_iNumBurstsToFire > 0 || m_iNumBurstsToFire == -1) 
		{
			UpdateTargetToFacePos();
		}
	}

	virtual protected void Process_PreparingAttacking()
	{
		// A cycle starts only if the weapon is armed and ready, can hit the selected target point,
		// and the target is inside the facing cone.
		if (m_bWeaponActive && Weapon.IsReady ()) 
		{
			SelectTarget();

			if( Weapon.CanFire(m_TargetObjRef, m_vAttackPosOnTarget ) == true && TargetIsInsideFacingAngle())
			{
				float fAnimDelay = 0.0f;
				float fWeaponDelay = 0.0f;

				if( Weapon.UseThreatIndicator  )
				{
					// The attack is timed so that the fire moment follows the threat indicator.
					// Example: with speed 2 the indicator lasts 0.5s. A WeaponDelay of 0.8 gives a
					// weapon delay of 0.3 and no animation delay. A WeaponDelay of 0.2 gives an
					// animation delay of 0.3 and no weapon delay. A speed of 0 makes the float
					// quotient infinite, so the animation delay is infinite.
					if( (1.0f / Weapon.ThreatIndicatorSpeed ) <= WeaponDelay) 
					{
						// The anim is delayed, so that its cut off & done within the indicator time
						fWeaponDelay = WeaponDelay - (1.0f / Weapon.ThreatIndicatorSpeed );
						fAnimDelay = 0.0f;
					}
					else 
					{
						// The Anim is cut off and cut 
						fWeaponDelay = 0.0f;
						fAnimDelay = (1.0f / Weapon.ThreatIndicatorSpeed ) - WeaponDelay;
					}
				}
				else 
				{
					fWeaponDelay = WeaponDelay;
					fAnimDelay = 0.0f;
				}

				m_fAnimDelayTimer = fAnimDelay;
				m_fWeaponDelayTimer = fWeaponDelay;

				// Both timers start from the same frame, so the delays above offset the animation
				// and the shot relative to each other.
				m_eBehaviourState = EBehaviourState.Attacking;
				m_eAnimState = EAnimState.PrepareAnimation;
				m_eWeaponState = EWeaponState.PreparingShooting;
				
				OnBeginAttack ();
			}
		}

		// We need to orient towards enemy's current position...
		UpdateTargetToFacePos();
	}

	/// <summary>
	/// Empty hook for subclasses, called once each time a new attack cycle is committed.
	/// </summary>
	virtual protected void OnBeginAttack()
	{

	}

	virtual protected void OnBeginAttackAnim()
	{
		m_Animator.SetTrigger (AnimTrigger);
		m_eAnimState = EAnimState.Active;
	}
	
	/// <summary>
	/// Only the handler whose WeaponType is Primary reacts. It tells the sequencer the command is
	/// done only when the burst count is exactly 0, so an unlimited (-1) attack never reports. The
	/// three methods below follow the same pattern for their own weapon types.
	/// </summary>
	virtual public void OnAttackAnimFinished()
	{
		// Tell Sequencer we have fired
		if (WeaponType == EBHWeaponType.Primary) 
		{
			m_eAnimState = EAnimState.Idle;
			if( m_iNumBurstsToFire == 0 )
			{
				AttackableWaypointNPC wayPointNPC = m_Attackable as AttackableWaypointNPC;
				if (null != wayPointNPC) 
				{
					WaypointCommandSequencer sequencer = wayPointNPC.GetWaypointCommandSequencer();
					if (null != sequencer) 
					{
						sequencer.OnCurrentWaypointCommandFinished (EWPCommand.PrimaryWeapon);				
					}
				}
			}
		}
	}

	public virtual void OnSecondaryAttackAnimFinished()
	{
		if (WeaponType == EBHWeaponType.Secondary) 
		{
			m_eAnimState = EAnimState.Idle;
			if( m_iNumBurstsToFire == 0 )
			{
				AttackableWaypointNPC wayPointNPC = m_Attackable as AttackableWaypointNPC;
				if (null != wayPointNPC) 
				{
					WaypointCommandSequencer sequencer = wayPointNPC.GetWaypointCommandSequencer();
					if (null != sequencer) 
					{
						sequencer.OnCurrentWaypointCommandFinished (EWPCommand.SecondaryWeapon);				
					}
				}
			}
		}
	}

	public virtual void OnTertiaryAttackAnimFinished()
	{
		if (WeaponType == EBHWeaponType.Tertiary) 
		{
			m_eAnimState = EAnimState.Idle;
			if( m_iNumBurstsToFire == 0 )
			{
				AttackableWaypointNPC wayPointNPC = m_Attackable as AttackableWaypointNPC;
				if (null != wayPointNPC) 
				{
					WaypointCommandSequencer sequencer = wayPointNPC.GetWaypointCommandSequencer();
					if (null != sequencer) 
					{
						sequencer.OnCurrentWaypointCommandFinished (EWPCommand.TertiaryWeapon);				
					}
				}
			}
		}
	}

	public virtual void OnQuaternaryAttackAnimFinished()
	{
		if (WeaponType == EBHWeaponType.Quaternary) 
		{
			m_eAnimState = EAnimState.Idle;
			if( m_iNumBurstsToFire == 0 )
			{
				AttackableWaypointNPC wayPointNPC = m_Attackable as AttackableWaypointNPC;
				if (null != wayPointNPC) 
				{
					WaypointCommandSequencer sequencer = wayPointNPC.GetWaypointCommandSequencer();
					if (null != sequencer) 
					{
						sequencer.OnCurrentWaypointCommandFinished (EWPCommand.QuaternaryWeapon);				
					}
				}
			}
		}
	}

	/// <summary>
	/// Determines whether this instance is inactive.
	/// </summary>
	/// <returns><c>true</c> if this instance is inactive; otherwise, <c>false</c>.</returns>
	public bool IsInactive()
	{
		// An unlimited count of -1 counts as active here.
		bool result = ( m_iNumBurstsToFire == 0);
		return result;
	}
}
