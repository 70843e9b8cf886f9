/***************************************************************************

 File:		SpawnSequencer.cs
 Desc:		To allow sequential spawning of objects (using Spawner.cs or
			derived classes), for optimised memory use

 ***************************************************************************/

using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SpawnSequenceEvent {
	public SpawnerBase	Spawner;
	public float		Delay;
}

public class SpawnSequencer : SpawnerBase
{
//*** Nested Types *********************************************************

	enum EState
	{
		Waiting,
		Processing,
		Finished
	}

	public const float k_fHandleSize = 0.75f;				// #SPAWN: Set radius of editor node handles
	public const float k_fHandleSpacing = 0.35f;			// #SPAWN: Spacing used to retain legacy editor handle positions
	public static Color k_GizmoCol = new Color(0.8f, 1.0f, 0.8f);	// #SPAWN: Define the color of the unit handles

//*** Public Fields *********************************************************

	public ESpawnSequencerMode Mode = ESpawnSequencerMode.Standard;

	/// <summary>
	/// Spawn sequence is defined as a list of spawner events
	/// </summary>
	public List<SpawnSequenceEvent> Events = new List<SpawnSequenceEvent>();

	/// <summary>
	/// Can be used for single-line notes
	/// </summary>
	public string Notes = string.Empty;

	/// <summary>
	/// ID of the keyevent listener hosting this connection
	/// </summary>
	public string KeyEventListenerID = string.Empty;

	/// <summary>
	/// The ID of the key event that causes the next loop to continue
	/// </summary>
	public string KeyEventID = string.Empty;

//*** Private Fields ********************************************************

	EState[]		m_aeStates;					// State of each event in the internal loop
	/// <summary>
	/// Stays null outside shuffle mode; the looping code checks for null to decide whether to remap
	/// indices.
	/// </summary>
	int[]			m_aShuffledSequence = null;	// If shuffle mode is enabled, this is an array it reorders events into
	float			m_fElapsedTime;				// Local timer
	float			m_fStartNextSeqTime;		// Set to m_fElapsedTime + sequence entry delay when an event is started
	int				m_iNextSequence;			// Index of the next sequence to start
	bool			m_bKeyEventFired = false;	// Simply indicates Key event happened
	string			m_KeyEventSubscriptionRef = string.Empty;
	/// <summary>
	/// Shared by all sequencers so each subscription reference gets a distinct suffix.
	/// </summary>
	static int		s_iKeyEventSubID = 0;

//*** Methods ***************************************************************

	public override void BeginSpawning()
	{
		// Called again at the start of every run, so all timers, indices and states go back to
		// their first values here.
		m_fElapsedTime = 0.0f;
		m_fStartNextSeqTime = 0.0f;
		m_iNextSequence = 0;

		// Reset state list
		m_aeStates = new EState[Events.Count];
		m_bKeyEventFired = false;

		for(int i=0; i<Events.Count; ++i)
		{
			m_aeStates[i] = EState.Waiting;
		}

		// Must run after m_aeStates is sized, since both arrays are indexed by event position.
		if(Mode == ESpawnSequencerMode.ShuffleUntilKeyEvent)
		{
			// Allocate the shuffled index list
			m_aShuffledSequence = new int[Events.Count];
			CreateShuffledSequence();
		}

		if(Mode != ESpawnSequencerMode.Standard)
		{
			// The reference is cleared once the key event fires, so a run after that subscribes
			// again; otherwise later runs reuse the existing subscription.
			if(m_KeyEventSubscriptionRef == string.Empty)
			{
				// Make the subscription
				KeyEventSub keyEventSub = new KeyEventSub_Cue();
				keyEventSub.SetEventID(KeyEventID);

				// The name plus a running counter, for example "Wave[KE3]"; it is passed by ref,
				// so the listener may rewrite it.
				m_KeyEventSubscriptionRef = string.Format("{0}[KE{1}]", this.name, s_iKeyEventSubID++);
				KeyEventManager.GetInstance().GetListenerByID(KeyEventListenerID).Subscribe(keyEventSub,
					new KeyEventListener.OnNotify(OnKeyEvent),
					new KeyEventListener.OnNotify(OnKeyEvent),
					ref m_KeyEventSubscriptionRef);
			}
		}
	}

	public void OnKeyEvent(System.Object target, string param = "")
	{
		// Only sets the flag; the looping update reads it on its next frame and reports the wave
		// finished. The subscription is marked for removal after this one notification.
		m_bKeyEventFired = true;

		KeyEventManager.GetInstance().
			GetListenerByID(KeyEventListenerID).MarkUnsubscribe(KeyEventID, m_KeyEventSubscriptionRef, KeyEventListenerID);
		m_KeyEventSubscriptionRef = string.Empty;
	}

//*****************************************************************************

	public override bool ProcessSpawning()
	{
		//
		// Decide which mode to run
		//
		if(Mode == ESpawnSequencerMode.Standard)
		{
			return ProcessStandardSpawning();
		}
		else
		{
			// Looping mode: either shuffled or in one order
			return ProcessLoopingSpawning();
		}
	}

//*****************************************************************************

