/*
 * Player key event sub that builds its PlayerCommand from the inherited command type and argument
 * plus its own serialized movement speed.
 */
using System;
using UnityEngine;

/// <summary>
///     Player-level key event sub.
/// </summary>
[Serializable]
public class KeyEventSub_Player : KeyEventSub_Command
{
    [SerializeField] private EPlayerCommand m_plrCommandType;
    [SerializeField] private EWPCommandDirection m_moveDirection;

    [SerializeField] private EPlayerMovementSpeed m_movementSpeed =
        EPlayerMovementSpeed.Walk;


    public override WaypointCommand GetWaypointData()
    {
        // Built on the first call and returned unchanged on every later one.
        if (m_command == null)
        {
            m_command = new PlayerCommand(m_commandType, m_commandArg,
                m_movementSpeed);
        }

        return m_command;
    }
}
