/*
 * Swaps the two front wheels for separate pooled wheel objects when the buggy is killed, placing
 * them at the original wheels' pose, hiding the originals and pushing the copies apart sideways.
 * Init shows the original wheels again, undoing the hiding done in OnKilled.
 */
using UnityEngine;
using System;

public class AttackableWarBuggy : AttackableGroundVehicle
{
    [SerializeField]
    private Disappearing_PoolObject m_wheelPrefab;
    [SerializeField]
    private Transform m_frontWheelLeft;
    [SerializeField]
    private Transform m_frontWheelRight;
    [SerializeField]
    private float m_ExplosionForceMultiplier = 2f;
    [SerializeField]
    private float m_explosionRandomMinFactor = 0.8f;
    [SerializeField]
    private float m_explosionRandomMaxFactor = 1.2f;

    public override AttackableLockType BaseType { get { return AttackableLockType.GroundFastMover; } }

    protected override void Init()
    {
        base.Init();
        m_frontWheelLeft.gameObject.SetActive(true);
        m_frontWheelRight.gameObject.SetActive(true);
    }

    public override void OnKilled(AttackInfo atk)
    {
        base.OnKilled(atk);

        //replace wheels with disappearing PTpoolobject
        GameObject leftGO = PTPoolManager.AllocFromPool(m_wheelPrefab.gameObject, PTPoolManager.EObjectType.FX);
        GameObject rightGO = PTPoolManager.AllocFromPool(m_wheelPrefab.gameObject, PTPoolManager.EObjectType.FX);
        // Each pooled wheel copies the world position and rotation of the wheel it replaces, so
        // the swap is not visible before the forces act.
        leftGO.transform.position = m_frontWheelLeft.position;
        leftGO.transform.rotation = m_frontWheelLeft.rotation;
        rightGO.transform.position = m_frontWheelRight.position;
        rightGO.transform.rotation = m_frontWheelRight.rotation;

        // hide original wheels
        m_frontWheelLeft.gameObject.SetActive(false);
        m_frontWheelRight.gameObject.SetActive(false);

        // add explosion forces
        float totalForce = UnityEngine.Random.Range(m_explosionRandomMinFactor, m_explosionRandomMaxFactor) * (m_ExplosionForceMultiplier * atk.Damage);
        // The force grows with the attack's damage: with the defaults (multiplier 2, random factor
        // 0.8 to 1.2) and 50 damage, totalForce falls between 80 and 120. The left wheel is pushed
        // along the buggy's negative right axis and the right wheel along its positive right axis.
        leftGO.rigidbody.AddForce(-transform.right * totalForce);
        rightGO.rigidbody.AddForce(transform.right * totalForce);
    }

}