	private bool ProcessLoopingSpawning()
	{
		bool bWaveFinished = false;

		// First, start the next spawn point at the correct time
		m_fElapsedTime += Time.deltaTime;
		if(m_fElapsedTime > m_fStartNextSeqTime)
		{
			// Index into the play order; in shuffle mode it is mapped through the shuffled array
			// to the real event index.
			int iNextSequenceToStart = m_iNextSequence;

			if(m_aShuffledSequence != null)
			{
				// If we are shuffling, the number representing the state and object
				// that needs starting is in m_aShuffledSequence[m_iNextSequence];
				iNextSequenceToStart = m_aShuffledSequence[iNextSequenceToStart];
			}

			SpawnSequenceEvent sse = Events[iNextSequenceToStart];

			// An event still running from the last loop is not restarted, and m_iNextSequence does
			// not move, so the loop waits on it until it finishes.
			if(m_aeStates[iNextSequenceToStart] != EState.Processing) // Skip starting if it is the last spawn process that hasn't finished yet
			{
				// A null spawner is skipped without setting a new start time, so the next event
				// starts on the following frame.
				if(sse.Spawner != null)
				{
					// Begin spawning. If it run out of stuff to spawn, it will stop. In which case,
					// ProcessSpawning should never be called again.
					sse.Spawner.BeginSpawning();
					m_aeStates[iNextSequenceToStart] = EState.Processing;

					// Each event's Delay is the gap before the next event starts, measured from
					// this one's start.
					m_fStartNextSeqTime = m_fElapsedTime + sse.Delay;
				}
				
				++m_iNextSequence;

				// Wraps to the start; in shuffle mode a new order is drawn for every pass.
				if(m_iNextSequence >= Events.Count)
				{
					// When reached by the end of our sequence, we want to shuffle
					if(m_aShuffledSequence != null)
					{
						// Create a new shuffled sequence for the next loop
						CreateShuffledSequence();
					}

					m_iNextSequence = 0;
				}
			}
		}

		// Always run to update processors
		for(int s=0; s<Events.Count; ++s)
		{
			SpawnSequenceEvent sse = Events[s];

			if(sse.Spawner == null)
			{
				// If the spawner was destroyed, mark as finished
				m_aeStates[s] = EState.Finished;
			}

			// A spawner that finishes goes to Finished and can be started again on a later pass,
			// because the start check only skips Processing.
			if(m_aeStates[s] == EState.Processing)
			{
				// Finished state is specific, and is when the spawner finished ahead of time.
				if(sse.Spawner.ProcessSpawning() == true)
				{
					m_aeStates[s] = EState.Finished;
				}
			}
		}

		// Looping modes end only through the key event; finishing every spawner does not end the
		// wave.
		if( m_bKeyEventFired == true)
		{
			/// Cut off if key event was received.
			bWaveFinished = true;
		}

		return bWaveFinished;
	}

//*****************************************************************************

	private bool ProcessStandardSpawning()
	{
		m_fElapsedTime += Time.deltaTime;
		bool bAllFinished = true;

		bool bStartedProcessing = false; // Just stopps me from trying to start two processes at once.

		float fTimeTillNextSpawnStarts = 0.0f;

		for(int i=0; i<Events.Count; ++i)
		{
			// Delays add up, so event i waits for the sum of Delays 0..i from the start of the
			// sequence. For delays 1, 2 and 0.5 the starts are at 1, 3 and 3.5 seconds.
			fTimeTillNextSpawnStarts += Events[i].Delay;
			SpawnSequenceEvent sse = Events[i];

			if(sse.Spawner == null)
			{
				// If the spawner was destroyed, mark as finished
				m_aeStates[i] = EState.Finished;
			}

			if(m_aeStates[i] == EState.Waiting)
			{
				// At most one event starts per frame, so two events due in the same frame start
				// one frame apart.
				if(m_fElapsedTime >= fTimeTillNextSpawnStarts && bStartedProcessing != true)
				{
					bStartedProcessing = true;
					// Begin spawning. If it run out of stuff to spawn, it will stop. In which case,
					// ProcessSpawning should never be called again.
					sse.Spawner.BeginSpawning();
					m_aeStates[i] = EState.Processing;
				}
				else
				{
					// An event still Waiting, due or not, keeps the sequence unfinished.
					bAllFinished = false;
				}
			}
			
			if(m_aeStates[i] == EState.Processing)
			{
				if(sse.Spawner.ProcessSpawning() == true)
				{
					m_aeStates[i] = EState.Finished;
				}
				else
				{
					// Not finished, so all are not finished
					bAllFinished = false;
				}
			}
		}

		// In standard mode the key event does not cut the run short; the flag is just cleared.
		if( m_bKeyEventFired == true )
		{
			m_bKeyEventFired = false; /// Reset key flag.
		}

		return bAllFinished;
	}

//*****************************************************************************

	private void CreateShuffledSequence()
	{
		int iNumEvents = m_aShuffledSequence.Length;
		for(int i=0; i<iNumEvents; ++i)
		{
			m_aShuffledSequence[i] = i;
		}

		// Then shuffle the the numbers
		for(int i=0; i<iNumEvents; ++i)
		{
			// Swaps each slot with any random slot, including earlier ones. The result is a
			// permutation, but not an evenly weighted one.
			int iOtherNum = UnityEngine.Random.Range(0, iNumEvents);
			int iNum = m_aShuffledSequence[i];
			m_aShuffledSequence[i] = m_aShuffledSequence[iOtherNum];
			m_aShuffledSequence[iOtherNum] = iNum;
		}
	}
}
