/*
 * Fires homing missiles at burst targets, one missile per cooldown tick. BeginFiring resets the
 * shot counters and records the target. Update_Firing spends the cooldown timer and either
 * launches a missile or hands over to TargetNext once the target is invalid or its burst count is
 * used up. When an attack starts, Update_Facing turns the launcher toward the mean direction of
 * all valid targets. FireProjectile takes a missile from the pool and launches it with an
 * alternating side offset and a random angle.
 */
using UnityEngine;

public class PlayerMissileLauncher : PlayerCarapaceWeapon
{
	[SerializeField] float						m_shotCooldownTime = 0.1f;
	
	[SerializeField] ProjectileHomingMissile 	m_homingMissile;
	
	PlayerAttackBurstTarget				m_currentTarget;
	float								m_shotTimer;
	int									m_shotCount;
	int									m_totalShots;
	
	public override AttackDef AmmoDef
	{
		get { return m_homingMissile.AttackDef; }
	}
	
	/// <summary>
	/// Gets the burst damage attack info.
	/// </summary>
	/// <returns>The burst damage.</returns>
	public override AttackInfo GetBurstDamage()
	{	
		// The same AttackInfo object is reused and refilled for the player's current level on each
		// call, so every caller shares one instance.
		if(m_attackInfo == null)
		{
			m_attackInfo = new AttackInfo();
		}
		Player player = Game.GetInstance().GetPlayer();
		int playerLevel = player.GetLevel();
		
		m_homingMissile.AttackDef.GetAttackInfo(m_attackInfo, playerLevel);
		return m_attackInfo;
	}
	
	protected override void BeginFiring( PlayerAttackBurstTarget target )
	{
		m_shotCount = 0;
		// Starting the timer at the full cooldown delays the first missile by one cooldown, which
		// is 0.1 s by default.
		m_shotTimer = m_shotCooldownTime;
		m_totalShots = target.NumBursts;
		m_currentTarget = target;
		
		base.BeginFiring( target );
	}
	
	protected override bool WeaponCanTarget(AttackableObject obj)
	{
		if (obj.BaseType == AttackableLockType.GroundTroop)
		{
			return false;
		}
		else
		{
			return true;
		}
	}
	
	protected override void Update_Firing ()
	{
		m_shotTimer -= Time.deltaTime;
		
		if ( m_shotTimer <= 0.0f )
		{
			if ( m_currentTarget.AttackRef.IsValid() && m_shotCount < m_totalShots )
			{
				FireProjectile( m_currentTarget.AttackRef );
				m_shotTimer = m_shotCooldownTime;
				m_shotCount++;
			}
			else
			{
				// The timer is not reset on this branch and stays at or below zero, so the next
				// Update_Firing call checks again without waiting another cooldown.
				TargetNext(m_currentTarget);
			}
		}
	}
	
	protected override void Update_Facing ()
	{
		if ( m_attackTargets != null && m_attackTargets.Count > 0 && m_currentState == State.StartAttack )
		{
			m_endFacingVec = Vector3.zero;
			Vector3 averageVector = Vector3.zero;
			int validCount = 0;
			
			foreach (PlayerAttackBurstTarget axis in m_attackTargets)
			{
				if ( axis.AttackRef.IsValid() )
				{
					Vector3 worldTargetPos = axis.AttackRef.Attackable.GetWorldTargetPosition();
					Vector3 barrellPos = transform.position + m_barrellOffset;
					averageVector += Vector3.Normalize(worldTargetPos - barrellPos);
					validCount ++;
				}
			}
			
			if ( validCount > 0 )
			{
				// This is a mean of unit vectors and is not renormalized: two targets at right
				// angles give a vector of length about 0.71.
				averageVector /= (float)validCount;
				m_endFacingVec = averageVector;
				m_prevWorldRot = transform.rotation;
				m_rotTimer = 0.0f;
				m_currentState = State.Turning;
			}
		}
		
		TurnToTarget();
	}

	private void FireProjectile( AttackableObjectReference attackableRef )
	{
		ProjectileHomingMissile missile = (PTPoolManager.AllocFromPool( m_homingMissile.gameObject, PTPoolManager.EObjectType.Projectile ) as GameObject).GetComponent<ProjectileHomingMissile>();
        Vector3 sideVec =  this.transform.right * m_side * Random.Range(0.0f,m_launchOffset);
		// Flipping the sign alternates launches between the launcher's right and left sides.
		m_side *= -1.0f;

		// firing angle randomisation
		Quaternion firingRot = Quaternion.Euler(UnityEngine.Random.Range(-m_rotRandomisation,m_rotRandomisation),UnityEngine.Random.Range(-m_rotRandomisation,m_rotRandomisation),0.0f); // small range to left or rigth wrt missile forward
		Vector3 firingVec = transform.TransformDirection(firingRot * Vector3.forward);
		
		Player player = Game.GetInstance().GetPlayer();

		missile.Launch(transform.position+sideVec+m_barrellOffset, firingVec, attackableRef, player, sideVec, FactionType.DarkAngel);
	}
}
