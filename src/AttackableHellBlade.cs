/*
 * Hover vehicle variant that drives an Animator "Direction" parameter as a banking lean, taken
 * from its tilt-movement turn state, while its face-target attack is inactive. While attacking, it
 * eases that lean back to zero and then switches the Animator off. On death it keeps the hover
 * vehicle's own kill handling and adds a debris explosion whose extra velocity points forward and
 * scales with current speed. It also deals area damage reaching two units ahead and despawns at
 * once.
 */
using UnityEngine;
//-----------------------------------------------
[SelectionBase]
public class AttackableHellBlade : AttackableHoverVehicle
{
    Animator m_animator = null;
    BehaviourHandlerFaceTargetAttack m_attackBehaviour = null;
    BehaviourHandlerWaypointTiltMovement m_tiltMovementBehaviour = null;

    [SerializeField]
    private float m_explosionDebrisVelocityForce = 3f;
    // Use this for initialization
    protected override void Init()
    {
        base.Init();

        m_animator = GetComponent<Animator>();
        m_tiltMovementBehaviour = GetComponent<BehaviourHandlerWaypointTiltMovement>();
        // Update and OnKilled use all three cached components without null checks, so the prefab
        // needs each of them.
        m_attackBehaviour = GetComponent<BehaviourHandlerFaceTargetAttack>();
        //disable rotation
        m_tiltMovementBehaviour.ForkRotationEnabled = false;
    }

	// Update is called once per frame
	protected override void Update ()
    {
        base.Update();

        bool isAttackInactive = m_attackBehaviour.IsInactive();

        if (isAttackInactive)
        {
            if (!m_animator.enabled)
            {
                m_animator.enabled = true;
            }

            float directionTowardDefault = m_animator.GetFloat("Direction");
            // Moves 15% of the way each frame toward minus the turn direction times 1.5 times the
            // speed multiplier; from 0, with turn 1 and multiplier 1, the target is -1.5 and the
            // new value -0.225.
            float targetDirectiong = Mathf.Lerp(directionTowardDefault, -m_tiltMovementBehaviour.TurnDirection * 1.5f * m_tiltMovementBehaviour.CurrentSpeedMultiplier, 0.15f);
            m_animator.SetFloat("Direction", targetDirectiong);
        }
        else if (m_animator.enabled)
        {
            float target = m_animator.GetFloat("Direction");
            // While attacking, the lean decays toward zero at one unit per second and snaps to
            // zero inside ±0.05. The Animator is disabled on a later frame, once the value reads
            // exactly zero; a lean of 0.5 takes about 0.45 seconds to reach the snap band.
            if (target == 0)
            {
                m_animator.enabled = false;    
            }
            else if (target > 0.05f)
            {
                target -= 1f * Time.deltaTime;
                m_animator.SetFloat("Direction", target);
            }
            else if (target < -0.05f)
            {
                target += 1f * Time.deltaTime;
                m_animator.SetFloat("Direction", target);
            }
            else
            {
                target = 0f;
                m_animator.SetFloat("Direction", target);
            }
        }
	}

    public override void OnKilled(AttackInfo atk)
    {
        base.OnKilled(atk);
        
        // The debris is allocated from the first explosion prefab and raised one unit above the
        // body.
        GameObject fx = PTPoolManager.AllocExplosionDebisWithCustomAdditionalVelocityFromPool(m_FirstExplosionPrefab, PTPoolManager.EObjectType.FX, transform.forward * m_explosionDebrisVelocityForce * m_tiltMovementBehaviour.CurrentSpeedMultiplier);
        fx.transform.position = transform.position + new Vector3(0f, 1f, 0f);
        fx.transform.rotation = transform.rotation;

        ExplosionPooled expl = fx.GetComponent<ExplosionPooled>();
        if ( null != expl )
        {
            expl.ApplyBlastAOE( transform.position, transform.position + transform.forward * 2, m_iLevel );
        }

        Game.GetInstance().GetCameraManager().TriggerSmallShake();

        // Despawns immediately rather than waiting for the crash states the base class has just
        // set up.
        DespawnNow();
    }
}
