/*
 * Base for events that stay Processing until their InternalProcess override returns true, at which
 * point Process marks them Done. Reset calls InternalReset and puts the event back to Ready.
 */
using UnityEngine;

public class KeyEvent
{
	public enum State
	{
		Invalid,
		Ready, 
		Processing, 
		Done
	}
	
	public KeyEvent.State m_State;
	public string m_RefID = string.Empty;

	public KeyEvent()
	{
		// Any InternalReset override runs here, before a subclass constructor body has run.
		Reset();
	}

	public virtual string GetDebugString()
	{
		return string.Empty;
	}

	public virtual string GetEditorName()
	{
		return "!ERROR!";
	}

	public string GetID()
	{
		return m_RefID;
	}

	public void Reset()
	{
		InternalReset();
		m_State = State.Ready;
	}

	virtual protected void InternalReset()
	{
	}

	public bool Process()
	{
		bool turnedOn = InternalProcess();
		
		m_State = (turnedOn == false) ? State.Processing : State.Done;
		return turnedOn;
	}
	
	virtual protected bool InternalProcess()
	{
		return true;
	}

	public bool IsDone()
	{
		return (m_State == State.Done);
	}
}
