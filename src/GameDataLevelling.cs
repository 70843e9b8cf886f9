/*
 * Builds per-level scaling tables once, in the constructor. The player table has hand-written XP
 * amounts, and its HP, damage, stat conversion and item budget values grow geometrically; the
 * enemy table holds geometric HP, damage and XP scales. Lookups clamp the requested level to the
 * matching cap and read the entry at level minus one. Items share the player table but clamp to a
 * higher cap, so item levels above the player cap read rows past the player range.
 */
using UnityEngine;

/// <summary>
/// One row per level. Only iXPToLevel is set at construction; the GameDataLevelling constructor
/// fills every other field.
/// </summary>
public class PlayerLevelScaling
{
    public float fBaseHPScale;
    public float fBaseCritChance;
    public float fBaseCritDamage;
    public float fBaseDamageScale;
    public float fStrengthToPercentage;
    public float fToughnessToPercentage;
    public float fCritChanceToPercentage;
    public float fCritDamageToPercentage;
    public float fItemEffectToPercentage;
    public float fItemBudget;
    public int iXPToLevel;
    public int iCumulativeXPToThisLevel;

    public PlayerLevelScaling(int iXPToLevel)
    {
        this.iXPToLevel = iXPToLevel;
    }
};

/// <summary>
/// All four scales start at 1.0 for level 1 and grow by the same factor each level.
/// </summary>
public class EnemyLevelScaling
{
    public float fHPScale;
    public float fDamageScale;
    public float fKillXPScale;
    public float fMissionXPScale;
};

public class GameDataLevelling
{
    //--------------------------------------------------------------------------------------------------------------------------
    private const int k_iPlayerLevelCap = 50;
    /// <summary>
    /// Player and item lookups read the 70-row player table and clamp to 50 and 57. Enemy lookups
    /// clamp to 55, the enemy table's size, so every clamped index stays in range.
    /// </summary>
    private const int k_iItemLevelCap = 57;
    private const int k_iEnemyLevelCap = 55;
    private const int k_iMaxRealisticGearScore = 4999;
    private const float k_fPlayerBaseCritChance = 0.05f;
    private const float k_fPlayerBaseCritDamage = 0.5f;
    private const float k_fPlayerBaseHP = 1000.0f;
    private const float k_fPlayerBaseHPScalePerLevel = 1.063045f;
    private const float k_fPlayerBaseDamageScalePerLevel = 1.063045f;
    private const float k_fEnemyHPScalePerLevel = 1.07525f;
    private const float k_fEnemyDamageScalePerLevel = 1.07525f;
    private const float k_fKillXPScalePerLevel = 1.07525f;
    private const float k_fMissionXPScalePerLevel = 1.07525f;
    private const float k_fStatBudgetAtLv1 = 10.0f;
    private const float k_fStatBudgetScalePerLevel = 1.063045f;
    private const float k_fStatPerPercentScalePerLevel = 1.039f;
    private const float k_fStrengthCoefficient = 0.75f;
    private const float k_fToughnessCoefficient = 0.75f;
    private const float k_fCritChanceCoefficient = 0.5f;
    private const float k_fCritRatingCoefficient = 1.0f;
    private const float k_fGlobalItemEffectCoefficient = 1.0f;

