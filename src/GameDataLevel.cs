/*
 * Holds one level's settings read from an XML element, plus its ordered list of challenges, and
 * answers level-wide questions by asking those challenges. The constructor reads flags, text IDs,
 * scene and tip references. It then builds a GameDataPatrol for every Challenge child when the
 * level ID contains "PL", and a plain GameDataChallenge otherwise. Load and Save hand each
 * challenge a key built from the level ID and the challenge ID, so saved progress lives in the
 * challenges, not here. Unlock state, the map unlock animation and the mission title come from the
 * first challenge, and star totals sum over all challenges except on dev-only levels.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Text;

public class GameDataLevel
{   
    //--------------------------------------------------------------------------------------------------------------------------
    public GameDataLevel( XmlElement xml ) 
    {
        // Created before parsing so the list exists, possibly empty, even when the element has no
        // Challenge children.
        m_challenges = new List<GameDataChallenge>();

        m_devOnly           = XmlUtil.GetBool( xml, "DevOnly", false );  
        m_enabled           = XmlUtil.GetBool( xml, "Enabled", false );
        m_isOrks            = XmlUtil.GetBool( xml, "IsOrks", false );
        m_isChaos           = XmlUtil.GetBool( xml, "IsChaos", false );
        m_isVehicles        = XmlUtil.GetBool( xml, "IsVehicles", false );
        m_isMeleeEnemies    = XmlUtil.GetBool( xml, "IsMeleeEnemies", false );

        // ID, Name and Desc fall back to "[MISSING]" rather than empty; m_id must be read before
        // the Challenge loop below, which tests it.
        m_id      = XmlUtil.GetString( xml, "ID", "[MISSING]" );
        m_name    = XmlUtil.GetString( xml, "Name", "[MISSING]" );
        m_desc    = XmlUtil.GetString( xml, "Desc", "[MISSING]" );

        m_descCharacter = XmlUtil.GetString( xml, "DescChar", string.Empty );

        m_tipRandom = XmlUtil.GetString( xml, "TipRandom", string.Empty );
        m_tipOverride = XmlUtil.GetString( xml, "TipOverride", string.Empty );

        m_envScene  = XmlUtil.GetString( xml, "Env", string.Empty );
        m_imageRef  = XmlUtil.GetString( xml, "Image", string.Empty );

        // Defaults to 1.0 when the NPCDamage attribute is absent; GetNPCDamage returns it
        // unchanged.
        m_npcDamageMod = XmlUtil.GetFloat( xml, "NPCDamage", 1.0f );

        m_postFXConfig = XmlUtil.GetString( xml, "PostFX", string.Empty );

        // -1 means no challenge is selected; UnlockChallenge resets to this value.
        m_selectedChallenge = -1;

        // Only direct children named Challenge are matched; their document order becomes the index
        // order that GetChallenge(int), UnlockChallenge and the index-0 lookups rely on.
        XmlNodeList nodeList = xml.SelectNodes( "Challenge" );
        foreach(XmlNode node in nodeList)
        {
            // The substring test is case-sensitive and matches "PL" anywhere in the ID, so every
            // challenge of a matching level becomes a GameDataPatrol, which GetMissionTitle later
            // detects through IsPatrol.
            if (m_id.Contains("PL"))
            {
                GameDataPatrol c = new GameDataPatrol(this, node as XmlElement);
                m_challenges.Add(c);
            }
            else
            {
                GameDataChallenge c = new GameDataChallenge(this, node as XmlElement); 
                m_challenges.Add(c);
            }
        }
    }

    //--------------------------------------------------------------------------------------------------------------------------
    private static StringBuilder s_stringBuilder = new StringBuilder(512);
    /// <summary>
    /// Builds keys with one static builder shared by every level instance and by Save; levelKey is
    /// copied out with ToString before the builder is cleared for each challenge. Example: level ID
    /// "L3" and challenge ID "2" give the key "Lv.L3.2". Save builds the same strings, so the two
    /// must change together.
    /// </summary>
    public void Load( PTKeyValueStore kvs )
    {
        // Setting Length to 0 empties whatever an earlier call left in the shared builder.
        s_stringBuilder.Length = 0;
        s_stringBuilder.Append("Lv.");
        s_stringBuilder.Append(m_id);
        string levelKey = s_stringBuilder.ToString();

        foreach ( GameDataChallenge challenge in m_challenges)
        {
            s_stringBuilder.Length = 0;

            string challengeIndex = challenge.GetID();
            s_stringBuilder.AppendFormat("{0}.{1}", levelKey, challengeIndex);
            challenge.Load(kvs, s_stringBuilder.ToString());
        }   
    }
    
    //--------------------------------------------------------------------------------------------------------------------------
    public void Save( PTKeyValueStore kvs )
    {
        // Writes only challenge progress; level fields changed through OverrideEnvironment or
        // SetSelectedChallenge are not stored by this method.
        s_stringBuilder.Length = 0;
        s_stringBuilder.Append("Lv.");
        s_stringBuilder.Append(m_id);
        string levelKey = s_stringBuilder.ToString();

        foreach ( GameDataChallenge challenge in m_challenges)
        {
            s_stringBuilder.Length = 0;

            string challengeIndex = challenge.GetID();
            s_stringBuilder.AppendFormat("{0}.{1}", levelKey, challengeIndex);
            challenge.Save(kvs, s_stringBuilder.ToString());
        }  
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public void UnlockChallenge( int challengeIndex )
    {
        // An index outside the list throws ArgumentOutOfRangeException from the List indexer, as
        // in the other index-taking methods here.
        m_challenges[challengeIndex].SetUnlocked();
        m_selectedChallenge = -1; //don't select a challenge if we've just unlocked one
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public bool GetUnlocked( ref bool newlyUnlocked )
    {
        // The level counts as unlocked exactly when its first challenge is; the ref parameter
        // receives that challenge's newly-unlocked flag. A level with no challenges throws here.
        newlyUnlocked = m_challenges[0].GetNewlyUnlocked();
        return m_challenges[0].GetUnlocked();
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public bool GetUnlocked()
    {
        // Same rule as the overload above, without the newly-unlocked flag.
        return m_challenges[0].GetUnlocked();
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public bool GetNeedToPlayUnlockAnimOnMap()
    {
        // The map animation follows challenge 0, the same challenge that decides whether the level
        // is unlocked.
        return GetNeedToPlayUnlockAnimChallenge(0);
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public bool GetNeedToPlayUnlockAnimChallenge( int challengeIndex )
    {
        return m_challenges[challengeIndex].GetNeedToPlayUnlockAnim();
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public void ClearNeedToPlayUnlockAnim( int challengeIndex ) 
    {
        m_challenges[challengeIndex].ClearNeedToPlayUnlockAnim();
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public bool HasANewlyUnlockedChallenge()
    {
        // Returns on the first challenge that is both unlocked and flagged newly unlocked; a
        // newly-unlocked flag on a locked challenge is ignored.
        for( int challengeIndex = 0; challengeIndex < m_challenges.Count; ++challengeIndex )
        {
            if( m_challenges[challengeIndex].GetUnlocked() &&
                m_challenges[challengeIndex].GetNewlyUnlocked() )
            {
                return true;
            }
        }

        return false;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public bool GetDevOnly()
    {
        return m_devOnly;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public bool GetEnabled()
    {
        return m_enabled;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public bool GetIsOrks()
    {
        return m_isOrks;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public bool GetIsChaos()
    {
        return m_isChaos;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public bool GetIsVehicles()
    {
        return m_isVehicles;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public bool GetIsMeleeEnemies()
    {
        return m_isMeleeEnemies;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public string GetID()
    {
        return m_id;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public string GetEnvScene()
    {
        return m_envScene;
    }


    //--------------------------------------------------------------------------------------------------------------------------
    public string GetName()
    {
        return m_name;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public string GetDescription()
    {
        return m_desc;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public string GetDescriptionCharacter()
    {
        return m_descCharacter;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public float GetNPCDamage()
    {
        return m_npcDamageMod;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public string GetTipRandom()
    {
        return m_tipRandom;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public string GetTipOverride()
    {
        // No override configured means no tip at all, without consulting GameData.
        if (string.IsNullOrEmpty(m_tipOverride))
            return string.Empty;

        GameData gameData = GameData.GetInstance();

        // Pencil is checked before 3D Touch, so when both are active and both sub-tips exist the
        // pencil one wins; a null sub-tip falls through to the next check and finally to the plain
        // override ID.
        if (ForceTouchProcessor.IsPencilInUse)
        {
            string subTip = gameData.GetSubTipForOverride(GameDataLoadingTip.SubTipEnum.Pencil, m_tipOverride);

            if (subTip != null )
                return subTip;
        }

        if (ForceTouchProcessor.Is3DTouchActive)
        {
            string subTip = gameData.GetSubTipForOverride(GameDataLoadingTip.SubTipEnum.ForceTouch, m_tipOverride);

            if (subTip != null)
                return subTip;
        }

        return m_tipOverride;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public string GetImage()
    {
        return m_imageRef;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public void SetSelectedChallenge( int idx )
    {
        m_selectedChallenge = idx;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public int GetSelectedChallenge( )
    {
        return m_selectedChallenge;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public List<GameDataChallenge> GetChallenges()
    {
        // Returns the live list, not a copy, so callers that add or remove entries shift the
        // indices used by every index-based method.
        return m_challenges;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public GameDataChallenge GetChallenge( int challengeIndex )
    {
        return m_challenges[challengeIndex];
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public GameDataChallenge GetChallenge( string id )
    {
        // Linear search returning the first challenge whose ID equals id, or null when none does;
        // GetChallengeIndex below applies the same match but returns the position or -1.
        for(int i=0; i<GetChallenges().Count; i++)
        {
            if(GetChallenges()[i].GetID() == id)
                return GetChallenges()[i];
        }
        return null;
    }
    
    //--------------------------------------------------------------------------------------------------------------------------
    public string GetMissionTitle()
    {
        // Challenge 0 decides the path: patrol levels take their title from the patrol object,
        // other levels pass m_name through GameText.Get.
        if( m_challenges[0].IsPatrol() )
        {
            GameDataPatrol patrol = m_challenges[0] as GameDataPatrol;
            return patrol.GetObfuscatedName();
        }
        return GameText.Get( m_name );
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public int GetChallengeIndex( string id )
    {
        for( int i=0; i<m_challenges.Count; ++i )
        {
            if( m_challenges[i].GetID() == id )
                return i;
        }
        return -1;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public int GetCurrentStars()
    {
        int numCurrentStars = 0;

        // Dev-only levels report 0 stars so they add nothing to totals built from these values;
        // GetMaxPossibleStars applies the same rule so the two stay comparable.
        if( !m_devOnly )
        {
            for( int i=0; i<m_challenges.Count; ++i )
            {
                numCurrentStars += m_challenges[i].GetBestStars();
            }
        }

        return numCurrentStars;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public int GetMaxPossibleStars()
    {
        int numMaxPossibleStars = 0;

        if( !m_devOnly )
        {
            for( int i=0; i<m_challenges.Count; ++i )
            {
                numMaxPossibleStars += m_challenges[i].GetMaxPossibleStars();
            }
        }

        return numMaxPossibleStars;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public bool IsAnyChallengeCleared()
    {
        for( int challengeIndex = 0; challengeIndex < m_challenges.Count; ++challengeIndex )
        {
            // A best score of at least one star counts as cleared.
            if( m_challenges[challengeIndex].GetBestStars() > 0 )
                return true;
        }

        return false;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public void ClearChallenge( int challengeIndex )
    {
        // Marks the challenge cleared by reporting a fixed score with 3 stars to UpdateHighScore.
        int stars = 3;

        m_challenges[challengeIndex].UpdateHighScore( 1337, stars );
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public void OverrideEnvironment( string newEnv )
    {
        // Replaces only the scene; the loading image, description and post-FX stay as loaded from
        // XML or as last overridden.
        m_envScene = newEnv;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public void OverrideEnvironment( string environmentScene, string loadingImage, string longDescription, string postFXConfigID)
    {
        // Replaces all four presentation fields together; Save writes none of them.
        m_envScene = environmentScene;
        m_imageRef = loadingImage;
        m_desc = longDescription;
        m_postFXConfig = postFXConfigID;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public string GetPostFXConfigID()
    {
        return m_postFXConfig;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    protected bool m_devOnly;
    protected bool m_enabled;

    protected bool m_isOrks;
    protected bool m_isChaos;
    protected bool m_isVehicles;
    protected bool m_isMeleeEnemies;

    /// <summary>
    /// Level identifier; also the key segment after "Lv." in Load and Save and the subject of the
    /// "PL" patrol test.
    /// </summary>
    protected string m_id;
    protected string m_name;
    protected string m_desc;
    protected string m_descCharacter;
    protected string m_envScene;
    protected string m_tipRandom;
    protected string m_tipOverride;
    protected string m_imageRef;

    protected string m_postFXConfig;

    /// <summary>
    /// Ordered as the Challenge elements appear; index 0 drives level unlock state, the map unlock
    /// animation and the title choice.
    /// </summary>
    protected List<GameDataChallenge> m_challenges;

    protected float m_npcDamageMod;

    /// <summary>
    /// Index into m_challenges or -1 for none; SetSelectedChallenge stores any value without a
    /// range check.
    /// </summary>
    protected int m_selectedChallenge;
}
