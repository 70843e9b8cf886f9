/*
 * Serializable pair of a listener ID and the subscriptions to register with that listener; the
 * subscription list is created on demand, so GetKeyEventSubs never returns null.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class KeyEventResponder
{
    [SerializeField] private KeyEventSubList m_KeyEventSubsList;
    [SerializeField] private string m_sListenerID = string.Empty;

    public string GetListenerID()
    {
        return m_sListenerID;
    }

    public void SetListenerID( string newID )
    {
        m_sListenerID = newID;
    }

    public List<KeyEventSub> GetKeyEventSubs()
    {
        if( m_KeyEventSubsList == null )
        {
            m_KeyEventSubsList = new KeyEventSubList();
        }

        return m_KeyEventSubsList.GetKeyEventSubs();
    }
}
