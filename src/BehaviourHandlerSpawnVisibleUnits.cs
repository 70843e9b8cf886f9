/*
 * Variant in which the carried units are created as soon as the vehicle is spawned, so they ride
 * along in view. OnSpawned starts the spawner right away, gives each spawn location the vehicle
 * armor value and enables the vehicle's own armor buff. The later SpawnUnits waypoint command only
 * stops the vehicle, plays sounds and marks that the units may leave. Update fires the Spawn
 * animation once spawning is done, that mark is set and the vehicle has actually stopped. When
 * spawning completes, every spawner involved enables its vehicle-unit armor buff.
 */
using UnityEngine;

public class BehaviourHandlerSpawnVisibleUnits : BehaviourHandlerSpawnUnits
{
	private bool m_unitsAllowedToMoveOut = false;
	
	[SerializeField]
	private float m_fVehicleUnitsArmorBuff = 10.0f;
	
	[SerializeField]
	private string m_StopAudioID = string.Empty;
	
	
	
	public override void Init()
	{
		base.Init();
	}
	
	public override void OnSpawned(Spawner spawner)
	{
		base.OnSpawned(spawner);
		
		SpawnVisibleUnits();
	}
	
	private void SpawnVisibleUnits()
	{
		m_aCustomSpawnLocData = GetComponentsInChildren<CustomSpawnLocationData>();
		
		if(null == m_SpawnerBase)
		{
			FindSpawnerBaseAlongSpline();
		}
		// With no SpawnUnits command along the path, nothing spawns and the state stays Not.
		if(null == m_SpawnerBase) { return; }
		
		foreach(CustomSpawnLocationData cslData in m_aCustomSpawnLocData)
		{
			cslData.VehicleUnitArmorBuff = m_fVehicleUnitsArmorBuff;
		}
		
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
			// Modulo wraps locations: 4 events over 3 locations gives event 3 location 0.
			for(int j=0; j<theSpawnSeq.Events.Count; j++)
			{
				((Spawner)(theSpawnSeq.Events[j].Spawner)).SetCustomSpawnLocationData(m_aCustomSpawnLocData[j % m_aCustomSpawnLocData.Length]);
			}
		}
		
		m_Attackable.EnableArmorBuff();
		
		m_spawningState = ESpawningState.Spawning;
	}
	

	protected override void HandleWaypointCommand_SpawnUnits(WaypointCommand waypComm)
	{
		// Base is not called, so the spawner set up in OnSpawned is kept. m_movementBH must exist
		// here.
		m_unitsAllowedToMoveOut = true;
		
		m_movementBH.SetTargetSpeedMultiplier(0.0f);
		
		if(!string.IsNullOrEmpty(DeployAudioID))
		{
			PTAudio.GetInstance().Play(DeployAudioID, transform.position, false);
		}
		
		if(!string.IsNullOrEmpty(m_StopAudioID))
		{
			PTAudio.GetInstance().Play(m_StopAudioID, transform.position, false);
		}
	}
	
	protected override void Update()
	{
		base.Update();
		
		// Waits for the current speed, not the target speed, to reach zero. Clearing the flag
		// fires the trigger only once.
		if(m_spawningState==ESpawningState.Spawned && m_unitsAllowedToMoveOut && m_movementBH.CurrentSpeedMultiplier == 0.0f)
		{
			if(m_Animator!=null)
			{
				m_Animator.SetTrigger("Spawn");
			}
			
			m_unitsAllowedToMoveOut = false;
		}
	}
	
	
	
	protected override void Update_SpawnUnits()
	{
		if(m_SpawnerBase.ProcessSpawning()==true)
		{
			m_spawningState = ESpawningState.Spawned;
			if(null != m_SpawnerBase.GetComponent<Spawner>())
			{
				((Spawner)m_SpawnerBase).EnableVehicleUnitsArmorBuff();
			}
			else
			{
				SpawnSequencer theSpawnSeq = (SpawnSequencer)m_SpawnerBase;
				for(int j=0; j<theSpawnSeq.Events.Count; j++)
				{
					((Spawner)(theSpawnSeq.Events[j].Spawner)).EnableVehicleUnitsArmorBuff();
				}
			}
		}
	}
}
