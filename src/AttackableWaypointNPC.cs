/*
 * Base class for NPCs that follow a spawner's waypoint path and run the commands attached to each
 * waypoint they pass. OnSpawn creates a path tracker when the spawner has more than one waypoint,
 * and hands the tracker and spawner to waypoint-movement and unit-spawning behaviours; without a
 * tracker, Update does nothing. Each frame, Update_ReadWaypointCommands advances toward the
 * tracker's furthest passed waypoint. ProcessWaypointCommands then runs that waypoint's command
 * list from where it last stopped, so an unfinished command sequencer holds the list until a later
 * frame.
 */
using UnityEngine;

public class AttackableWaypointNPC : AttackableObject
{
	protected SpawnerPathTracker m_PathTracker;
	protected SpawnerWaypoint m_SpawnerWaypointWithCommandsBeingProcessed = null;
	protected WaypointCommandSequencer m_currentWaypointCommandSequencer;
	/// <summary>
	/// Cursor into the path: the index of the waypoint whose commands are being read, and the index
	/// of the next command to run there; -1 means none yet.
	/// </summary>
	protected int m_iLastWaypointPassed = -1;
	protected int m_iLastWaypointCommandExecuted = -1;

	protected override void Init()
	{
		base.Init();
		m_iLastWaypointPassed = -1;
		m_iLastWaypointCommandExecuted = -1;		
	}

	protected virtual void Update()
	{
		if (m_PathTracker != null)
		{
			Update_ReadWaypointCommands();
		}
	}

	public override void OnSpawn(Spawner sp)
	{
		base.OnSpawn(sp);

		// A single-waypoint spawner gives no path tracker, so waypoint commands are never read for
		// this NPC.
		if (m_Spawner.GetWaypoints().Count > 1)
		{
			m_PathTracker = new SpawnerPathTracker();
			m_PathTracker.Init(m_Spawner);

			foreach (BehaviourHandlerBase b in m_abBehaviourHandlerList)
			{
				// The subclass-or-exact-type test matches the handler type and anything derived
				// from it.
				if (b.GetType().IsSubclassOf(typeof(BehaviourHandlerWaypointMovement)) || b.GetType() == typeof(BehaviourHandlerWaypointMovement))
				{
					((BehaviourHandlerWaypointMovement)b).SetSpawner(m_Spawner);
					((BehaviourHandlerWaypointMovement)b).SetPathTracker(m_PathTracker);
					((BehaviourHandlerWaypointMovement)b).OnSpawned();
				}
				if (b.GetType().IsSubclassOf(typeof(BehaviourHandlerSpawnUnits)) || b.GetType() == typeof(BehaviourHandlerSpawnUnits))
				{
					((BehaviourHandlerSpawnUnits)b).OnSpawned(m_Spawner);
				}
			}
		}
	}

	private void Update_ReadWaypointCommands()
	{
		int iFurthestWayPoint = m_PathTracker.GetFurthestWaypointPassed();
		if (iFurthestWayPoint > m_iLastWaypointPassed)
		{
			// Only one waypoint is taken per frame. If the tracker jumps from -1 to 2, waypoints
			// 0, 1 and 2 are taken on three successive frames, each resetting the command index to
			// 0.
			m_iLastWaypointPassed++;

			m_iLastWaypointCommandExecuted = 0;
			m_SpawnerWaypointWithCommandsBeingProcessed = m_Spawner.GetWayPoint(m_iLastWaypointPassed);
		}

		// Commands run while any remain past the cursor; otherwise the waypoint reference is
		// cleared.
		if (m_iLastWaypointPassed != -1 &&
			m_SpawnerWaypointWithCommandsBeingProcessed != null &&
			m_SpawnerWaypointWithCommandsBeingProcessed.lWaypointCommand != null &&
			m_SpawnerWaypointWithCommandsBeingProcessed.lWaypointCommand.Count > m_iLastWaypointCommandExecuted)
		{
			ProcessWaypointCommands(m_SpawnerWaypointWithCommandsBeingProcessed);
		}
		else
		{
			m_SpawnerWaypointWithCommandsBeingProcessed = null;
		}
	}

