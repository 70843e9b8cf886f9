/*
 * Holds one mission's definition read from XML (ids, scene, enemy level, score and time targets,
 * entry conditions) together with the player's progress on it. Load and Save persist that progress
 * under keys built from a caller-supplied challenge id. UpdateHighScore records the best score and
 * stars and passes star gains to GameDataUnlocking. The star-reward methods share a soft-currency
 * total that is fetched lazily from the reward system, cached in m_softCurrencyRewardForStars, and
 * split across the three stars. Bonus-item lookups are tied to the level and challenge ids, and
 * their drop chance falls with each earlier loot. GetPostFXConfig resolves a post-effects id from
 * the level, patrol environment or selected challenge and loads the matching resource.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Text;

public class GameDataChallenge
{
    public GameDataChallenge( GameDataLevel level, XmlElement xml )
    {
        m_level   = level;
        m_id      = XmlUtil.GetString( xml, "ID"                      , "[MISSING]"             );
        m_gameplayScene=XmlUtil.GetString( xml, "Gameplay"            , string.Empty            );

        m_enemyLevel       = XmlUtil.GetInt   ( xml, "EnemyLevel"     , 1   );
        m_name             = XmlUtil.GetString( xml, "Name"           , "[MISSING]");
        m_shortDesc        = XmlUtil.GetString( xml, "ShortDesc"      , "[MISSING]");
        m_revivesDontWorkHere = XmlUtil.GetBool     ( xml, "RevivesDontWorkHere" , false);
        m_specialMissionType  = XmlUtil.GetEnum<SpecialMissionType>( xml, "SpecialMission", SpecialMissionType.None );

        // Without a Type element, the id "Story" selects Story and anything else selects
        // Challenge.
        m_type    = XmlUtil.GetEnum<EChallengeType>( xml, "Type", (m_id == "Story") ? EChallengeType.Story : EChallengeType.Challenge );

        XmlElement scoring = xml.SelectSingleNode( "Scoring" ) as XmlElement;

        // A missing Scoring element gives the same values as the per-attribute defaults: two-star
        // 100000, three-star 1000000, slow time 120 and fast time 0.
        if( scoring != null )
        {
            m_targetScores[ 0 ] = XmlUtil.GetInt( scoring, "TwoStar", 100000 );
            m_targetScores[ 1 ] = XmlUtil.GetInt( scoring, "ThreeStar", 1000000 );

            m_targetTimes [ 0 ] = XmlUtil.GetInt( scoring, "SlowTime", 120 );
            m_targetTimes[ 1 ] = XmlUtil.GetInt( scoring, "FastTime", 0 );
        }
        else
        {
            m_targetScores[ 0 ] = 100000;
            m_targetScores[ 1 ] = 1000000;

            m_targetTimes[ 0 ] = 120.0f;
            m_targetTimes[ 1 ] = 0.0f;
        }

        // -1 marks the star-reward total as not yet fetched; CalcTotalCurrencyRewardForStars
        // replaces it on first use.
        m_softCurrencyRewardForStars = -1;

        XmlElement conditions = xml.SelectSingleNode( "Conditions" ) as XmlElement;
        // Built even when there is no Conditions element, in which case null is passed.
        m_entryConditions = new GameDataLevelEntryConditions( conditions );
    }

    public virtual RewardInstance GetBonusItem()
    {
        // The hash of "levelId.challengeId" ties the bonus-item lookup to this particular level
        // and challenge pair.
        string hashString = string.Format( "{0}.{1}", m_level.GetID(), m_id );
        int    hash       = hashString.GetHashCode();

        RewardInstance reward = GameData.GetInstance().GetRewardSystem().GetRewardInstance( m_level.GetID(), m_id, m_enemyLevel, hash, 0 );
        return reward;
    }

    // return true if new high score
    public bool UpdateHighScore( int score, int stars )
    {
        // Only a strictly higher score counts as new; tying the best returns false.
        bool result = (score > m_bestScore);

        m_bestScore = Mathf.Max( m_bestScore, score );

        // Stars never go down. m_newlyUnlockedStarCount holds the gain from the latest improvement
        // and replaces any earlier uncleared value: going from a best of 1 to 3 stars gives 2.
        // GameDataUnlocking is told only when there is a gain.
        if( stars > m_bestStars )
        {
            int oldStars = m_bestStars;
            m_bestStars = stars;
            m_newlyUnlockedStarCount = m_bestStars - oldStars;

            GameDataUnlocking.OnStarsEarned( this, oldStars, stars );
        }

        return result;
    }

    /// <summary>
    /// Saves the current level so RestoreEnemyLevel can put it back. Calls must pair up, because a
    /// second call before restoring saves the temporary level instead.
    /// </summary>
    public void SetTemporaryEnemyLevel( int enemyLevel )
    {
        m_enemyLevelBeforeSwap = m_enemyLevel;

        m_enemyLevel = enemyLevel;
    }

    public void RestoreEnemyLevel()
    {
        m_enemyLevel = m_enemyLevelBeforeSwap;
    }

    /// <summary>
    /// Sums the rewards for stars not yet earned. With a total of 1000 the split is 250, 350 and
    /// 400, so a challenge with a best of one star still offers 750.
    /// </summary>
    public virtual int GetAvailableCurrencyReward()
    {
        if( m_softCurrencyRewardForStars < 0 )
        {
            CalcTotalCurrencyRewardForStars();
        }

        int totalSoftCurrencyAvailable = 0;

        if( m_bestStars < 1 )
        {
            totalSoftCurrencyAvailable += GetCurrencyRewardForStar( 1 );
        }

        if( m_bestStars < 2 )
        {
            totalSoftCurrencyAvailable += GetCurrencyRewardForStar( 2 );
        }

        if( m_bestStars < 3 )
        {
            totalSoftCurrencyAvailable += GetCurrencyRewardForStar( 3 );
        }

        return totalSoftCurrencyAvailable;
    }

    /// <summary>
    /// Special missions pay nothing for stars. Stars 1 and 2 take 25% and 35% of the total,
    /// rounded; star 3 takes the remainder, so the three always add up to the total despite
    /// rounding. For example, a total of 101 gives 25, 35 and 41. Any other star number returns 0.
    /// </summary>
    private int GetCurrencyRewardForStar( int iStar /* 1 == first star*/ )
    {
        if( GetSpecialMissionType() != SpecialMissionType.None ) 
            return 0;

        float[] fRewardWeights = { 0.25f, 0.35f, 0.4f };

        if( m_softCurrencyRewardForStars < 0 )
        {
            CalcTotalCurrencyRewardForStars();
        }

        int totalSoftCurrencyAvailable = m_softCurrencyRewardForStars;

        if( iStar == 1 || iStar == 2 )
        {
            int starRewardAmount = Mathf.RoundToInt( fRewardWeights[iStar - 1] * totalSoftCurrencyAvailable );
            return starRewardAmount;
        }
        else if( iStar == 3 )
        {
            return totalSoftCurrencyAvailable - ( GetCurrencyRewardForStar( 1 ) + GetCurrencyRewardForStar( 2 ) );
        }

        return 0;
    }

    /// <summary>
    /// Pays each star above the previous count up to totalStars; with newStars 2 and totalStars 3,
    /// oldStars is 1, so stars 2 and 3 are paid.
    /// </summary>
    public int CalcCurrencyRewardForStars( int newStars, int totalStars )
    {
        int oldStars = totalStars - newStars;

        int totalCurrency = 0;

        if( totalStars >= 1 && oldStars < 1 )
        {
            totalCurrency += GetCurrencyRewardForStar( 1 );
        }

        if( totalStars >= 2 && oldStars < 2 )
        {
            totalCurrency += GetCurrencyRewardForStar( 2 );
        }

        if( totalStars >= 3 && oldStars < 3 )
        {
            totalCurrency += GetCurrencyRewardForStar( 3 );
        }

        return totalCurrency;
    }

    /// <summary>
    /// Looks up the "Mission_StarReward" pool using the challenge type's name. Only a soft-currency
    /// reward sets the total; otherwise it stays 0, which still ends the -1 state so the lookup is
    /// not repeated.
    /// </summary>
    private void CalcTotalCurrencyRewardForStars()
    {
        RewardSystem rs = GameData.GetInstance().GetRewardSystem();

        string rewardPoolId = m_type.ToString();
        string hashString   = string.Format( "{0}.{1}", m_level.GetID(), m_id );
        int    hash         = hashString.GetHashCode();

        RewardInstance dropReward = rs.GetRewardInstance( "Mission_StarReward", rewardPoolId, m_enemyLevel, hash, 0 );
        
        m_softCurrencyRewardForStars = 0;

        if( dropReward != null )
        {
            RewardInstanceDataCurrency    rewardCur = dropReward.GetInstanceData() as RewardInstanceDataCurrency;
            
            if( rewardCur != null && rewardCur.m_curType == ECurrencyType.Soft )
            {
                m_softCurrencyRewardForStars = rewardCur.m_count;
            }
        }
    }

    public string GetBestScoreString()
    {
        // The "n0" format adds group separators and no decimals; a best score of 0 shows as a
        // dash.
        return (m_bestScore != 0) ? m_bestScore.ToString("n0") 
                                  : "-";
    }

    public string GetAvailableCurrencyRewardsString()
    {
        int totalSoftCurrencyAvailable = GetAvailableCurrencyReward();

        return GameText.GetCurrencyString(ECurrencyType.Soft, totalSoftCurrencyAvailable);
    }

    /// <summary>
    /// Missing keys give zero or false. The cached star-reward total is not part of the save.
    /// </summary>
    public virtual void Load( PTKeyValueStore kvs, string challengeId )
    {
        m_bestScore                 = kvs.GetInt (challengeId + ".score"                 , 0);
        m_bestStars                 = kvs.GetInt (challengeId + ".stars"                 , 0);
        m_unlocked                  = kvs.GetBool(challengeId + ".unlocked"              , false);
        m_newlyUnlocked             = kvs.GetBool(challengeId + ".new"                   , false);
        m_needToPlayUnlockAnim      = kvs.GetBool(challengeId + ".needToPlayUnlockAnim"  , false);
        m_bonusItemLootedCount      = kvs.GetInt (challengeId + ".bonusItemLootedCount"  , 0);
        m_newlyUnlockedStarCount    = kvs.GetInt (challengeId + ".newlyUnlockedStarCount", 0);
    }

    public virtual void Save ( PTKeyValueStore kvs, string challengeId )
    {
        kvs.SetInt (challengeId + ".score"                  , m_bestScore);
        kvs.SetInt (challengeId + ".stars"                  , m_bestStars);
        kvs.SetBool(challengeId + ".unlocked"               , m_unlocked);
        kvs.SetBool(challengeId + ".new"                    , m_newlyUnlocked);
        kvs.SetBool(challengeId + ".needToPlayUnlockAnim"   , m_needToPlayUnlockAnim);
        kvs.SetInt (challengeId + ".bonusItemLootedCount"   , m_bonusItemLootedCount);
        kvs.SetInt (challengeId + ".newlyUnlockedStarCount" , m_newlyUnlockedStarCount);
    }
    
    public int GetMaxPossibleStars()
    {
        // Only story and challenge types award stars; every other type returns 0.
        if( m_type == EChallengeType.Story || m_type == EChallengeType.Challenge )
        {
            return 3;
        }

        return 0;
    }

    /// <summary>
    /// Special missions drop the bonus at most once, because any earlier loot sets the chance to 0.
    /// Other missions divide the chance by 1.5 per earlier loot, so 0.3 after two loots becomes 0.3
    /// / 2.25, about 0.133.
    /// </summary>
    public float ScaleBonusItemDropChance( float chance )
    {
        if( m_specialMissionType != SpecialMissionType.None )
        {
            if( m_bonusItemLootedCount > 0 )
            {
                chance = 0.0f;
            }
        }
        else
        {
            for( int i=0; i<m_bonusItemLootedCount; i++ )
            {
                chance /= 1.5f;
            }
        }

        return chance;
    }

    public float GetBonusItemDropChance()
    {
        float result = 0.0f;
        RewardInstance bonusItem = GetBonusItem();

        if( bonusItem != null )
        {
            // The reward definition's weight is the base chance before scaling.
            result = ScaleBonusItemDropChance( bonusItem.GetRewardDef().GetWeight() );            
        }

        return result;
    }

    /// <summary>
    /// Driven by the RevivesDontWorkHere flag read from XML.
    /// </summary>
    public bool CanDropLootBeforeFirstCheckpoint()
    {
        return m_revivesDontWorkHere;
    }

    public EChallengeType GetChallengeType()
    {
        return m_type;
    }

    public string GetID()
    {
        return m_id;
    }

    public string GetGameplayScene()
    {
        return m_gameplayScene;
    }

    public int GetEnemyLevel()
    {
        return m_enemyLevel;
    }

    public string GetName()
    {
        return m_name;
    }

    public string GetShortDesc()
    {
        return m_shortDesc;
    }

    public GameDataLevel GetLevel()
    {
        return m_level;
    }

    public SpecialMissionType GetSpecialMissionType()
    {
        return m_specialMissionType;
    }

    public int GetBonusItemLootedCount()
    {
        return m_bonusItemLootedCount;
    }

    public void IncBonusItemLootedCount()
    {
        m_bonusItemLootedCount++;
    }

    public GameDataLevelEntryConditions GetEntryConditions()
    {
        return m_entryConditions;
    }

    public bool GetUnlocked()
    {
        return m_unlocked;
    }

    public bool GetNewlyUnlocked()
    {
        return m_newlyUnlocked;
    }

    public bool GetNeedToPlayUnlockAnim()
    {
        return m_needToPlayUnlockAnim;
    }

    public int GetNewlyUnlockedStarCount()
    {
        return m_newlyUnlockedStarCount;
    }

    public int GetBestStars()
    {
        return m_bestStars;
    }

    public int GetBestScore()
    {
        return m_bestScore;
    }

    public float GetSlowTime()
    {
        return m_targetTimes[ 0 ];
    }

    public float GetFastTime()
    {
        return m_targetTimes[ 1 ];
    }

    public int GetTwoStarScore()
    {
        return m_targetScores[ 0 ];
    }

    public int GetThreeStarScore()
    {
        return m_targetScores[ 1 ];
    }

    public void SetUnlocked()
    {
        // Only the first unlock raises the newly-unlocked flag; patrols skip the unlock animation.
        if(!m_unlocked)
        {
            m_unlocked = true;
            m_newlyUnlocked = true;

            if(m_type != EChallengeType.Patrol)
            {
                m_needToPlayUnlockAnim = true;
            }
        }
    }

    public void ClearNewlyUnlocked()
    {
        m_newlyUnlocked = false;
    }

    public void ClearNeedToPlayUnlockAnim()
    {
        m_needToPlayUnlockAnim = false;
    }

    public void ClearNewlyUnlockedStarCount()
    {
        m_newlyUnlockedStarCount = 0;
    }

    public bool IsPatrol()
    {
        return m_type == EChallengeType.Patrol;
    }

    public bool IsPeriodicChallenge()
    {
        return m_type == EChallengeType.Periodic;
    }

    public string GetFullGameplaySceneName()
    {
        string sceneName = m_level.GetEnvScene() + " - " + m_gameplayScene;
        return sceneName;
    }

    public string GetChallengeIdStringLocalisationId()
    {
        return "STRL_OBJECTIVE_" + m_id.ToUpper();
    }

    public PTMultiPostFXConfig GetPostFXConfig()
    {
        PTMultiPostFXConfig MPFX_config = null;

        // Later assignments overwrite earlier ones, so a periodic challenge wins over a patrol
        // environment, which wins over this level's own id.
        string MPFXid = GetLevel().GetPostFXConfigID();
        GameDataPatrol   patrol = this as GameDataPatrol;

        if( patrol != null )
        {
            if( patrol.GetPatrolEnvironment() != null )
            {
                MPFXid = patrol.GetPatrolEnvironment().GetPostFXConfigID();
            }
        }

        if( GetChallengeType() == EChallengeType.Periodic )
        {
            // Periodic challenges take their effects from the level of the currently selected
            // challenge.
            MPFXid = GameData.GetInstance().GetSelectedChallenge().GetLevel().GetPostFXConfigID();
        }


		//select default env postprocesses
        if( MPFXid == string.Empty )
        {
            // The fallback uses the environment code, and a patrol with no environment uses "RS".
            // Each match overwrites the last, so a name containing several codes ends with the
            // last one matched in the order RS, HB, HH, FD.
            string envID = string.Empty;
            
            if( patrol != null )
            {
                if( patrol.GetPatrolEnvironment() == null )
                {
                    envID = "RS";
                }
                else
                {
                    envID = patrol.GetPatrolEnvironment().GetEnvID();
                }
            }
            else
            {
                envID = GetLevel().GetEnvScene();
            }

            if( envID.Contains( "RS" ) )  MPFXid = "RS";
            if( envID.Contains( "HB" ) )  MPFXid = "HB";
            if( envID.Contains( "HH" ) )  MPFXid = "HH";
            if( envID.Contains( "FD" ) )  MPFXid = "FD";
        }

		string path = "PostFXConfigs/MultiPostFXConfig_" + MPFXid as string;
		// Resources.Load returns null when no asset matches the path, so this can return null,
		// including when no code matched and the id stayed empty.
		MPFX_config = Resources.Load( path, typeof(PTMultiPostFXConfig) ) as PTMultiPostFXConfig;

        return MPFX_config;
    }

    private GameDataLevel m_level;
    /// <summary>
    /// Set only by SetTemporaryEnemyLevel.
    /// </summary>
    protected int m_enemyLevelBeforeSwap;

    protected EChallengeType m_type;
    protected string m_id;
    protected string m_gameplayScene;
    protected int    m_enemyLevel;
    protected string m_name;
    protected string m_shortDesc;
    protected bool   m_revivesDontWorkHere;
    protected SpecialMissionType m_specialMissionType;

    protected GameDataLevelEntryConditions m_entryConditions;

    protected bool   m_unlocked;
    protected bool   m_newlyUnlocked;
    protected bool   m_needToPlayUnlockAnim;

    protected int    m_newlyUnlockedStarCount;
    protected int    m_bestScore;
    protected int    m_bestStars;
    protected int    m_bonusItemLootedCount;
    /// <summary>
    /// Index 0 is the two-star score and index 1 the three-star score; m_targetTimes holds the slow
    /// time and then the fast time.
    /// </summary>
    protected int[]  m_targetScores = new int[2];
    protected float[] m_targetTimes = new float[2];

    protected int    m_softCurrencyRewardForStars = -1;
}
