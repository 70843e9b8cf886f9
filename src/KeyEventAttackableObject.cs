/*
 * On Start, finds a KeyEventListener by the responder's listener ID and subscribes to it once for
 * each KeyEventSub, so that matching commands reach the OnProcessCommand of the AttackableObject
 * on the same GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class KeyEventAttackableObject : KeyEventObject
{
	protected AttackableObject m_attackableObj;
	
	protected override void Start()
	{
		m_attackableObj = GetComponent<AttackableObject>();
		
		if (m_KeyEventResponder == null)
		{
			m_KeyEventResponder = new KeyEventResponder();
		}

		List<KeyEventSub> subs = m_KeyEventResponder.GetKeyEventSubs();

		string listenerID = m_KeyEventResponder.GetListenerID();
		if (listenerID != string.Empty)
		{
			foreach (KeyEventSub sub in subs)
			{
				KeyEventListener listener = KeyEventManager.GetInstance().GetListenerByID(listenerID);
				if (listener != null)
				{
					KeyEventListener.OnCommandNotify notifyFunc = null;
					// Without an AttackableObject the subscription still happens, with null
					// callbacks.
					if (m_attackableObj != null)
					{
						notifyFunc = new KeyEventListener.OnCommandNotify(m_attackableObj.OnProcessCommand);
					}
					// m_sRefID is passed by ref so Subscribe can assign it.
					listener.Subscribe (sub, notifyFunc, notifyFunc, ref m_sRefID);
				}
			}
		}
	}
}
