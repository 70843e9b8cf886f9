/*
 * Holds the process-wide registry of listeners by ID and the single active listener, created
 * lazily on the first GetInstance call. Listeners register from Init, and CheckBounds switches
 * which one is active.
 */
using System.Collections.Generic;

//=====================================================================
public class KeyEventManager
{
    private static KeyEventManager s_Instance;

    /// <summary>
    /// At most one listener is active; null until one claims it and again after the active one's
    /// box is left.
    /// </summary>
    private KeyEventListener                                m_activeListener;
    private Dictionary<string, KeyEventListener>            m_listeners = new Dictionary<string, KeyEventListener>();

    public static KeyEventManager GetInstance()
    {
        if( s_Instance == null )
        {
            s_Instance = new KeyEventManager();
        }

        return s_Instance;
    }

    public void SetActiveListener(KeyEventListener activeListener)
    {
        m_activeListener = activeListener;
    }

    public KeyEventListener GetActiveListener()
    {
        return m_activeListener;
    }

    ////Key Event Listener List
    public void AddListener(string id, KeyEventListener listener)
    {
        // A repeated ID replaces the earlier listener, so lookups find the last one registered
        // under that ID.
        if( m_listeners.ContainsKey( id ) )
        {
            // Was this added twice?
            m_listeners[id] = listener;
        }
        else
        {
            m_listeners.Add( id, listener );
        }
    }

    public void RemoveListener( string id )
    {
        if( !m_listeners.ContainsKey( id ) )
        {
            return;
        }
        else
        {
            m_listeners.Remove( id );
        }
    }

    /// <summary>
    /// Returns null for an unknown ID instead of throwing.
    /// </summary>
    public KeyEventListener GetListenerByID( string id )
    {
        if( !m_listeners.ContainsKey( id ) )
        {
            return null;
        }
        return m_listeners[id];
    }
}
