/*
 * Counts player kills made with a chosen weapon subtype. A definition holds the subtype and the
 * min and max counts, and Instantiate builds a slot instance with a zero count and a rolled
 * target. On each Kill event, the attack's slot decides which subtype in the player stats to
 * compare; the stats are read at that moment. A match adds one until the count reaches the target.
 */
using System;

public class QuestTypeKillWithSpecificWeapon : QuestTypeBase
{
    // Common
    private ItemSubType   m_weaponSubtype;
    private int           m_minCount;
    private int           m_maxCount;
    private int           m_count;
    private int           m_target;

    /// DEFAULT constructor - generates quest NOT quest instance 
    public QuestTypeKillWithSpecificWeapon() : base() 
    {
        m_isQuestDef = true;
        m_screen = EScreen.Campaign;
    }

    /// QUEST constructor
    ///
    public QuestTypeKillWithSpecificWeapon(QuestSettings settings, ItemSubType weaponSubtype, int minCount, int maxCount) : base(settings)
    {
        m_weaponSubtype = weaponSubtype;
        m_minCount = minCount;
        m_maxCount = maxCount;

        Settings = settings;
        m_isQuestDef = true;
        m_screen = EScreen.Campaign;
    }

    /// COPY constructor - Quest instance from quest is built
    ///
    public QuestTypeKillWithSpecificWeapon(QuestTypeKillWithSpecificWeapon src, EQuestSlot slot)
            : base(src, slot)
    {
        m_weaponSubtype = src.m_weaponSubtype;
        m_minCount = src.m_minCount;
        m_maxCount = src.m_maxCount;

        m_count = 0;
        // Each instance rolls its own target from the copied range.
        m_target = GenerateTargetCount(m_minCount, m_maxCount, 0.075f);
    }

    public override QuestTypeBase Instantiate(EQuestSlot slot)
    {
        return new QuestTypeKillWithSpecificWeapon(this, slot);
    }

    // Is the quest valid (not completed and can be generated)
    public override bool IsQuestValid()
    {
        if (base.IsQuestValid())
        {
            return true;
        }
        return false;
    }

    /// Description for the quest
    public override string GetFormattedDescription()
    {
        // The text key comes from the subtype's enum name in upper case, so each subtype maps to
        // its own key. The text is formatted with the target.
        return string.Format(GameText.Get("STR_QUEST_KILLWITHSPECIFICWEAPON_DESC_" + m_weaponSubtype.ToString().ToUpper()), m_target);
    }

    /// Progress for content completion quests
    public override string GetFormattedProgress()
    {
        return string.Format(GameText.Get("STR_QUEST_KILLWITHSPECIFICWEAPON_PROGRESS"), m_count, m_target);
    }

    /// Progress for content completion quests
    public override float GetProgressBarValue() 
    { 
        // The ratio is not clamped: 5 of 20 gives 0.25, and a target of 0 gives infinity or NaN.
        float progress = ((float)m_count) / ((float)m_target);
        return progress;
    }

    public override void HandleQuestEvent(EQuestEvent evt, object param1, object param2)
    {
        if (evt != EQuestEvent.Kill)
        {
            return;
        }

        // Stats are fetched for every Kill event, before the parameters are checked.
        PlayerStats playerStats = GameData.GetInstance().GetPlayerData().GetStats();

        AttackableObject ao = param1 as AttackableObject;
        if (ao != null)
        {
            // The kill is ignored unless param2 is an AttackInfo.
            AttackInfo ai = param2 as AttackInfo;
            if (ai != null)
            {
                // Only the player's attacks count; kills by enemies or the environment are
                // ignored.
                if (ai.Source == AttackSource.Player)
                {
                    bool isMatch = false;
                    // Each line pairs one weapon slot with the subtype the stats record for that
                    // slot. The attack has one slot, so at most one line can be true. Example: a
                    // Weapon_Melee attack matches only when the melee subtype in the stats equals
                    // m_weaponSubtype.
                    isMatch |= ai.Slot == ItemSlot.Weapon_Gun && m_weaponSubtype == playerStats.m_gunSubtype;
                    isMatch |= ai.Slot == ItemSlot.Weapon_Cannon && m_weaponSubtype == playerStats.m_cannonSubtype;
                    isMatch |= ai.Slot == ItemSlot.Weapon_Carapace && m_weaponSubtype == playerStats.m_carapaceSubtype;
                    isMatch |= ai.Slot == ItemSlot.Weapon_Melee && m_weaponSubtype == playerStats.m_meleeSubtype;
                    if (isMatch)
                    {
                        // Completion is not checked first, so counting continues past the target.
                        m_count++;
                        if (m_count >= m_target)
                        {
                            m_isCompleted = true;
                        }
                    }
                }
            }
        }
    }

    public override void Load(PTKeyValueStore kvs, string prefix)
    {
        // Only count and target are stored. The subtype and count range are not read, and base
        // Load is not called.
        m_count = kvs.GetInt(prefix + ".count", 0);
        m_target = kvs.GetInt(prefix + ".target", 0);
    }

    public override void Save(PTKeyValueStore kvs, string prefix)
    {
        kvs.SetInt(prefix + ".count", m_count);
        kvs.SetInt(prefix + ".target", m_target);
    }

    public override void Reset()
    {
        // Clears progress but keeps the rolled target.
        base.Reset();
        m_count = 0;
    }

    public override int GetTargetCount()
    {
        return m_target;
    }

    // Properties
    public ItemSubType WeaponSubType
    {
        get { return m_weaponSubtype; }
        set { m_weaponSubtype = value; }
    }

    public int MinCount
    {
        get { return m_minCount; }
        set { m_minCount = value; }
    }

    public int MaxCount
    {
        get { return m_maxCount; }
        set { m_maxCount = value; }
    }
}
