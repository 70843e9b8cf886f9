/*
 * Drives a vehicle that carries units and releases them at a waypoint. When a SpawnUnits waypoint
 * command arrives, it halts the vehicle and starts the spawner or spawn sequencer named by the
 * command. Update then steps spawning each frame until it is done, sets the Spawn animation
 * trigger, and after CloseTimer seconds plays the close sound. The state moves Not, then Spawning,
 * then Spawned through m_spawningState, and every method shares m_SpawnerBase, which is handled as
 * a Spawner if it has that component and as a SpawnSequencer otherwise. Units leave only when
 * AllowSpawnedUnitsToMove is called, and that call also schedules removal of the vehicle's armor
 * buff.
 */
using System.Collections.Generic;
using UnityEngine;

public class BehaviourHandlerSpawnUnits : BehaviourHandlerBase
{
	/// <summary>
	/// Seconds to wait after spawning finishes before the close sound plays; Init copies it into
	/// CountdownTimer.
	/// </summary>
	public float CloseTimer = 2.0f;
	public string DeployAudioID;
	public string CloseAudioID;
	
	protected SpawnerBase m_SpawnerBase;
	protected CustomSpawnLocationData[] m_aCustomSpawnLocData;
	protected BehaviourHandlerWaypointMovement m_movementBH;
	protected float CountdownTimer;
	protected bool Closed;
	private Spawner m_thisUnitSpawner;
	private bool m_bUnitsHaveMovedOut;
	
	[SerializeField]
	private float m_delayRemoveArmorBuffAfterSpawn = 1.0f;
	
	
	public enum ESpawningState
	{
		Not,
		Spawning,
		Spawned
	};
	protected ESpawningState m_spawningState;
	
	
	
	public override void Init()
	{
		base.Init();
		
		m_spawningState = ESpawningState.Not;
		
		// Fetch reference to sibling script, to pause it's movement while spawning.
		m_movementBH = GetComponent<BehaviourHandlerWaypointMovement>();
		
		m_bUnitsHaveMovedOut = false;
		
		// Init must run before Update, or the countdown starts from zero and the close sound plays
		// on the first Spawned frame.
		CountdownTimer = CloseTimer;
	}
	
	
	
	public virtual void OnSpawned(Spawner spawner)
	{
		m_thisUnitSpawner = spawner;
		
		// Besides the check, the search stores what it finds in m_SpawnerBase, so
		// GetFirstSpawnerUnitID and KillAllSpawnedUnits can use it before any command arrives.
		if(null != FindSpawnerBaseAlongSpline()) // Has other spawners in waypoints, give this vehicle armor buff in case it dies before spawning units
		{
			m_Attackable.EnableArmorBuff();
		}
	}
	
	
	
	protected override void Update()
	{
		base.Update();
		
		if(m_spawningState==ESpawningState.Spawning)
		{
			Update_SpawnUnits();
		}
		
		if(m_spawningState==ESpawningState.Spawned)
		{
			if(!Closed)
			{
				CountdownTimer -= Time.deltaTime;
				// Closed is set only when a close sound ID exists. With CloseTimer 2 at 60 frames
				// per second, the sound plays on about frame 121.
				if(CountdownTimer<0.0f && !string.IsNullOrEmpty(CloseAudioID))
				{
					PTAudio.GetInstance().Play(CloseAudioID, transform.position, false);
					Closed = true;
				}
			}
		}
	}
	
	
	
	public override void ProcessCommand(WaypointCommand waypComm)
	{
		base.ProcessCommand (waypComm);
		

		EWPCommand waypointCommand=waypComm.eWaypointCommand;
		switch(waypointCommand)
		{
			case EWPCommand.SpawnUnits:
			{
				HandleWaypointCommand_SpawnUnits(waypComm);
			} break;
		}
	}
	
	
	protected virtual void HandleWaypointCommand_SpawnUnits(WaypointCommand waypComm)
	{
		// The single-spawner branch reads index 0, so the vehicle needs at least one child
		// CustomSpawnLocationData.
		m_aCustomSpawnLocData = GetComponentsInChildren<CustomSpawnLocationData>();
		
		m_SpawnerBase = (SpawnerBase)waypComm.oCommandObjParam;
		
		if(null != m_SpawnerBase.GetComponent<Spawner>())
		{
			Spawner theSpawner = (Spawner)m_SpawnerBase;
			theSpawner.BeginSpawning();
			theSpawner.SetCustomSpawnLocationData(m_aCustomSpawnLocData[0]);
		}
		else
		{
			SpawnSequencer theSpawnSeq = (SpawnSequencer)m_SpawnerBase;
			theSpawnSeq.BeginSpawning();
			for(int j=0; j<theSpawnSeq.Events.Count; j++)
			{
				int iCustSpawnLocDataIdx=j;
				// Example: 5 events and 3 locations give events 3 and 4 locations 0 and 1.
				if(iCustSpawnLocDataIdx >= m_aCustomSpawnLocData.Length) // This is for backwards compatibility. Wrap around the available CustomSpawnLocationData
				{
					iCustSpawnLocDataIdx %= m_aCustomSpawnLocData.Length;
				}
				((Spawner)(theSpawnSeq.Events[j].Spawner)).SetCustomSpawnLocationData(m_aCustomSpawnLocData[iCustSpawnLocDataIdx]);
			}
		}
		
		m_spawningState = ESpawningState.Spawning;
		
		// Stop unit movement while it spawns
		if(m_movementBH!=null)
		{
			// A multiplier of 0 parks the vehicle; nothing in this class sets it back.
			m_movementBH.SetTargetSpeedMultiplier(0.0f);
		}
		
		if(!string.IsNullOrEmpty(DeployAudioID))
		{
			PTAudio.GetInstance().Play(DeployAudioID, transform.position, false);
		}
	}
	
	
	
