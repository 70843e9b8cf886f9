/*
 * Registry of named prefabs filled in the inspector, reachable through static methods once Start
 * has stored the instance. Entries flagged for pooling get pools through InitPools and are then
 * spawned from them; other entries are instantiated normally.
 */
using System;
using UnityEngine;

public class GlobalPrefabs : MonoBehaviour
{
	[System.Serializable]
	public class GlobalPrefabDef
	{
		public string Name;
		public GameObject Prefab;
		public bool UsePoolManager;
		public int InitialPoolSize;
	}
	
	public GlobalPrefabDef[] PrefabList;

	private static GlobalPrefabs s_Instance;

	public void Start()
	{
		s_Instance = this;
	}	
	
	public static void InitPools()
	{
		foreach( GlobalPrefabDef def in s_Instance.PrefabList )
		{
			// Entries with no prefab, no pooling flag or a negative size are skipped.
			if( (def.Prefab != null) && def.UsePoolManager && def.InitialPoolSize >= 0 )
			{
				PTPoolManager.InitPool( def.Prefab, def.InitialPoolSize );
			}
		}
	}	

	public static GameObject FindByName( string strPrefab )
	{
		GlobalPrefabDef def = s_Instance.Find( strPrefab );
		if( def == null )
		{
			return null;
		}
		return def.Prefab;
	}
	
	public static GameObject Instantiate( string strPrefab, Vector3 vPos, Quaternion qRot )
	{
		GlobalPrefabDef def = s_Instance.Find( strPrefab );
		
		if( def == null )
		{
			return null;
		}
		if( def.UsePoolManager )
		{
			GameObject go = PTPoolManager.AllocFromPool( def.Prefab );
			go.transform.localRotation = qRot;
			go.transform.localPosition = vPos;
			return go;
		}

		// The prefab argument is a GameObject, not a string, so this call resolves to Unity's
		// Object.Instantiate rather than to this method.
		return Instantiate( def.Prefab, vPos, qRot ) as GameObject;
	}

	private GlobalPrefabDef Find( string strPrefab )
	{
		int iCount = PrefabList.Length;
		// Linear search in which the first entry with a matching name wins; an unknown name
		// returns null.
		for( int i = 0; i < iCount; i++ )
		{
			if( PrefabList[ i ].Name == strPrefab )
			{
				return PrefabList[ i ];
			}
		}
		return null;
	}
}
