/*
 * Subscription carrying a waypoint command; its serialized fields are copied into one
 * WaypointCommand the first time GetWaypointData is called.
 */
using UnityEngine;
using System;


[Serializable]
public class KeyEventSub_Command : KeyEventSub
{
    [SerializeField] private UnityEngine.Object m_commandObj;
    [SerializeField] protected float m_commandArg;
	[SerializeField] protected bool m_commandArgBool;
    protected WaypointCommand m_command;
    [SerializeField] protected EWPCommand m_commandType = EWPCommand.Pause;

	//For FSM, so they don't have to parse
    [SerializeField] protected string m_commandArgStr = string.Empty;
    [SerializeField] protected string m_commandTargetIDStr = string.Empty;

     //---------------------------------------------------------
    // GETTERS AND SETTERS
    public virtual WaypointCommand GetWaypointData()
    {
        // Built once and cached, so every caller and every subscriber gets the same instance, and
        // field edits after the first call are not picked up.
        if( m_command == null )
        {
            m_command = new WaypointCommand( m_commandType, m_commandArg );
			m_command.oCommandObjParam = m_commandObj;
            m_command.bCommandObjParam = m_commandArgBool;
			m_command.sCommandObjParam = m_commandArgStr;
			m_command.sTargetIDParam = m_commandTargetIDStr;
        }

        return m_command;
    }
}