	protected virtual void Update_SpawnUnits()
	{
		// Update calls this each frame while Spawning, and ProcessSpawning reports true once the
		// spawner has finished.
		if(m_SpawnerBase.ProcessSpawning()==true)
		{
			m_spawningState = ESpawningState.Spawned;
			
			if(m_Animator!=null)
			{
				m_Animator.SetTrigger("Spawn");
			}
		}
	}
	
	
	
	public virtual void AllowSpawnedUnitsToMove()
	{
		Internal_AllowSpawnedUnitsToMove();
	}
	
	private void Internal_AllowSpawnedUnitsToMove()
	{
		if(null != m_SpawnerBase.GetComponent<Spawner>())
		{
			((Spawner)m_SpawnerBase).AllowUnitsSpawnedInVehicleToMove(m_delayRemoveArmorBuffAfterSpawn);
		}
		else
		{
			SpawnSequencer theSpawnSeq = (SpawnSequencer)m_SpawnerBase;
			for(int j=0; j<theSpawnSeq.Events.Count; j++)
			{
				((Spawner)(theSpawnSeq.Events[j].Spawner)).AllowUnitsSpawnedInVehicleToMove(m_delayRemoveArmorBuffAfterSpawn);
			}
		}
		
		// The vehicle's armor buff ends after the same delay that is handed to each spawner.
		m_Attackable.DisableArmorBuffAfterDelay(m_delayRemoveArmorBuffAfterSpawn);
		
		m_bUnitsHaveMovedOut = true;
	}
	
	/// <summary>
	/// Returns the first entry whose iID matches, or null if none does.
	/// </summary>
	private CustomSpawnLocationData GetCustomSpawnLocationDataByID(CustomSpawnLocationData[] aCustSpawnLocData, int iRequestedID)
	{
		for(int i=0; i<aCustSpawnLocData.Length; i++)
		{
			if(aCustSpawnLocData[i].iID==iRequestedID)
			{
				return aCustSpawnLocData[i];
			}
		}
		return null;
	}
	
	public SpawnerBase FindSpawnerBaseAlongSpline()
	{
		// m_thisUnitSpawner is set by OnSpawned, so this search must come after it.
		List<SpawnerWaypoint> waypoints = m_thisUnitSpawner.GetWaypoints();
		foreach(SpawnerWaypoint waypoint in waypoints)
		{
			foreach(WaypointCommand wc in waypoint.lWaypointCommand)
			{
				// The first SpawnUnits command in waypoint order wins. If none exists,
				// m_SpawnerBase is cleared to null.
				if(wc.eWaypointCommand == EWPCommand.SpawnUnits)
				{
					m_SpawnerBase = (SpawnerBase)wc.oCommandObjParam;
					return m_SpawnerBase;
				}
			}
		}
		
		m_SpawnerBase = null;
		return m_SpawnerBase;
	}
	
	public void KillAllSpawnedUnits(AttackType atkType, AttackSource atkSrc)
	{
		if(null == m_SpawnerBase) { return; }
		
		List<AttackableObject> spawnedUnits = null;
		
		if(m_SpawnerBase.GetComponent<Spawner>() != null)
		{
			spawnedUnits = ((Spawner)m_SpawnerBase).GetUnitsStuckAtSpawn();
		}
		else
		{
			SpawnSequencer theSpawnSeq = (SpawnSequencer)m_SpawnerBase;
			
			for(int j=0; j<theSpawnSeq.Events.Count; j++)
			{
				// The list is created inside the loop, so a sequencer with zero events leaves it
				// null and the method returns below.
				if(spawnedUnits == null) { spawnedUnits = new List<AttackableObject>(); }
				
				List<AttackableObject> unitList = ((Spawner)(theSpawnSeq.Events[j].Spawner)).GetUnitsStuckAtSpawn();
				foreach(AttackableObject unit in unitList)
				{
					spawnedUnits.Add(unit);
				}
			}
		}
		
		if(spawnedUnits == null) { return; }
		
		foreach(AttackableObject unit in spawnedUnits)
		{
			unit.Kill(atkType, atkSrc);
		}
	}
	
	public bool HasFinishedSpawning()
	{
		// Becomes true only after AllowSpawnedUnitsToMove, not when the state reaches Spawned.
		return m_bUnitsHaveMovedOut;
	}
	
	public ESpawningState GetSpawningState()
	{
		return m_spawningState;
	}
	
	
	
	public string GetFirstSpawnerUnitID()
	{
		if(null==m_SpawnerBase)
		{
			FindFirstSpawnerBase();
		}
		
		string strUnitID = string.Empty;
		if(null != m_SpawnerBase.GetComponent<Spawner>())
		{
			Spawner theSpawner = (Spawner)m_SpawnerBase;
			strUnitID = theSpawner.GetUnitID();
		}
		else
		{
			SpawnSequencer theSpawnSeq = (SpawnSequencer)m_SpawnerBase;
			// For a sequencer, the unit ID comes from its first event's spawner.
			strUnitID = ((Spawner)(theSpawnSeq.Events[0].Spawner)).GetUnitID();
		}
		return strUnitID;
	}
	private void FindFirstSpawnerBase()
	{
		m_SpawnerBase = FindSpawnerBaseAlongSpline();
	}
}
