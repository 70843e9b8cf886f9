/*
 * Holds every objective registered in Awake and forwards attackable events to the active ones. It
 * saves and restores their checkpoint state, keyed by GameObject name. OnCheckpointReached
 * replaces the whole snapshot set, and OnRestartFromCheckpoint hands each objective its own entry.
 * In Challenge-type challenges, player death or a level finishing with a failure first lets the
 * objectives patch their stored snapshots.
 */
using UnityEngine;
using System.Collections.Generic;


public class ObjectiveManager
{
    static ObjectiveManager s_Instance = null;

	List<Objective> m_AllObjectives = new List<Objective>();
	Dictionary<string, object> m_CheckpointData = new Dictionary<string, object>();
	
	
	public ObjectiveManager()
	{
	}

	public static ObjectiveManager GetInstance()
	{
        if(s_Instance == null)
        {
            s_Instance = new ObjectiveManager();
        }

        return s_Instance;
	}

	public void RegisterObjective(Objective obj)
	{
		m_AllObjectives.Add(obj);
	}

	public void Reset(bool bKeepCheckpointData)
	{
		if(bKeepCheckpointData == false)
		{
			m_CheckpointData.Clear();
		}

		foreach(Objective obj in m_AllObjectives)
		{
			obj.Reset();
		}
		
		// Objectives are dropped after their Reset hook, so each must register again through Awake
		// for the next level. Checkpoint data survives only when bKeepCheckpointData is true.
		m_AllObjectives.Clear();
	}

	public bool IsReviveBodgeEnabled()
	{
		GameDataChallenge selectedChallenge = GameData.GetInstance().GetSelectedChallenge();
		
		bool bEnableReviveBodge = ( selectedChallenge.GetChallengeType() == EChallengeType.Challenge );
		return bEnableReviveBodge;
	}
	
	public void ApplyReviveBodgeToAll()
	{
		if(IsReviveBodgeEnabled() == true)
		{			
			foreach(Objective obj in m_AllObjectives)
			{
				object data = null;
				
				if(m_CheckpointData.TryGetValue(obj.name, out data))
				{
					obj.ApplyReviveBodge(data);
				}	
			}
		}
	}

	public void OnPlayerDead()
	{
		// Snapshots are patched before the objectives are failed, while they still report Active.
		ApplyReviveBodgeToAll();
		
		foreach(Objective obj in m_AllObjectives)
		{
			obj.ObjectiveEnded(EObjectiveState.Failure);
		}
	}

	public void OnLevelFinished()
	{
		bool bAnyFailed = false;
		
		foreach(Objective obj in m_AllObjectives)
		{
			if(obj.IsActive())
			{
				// Only objectives that are still Active are settled, and the revive patch runs if
				// any of them ended in Failure.
				obj.EndObjective();
				bAnyFailed |= obj.IsFailed();
			}
		}
		
		if(bAnyFailed)
		{
			ApplyReviveBodgeToAll();
		}
	}

	public void OnCheckpointReached()
	{
		m_CheckpointData.Clear();

		foreach(Objective obj in m_AllObjectives)
		{
			object data = obj.CheckpointSave();

			// Dictionary.Add throws on a duplicate key, so objective GameObject names must be
			// unique.
			m_CheckpointData.Add(obj.name, data);
		}
	}

	public void OnRestartFromCheckpoint()
	{
		foreach(Objective obj in m_AllObjectives)
		{
			object data=null;
			if(m_CheckpointData.TryGetValue(obj.name, out data))
			{
				obj.CheckpointLoad(data);
			}
		}
	}

	public void OnAttackableObjectEvent(EObjectiveAttackableEvent evt, AttackableObject atk, float damage=0)
	{
		for(int i=0;i<m_AllObjectives.Count;i++)
		{
			if(m_AllObjectives[i].IsActive())
			{
				m_AllObjectives[i].OnAttackableObjectEvent(evt, atk, damage);
			}
		}
	}
    
	public int GetNumObjectives()
	{
		return m_AllObjectives.Count;
	}

	public Objective GetObjective(int index)
	{
		return m_AllObjectives[index];
	}
    
	public List<Objective> GetAllObjectives()
    {
        return m_AllObjectives;
    }
}
