/*
 * Counts kills of matching non-friendly units, shows them on the HUD as kills / required, and
 * succeeds in Update once the count reaches m_KillsRequired. If the objective is still Active when
 * EndObjective runs, it fails. With a highlight type set, matching units already present are
 * highlighted on begin, and matching units are highlighted as they spawn. The revive hook patches
 * the saved snapshot in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectiveKillUnits : Objective
{
    public string m_MessageTextID = string.Empty;

    public float m_KillsRequired = 1;

    public string[] m_UnitIDs = new string[0];

    public bool m_PartialStringMatch = true;

    public EUnitHighlightType m_Highlight = EUnitHighlightType.None;

	int m_iKillCount;
	int m_iPrevKills = -1;

	public override void Awake()
	{
		base.Awake();
	}
	
	public override void BeginObjective()
	{
		base.BeginObjective();

		GetHUDObjective(EHUDObjectiveLayout.KillCount);

		HUDObjectiveKillCount killCount = m_HUDObjective as HUDObjectiveKillCount;
		killCount.Init(m_MessageTextID);

		RefreshHUD();

        if ( m_Highlight != EUnitHighlightType.None)
        {
            List<AttackableObject> units = AttackableObjectManager.GetAllObjects();

            for(int i=0;i<units.Count;i++)
            {
                AddHighlightIfNeeded(units[i]);
            }
        }

    }

    /// <summary>
    /// Unlike event matching, an empty m_UnitIDs list matches nothing here, so no unit is
    /// highlighted on begin.
    /// </summary>
    private void AddHighlightIfNeeded(AttackableObject atk)
    {
        bool bMatchesCrit = false;

        for (int i = 0; i < m_UnitIDs.Length; i++)
        {
            if ( m_PartialStringMatch)
            {
                bMatchesCrit |= (atk.UnitID.Contains(m_UnitIDs[i]));
            }
            else
            {
 			    bMatchesCrit |= (atk.UnitID == m_UnitIDs[i]);
           }
        }
        if (bMatchesCrit)
        {
            UnitHighlightManager.GetInstance().Add(atk.Ref, m_Highlight);
        }

    }

    public override void EndObjective()
	{
		base.EndObjective();

		// Still being Active at EndObjective means the count was never reached, so the objective
		// fails.
		if(m_eState == EObjectiveState.Active)
		{
			ObjectiveEnded(EObjectiveState.Failure);

			RefreshHUD();
		}
	}
	
	void Update()
	{
		if(m_eState == EObjectiveState.Active)
		{
			if(m_iPrevKills != m_iKillCount)
			{
				m_iPrevKills = m_iKillCount;
				RefreshHUD();
			}

			// The int count is compared with the float requirement, so 3 kills meet 3.0. The HUD
			// above is refreshed only when the count changes.
			if(m_iKillCount >= m_KillsRequired)
			{
				ObjectiveEnded(EObjectiveState.Success);
			}
		}
	}
	
	public override void OnAttackableObjectEvent(EObjectiveAttackableEvent evt, AttackableObject atk, float damage=0)
	{
		if((evt == EObjectiveAttackableEvent.AttackableKilled || evt == EObjectiveAttackableEvent.AttackableSpawned))
		{	
			bool bMatch = false;
			
			// An empty ID list matches every unit except those in the DestructibleObject faction.
			if(m_UnitIDs.Length == 0)
			{
				if(atk.Faction == FactionType.DestructibleObject)
				{
					bMatch = false;
				}
				else
				{
					bMatch = true;
				}
			}
			else
			{
				for(int i=0;i<m_UnitIDs.Length;i++)
				{
                    if ( m_PartialStringMatch )
                    {
                        bMatch     |= (atk.UnitID.Contains(m_UnitIDs[i]));
                    }
                    else
                    {
				        bMatch     |= (atk.UnitID == m_UnitIDs[i]);
                    }
				}
			}
			
			if(bMatch)
			{
                if ( (evt == EObjectiveAttackableEvent.AttackableSpawned) && (m_Highlight != EUnitHighlightType.None) )
                {
                   UnitHighlightManager.GetInstance().Add(atk.Ref, m_Highlight);
                }

				if(evt == EObjectiveAttackableEvent.AttackableKilled)
				{
					// Kills of friendly units are ignored, even when their IDs match.
					if(atk.Friendly == false)
					{
						m_iKillCount++;
					}
				}
			}
		}
	}
	
	void RefreshHUD()
	{
		HUDObjectiveKillCount killCount = m_HUDObjective as HUDObjectiveKillCount;
		killCount.Refresh(string.Format("{0} / {1}", m_iKillCount, m_KillsRequired));
	}
	
	class CheckpointData
	{
		public EObjectiveState eState;
		public int iKillCount;
	}

	public override object CheckpointSave()
	{
		CheckpointData data = new CheckpointData();

		data.iKillCount = m_iKillCount;
		data.eState		= m_eState;
		
		return data;
	}

	public override void ApplyReviveBodge(object _data)
	{
		CheckpointData data = (CheckpointData)_data;

		// Because CheckpointData is a class, this edits the snapshot object that ObjectiveManager
		// holds. While the objective is Active or Failed, kills made since the checkpoint are
		// copied in; a Success is recorded so a restart does not undo it.
		if ( m_eState == EObjectiveState.Active || m_eState == EObjectiveState.Failure )
		{
			data.iKillCount = m_iKillCount;
		}

		if ( m_eState == EObjectiveState.Success)
		{
			data.eState = m_eState;
		}
	}

	public override void CheckpointLoad(object _data)
	{
		CheckpointData data = (CheckpointData)_data;
		
		m_eState		= data.eState;
		m_iKillCount	= data.iKillCount;
		
		if(m_eState == EObjectiveState.Active)
		{
			// BeginObjective leaves m_iKillCount alone, so the restored count is kept.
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
		// Float division, then truncation: 2 of 3 kills gives 66.
		int percent = (int)(((float)m_iKillCount / m_KillsRequired) * 100);
		return percent;
	}
}
