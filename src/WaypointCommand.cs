/*
 * Serializable command records: a command type with generic number, string, object and flag
 * parameters whose meaning depends on that type, plus a player variant that carries a movement
 * speed.
 */
using System;
using UnityEngine;

[System.Serializable]
public class WaypointCommand : System.Object 
{
	public WaypointCommand ()
	{
		eWaypointCommand = EWPCommand.SetDirection;
		fCommandParam = 0.0f;
	}
	
	public WaypointCommand ( EWPCommand eCommand, float fCommandParam = 0.0f )
	{
		this.eWaypointCommand = eCommand;
		this.fCommandParam = fCommandParam;
	}
	
	public EWPCommand			eWaypointCommand;
	/// <summary>
	/// The sequencer reads this as seconds for Pause and as a 1-based step number for a sequence
	/// goto.
	/// </summary>
	public float				fCommandParam;
	/// <summary>
	/// Health-ratio threshold for the sequencer's goto conditions.
	/// </summary>
	public float				fCommandParam2;
	public string				sCommandObjParam = string.Empty;
	public UnityEngine.Object	oCommandObjParam;
	public bool					bCommandObjParam;
	public bool					bCommandObjParam2;
	public string				sTargetIDParam = string.Empty;
	public EWPCondition			eWaypointCommParam;
}


public class PlayerCommand : WaypointCommand
{
	/// <summary>
	/// The parameterless base constructor runs first, and then the type and parameter are
	/// overwritten.
	/// </summary>
	public PlayerCommand ( EWPCommand eCommand, float fCommandParam, EPlayerMovementSpeed eMoveSpeed )
	{
		this.eWaypointCommand = eCommand;
		this.fCommandParam = fCommandParam;
		m_movementSpeed = eMoveSpeed;
	}

	public EPlayerMovementSpeed MovementSpeed
	{
		get{ return m_movementSpeed; }
	}

	private EPlayerMovementSpeed	m_movementSpeed;

}
