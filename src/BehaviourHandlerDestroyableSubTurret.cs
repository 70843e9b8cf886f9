/*
 * Turret attack handler that stops attacking once IsDestroyed is set. Init clears the flag and
 * re-initialises the destructible body part.
 */
using UnityEngine;

public class BehaviourHandlerDestroyableSubTurret : BehaviourHandlerTurretAttack
{    
    bool m_isDestroyed = false;
    [SerializeField]
    AttackableDestructibleBodyPart m_destructibleBodyPart;

    public bool IsDestroyed
    {
        get
        {
            return m_isDestroyed;
        }
        set
        {
            m_isDestroyed = value;
        }
    }

    public override void Init()
    {
        base.Init();

        m_isDestroyed = false;

        m_destructibleBodyPart.Initialize();
    }

    protected override void Update_Attacking()
    {
        if (!m_isDestroyed)
        {
            base.Update_Attacking();
        }
    }
}
