/*
 * Counts kills of one EType category. A definition holds the category and the min and max counts,
 * and Instantiate builds a slot instance with a rolled target. Each Kill event whose first
 * parameter is a boxed EType equal to that category adds one until the count reaches the target.
 * Description and progress text depend on the category.
 */
using System;

public class QuestTypeKill : QuestTypeBase
{
    public enum  EType
    {
        None,
        SmallHumanoid,
        Vehicle,
        Melee
    }

    // Common
    private EType     m_type;
    private int       m_minCount;
    private int       m_maxCount;
    private int       m_count;
    private int       m_target;

    /// DEFAULT constructor - generates quest NOT quest instance 
    public QuestTypeKill() : base() 
    {
        m_isQuestDef = true;
        m_screen = EScreen.Campaign;
    }

    /// COPY constructor - Quest instance from quest is built
    ///
    public QuestTypeKill(QuestTypeKill src, EQuestSlot slot)
            : base(src, slot)
    {
        m_type = src.m_type;
        m_minCount = src.m_minCount;
        m_maxCount = src.m_maxCount;

        m_count = 0;
        // Each instance rolls its own target from the copied range and starts counting at zero.
        m_target = GenerateTargetCount(m_minCount, m_maxCount, 0.075f);
    }

    public override QuestTypeBase Instantiate(EQuestSlot slot)
    {
        return new QuestTypeKill(this, slot);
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
        switch (m_type)
        {
            // Only the Melee text is formatted with the target. None, or any category not listed,
            // gives an empty description.
            case EType.SmallHumanoid:
                return GameText.Get("STR_QUEST_KILL_SMALL_HUMANOIDS");
            case EType.Vehicle:
                return GameText.Get("STR_QUEST_KILL_VEHICLES");
            case EType.Melee:
                return string.Format(GameText.Get("STR_QUEST_MELEEWINS_DESC"), m_target );
            default:
                return string.Empty;
        }
    }

    /// Progress for content completion quests
    public override string GetFormattedProgress()
    {
        switch (m_type)
        {
            case EType.Melee:
                return string.Format(GameText.Get("STR_QUEST_MELEEWINS_PROGRESS"), m_count, m_target);
            default:
                // Every category other than Melee shares the faction kill progress text.
                return string.Format(GameText.Get("STR_QUEST_KILLFACTION_PROGRESS"), m_count, m_target);
        }
    }

    /// Progress for content completion quests
    public override float GetProgressBarValue() 
    { 
        // The ratio is not clamped: 3 of 10 gives 0.3, counts past the target give more than 1,
        // and a target of 0 gives infinity or NaN.
        float progress = ((float)m_count) / ((float)m_target);
        return progress;
    }

    public override void HandleQuestEvent(EQuestEvent evt, object param1, object param2)
    {
        if (evt != EQuestEvent.Kill)
        {
            return;
        }

        if (param1 == null)
        {
            return;
        }

        // The runtime type must be exactly EType, so a boxed int with the same value is ignored.
        // After this check the unboxing cast cannot fail.
        if (param1.GetType() != typeof(EType))
        {
            return;
        }

        if (m_type == (EType) param1)
        {
            m_count++;
            if ( m_count >= m_target )
            {
                m_isCompleted = true;
            }
        }
    }

    public override void Load(PTKeyValueStore kvs, string prefix)
    {
        // Only count and target are stored, and base Load is not called; the type and count range
        // are not read here.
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
    public EType Type
    {
        get { return m_type; }
        set { m_type = value; }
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
