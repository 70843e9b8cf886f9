/*
 * Defines a plain description of a chosen patrol enemy, and a serializable patrol module entry
 * that pairs a module object with a ground-melee flag.
 */
using System;
using UnityEngine;

public class PatrolEnemyInfo
{
	public string             m_prefabName     = string.Empty;
	public PatrolSpawnerTypes m_spawnerType;
	public ArmorDef           m_armorDef;
	/// <summary>
	/// Left at zero by the constructor.
	/// </summary>
	public float              m_weaponScore;
	
	public PatrolEnemyInfo(string prefabName, PatrolSpawnerTypes spawnerType, ArmorDef armorDef)
	{
		m_prefabName     = prefabName;
		m_spawnerType    = spawnerType;
		m_armorDef       = armorDef;
		m_weaponScore    = 0.0f;
	}
}

[Serializable]
public class PatrolModule
{
	public GameObject m_moduleObject;
	public bool       m_containsGroundMelee;
}
