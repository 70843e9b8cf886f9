/*
 * Tank attack behaviour: it turns the hull toward a target through the waypoint movement
 * component, pitches a cannon transform within limits and fires once both line up. The state moves
 * Inactive, then PreparingAttack, then Attacking. The weapon's burst callback OnShootBurst counts
 * down m_iNumBurstsToFire, where -1 means endless, and either picks a new target and prepares
 * again or finishes, restoring speed and forward facing. Each weapon command or burst restarts the
 * cannon slerp from its current forward toward a direction from CalculateCannonTargetXRotation: a
 * straight line, or a ballistic velocity when shootingInArc is set.
 */
using UnityEngine;

public class BehaviourHandlerTankAttack : BehaviourHandlerAttack
{
	[SerializeField] protected bool stopWhenAttack = true;
	/// <summary>
	/// Half-width in degrees on the XZ plane; with 15, the target must lie strictly between -15 and
	/// 15.
	/// </summary>
	[SerializeField] protected float acceptableAngleShot = 15;
	[SerializeField] protected Transform weaponXRotTransform = null;		// The actual Transform of the weapon that is rotated on the XZ plane
	[SerializeField] protected float weaponXRotationSpeed = 1f;
	[SerializeField] protected float weaponXRotMin = -5f;					// Min local weapon Rotation on the XZ plane
	[SerializeField] protected float weaponXRotMax = 5f;					// Max local weapon Rotation on the XZ plane
	/// <summary>
	/// When true, the cannon aims along a ballistic launch velocity from the projectile prefab's
	/// ProjectileBomb settings.
	/// </summary>
	[SerializeField] protected bool shootingInArc = false;

	protected BehaviourHandlerWaypointMovement m_MovementBehaviour = null;
	protected enum EBehaviourState
	{
		Inactive,
		PreparingAttack,
		Attacking
	};
	protected EBehaviourState m_eBehaviourState;

	/// <summary>
	/// Slerp parameter that grows by 0.7 per second, so the cannon reaches its target direction in
	/// about 1.43 s; Vector3.Slerp clamps it at 1.
	/// </summary>
	private float m_RotateCanonTimer = 0.0f;
	/// <summary>
	/// Despite the names, these two fields hold direction vectors, not Euler angles.
	/// </summary>
	private Vector3 m_CannonStartRotEuler = Vector3.zero;
	private Vector3 m_TargetCannonRotEuler = Vector3.zero;

	public override void Init()
	{
		m_eBehaviourState = EBehaviourState.Inactive;
		m_MovementBehaviour = GetComponent<BehaviourHandlerWaypointMovement>();
		// Registers the burst callback, so the burst countdown runs through OnShootBurst.
		Weapon.OnBurstFired=OnShootBurst;
		base.Init();
	}

	protected override void Update_Attacking()
	{
		float fTimeStep = Time.deltaTime;		
		
		if(m_TargetObjRef != null && m_vAttackPosOnTarget != Vector3.zero && m_TargetObjRef.Attackable != null)
		{
			Vector3 targetTrans = m_TargetObjRef.Attackable.transform.TransformPoint(m_vAttackPosOnTarget);
			Debug.DrawLine(transform.position, targetTrans, Color.magenta);
		}

		switch(m_eBehaviourState)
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
		
		// Runs after processing, so a switch from Inactive to PreparingAttack acts on the next
		// frame.
		Update_BehaviourState();
	}

	protected virtual void Update_BehaviourState()
	{
		switch(m_eBehaviourState)
		{
		case EBehaviourState.Inactive:
			// -1 means bursts without limit.
			if(m_iNumBurstsToFire > 0 || m_iNumBurstsToFire==-1)
			{
				m_eBehaviourState = EBehaviourState.PreparingAttack;
				SelectTarget();
			}
			break;
		}
	}

	private void UpdateTargetToFacePos()
	{
		if( m_TargetObjRef.IsValid() )	
		{
			// Rotate tank so that it is facing the enemy 
			Vector3 v3TargetPos = m_TargetObjRef.Attackable.transform.TransformPoint(m_vAttackPosOnTarget);
			Vector3 vTargetDir = v3TargetPos - transform.position;
			// Zeroing y keeps the facing direction flat, so the hull only yaws.
			vTargetDir.y = 0.0f;
			vTargetDir.Normalize();
			
			m_MovementBehaviour.TargetFaceDir = vTargetDir;
			m_MovementBehaviour.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.TowardsTarget;
		}
	}

