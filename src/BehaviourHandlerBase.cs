/*
 * Base for NPC behaviour components. Init clears pause state and caches the AttackableObject and
 * Animator. ProcessCommand handles Pause commands, and Update counts down a timed pause before
 * calling OnComingOutOfPause.
 */
using UnityEngine;

public class BehaviourHandlerBase : MonoBehaviour
{
	protected static TalroLor s_Log = TalroLor.Create ("BehaviourHandler");

	private bool m_bPaused;
	protected bool m_bIndefinitePause;
	protected AttackableObject	m_Attackable;
	protected Animator			m_Animator;

	/// <summary>
	/// Seconds left in a timed pause, taken from the Pause command parameter.
	/// </summary>
	float m_fPauseDuration = 1.0f;

	protected virtual bool IsPaused()
	{
		return m_bPaused;
	}

	public virtual void Init()
	{
		m_bPaused = false;
		m_bIndefinitePause = false;


		m_Attackable = GetComponent<AttackableObject>();
		m_Animator	= GetComponent<Animator>();
	}

	public virtual void UnInit()
	{

	}
	
	protected virtual void Update()
	{
		// An indefinite pause never counts down, so in this class only Init clears it.
		if(m_bPaused && !m_bIndefinitePause)
		{
			m_fPauseDuration -= Time.deltaTime;
			if(m_fPauseDuration <= 0)
			{
				m_bPaused = false;
				OnComingOutOfPause();
			}
		}		
	}

	protected virtual void OnComingOutOfPause() {}

	public virtual void ProcessCommand(WaypointCommand waypComm)
	{
		switch(waypComm.eWaypointCommand)
		{
			case EWPCommand.Pause:
				HandleWaypointCommand_Pause(waypComm);
				break;
		}
	}

	public virtual void ProcessDefaultCommand()
	{
	}
	
	void HandleWaypointCommand_Pause(WaypointCommand waypComm)
	{
		// A parameter of 2.5 pauses for 2.5 seconds, while a negative parameter leaves the pause
		// state unchanged.
		if(waypComm.fCommandParam == 0)		// indefinite pause
		{
			m_bPaused = true;
			m_bIndefinitePause = true;
			m_fPauseDuration = 0;
		}
		else if(waypComm.fCommandParam > 0)
		{
			m_bPaused = true;
			m_bIndefinitePause = false;
			m_fPauseDuration = waypComm.fCommandParam;
		}
	}
	
	public static TalroLor GetLog()
	{
		return s_Log;
	}
}
