/*
 * Base class for launchers that fire a timed series of bursts at one target at a time. When an
 * attack starts, it aims at the first queued target and moves to Turning. BeginFiring and
 * Update_Firing pace calls to FireBurst, which subclasses override, at one per cooldown until the
 * target is invalid or its NumBursts are spent.
 */
using UnityEngine;
using System.Linq;

public class PlayerRotatingLauncher : PlayerCarapaceWeapon 
{
	[SerializeField] float						m_shotCooldownTime = 0.1f;
	
	protected PlayerAttackBurstTarget				m_currentTarget;
	protected float									m_shotTimer;
	protected int									m_shotCount;
	protected int									m_totalShots;
	
	protected override void Update_Facing ()
	{
		if ( m_currentState == State.StartAttack && m_attackTargets != null && m_attackTargets.Count > 0 )
		{
			PlayerAttackBurstTarget firstTarget = m_attackTargets.First();
			Vector3 worldTargetPos = firstTarget.AttackRef.Attackable.GetWorldTargetPosition();
			Vector3 barrellPos = transform.position + m_barrellOffset;
			m_endFacingVec = Vector3.Normalize(worldTargetPos - barrellPos);
			m_prevWorldRot = transform.rotation;
			m_rotTimer = 0.0f;
			m_currentState = State.Turning;
		}
		
		TurnToTarget();
	}
	
	protected override void TargetNext ( PlayerAttackBurstTarget prev )
	{
		// The first entry is read only after the base call. Unlike Update_Facing, this method
		// leaves m_currentState unchanged.
		base.TargetNext( prev );
		
		if ( m_attackTargets != null && m_attackTargets.Count > 0 )
		{
			PlayerAttackBurstTarget firstTarget = m_attackTargets.First();
			Vector3 worldTargetPos = firstTarget.AttackRef.Attackable.GetWorldTargetPosition();
			Vector3 barrellPos = transform.position + m_barrellOffset;
			m_endFacingVec = Vector3.Normalize(worldTargetPos - barrellPos);
			m_prevWorldRot = transform.rotation;
			m_rotTimer = 0.0f;
		}
	}
	
	protected override void BeginFiring( PlayerAttackBurstTarget target )
	{
		m_shotCount = 0;
		m_shotTimer = m_shotCooldownTime;
		m_totalShots = target.NumBursts;
		m_currentTarget = target;
		
		base.BeginFiring(target);
	}
	
	protected override void Update_Firing()
	{
		m_shotTimer -= Time.deltaTime;
		
		// With the default 0.1 s cooldown and a NumBursts of 3, bursts fire at about 0.1, 0.2 and
		// 0.3 s, and at about 0.4 s control passes to TargetNext.
		if ( m_shotTimer <= 0.0f )
		{
			if ( m_currentTarget.AttackRef.IsValid() && m_shotCount < m_totalShots )
			{
				FireBurst();
				m_shotTimer = m_shotCooldownTime;
				m_shotCount++;
			}
			else
			{
				TargetNext(m_currentTarget);
			}
		}
	}
	
	protected virtual void FireBurst()
	{
		
	}
}