	private void UpdateWeaponXRot()
	{
		if(m_TargetObjRef.Attackable != null)
		{
			m_TargetCannonRotEuler.Normalize();
			m_RotateCanonTimer += 0.7f * Time.deltaTime;
			// The start is the cannon's unit forward and the target is normalized above, so the
			// slerp moves between two unit directions.
			Quaternion targetCannonRotation = Quaternion.LookRotation(Vector3.Slerp(m_CannonStartRotEuler, m_TargetCannonRotEuler, m_RotateCanonTimer));
			Vector3 cannonBaseRot = targetCannonRotation.eulerAngles;
						
			// These checks and clamps act on the pitch angle in degrees.
			if(cannonBaseRot.x > 180.0f)
			{
				cannonBaseRot.x = cannonBaseRot.x-360.0f;
			}
			else 
			if(cannonBaseRot.x < -180.0f)
			{
				cannonBaseRot.x = cannonBaseRot.x+360.0f;
			}
			
			// eulerAngles gives 0..360. Example: 350 becomes -10 above, then is clamped here to a
			// weaponXRotMin of -5.
			if(cannonBaseRot.x>weaponXRotMax)
			{
				cannonBaseRot.x=weaponXRotMax;
			}
			
			if(cannonBaseRot.x<weaponXRotMin)
			{
				cannonBaseRot.x=weaponXRotMin;
			}
			
			// Only pitch is kept; yaw comes from turning the hull.
			cannonBaseRot.y = 0.0f;
			cannonBaseRot.z = 0f;
			weaponXRotTransform.localRotation = Quaternion.Euler(cannonBaseRot);
		}
	}
	
	protected override void HandleWaypointCommand_Weapon (WaypointCommand waypComm)
	{
		base.HandleWaypointCommand_Weapon (waypComm);
		
		// A zero parameter leaves the state unchanged; any other value starts an attack.
		if(waypComm.fCommandParam != 0.0f)
		{
			m_eBehaviourState = EBehaviourState.PreparingAttack;
			SelectTarget();
			if(stopWhenAttack)
			{
				m_MovementBehaviour.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.TowardsTarget;
			}
			else
			{
				m_MovementBehaviour.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.UnChanged;
			}
		}
		
		m_RotateCanonTimer = 0.0f;
		m_CannonStartRotEuler = weaponXRotTransform.forward;
		
		CalculateCannonTargetXRotation();
	}
	
	protected override void OnFinishShooting()
	{
		base.OnFinishShooting();
		
		m_eBehaviourState = EBehaviourState.Inactive;
		// With the weapon inactive, Process_PreparingAttacking only keeps the hull facing.
		m_bWeaponActive = false;
		if(stopWhenAttack)
		{
			m_MovementBehaviour.SetTargetSpeedMultiplier(1.0f);
		}
		
		m_MovementBehaviour.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.Forward;
	}
	
	private void OnShootBurst()
	{
		if(m_iNumBurstsToFire>0)
		{
			// The last burst ends shooting; otherwise a new target is selected for the next burst.
			m_iNumBurstsToFire--;
			
			if(m_iNumBurstsToFire==0)
			{
				OnFinishShooting();
			}
			else
			{
				m_bWeaponActive = true;
				m_eBehaviourState = EBehaviourState.PreparingAttack;
				SelectTarget();
			}
		}
		else 
		if(m_iNumBurstsToFire==-1)
		{
			m_bWeaponActive = true;
			m_eBehaviourState = EBehaviourState.PreparingAttack;
			SelectTarget();
		}
		
		m_RotateCanonTimer = 0.0f;
		m_CannonStartRotEuler = weaponXRotTransform.forward;
		
		CalculateCannonTargetXRotation();
	}
	
	private void Process_Inactive()
	{
	}

