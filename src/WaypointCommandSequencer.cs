/*
 * Steps through a serialized list of waypoint commands for one attackable object. Init starts at
 * step 0 and triggers it. Process, called each frame, runs the pause countdown; once the current
 * step is marked finished, it moves to the next step and triggers it. Pause and goto steps are
 * handled here, and every other type is passed to the object and ends when
 * OnCurrentWaypointCommandFinished is called. After the last step the index returns to -1 and
 * IsInitialised reports false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WaypointCommandSequencer : MonoBehaviour
{
	public void Init(AttackableObject controlledAO)
	{
		// The list must not be empty, because the first step is triggered straight away.
		m_WCProcessingIndex = 0;

		m_attackableObject = controlledAO;

		TriggerWaypointCommand();
	}

	public bool IsInitialised()
	{
		return m_WCProcessingIndex != k_unInitializedProcessingIndex;
	}
	
	/// <summary>
	/// Valid only while IsInitialised is true, since afterward the index is -1 and the list lookups
	/// would throw. Returns true only on the call that finishes the last step.
	/// </summary>
	public bool Process()
	{
		//do timer before check otherwise on first call will thut down instantly

		DecrementPauseTimer();
		
		bool bWaypointCommandSequenceFinished = false;
		
		// A Pause of 0 seconds is marked finished by the countdown above and advanced in this same
		// call.
		if (CheckCurrentWaypointCommandFinished())
		{
			m_WCProcessingIndex++;
			if (m_WCProcessingIndex >= m_waypointCommandActionList.Count)
			{
				OnSequenceCompleted();
				bWaypointCommandSequenceFinished = true;
			}
			else
			{
				TriggerWaypointCommand();
			}
		}		
		
		return bWaypointCommandSequenceFinished;
	}
	
	
	private bool CheckCurrentWaypointCommandFinished()
	{
		return m_waypointCommandActionList[m_WCProcessingIndex].m_finished;
	}

	private void TriggerWaypointCommand()
	{
		// Clearing the flag first lets a step run again after a goto.
		m_waypointCommandActionList[m_WCProcessingIndex].m_finished = false;
		
		WaypointCommand currentCommand = m_waypointCommandActionList[m_WCProcessingIndex].m_waypointCommand;
		switch( currentCommand.eWaypointCommand )
		{
			case EWPCommand.Pause:
			{
				StartWaitFor( currentCommand.fCommandParam );
				break;
			}
			case EWPCommand.WaypCommSeqGOTO:
				SequencerGoToStep ( currentCommand );
				break;
			default:
				m_attackableObject.ProcessCommand( currentCommand );
	            break;
		}
	}

	private void SequencerGoToStep( WaypointCommand wc )
	{
		bool goToCondSatisfied = IsGoToConditionSatisfied( wc );	
		if( goToCondSatisfied )
		{
			// - 1 because Command indexs start at 1 (although the script will need to compensate for references)
			// The addition of - 1 is because we need to back from an increment process refactor
			int goToIndex = Mathf.FloorToInt( wc.fCommandParam - 1 );
			// Reset any commands that have been marked as completed so they can re-trigger when we Goto
			for( int i = goToIndex; i <= m_WCProcessingIndex; i++ )
			{
				m_waypointCommandActionList[i].m_finished = false;
			}

			// A step number of 3 gives index 2. For a backward jump, the steps from the target up
			// to the goto were reset above so they replay; for a forward jump nothing is reset.
			m_WCProcessingIndex = goToIndex;
			TriggerWaypointCommand();			
		}
		else
		{
			// Trigger conditions not met, trigger next command this frame
			OnCurrentWaypointCommandFinished( EWPCommand.WaypCommSeqGOTO );
		}
	}

	private bool IsGoToConditionSatisfied( WaypointCommand wc)
	{
		bool goToCondIsSat = false;
		switch( wc.eWaypointCommParam )
		{	
			case EWPCondition.HealthOver:
				// Strict comparison of current to initial health; a threshold of 0.5 needs more
				// than half health.
				goToCondIsSat = m_attackableObject.GetHP() / m_attackableObject.GetInitialHP() > wc.fCommandParam2;
				break;

			case EWPCondition.HealthUnder:
				goToCondIsSat = m_attackableObject.GetHP() / m_attackableObject.GetInitialHP() < wc.fCommandParam2;
				break;

			default:
				// Any other condition makes the goto unconditional.
				goToCondIsSat = true;
				break;
		}
		return goToCondIsSat;
	}

	private void DecrementPauseTimer()
	{
		if (m_waypointCommandActionList[m_WCProcessingIndex].m_waypointCommand.eWaypointCommand == EWPCommand.Pause)
		{
			// Uses scaled Time.deltaTime, so the pause stops counting at timeScale 0; a 2-second
			// pause at 60 fps ends after about 120 calls.
			m_waitTimer -= Time.deltaTime;
			
			if ( m_waitTimer <= 0 )
			{
				OnCurrentWaypointCommandFinished( EWPCommand.Pause );
			}
		}
	}
	
	private void StartWaitFor( float fCommandParam )
	{
		m_waitTimer = fCommandParam;
	}
	
	private void OnSequenceCompleted()
	{
		// The index goes back to -1, so IsInitialised reports false.
		m_WCProcessingIndex = k_unInitializedProcessingIndex;
	}
	
	public void OnCurrentWaypointCommandFinished( EWPCommand commandTypeThatFinished )
	{
		// Marks the current step finished, whichever command type is passed.
		m_waypointCommandActionList[m_WCProcessingIndex].m_finished = true ;
	}

	public List<WaypointCommandSequencerAction>	GetWaypCommSeqActionList()
	{
		return m_waypointCommandActionList;
	}

	/// <summary>
	/// The index holds this value before Init and after the sequence ends.
	/// </summary>
	private const int	k_unInitializedProcessingIndex = -1;

	private AttackableObject m_attackableObject;
	
	[SerializeField] private List<WaypointCommandSequencerAction>	m_waypointCommandActionList = new List<WaypointCommandSequencerAction>();

	private int					m_WCProcessingIndex = k_unInitializedProcessingIndex;
	
	private float				m_waitTimer = -1.0f;
}

[System.Serializable]
public class WaypointCommandSequencerAction
{
	public WaypointCommand	m_waypointCommand;
	/// <summary>
	/// Process moves past a step only once this is set.
	/// </summary>
	public bool				m_finished;
}
