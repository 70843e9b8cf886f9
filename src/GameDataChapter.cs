/*
 * Describes one chapter read from XML: its id, ordered level ids, the stars and patrol medals it
 * requires, and its patrol and availability flags. The constructor also registers with GameData,
 * so the only saved state, the map unlock-animation flag, is stored under the chapter id. A
 * parallel index array, filled from outside through SetLevelIndex, maps each position in the
 * chapter to a level's index in a wider level list.
 */
using UnityEngine;
using System.Xml;
using System.Text;
using System.Collections.Generic;

public class GameDataChapter
{
    public GameDataChapter( XmlElement xml )
    {
        m_id              = XmlUtil.GetString( xml, "ID", "[MISSING]");
        m_levelIDs        = new List<string>();

        XmlNodeList levelNodes = xml.SelectNodes( "Level" );

        foreach( XmlElement levelNode in levelNodes )
        {
            m_levelIDs.Add( XmlUtil.GetString( levelNode, "ID", "[MISSING]") );
        }

        // Sized to the level count; slots hold 0 until SetLevelIndex writes them, and
        // ContainsLevel(int) sees those zeros too.
        m_chapterLevelIndices       = new int[m_levelIDs.Count];
        // The MedalsRequired attribute feeds the stars requirement.
        m_starsRequired             = XmlUtil.GetInt ( xml, "MedalsRequired"          , 0);
        m_patrolMedalsRequired      = XmlUtil.GetInt ( xml, "PatrolsRequired"         , 0);
        m_patrolChapter             = XmlUtil.GetBool( xml, "Patrol"                  , false);
        m_available                 = XmlUtil.GetBool( xml, "Available", false );

        GameData gd = GameData.GetInstance();
        gd.RegisterSaveGameHandlers( Load, Save );
    }

    public string    GetID()
    {
        return m_id;
    }

    public int  GetNumLevels()
    {
        return m_levelIDs.Count;
    }

    public string  GetLevelID( int index )
    {
        return m_levelIDs[index];
    }

    public bool IsPatrolChapter()
    {
        return m_patrolChapter;
    }

    public bool IsAvailable()
    {
        return m_available;
    }

    public void SetLevelIndex( int indexInChapter, int indexInLevelList )
    {
        m_chapterLevelIndices[indexInChapter] = indexInLevelList;
    }

    public int GetLevelIndex( int index )
    {
        return m_chapterLevelIndices[index];
    }

    public int GetStarsRequired()
    {
        return m_starsRequired;
    }

    public int GetPatrolMedalsRequired()
    {
        return m_patrolMedalsRequired;
    }

    public bool ContainsLevel( string levelID )
    {
        // Uses an exact, case-sensitive string match; Find returns null when nothing matches.
        string level = m_levelIDs.Find((x) => x == levelID);
        return level != null;
    }

    public bool ContainsLevel( int levelIndex )
    {
        // Searches the mapped global indices, not positions within the chapter.
        for( int levelLocalIndex = 0; levelLocalIndex < m_chapterLevelIndices.Length; ++levelLocalIndex )
        {
            if( m_chapterLevelIndices[ levelLocalIndex ] == levelIndex )
            {
                return true;
            }
        }

        return false;
    }

    public void SetNeedToPlayUnlockAnim( bool val )
    {
        m_needToPlayUnlockAnimOnMap = val;
    }

    public bool GetNeedToPlayUnlockAnim()
    {
        return m_needToPlayUnlockAnimOnMap;
    }

    public void    Load(PTKeyValueStore kvs)
    {
        m_needToPlayUnlockAnimOnMap = kvs.GetBool(m_id + ".needToPlayUnlockAnimOnMap", false);
    }

    public void    Save(PTKeyValueStore kvs)
    {
        kvs.SetBool(m_id + ".needToPlayUnlockAnimOnMap", m_needToPlayUnlockAnimOnMap);
    }

    private string       m_id;
    private List<string> m_levelIDs;
    private int[]        m_chapterLevelIndices;

    private int          m_starsRequired;
    private int          m_patrolMedalsRequired;

    private bool           m_patrolChapter;
    private bool           m_available;

    private bool           m_needToPlayUnlockAnimOnMap;
}
