/*
 * Base subscription data edited in the inspector: the event to wait for, the public method name
 * KeyEventObject binds by reflection, a data string passed to that method, and whether matching an
 * already-fired event disables the listener's later subscriptions.
 */
using UnityEngine;

public class KeyEventSub
{
	[SerializeField] protected bool 	m_UnsubscribeAll = false;
    [SerializeField] protected string	m_EventID = string.Empty;
    [SerializeField] protected string	m_FunctionName = string.Empty;
    [SerializeField] protected string 	m_Data = string.Empty;

    //---------------------------------------------------------
    // GETTERS AND SETTERS
    public string GetData()
    {
        return m_Data;
    }

    public string GetEventID()
    {
        return m_EventID;
    }
    public void SetEventID( string id )
    {
        m_EventID = id;
    }

    public string GetFunctionName()
    {
        return m_FunctionName;
    }

    public bool GetUnsubscribeAll()
    {
        return m_UnsubscribeAll;
    }
}
