using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Attack component dedicated to dropping bombs, feature missile rain target seeking.
/// </summary>
public class BehaviourHandlerBombAttack : BehaviourHandlerAttack
{
    /// <summary>
    /// The list of all bombs that can be dispensed.
    /// </summary>
    public List<Transform> BombLaunchTransforms; // The list of all bomb spawns avaliable
    private List<Transform> UnusedBombLaunchTransform = new List<Transform>(); // The list of bombs that are remaining for dispensing
    private Transform LastTransformToBeUsed; // Cache variable for the selected bomb dispenser

    /// <summary>
    /// Maximum angle from the forward direction at which the target may be bombed
    /// </summary>
    public float MaxYAngle = 35.0f;

    /// <summary>
    /// The max range of the bomb rain
    /// </summary>
    public float MaxRange = 30.0f;

    /// <summary>
    /// The minimum range of the bomb rain
    /// </summary>
    public float MinRange = 10.0f;

    /// <summary>
    /// The minimum height the bomb rain can be at
    /// </summary>
    public float MinHeight = 5.0f;

    /// <summary>
    /// Initializes the Attack Behaviour and gets it ready for use.
    /// </summary>
    public override void Init()
    {
        base.Init();
        foreach (Transform BombLaunchTransform in BombLaunchTransforms) // Initializes the bomb spawn transformsfirst
        {
            BombLaunchTransform.gameObject.SetActive(true);
        }

        // The pool is refilled from the full list on every Init, so each launch point fires at
        // most once per Init. Once the pool is empty, no more bombs are dropped.
        if(UnusedBombLaunchTransform != null) { UnusedBombLaunchTransform.Clear(); }
        foreach (Transform BombLaunchTransform in BombLaunchTransforms)
        {
            UnusedBombLaunchTransform.Add(BombLaunchTransform);
        }

        // Assignment replaces any listener set before on this weapon.
        Weapon.OnShoot = OnBombLaunched; // OnShoot Event Listener.
    }

    /// <summary>
    /// Updates the Attacking Component
    /// </summary>
    protected override void Update_Attacking()
    {
        if (m_bWeaponActive && Weapon.IsReady())
        {
            SelectTarget();
            if (Weapon.CanFire(m_TargetObjRef, m_vAttackPosOnTarget) && UnusedBombLaunchTransform.Count > 0) // Check if we are able to fire on the target from current position
            {
                Vector3 AttackPos = m_TargetObjRef.Attackable.transform.TransformPoint(m_vAttackPosOnTarget); // Position of the target
                Vector3 TargetDir = AttackPos - transform.position; // Direction from us to the target.

                LastTransformToBeUsed = UnusedBombLaunchTransform[Random.Range(0, UnusedBombLaunchTransform.Count - 1)];
                Vector3 BombLaunchPos = LastTransformToBeUsed.position;

                // The launch point must be more than MinHeight above the aim point.
                bool bHeight = BombLaunchPos.y > AttackPos.y + MinHeight;
                // Range is horizontal because height is dropped first. Example: a target 20 m away
                // and 15 m below gives range 20, inside 10 to 30.
                TargetDir.y = 0.0f;
                float RangeMag = TargetDir.magnitude;
                bool bRange = (RangeMag > MinRange && RangeMag < MaxRange);

                Vector3 AttackerDir;
                AttackerDir = transform.forward;
                AttackerDir.y = 0.0f;
                TargetDir.Normalize();
                AttackerDir.Normalize();
                // cos(35°) is about 0.82. A larger dot means the target lies within 35° either
                // side of forward, in the horizontal plane.
                float cosValue = Mathf.Cos(Mathf.Deg2Rad * MaxYAngle);
                bool bAngle = Vector3.Dot(TargetDir, AttackerDir) > (cosValue);

                if (bHeight)
                {
                    if (bRange)
                    {
                        if (bAngle)
                        {
                            // The point is removed and set as the launch transform before Fire, so
                            // the OnShoot listener hides this same point and it is not chosen
                            // again.
                            UnusedBombLaunchTransform.Remove(LastTransformToBeUsed);
                            Weapon.ShotLaunchDataList[0].LaunchTransform = LastTransformToBeUsed;
                            Weapon.Fire();

                            // fire finite number of bursts
                            if (m_iNumBurstsToFire > 0)
                            {
                                m_iNumBurstsToFire--;

                                if (m_iNumBurstsToFire == 0)
                                {
                                    OnFinishShooting();
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// OnShoot Event Listener
    /// </summary>
    void OnBombLaunched()
    {
        // The hidden launch point is shown again only by Init.
        Weapon.ShotLaunchDataList[0].LaunchTransform.gameObject.SetActive(false);
    }
}
