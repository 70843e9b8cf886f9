/*
 * Shows assert and exception messages in one on-screen panel, one at a time. The instance stores
 * itself as a static singleton in Awake. A message arriving while the panel is visible is queued,
 * up to 20; DismissAssert hides the panel and shows the next queued message. The title and every
 * image in m_colourables take the assert or exception colour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.Assertions;
using UnityEngine.UI;

//--------------------------------------------------------------------------
/// Called from PTDebug.Assert;
public class PTOnScreenAsserts: MonoBehaviour
{
    private static PTOnScreenAsserts s_instance;
	
	public GameObject m_AssertRoot;
	public PTTextMeshPro m_AssertInfo;
	public PTTextMeshPro m_AssertCallStack;
	public PTTextMeshPro m_AssertTitle;

	public Color m_assertColor;
	public Color m_exceptionColor;

	public Image[] m_colourables;

	private bool m_isException;

	private struct QueuedAssert
	{
		public string m_info;
		public string m_callStack;
		public bool m_isException;

		public QueuedAssert (string info, string callStack, bool isException)
		{
			m_info = info;
			m_callStack = callStack;
			m_isException = isException;
		}
	}

	private Queue<QueuedAssert> m_AssertQueue = new Queue<QueuedAssert>();

	private void Awake()
	{
		s_instance = this;
	}

	public static PTOnScreenAsserts GetInstance()
	{
		return s_instance;
	}


	// Update is called once per frame
	void Update()
	{
	}

    public void DisplayAssert(string info, string callStack)
    {
        if(!m_AssertRoot.activeInHierarchy)
        {
            ShowAssert(info, callStack, false);
        }
        else
        {
            QueueAssert(info, callStack, false);
        }
    }

	public void DisplayException(string info, string callStack)
	{
		if(!m_AssertRoot.activeInHierarchy)
		{
			ShowAssert(info, callStack, true);
		}
		else
		{
			QueueAssert(info, callStack, true);
		}
	}

	private void ShowAssert(string info, string callstack, bool exception)
	{					
		m_AssertRoot.SetActive(true);
		m_AssertInfo.text = info;
		m_AssertCallStack.text = callstack;
		m_isException = exception;

		UpdateTitle();
	}

	private void QueueAssert(string info, string callstack, bool exception)
	{
		// Once 20 are queued, further messages are dropped, but the title is still refreshed.
		if(m_AssertQueue.Count < 20)
		{
			m_AssertQueue.Enqueue(new QueuedAssert(info, callstack, exception));
		}

		UpdateTitle();
	}

	private void UpdateTitle()
	{
		// Adds one for the message on screen; two queued give "ASSERT! (3)".
		int queueSize = m_AssertQueue.Count + 1;
		if(m_isException)
		{				
			if(queueSize <= 1)
			{
				m_AssertTitle.text = "UNITY EXCEPTION!";
			}
			else
			{
				m_AssertTitle.text = "UNITY EXCEPTION! (" + queueSize + ")";
			}	

			m_AssertTitle.color = m_exceptionColor;
		}
		else
		{
			if(queueSize <= 1)
			{
				m_AssertTitle.text = "ASSERT!";
			}
			else
			{
				m_AssertTitle.text = "ASSERT! (" + queueSize + ")";
			}		

			m_AssertTitle.color = m_assertColor;
		}

		foreach(Image colourable in m_colourables)
		{
			colourable.color = m_isException ? m_exceptionColor : m_assertColor;
		}
	}
	
	/// <summary>
	/// Hiding before showing the next message means DisplayAssert shows an incoming message
	/// directly whenever the queue is empty.
	/// </summary>
	public void DismissAssert()
	{
        m_AssertRoot.SetActive(false);

		if(m_AssertQueue.Count > 0)
		{
			QueuedAssert assert = m_AssertQueue.Dequeue();

			ShowAssert(assert.m_info, assert.m_callStack, assert.m_isException);
		}
	}
}
