/*
 * Level action that sets the player's requested movement speed and direction, either always or
 * only while the weapon is not idle, and completes in the same frame either way.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelAction_PlayerSpeed : LevelAction
{
    [SerializeField]
    private EPlayerMovementCondition m_targetSpeedCondition;

    [SerializeField]
    private EPlayerMovementSpeed m_targetSpeed = EPlayerMovementSpeed.Walk;

    [SerializeField]
    private float m_directionMul = 1.0f;

    protected override bool Process(float fTimeStep)
    {
        PlayerMovement l_movement = Game.GetInstance().GetPlayer().GetMovement();


        if (m_targetSpeedCondition == EPlayerMovementCondition.Always)
        {
            l_movement.RequestSpeed(m_targetSpeed);
            l_movement.SetDirection(m_directionMul);
        }
        else if (m_targetSpeedCondition == EPlayerMovementCondition.IsShooting)
        {
           // If the weapon is idle when this runs, nothing changes and the action is not retried,
           // since it still returns true.
           if (PlayerWeaponControl.GetInstance().State != WeaponControlState.Idle)
           {
               l_movement.RequestSpeed(m_targetSpeed);
               l_movement.SetDirection(m_directionMul);
               l_movement.SetWaitingToStopShootingToResumeSpeed();
           }
        }

        return true;
    }

    protected override void Reset()
    {
    }

    public override string GetEditorName()
    {
        return "PlayerSpd";
    }
}
