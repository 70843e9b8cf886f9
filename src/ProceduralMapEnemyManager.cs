/*
 * Counts objects per type and keeps a list of monitored enemy entries. CheckMonitoredTypes counts
 * the active AttackableWaypointNPC objects. Each entry whose minCount is at least that count gets
 * a timer set to its delegateDelay, and an entry above the count loses any pending timer. Update
 * runs the timers down and calls OnEnemyUnderMinCount once when a timer expires.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ProceduralMapEnemyManager
{
	Dictionary<Type, int> m_typeCountDict = new Dictionary<Type, int>();
	List<MonitoredEnemyTypeData> m_monitoredTypeList = new List<MonitoredEnemyTypeData>();

	Dictionary<MonitoredEnemyTypeData, float> m_typeListToDespawn = new Dictionary<MonitoredEnemyTypeData, float>();

	public void Init()
	{
		Reset();

		AddMonitoredEnemyTypes ();
	}

	public void Reset()
	{
		m_typeCountDict.Clear ();
		m_monitoredTypeList.Clear ();
	}

	public void Update(float fTimeStep)
	{
		if(m_typeListToDespawn.Count > 0)
		{
			// Keys are copied because the dictionary is written to and entries are removed inside
			// the loop.
			List<MonitoredEnemyTypeData> monitoredTypeToDespawnList = new List<MonitoredEnemyTypeData>(m_typeListToDespawn.Keys);
			foreach (MonitoredEnemyTypeData data in monitoredTypeToDespawnList)
			{
				float fDespawnTimer = m_typeListToDespawn[data];
				fDespawnTimer -= fTimeStep;
				m_typeListToDespawn[data] = fDespawnTimer;
				
				if(m_typeListToDespawn[data] <= 0)
				{
					if(data.OnEnemyUnderMinCount != null)
					{
						data.OnEnemyUnderMinCount();
					}

					m_typeListToDespawn.Remove(data);
				}
			}
		}
	}

	public void UpdateObjectTypeCount(Type type, int count)
	{
		if (m_typeCountDict.ContainsKey(type))
		{
			// A count of zero or less removes a type that is already tracked.
			if(count > 0)
				m_typeCountDict[type] = count;
			else
				m_typeCountDict.Remove(type);
		}
		else
		{
			m_typeCountDict.Add(type, count);
		}
		
		CheckMonitoredTypes();
	}

	public void CheckMonitoredTypes()
	{
		int iNumSmallHumanoids = AttackableObjectManager.GetActiveObjectsByType(typeof(AttackableWaypointNPC), true).Count;
		// With no such objects the check returns early, leaving pending timers running.
		if(iNumSmallHumanoids == 0)
		{
			return;
		}

		foreach(MonitoredEnemyTypeData data in m_monitoredTypeList)
		{
			// For example, with minCount 3 and 2 active objects the timer is reset each check, so
			// the callback fires delegateDelay seconds after the last check.
			if(data.minCount >= iNumSmallHumanoids)
			{
				if(!m_typeListToDespawn.ContainsKey(data))
				{
					m_typeListToDespawn.Add(data, data.delegateDelay);
				}
				else
				{
					m_typeListToDespawn[data] = data.delegateDelay;
				}
			}
			else
			{
				if(m_typeListToDespawn.ContainsKey(data))
				{
					m_typeListToDespawn.Remove(data);
				}
			}
		}
	}

	public void AddMonitoredEnemyType(MonitoredEnemyTypeData data)
	{
		// Adding the same entry twice has no effect.
		if(!m_monitoredTypeList.Contains(data))
			m_monitoredTypeList.Add(data);
	}

	void AddMonitoredEnemyTypes()
	{
	}

	void OnSmallAmountSmallHumanoidLeft()
	{
		List<AttackableObject> activeObjectsList = AttackableObjectManager.GetActiveObjectsByType(typeof(AttackableSmallHumanoid), true);
		foreach (AttackableObject activeObject in activeObjectsList)
		{
			AttackableSmallHumanoid sh = activeObject as AttackableSmallHumanoid;
			{
				WaypointCommand waypointCommand;
				// Each small humanoid gets speed 1.0 and then despawns after 3 seconds.
				waypointCommand = new WaypointCommand(EWPCommand.SetMovementSpeed);
				waypointCommand.fCommandParam = 1.0f;
				sh.ProcessCommand(waypointCommand);

				sh.DespawnAfterDelay(3.0f);
			}
		}
	}
}
