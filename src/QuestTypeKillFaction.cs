/*
 * Counts kills of targets whose ScoreDefID contains the faction string. The definition holds the
 * faction and the min and max counts. Instantiate copies them into a slot instance with a zero
 * count and a rolled target, and each matching Kill event adds one until the count reaches the
 * target.
 */
using System;

public class QuestTypeKillFaction : QuestTypeBase
{
    // Common
    private string    m_faction;
    private int       m_minCount;
    private int       m_maxCount;
    private int       m_count;
    private int       m_target;

    /// DEFAULT constructor - generates quest NOT quest instance 
    public QuestTypeKillFaction() : base() 
    {
        m_isQuestDef = true;
        m_screen = EScreen.Campaign;
    }

    /// QUEST constructor
    ///
    public QuestTypeKillFaction(QuestSettings settings, string faction, int minCount, int maxCount) : base(settings)
    {
        m_faction = faction;
        m_minCount = minCount;
        m_maxCount = maxCount;

        Settings = settings;
        m_isQuestDef = true;
        m_screen = EScreen.Campaign;
    }

    /// COPY constructor - Quest instance from quest is built
    ///
    public QuestTypeKillFaction(QuestTypeKillFaction src, EQuestSlot slot)
            : base(src, slot)
    {
        m_faction = src.m_faction;
        m_minCount = src.m_minCount;
        m_maxCount = src.m_maxCount;

        m_count = 0;
        // Each instance rolls its own target from the copied range.
        m_target = GenerateTargetCount(m_minCount, m_maxCount, 0.075f);
    }

    public override QuestTypeBase Instantiate(EQuestSlot slot)
    {
        return new QuestTypeKillFaction(this, slot);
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
        // The text key is built from the faction in upper case, so m_faction must be set before
        // the description is requested.
        return GameText.Get("STR_QUEST_KILLFACTION_DESC_" + m_faction.ToUpper());
    }

    /// Progress for content completion quests
    public override string GetFormattedProgress()
    {
        return string.Format(GameText.Get("STR_QUEST_KILLFACTION_PROGRESS"), m_count, m_target);
    }

    /// Progress for content completion quests
    public override float GetProgressBarValue() 
    { 
        // The ratio is not clamped: 4 of 8 gives 0.5, extra kills push it above 1, and a target of
        // 0 gives infinity or NaN.
        float progress = ((float)m_count) / ((float)m_target);
        return progress;
    }

    public override void HandleQuestEvent(EQuestEvent evt, object param1, object param2)
    {
        if (evt != EQuestEvent.Kill)
        {
            return;
        }

        // The as-cast turns null or any other parameter type into null, so those events are
        // ignored.
        AttackableObject ao = param1 as AttackableObject;
        if (ao != null)
        {
            // This is an ordinal, case-sensitive substring match, so the faction value counts
            // wherever it appears inside the ID. Counting continues past the target.
            if (ao.ScoreDefID.Contains(m_faction))
            {
                m_count++;
                if (m_count >= m_target)
                {
                    m_isCompleted = true;
                }
            }
        }
    }

    public override void Load(PTKeyValueStore kvs, string prefix)
    {
        // Only progress and target are persisted. The faction and count range are not read here,
        // and base Load is not called.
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
    public string Faction
    {
        get { return m_faction; }
        set { m_faction = value; }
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