	void ProcessWaypointCommands(SpawnerWaypoint wp)
	{
		if (wp.lWaypointCommand == null)
		{
			return;
		}

		// The cursor is a field, so returning mid-loop keeps the position and the next call
		// resumes at the same command.
		for(; m_iLastWaypointCommandExecuted < wp.lWaypointCommand.Count; m_iLastWaypointCommandExecuted++)
		{
			WaypointCommand waypComm = wp.lWaypointCommand[m_iLastWaypointCommandExecuted];
			switch (waypComm.eWaypointCommand)
			{
				case EWPCommand.ToggleDestructibleBodyPart:
				{
					// A parameter of 0 toggles damage directly using the bool parameter; any other
					// value routes the command through ProcessCommand.
					if (waypComm.fCommandParam == 0.0f)
					{
						EnableDamage(waypComm.bCommandObjParam);
					}
					else
					{
						ProcessCommand(waypComm);
					}	
				}	
				break;

				case EWPCommand.WaypCommSequence:
				{
					WaypointCommandSequencer pCommandSeq = (WaypointCommandSequencer)waypComm.oCommandObjParam;
					if (!pCommandSeq.IsInitialised())
					{
						m_currentWaypointCommandSequencer = pCommandSeq;
						pCommandSeq.Init(this);
					}

					// False means the sequence is unfinished: returning without advancing the
					// cursor makes the same sequencer run again next frame.
					if(!pCommandSeq.Process())
					{
						return;
					}
					m_currentWaypointCommandSequencer = null;
				}
				break;

				case EWPCommand.Despawn:
					HandleWaypointCommand_Despawn(waypComm);
					break;

				case EWPCommand.TertiaryWeapon:
				case EWPCommand.QuaternaryWeapon:
				// Every other command, including the weapon ones, goes to ProcessCommand unless
				// the NPC is dead.
				default:
					if (!IsDead())
					{
						ProcessCommand(waypComm);
					}
					break;
			}
		}

		m_bCancelCommands = false;
	}

	private void HandleWaypointCommand_Despawn(WaypointCommand waypComm)
	{
		// 0 marks the NPC for later despawn and 1 despawns it immediately; other values do
		// nothing.
		if (waypComm.fCommandParam == 0.0f)
		{
			MarkForDespawn();
		}
		else if (waypComm.fCommandParam == 1.0f)
		{
			DespawnNow();
		}
	}

	public void AllowSpawnedUnitsToMove()
	{
		foreach (BehaviourHandlerBase b in m_abBehaviourHandlerList)
		{
			if (b.GetType() == typeof(BehaviourHandlerSpawnUnits))
			{
				((BehaviourHandlerSpawnUnits)b).AllowSpawnedUnitsToMove();
			}
		}
 
		// Waypoint movement resumes after a fixed 3-second delay.
		GetComponent<BehaviourHandlerWaypointMovement>().StartMovingAfterDelay(3.0f);
	}

	public override void OnProcessCommand(object target, WaypointCommand wpComm)
	{
		OnUnregisterCurrentWaypointEvents();

		base.OnProcessCommand(target, wpComm);
	}

	protected void OnStartMoving()
	{
		OnUnregisterCurrentWaypointEvents();
	}

	public void OnUnregisterCurrentWaypointEvents()
	{
		// Uses the furthest passed waypoint, clamped to 0 while none has been passed, and
		// unsubscribes this object from that waypoint's listener if it has one.
		KeyEventResponder OnWaypointCollision = m_Spawner.GetWayPoint(Mathf.Max(0, m_PathTracker.GetFurthestWaypointPassed())).GetKeyEventResponder();
		if (!string.IsNullOrEmpty(OnWaypointCollision.GetListenerID()))
		{
			KeyEventManager.GetInstance().GetListenerByID(OnWaypointCollision.GetListenerID()).MarkUnsubscribe(OnWaypointCollision, m_sKeyEventRefID);
		}
	}

	public Vector3 GetSpawnOfset()
	{
		return m_vSpawnOfs;
	}

	public int GetLastWaypointPassed()
	{
		return m_iLastWaypointPassed;
	}

	public string GetSpawnerName()
	{
		return m_Spawner.name;
	}

	public WaypointCommandSequencer GetWaypointCommandSequencer()
	{
		return m_currentWaypointCommandSequencer;
	}
}
