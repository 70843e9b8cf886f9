/*
 * Only stores an inspector list of pairs, each a source GameObject and a target prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class PTPrefabUpdater : MonoBehaviour
{
    public List<PTPrefabToUpdate> m_prefabList;
}

[System.Serializable]
public class PTPrefabToUpdate
{
    public GameObject m_srcObject;
	public GameObject m_targetPrefab;
	
}
