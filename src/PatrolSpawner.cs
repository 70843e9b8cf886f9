/*
 * Spawner whose prefab is picked by name in Init, loaded from Resources under Prefabs/Spawnables,
 * while SelectPrefab always reports false.
 */
using UnityEngine;

public class PatrolSpawner : Spawner {

    [SerializeField]
    PatrolSpawnerTypes m_spawnerType;
    public PatrolSpawnerTypes SpawnerType { get { return m_spawnerType; } }
    public bool IsEndMelee;//only for melee spawners

    public override bool SelectPrefab()
    {
        return false;
    }

    public bool Init(string objNameToSpawn)
    {
        // Cleared first so a failed load leaves no earlier prefab selected.
        m_SelectedObjectPrefab = null;
        if (string.IsNullOrEmpty(objNameToSpawn) == true)
            return false;

        m_SelectedObjectPrefab = Resources.Load("Prefabs/Spawnables/" + objNameToSpawn, typeof(GameObject)) as GameObject;

        return m_SelectedObjectPrefab != null;
    }
}