	protected virtual void Process_PreparingAttacking()
	{
		if(m_bWeaponActive)
		{
			if(m_MovementBehaviour && stopWhenAttack)
			{
				// Stops the vehicle each frame while preparing when stopWhenAttack is set.
				// OnFinishShooting restores full speed.
				m_MovementBehaviour.SetTargetSpeedMultiplier(0.0f);
			}

			if(Weapon.IsReady())
			{
				// Fires only when both hull yaw and cannon pitch are in tolerance and the weapon
				// accepts the shot; otherwise it keeps turning both.
				if(TargetIsInsideFacingAngle() && WeaponXRotIsCorrect())
				{
					if( Weapon.CanFire(m_TargetObjRef, m_vAttackPosOnTarget) )
					{
						Weapon.Fire();
						m_eBehaviourState = EBehaviourState.Attacking;
						OnBeginAttack();
					}
				}
				else
				{

					UpdateTargetToFacePos();
					UpdateWeaponXRot();
				}
			}
		}		

		UpdateTargetToFacePos();
	}
	
	private bool TargetIsInsideFacingAngle()
	{
		bool valid = false;
		if( m_TargetObjRef.IsValid() )
		{
			//Asume angle based on Forard vector and enemy direction
			float angleOut = PTMath.XZAngleBetweenVectors(transform.forward, (m_TargetObjRef.Attackable.transform.position-transform.position).normalized);
			// Strict bounds: an angle of exactly acceptableAngleShot fails.
			if(angleOut<acceptableAngleShot && angleOut>-acceptableAngleShot)
			{
				valid = true;
			}
		}
		return valid;
	}

	private bool WeaponXRotIsCorrect()
	{
		bool valid = false;
		Vector3 dir = weaponXRotTransform.forward;

		m_TargetCannonRotEuler.Normalize();
		// Both directions are converted into the cannon's local space before the ZY angle is
		// measured, and the result is compared with the pitch limits.
		float angleZY = PTMath.ZYAngleBetweenVectors(weaponXRotTransform.InverseTransformDirection(dir), weaponXRotTransform.InverseTransformDirection(m_TargetCannonRotEuler));
		// Ángulo negativo - a la izquierda positivo a la derecha,
		// Debe estar entre weaponXRotMax y weaponXRotMin
		if(!shootingInArc)
		{				
			if(angleZY<weaponXRotMax && angleZY>weaponXRotMin)
			{
				valid = true;
			}
		}
		else
		{
			if(angleZY<weaponXRotMax && angleZY>weaponXRotMin)
			{
				valid = true;
			}
		}
		return valid;
	}

	private void Process_AttackingActive(float fTimeStep)
	{
		UpdateTargetToFacePos();
	}
	
	protected virtual void OnBeginAttack()
	{
	}
	
	private Vector3 CalculateCanonOrientation( Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel )
	{
		ProjectileBomb bombProjectile = Weapon.ProjectilePrefab.GetComponent<ProjectileBomb>();
		
		float fGravity = bombProjectile.Gravity;
		float fTargetHeightAdjust = bombProjectile.TargetHeightAdjust;
		float fBaseTrajectoryHeight = bombProjectile.BaseTrajectoryHeight;
		float fHeightScaleByRange = bombProjectile.HeightScaleByRange;

		float fTime = 0.0f;
		// Only the launch velocity is used, as an aim direction; the flight time returned is
		// discarded.
		Vector3 vRes = Projectile.GetVelocityForShot(vFrom, vAt, vTargetVel, fGravity, fTargetHeightAdjust, fBaseTrajectoryHeight, fHeightScaleByRange, out fTime);
		
		return vRes;
	}
	
	private void CalculateCannonTargetXRotation()
	{
		if(m_TargetObjRef.Attackable != null)
		{
			Vector3 targetTrans = m_TargetObjRef.Attackable.transform.TransformPoint(m_vAttackPosOnTarget);
			
			if(shootingInArc)
			{
				m_TargetCannonRotEuler = CalculateCanonOrientation(weaponXRotTransform.position, targetTrans, m_TargetObjRef.Attackable.GetVelocity());
			}
			else
			{
				// Straight aim: the vector from the cannon to the attack point on the target.
				m_TargetCannonRotEuler = targetTrans - weaponXRotTransform.position;
			}
		}
	}
}