    //--------------------------------------------------------------------------------------------------------------------------
    public GameDataLevelling()
    {
        // m_aPlayerScaling is already filled by its field initializer, which runs before this
        // body, so the loop only completes each row.
        float fBaseHPScale = 1.0f;
        float fBaseDamageScale = 1.0f;
        float fPlayerStatScale = 1.0f;

        // Each value is written to the current row and then multiplied for the next. Row 0 gets
        // the start value: budget 10 at row 0, 10.63045 at row 1, about 11.30 at row 2.
        float fStatBudget = k_fStatBudgetAtLv1;
        for( int i=0; i<m_aPlayerScaling.Length; ++i )
        {
            m_aPlayerScaling[i].fBaseHPScale = fBaseHPScale;
            m_aPlayerScaling[i].fBaseDamageScale = fBaseDamageScale;
            // Crit chance and crit damage are the same constants in every row.
            m_aPlayerScaling[i].fBaseCritChance = k_fPlayerBaseCritChance;
            m_aPlayerScaling[i].fBaseCritDamage = k_fPlayerBaseCritDamage;
            if( i == 0 )
            {
                m_aPlayerScaling[i].iCumulativeXPToThisLevel = 0;
            }
            else
            {
                // Running total of earlier rows: with 500 and 740 XP for the first two levels,
                // rows 0, 1 and 2 get 0, 500 and 1240.
                m_aPlayerScaling[i].iCumulativeXPToThisLevel = m_aPlayerScaling[i-1].iCumulativeXPToThisLevel + m_aPlayerScaling[i-1].iXPToLevel;
            }
            // Conversion ratios shrink as the stat scale grows by 1.039 per row. Strength is 0.75
            // / 1 × 0.01 = 0.0075 at row 0 and 0.75 / 1.039 × 0.01 ≈ 0.00722 at row 1.
            m_aPlayerScaling[i].fStrengthToPercentage = k_fStrengthCoefficient / fPlayerStatScale * 0.01f;
            m_aPlayerScaling[i].fToughnessToPercentage = k_fToughnessCoefficient / fPlayerStatScale * 0.01f;
            m_aPlayerScaling[i].fCritChanceToPercentage = k_fCritChanceCoefficient / fPlayerStatScale * 0.01f;
            m_aPlayerScaling[i].fCritDamageToPercentage = k_fCritRatingCoefficient / fPlayerStatScale * 0.01f;
            m_aPlayerScaling[i].fItemEffectToPercentage = k_fGlobalItemEffectCoefficient / fPlayerStatScale * 0.01f;
            m_aPlayerScaling[i].fItemBudget = fStatBudget;

            fBaseHPScale *= k_fPlayerBaseHPScalePerLevel;
            fBaseDamageScale *= k_fPlayerBaseDamageScalePerLevel;
            fPlayerStatScale *= k_fStatPerPercentScalePerLevel;
            fStatBudget *= k_fStatBudgetScalePerLevel;
        }

        // The enemy table is allocated here at 55 rows, while the player table takes its size from
        // its initializer.
        m_aEnemyScaling = new EnemyLevelScaling[k_iEnemyLevelCap];
        float enemyHPScale = 1.0f;
        float enemyDamageScale = 1.0f;
        float fKillXPScale = 1.0f;
        float fMissionXPScale = 1.0f;

        for (int i = 0; i < k_iEnemyLevelCap; ++i)
        {
            m_aEnemyScaling[i] = new EnemyLevelScaling();

            // Row 0 scales are 1.0 and each later row is 1.07525 times the one before, so row 2 is
            // 1.07525² ≈ 1.1562.
            m_aEnemyScaling[i].fDamageScale = enemyDamageScale;
            m_aEnemyScaling[i].fHPScale = enemyHPScale;
            m_aEnemyScaling[i].fKillXPScale = fKillXPScale;
            m_aEnemyScaling[i].fMissionXPScale = fMissionXPScale;

            enemyDamageScale *= k_fEnemyDamageScalePerLevel;
            enemyHPScale *= k_fEnemyHPScalePerLevel;
            fKillXPScale *= k_fKillXPScalePerLevel;
            fMissionXPScale *= k_fMissionXPScalePerLevel;
        }
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public PlayerLevelScaling GetPlayerScalingData(int iLevel, bool doAssertForLevelCap = true)
    {
        // Out-of-range levels are clamped, not rejected: 0 reads level 1 and 80 reads level 50.
        iLevel = Mathf.Clamp(iLevel, 1, k_iPlayerLevelCap);
        return m_aPlayerScaling[iLevel - 1];
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public PlayerLevelScaling GetItemScalingData(int iLevel)
    {
        // Same table as players but clamped to 57, so item level 55 reads a row beyond the player
        // cap.
        iLevel = Mathf.Clamp(iLevel, 1, k_iItemLevelCap);
        return m_aPlayerScaling[iLevel - 1];
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public EnemyLevelScaling GetEnemyScalingData(int iLevel)
    {
        // Level 60 clamps to 55 and reads the last row, index 54.
        iLevel = Mathf.Clamp(iLevel, 1, k_iEnemyLevelCap);
        return m_aEnemyScaling[iLevel - 1];
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public float GetPlayerBaseHP()
    {
        // A constant base; per-level growth comes from fBaseHPScale in the player table.
        return k_fPlayerBaseHP;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public static int GetPlayerLevelCap()
    {
        return k_iPlayerLevelCap;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public static int GetMaxRealisticGearScore()
    {
        return k_iMaxRealisticGearScore;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    public static int GetItemLevelCap()
    {
        return k_iItemLevelCap;
    }

    //--------------------------------------------------------------------------------------------------------------------------
    private PlayerLevelScaling[] m_aPlayerScaling = new PlayerLevelScaling[]
    {
        new PlayerLevelScaling(500),
        new PlayerLevelScaling(740),
        new PlayerLevelScaling(1010),
        new PlayerLevelScaling(1240),
        new PlayerLevelScaling(1860),
        new PlayerLevelScaling(2860),
        new PlayerLevelScaling(3590),
        new PlayerLevelScaling(4410),
        new PlayerLevelScaling(5330),
        new PlayerLevelScaling(6360),
        new PlayerLevelScaling(8730),
        new PlayerLevelScaling(10240),
        new PlayerLevelScaling(11930),
        new PlayerLevelScaling(13810),
        new PlayerLevelScaling(15910),
        new PlayerLevelScaling(17680),
        new PlayerLevelScaling(19620),
        new PlayerLevelScaling(24250),
        new PlayerLevelScaling(26860),
        new PlayerLevelScaling(29730),
        new PlayerLevelScaling(32430),
        new PlayerLevelScaling(35360),
        new PlayerLevelScaling(38550),
        new PlayerLevelScaling(42010),
        new PlayerLevelScaling(45780),
        new PlayerLevelScaling(49890),
        new PlayerLevelScaling(59930),
        new PlayerLevelScaling(65280),
        new PlayerLevelScaling(71090),
        new PlayerLevelScaling(77410),
        new PlayerLevelScaling(83750),
        new PlayerLevelScaling(90610),
        new PlayerLevelScaling(99480),
        new PlayerLevelScaling(107630),
        new PlayerLevelScaling(116430),
        new PlayerLevelScaling(110780),
        new PlayerLevelScaling(125950),
        new PlayerLevelScaling(141930),
        new PlayerLevelScaling(153530),
        new PlayerLevelScaling(166060),
        new PlayerLevelScaling(179610),
        new PlayerLevelScaling(194270),
        new PlayerLevelScaling(210110),
        new PlayerLevelScaling(227230),
        new PlayerLevelScaling(245740),
        new PlayerLevelScaling(290870),
        new PlayerLevelScaling(330130),
        new PlayerLevelScaling(373660),
        new PlayerLevelScaling(421860),
        new PlayerLevelScaling(475210),
        new PlayerLevelScaling(557420),
        new PlayerLevelScaling(649310),
        new PlayerLevelScaling(751880),
        new PlayerLevelScaling(886200),
        new PlayerLevelScaling(993480),
        new PlayerLevelScaling(1135000),
        new PlayerLevelScaling(1292200),
        new PlayerLevelScaling(1466620),
        new PlayerLevelScaling(1659990),
        new PlayerLevelScaling(1874140),
        new PlayerLevelScaling(2111130),
        new PlayerLevelScaling(2373180),
        new PlayerLevelScaling(2662710),
        new PlayerLevelScaling(2982370),
        new PlayerLevelScaling(3335060),
        new PlayerLevelScaling(3723950),
        new PlayerLevelScaling(4152480),
        new PlayerLevelScaling(4624410),
        new PlayerLevelScaling(5143860),
        new PlayerLevelScaling(0),
    };
    
    //--------------------------------------------------------------------------------------------------------------------------
    private EnemyLevelScaling[] m_aEnemyScaling;
}
