/*
 * Asset holding, for each patrol spawner type, a fixed row of enemy entries, each with a prefab
 * name, the mission that makes it available and an armour definition. Indexed getters and setters
 * edit single slots. GetPotentialEnemyNames turns one row into PatrolEnemyInfo objects, skipping
 * empty slots and optionally filtering by mission against the furthest completed level. A separate
 * per-type count array is exposed through TypeCounts.
 */
using UnityEngine;
using System.Collections.Generic;

public class PatrolEnemyDef : ScriptableObject
{
    [System.Serializable]
    public class PatrolEnemyList // This is a nasty way to put a grid into the inspector, but it works :o(
    {
        public PatrolEnemyEntry[] m_enemies = new PatrolEnemyEntry[10];
    }
    
    [System.Serializable]
    public class PatrolEnemyEntry
    {
        public string m_name;
        public string m_missionAvailable;
        public ArmorDef m_armorDef;
    }
    
    /// <summary>
    /// Indexed by the integer value of PatrolSpawnerTypes, so its length must cover every spawner
    /// type; each row defaults to 10 slots.
    /// </summary>
    [SerializeField] private PatrolEnemyList[] m_enemyDefs = new PatrolEnemyList[14]; // a NxM grid of Name/MissionId where N = #weapon types, M = #entries to allows for each weapon (masses of classes added after).
    [SerializeField] private int[]             m_typeCounts = new int[14];           // Each class needs a count, awkward
    
    /// <summary>
    /// Creates a missing row or slot on read so that newly added spawner types can be edited; the
    /// other accessors assume the slot already exists.
    /// </summary>
    public string GetName(int spawnerType, int enemyIndex)
    {
    	//Needed if new class added to patrol spawners
    	if(m_enemyDefs[spawnerType] == null)
    	{
    		m_enemyDefs[spawnerType] = new PatrolEnemyList();	
    	}
    	
    	if(m_enemyDefs[spawnerType].m_enemies[enemyIndex] == null)
    	{
    		m_enemyDefs[spawnerType].m_enemies[enemyIndex] = new PatrolEnemyEntry();
    	}
    	
        return m_enemyDefs[spawnerType].m_enemies[enemyIndex].m_name;
    }
    
    public void SetName(int spawnerType, int enemyIndex, string name)
    {
        m_enemyDefs[spawnerType].m_enemies[enemyIndex].m_name = name;
    }    

    public string GetMissionAvailable(int spawnerType, int enemyIndex)
    {
        return m_enemyDefs[spawnerType].m_enemies[enemyIndex].m_missionAvailable;
    }

    public void SetMissionAvailable(int spawnerType, int enemyIndex, string lvlID)
    {
        m_enemyDefs[spawnerType].m_enemies[enemyIndex].m_missionAvailable = lvlID;
    }

    public ArmorDef GetArmorDef(int spawnerType, int enemyIndex)
    {
        return m_enemyDefs[spawnerType].m_enemies[enemyIndex].m_armorDef;
    }

    public void SetArmorDef(int spawnerType, int enemyIndex, ArmorDef armorDef)
    {
        m_enemyDefs[spawnerType].m_enemies[enemyIndex].m_armorDef = armorDef;
    }

    public int[] TypeCounts
    {
        get { return m_typeCounts; }
        set { m_typeCounts = value; }
    }

    public List<PatrolEnemyInfo> GetPotentialEnemyNames(PatrolSpawnerTypes spawnerType, bool levelSpecific, string furthestLevelCompletedID = "" )
    {
        List<PatrolEnemyInfo> infos = new List<PatrolEnemyInfo>();

        for( int i = 0; i < m_enemyDefs[(int)spawnerType].m_enemies.Length; ++ i )
        {
            PatrolEnemyEntry entry = m_enemyDefs[(int)spawnerType].m_enemies[ i ];
            // Null or unnamed slots are skipped, so unused grid cells produce no entries.
            if (entry != null && !string.IsNullOrEmpty(entry.m_name))
            {
                if (levelSpecific)
                {
                    string missionName = entry.m_missionAvailable;
                    
                    int firstLevelID = GameDataUnlocking.CheckWhichLevelIsFirst(furthestLevelCompletedID, missionName);
                    
                    // Only a comparison result of 0 or 1 keeps the entry; any other result drops
                    // it.
                    if (firstLevelID == 1 || firstLevelID == 0)
                    {
                        infos.Add(new PatrolEnemyInfo(entry.m_name, spawnerType, entry.m_armorDef));
                    }
                }
                else
                {
                    // Without level filtering, every named slot is returned.
                    infos.Add(new PatrolEnemyInfo(entry.m_name, spawnerType, entry.m_armorDef));
                }
            }
        }

        return infos;
    }
}
