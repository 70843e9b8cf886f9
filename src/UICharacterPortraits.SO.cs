/*
 * Keeps a list of character portraits in a ScriptableObject asset and searches it by sprite name
 * or by identifier. The asset is loaded from Resources on first access and cached statically. Each
 * search is a linear scan that returns the first matching entry, or null when nothing matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////////////
// helper class for UIIcons/ScriptableObject
[Serializable]
public class UICharacterPortrait
{
    public Sprite m_portrait;
    public string m_ID = ""; // some identifier like the soldier's ID ( "[sld31]" ) or the npc tag ( arctus )

    // information used for the slideshow:
    public string m_nameStringID = "STR_NO_NAME";
    public string m_shortNameID = "STR_NO_SHORT_NAME";
}

/////////////////////////////////////////////////////////////////////////////////////////
public class UICharacterPortraits : ScriptableObject 
{
	private const string k_strUIIconsAssetName = "UICharacterPortraits";
	private const string k_strUIIconsAssetPath = "Bravadex/UI/UI Prefabs"; 
	private const string k_strUIIconsAssetExt = ".asset";

	/////////////////////////////////////////////////////////////////////////////////////////
	// singleton implementation
	private static UICharacterPortraits s_Instance;

    public List<UICharacterPortrait> m_Portraits = new List<UICharacterPortrait>();

	/////////////////////////////////////////////////////////////////////////////////////////
	public static UICharacterPortraits GetInstance() 
	{
		// If no asset with this name is in Resources, an empty instance is created. The finders
		// then return null instead of GetInstance failing.
		if( ReferenceEquals( s_Instance, null ) ) 
		{
			s_Instance = Resources.Load( k_strUIIconsAssetName ) as UICharacterPortraits;
			if( ReferenceEquals( s_Instance, null ) ) 
			{
				s_Instance = ScriptableObject.CreateInstance<UICharacterPortraits>();
			}
		}
		return s_Instance;
	}

    /////////////////////////////////////////////////////////////////////////////////////////
    public UICharacterPortrait FindBySpriteName( string spriteName )
    {
        for( int i = 0; i < m_Portraits.Count; ++i ) 
        {
            // Entries with no sprite are skipped. Names are compared exactly, so when several
            // entries share a sprite name, the earliest one in the list is returned.
            if( m_Portraits[ i ].m_portrait != null && 
                m_Portraits[ i ].m_portrait.name == spriteName ) 
            {
                return m_Portraits[ i ];
            }
        }
        return null;
    }

    public UICharacterPortrait FindById( string id )
    {
        for( int i = 0; i < m_Portraits.Count; ++i ) 
        {
            // Entries with a null ID are skipped, so a null query finds nothing.
            if( m_Portraits[ i ].m_ID != null && 
                m_Portraits[ i ].m_ID == id ) 
            {
                return m_Portraits[ i ];
            }
        }
        return null;
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    // Editor Only!!
    public static void _SetDirty()
    {
    }
}
