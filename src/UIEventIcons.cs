/*
 * Maps string IDs to event icon sprites through a ScriptableObject asset. The asset is loaded from
 * Resources on first access and cached in a static field. If the asset is missing, an empty
 * instance is created instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////////////
public class UIEventIcons : ScriptableObject 
{
	//////////////////////////////////////////////////////////////////////////////////////////
	[Serializable]
	public class EventIconRefMap
	{
		public Sprite Sprite;
		public string ID = "ref";
	}

	private const string k_strAssetName = "UIEventIcons";
	private const string k_strAssetPath = "Bravadex/UI/UI Prefabs"; 
	private const string k_strAssetExt = ".asset";

	/////////////////////////////////////////////////////////////////////////////////////////
	// singleton
	private static UIEventIcons s_Instance;

	[SerializeField]
	private List<EventIconRefMap> m_eventIconRefs = new List<EventIconRefMap>();

	/////////////////////////////////////////////////////////////////////////////////////////
	public Sprite GetSpriteFromRef( string spriteID )
	{
		// IDs are matched exactly. An unlisted ID falls back to the entry with ID "default". If
		// neither entry exists, refMap is null and reading Sprite throws, so the asset must
		// contain a default entry.
		EventIconRefMap refMap = m_eventIconRefs.Find( r => r.ID == spriteID );
		if( refMap == null )
		{
			refMap = m_eventIconRefs.Find( r => r.ID == "default" );
		}
		return refMap.Sprite;
	}


	/////////////////////////////////////////////////////////////////////////////////////////
	public static UIEventIcons GetInstance() 
	{
		if( ReferenceEquals( s_Instance, null ) ) 
		{
			s_Instance = Resources.Load( k_strAssetName ) as UIEventIcons;
			if( ReferenceEquals( s_Instance, null ) ) 
			{
				s_Instance = ScriptableObject.CreateInstance<UIEventIcons>();
			}
		}
		return s_Instance;
	}
}
