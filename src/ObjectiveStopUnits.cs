/*
 * Tracks an objective to stop matching units. Attackable-object events whose unit ID matches the
 * configured list raise a kill count when a unit is killed, or a miss count when it despawns still
 * alive. Update compares both counts against the target and ends the objective as a success or a
 * failure. BeginObjective sets up a percentage-bar HUD entry, which RefreshHUD later reads, and
 * can highlight existing matching units; newly spawned matches are highlighted from the event
 * handler. Checkpoint save and load copy the state and both counters, and ApplyReviveBodge edits
 * the saved data before a revive.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectiveStopUnits : Objective
{
	public string m_MessageTextID = string.Empty;
	public string[] m_UnitIDs = new string[0];
	public bool m_PartialStringMatch = true;
	/// <summary>
	/// Number of matching units that may escape: the success target is m_NumUnitsToStop minus this,
	/// and one miss more than this fails.
	/// </summary>
	public int m_MissesAllowed;
	public int m_NumUnitsToStop;
	public EUnitHighlightType m_Highlight = EUnitHighlightType.None;
	private int m_iMissCount;
	private int m_iKillCount;
	/// <summary>
	/// These start at -1 so the first active Update always sees a change and draws the HUD once.
	/// </summary>
	private int m_iPrevMisses = -1;
	private int m_iPrevKills = -1;

	/// <summary>
	/// Snapshot created by CheckpointSave and cast back in CheckpointLoad and ApplyReviveBodge, so
	/// all three must use this type.
	/// </summary>
	private class CheckpointData
	{
		public EObjectiveState eState;
		public int iMissCount;
		public int iKillCount;
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void BeginObjective()
	{
		base.BeginObjective();

		GetHUDObjective(EHUDObjectiveLayout.PercentageBar);
		HUDObjectivePercentageBar obj = m_HUDObjective as HUDObjectivePercentageBar;
		obj.Init(m_MessageTextID);

		RefreshHUD();

		if (m_Highlight != EUnitHighlightType.None)
		{
			List<AttackableObject> Objects = AttackableObjectManager.GetAllObjects();

			for (int iObj = 0; iObj < Objects.Count; iObj++)
	        {
	            AddHighlightIfNeeded(Objects[iObj]);
	        }
		}
	}

	/// <summary>
	/// Matches IDs the same way as OnAttackableObjectEvent, except that an empty m_UnitIDs matches
	/// nothing here, so no existing unit is highlighted.
	/// </summary>
	private void AddHighlightIfNeeded(AttackableObject atk)
	{
		bool bShouldHighlight = false;

		for (int i = 0; i < m_UnitIDs.Length; i++)
		{
			if (m_PartialStringMatch)
			{
				bShouldHighlight |= atk.UnitID.Contains(m_UnitIDs[i]);
			}
			else
			{
				bShouldHighlight |= atk.UnitID == m_UnitIDs[i];
			}
		}

		if (bShouldHighlight == true)
		{
			UnitHighlightManager.GetInstance().Add(atk.Ref, m_Highlight);
		}
	}

	public override void EndObjective()
	{
		base.EndObjective();

		// If the objective is still active after the base call, ending it before enough kills
		// counts as a failure.
		if (m_eState == EObjectiveState.Active)
		{
			ObjectiveEnded(EObjectiveState.Failure);
			RefreshHUD();
		}
	}
		
	private void Update()
	{
		if (m_eState == EObjectiveState.Active)
		{
			if (m_iPrevMisses != m_iMissCount || m_iPrevKills != m_iKillCount)
			{
				m_iPrevMisses = m_iMissCount;
				m_iPrevKills = m_iKillCount;
	
				RefreshHUD();
			}

			// Example: 10 units with 2 misses allowed succeeds at 8 kills, while a third miss (3 >
			// 2) fails.
			if (m_iKillCount >= m_NumUnitsToStop - m_MissesAllowed)
			{
				ObjectiveEnded(EObjectiveState.Success);
			}
			if (m_iMissCount > m_MissesAllowed)
			{
				ObjectiveEnded(EObjectiveState.Failure);
			}
		}
	}
	
	public override void OnAttackableObjectEvent(EObjectiveAttackableEvent evt, AttackableObject atk, float damage = 0.0f)
	{
		if ( evt == EObjectiveAttackableEvent.AttackableDespawned
			|| evt == EObjectiveAttackableEvent.AttackableSpawned
			|| evt == EObjectiveAttackableEvent.AttackableKilled )
		{
			//is this a unit we care about?
			bool bCanCount = false; 

			if (m_UnitIDs.Length == 0) //empty id? anything counts
			{
				bCanCount = true;
			}
			else
			{
				for (int i = 0; i < m_UnitIDs.Length; i++)
				{
					if (m_PartialStringMatch)
					{
						// This is a substring test, so an entry "Tank" also matches a unit ID such
						// as "TankHeavy"; matches across entries are ORed.
						bCanCount |= atk.UnitID.Contains(m_UnitIDs[i]);
					}
					else
					{
						bCanCount |= atk.UnitID == m_UnitIDs[i];
					}
				}
			}

			if (bCanCount == true)
			{
				if (evt == EObjectiveAttackableEvent.AttackableSpawned && m_Highlight != EUnitHighlightType.None)
				{
					UnitHighlightManager.GetInstance().Add(atk.Ref, m_Highlight);
				}
				// A matching unit that leaves without being dead counts as having escaped.
				if (evt == EObjectiveAttackableEvent.AttackableDespawned && !atk.IsDead())
				{
					//missed one :(
					m_iMissCount++;
				}
				if (evt == EObjectiveAttackableEvent.AttackableKilled)
				{
					//killed one :)
					m_iKillCount++;
				}
			}
		}
	}

	private void RefreshHUD()
	{
		HUDObjectivePercentageBar obj = m_HUDObjective as HUDObjectivePercentageBar;

		// Uses the same target as the success check in Update; e.g. 3 kills against a target of 8
		// gives 0.375, and the clamp holds extra kills at a full bar.
		int iMaxAllowedKills = m_NumUnitsToStop - m_MissesAllowed;
		float fPerecentage = Mathf.Clamp(m_iKillCount / (float)iMaxAllowedKills, 0.0f, 1.0f);
		obj.Refresh(fPerecentage);
	}

	public override void ApplyReviveBodge(object _data)
	{
		// Edits the saved snapshot, not this object: kills made since the checkpoint are carried
		// into it while the saved misses stay, and a success reached since then replaces the saved
		// state.
		CheckpointData checkpointData = (CheckpointData)_data;
		if (m_eState == EObjectiveState.Active || m_eState == EObjectiveState.Failure)
		{
			checkpointData.iKillCount = m_iKillCount;
		}
		if (m_eState == EObjectiveState.Success)
		{
			checkpointData.eState = m_eState;
		}
	}

	public override object CheckpointSave()
	{
		CheckpointData checkpointData = new CheckpointData();
		
		checkpointData.iMissCount = m_iMissCount;
		checkpointData.iKillCount = m_iKillCount;
		checkpointData.eState = m_eState;
		
		return checkpointData;
	}

	public override void CheckpointLoad(object _data)
	{
		CheckpointData checkpointData = (CheckpointData)_data;
		
		m_eState = checkpointData.eState;
		m_iMissCount = checkpointData.iMissCount;
		m_iKillCount = checkpointData.iKillCount;
		
		// Only an objective that was active when saved rebuilds its HUD and highlights; a finished
		// one just keeps its restored state.
		if (m_eState == EObjectiveState.Active)
		{
			BeginObjective();
			RefreshHUD();
		}
	}

	public override string GetGoalString()
	{
		return GameText.Get(m_MessageTextID);
	}

	public override int GetProgressPercentage()
	{
		return 0; 
	}

}
