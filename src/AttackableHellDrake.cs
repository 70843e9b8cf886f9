/*
 * Large flying enemy that, when killed by a recorded attack, hands its body to the hover-to-land
 * movement component so it comes down onto the terrain below.
 */
using UnityEngine;
//-----------------------------------------------
[SelectionBase]
public class AttackableHellDrake : AttackableLargeEnemy
{
    private BehaviourHandlerMovementHoverToLand m_movementBehaviour = null;
    public override AttackableLockType BaseType
    {
        get
        {
            return AttackableLockType.Flying;
        }
    }

    // Use this for initialization
    protected override void Init()
    {
        base.Init();

        m_movementBehaviour = GetComponent<BehaviourHandlerMovementHoverToLand>();
    }

    public override void OnKilled(AttackInfo atk)
    {
        base.OnKilled(atk);

        // A null attack skips the landing. Otherwise the target speed is set to zero and the
        // downward ray's hit distance is passed as the height above ground.
        if (atk != null)
        {
            RaycastHit hit;
            if (Physics.Raycast(transform.position, Vector3.down, out hit, Mathf.Infinity, LayerHelper.TerrainAlignmentLayerMask()))
            {
                m_movementBehaviour.enabled = true;
                m_movementBehaviour.SetTargetSpeedMultiplier(0f);
                m_movementBehaviour.SetDistanceToGround(hit.distance);
            }            
        }       
    }
}
