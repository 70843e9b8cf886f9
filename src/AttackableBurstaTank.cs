/*
 * A ground vehicle that recoils whenever its main weapon fires. The weapon's OnShoot callback,
 * OnShotFired, records the hull and cannon positions and restarts a timer. While the tank is
 * alive, Update disables waypoint movement and pushes both parts backward along their forward axes
 * by two animation curves sampled at elapsed time over duration, then re-enables movement once the
 * duration has passed. OnReturnToPool restores the cannon pose if a recoil was in progress.
 */
using UnityEngine;

public class AttackableBurstaTank : AttackableGroundVehicle
{
	[SerializeField] private NPCWeapon m_mainNPCWeapon = null;
	[SerializeField] private BehaviourHandlerWaypointMovement m_movementBehaviourHandler = null;

	[SerializeField] private AnimationCurve 	m_shotMoveAnimCurve = null;
	[SerializeField] private AnimationCurve 	m_canonShotMoveAnimCurve = null;
	[SerializeField] private Transform 	 		m_canonTransform = null;

	private bool m_animateShotMove = false;
	private float m_currentShotMoveTimer = 0;

	[SerializeField] float m_ShotMoveAnimDuration = 1.0f;

	private Vector3 m_ShotStartPos = Vector3.zero;
	private Vector3 m_canonShotStartPos = Vector3.zero;

	protected override void Init()
	{
		base.Init();

		// Assigning replaces any callback previously set on the weapon.
		m_mainNPCWeapon.OnShoot = OnShotFired;
		m_movementBehaviourHandler.enabled = true;
		m_animateShotMove = false;

		m_canonTransform.parent.localRotation = Quaternion.Euler( new Vector3(0, 0, 0) );
	}

	protected override void Update()
	{
		base.Update();

		if( !IsDead() && m_animateShotMove )
		{
			m_currentShotMoveTimer += Time.deltaTime;
			// Disabled every animated frame so waypoint movement cannot overwrite the recoil
			// position.
			m_movementBehaviourHandler.enabled = false;

			// The curve value is how far behind the start point the hull sits, e.g. timer 0.5 with
			// duration 1 samples the curve at 0.5.
			transform.position = m_ShotStartPos - (transform.forward * m_shotMoveAnimCurve.Evaluate( m_currentShotMoveTimer/m_ShotMoveAnimDuration ) );
			m_canonTransform.position = m_canonShotStartPos - (m_canonTransform.forward * m_canonShotMoveAnimCurve.Evaluate( m_currentShotMoveTimer/m_ShotMoveAnimDuration ) );

			// The last frame samples the curve at or past 1 before movement is handed back.
			if( m_currentShotMoveTimer >= m_ShotMoveAnimDuration )
			{
				m_movementBehaviourHandler.enabled = true;
				m_animateShotMove = false;
			}
		}
	}

	private void OnShotFired()
	{
		m_ShotStartPos = transform.position;
		m_canonShotStartPos = m_canonTransform.position;
		m_animateShotMove = true;
		m_currentShotMoveTimer = 0;
	}

	public NPCWeapon GetMainWeapon()
	{
		return m_mainNPCWeapon;
	}

	public override void OnReturnToPool()
	{
		// The cannon is only reset when a recoil was cut short.
		if( m_animateShotMove )
		{
			m_canonTransform.localPosition = Vector3.zero;
			m_canonTransform.parent.localRotation = Quaternion.Euler( new Vector3(0, 0, 0) );
		}

		// This also covers a tank that died mid-recoil, since Update stops animating once it is
		// dead and movement stays disabled.
		m_movementBehaviourHandler.enabled = true;
		base.OnReturnToPool();
	}
}
