/*
 * Pairs an attackable reference with its HUD marker and an additional-attack flag, stamping the
 * lock time on construction; GetPosition reads through the reference.
 */
using UnityEngine;

public class PlayerLockedTarget
{
	public AttackableObjectReference m_AttackableRef;

	public HUDLockedTarget m_HUDLockedTarget;

	public bool m_bAdditionalAttack;

	public float m_fTimeLocked;

	public PlayerLockedTarget(AttackableObjectReference atkRef, HUDLockedTarget hudItem, bool bAdditionalAttack)
	{
		this.m_AttackableRef = atkRef;
		this.m_HUDLockedTarget = hudItem;
		this.m_bAdditionalAttack = bAdditionalAttack;
		// Unscaled real time, unaffected by Time.timeScale.
		this.m_fTimeLocked = Time.realtimeSinceStartup;
	}

	public Vector3 GetPosition()
	{
		return this.m_AttackableRef.Attackable.GetPosition();
	}
}
