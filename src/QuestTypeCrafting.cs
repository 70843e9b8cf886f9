/*
 * Tracks a crafting quest. A definition object holds the mode, base quality, subtype, weight and
 * minimum gear score. Instantiate copies it into a slot instance that re-rolls quality, subtype or
 * both for some modes and rolls a target count. Crafted items then arrive through
 * HandleQuestEvent, which counts only items that pass every filter and marks the quest complete
 * once the count reaches the target. Load and Save add quality, subtype, mode and weight on top of
 * the base state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestTypeCrafting : QuestTypeEventCounter
{
    /// <summary>
    /// Chooses which fields the copy constructor re-rolls and which text GetFormattedDescription
    /// shows; HandleQuestEvent ignores it and filters on the stored fields alone.
    /// </summary>
    public enum ECrafting
    {
        None,
        SpecificSubType,
        Quality,
        SpecificSubTypeAndQuality,
        RandomSubType,
        RandomSubTypeAndQuality
    }

    // Common
    protected ItemQuality   m_quality;
    protected ItemSubType   m_subtype;
    /// <summary>
    /// Weight for GetRandomQuality: a value of 1 or more keeps the base quality, and a lower value
    /// gives a (1 - weight) chance of one step higher.
    /// </summary>
    protected float         m_weight;
    protected int           m_minGearscore;

    // Specialised
    protected ECrafting     m_crafting;

    /// DEFAULT constructor - generates quest NOT quest instance 
    public QuestTypeCrafting() : base()
    {
        m_progressStringID = "STR_QUEST_CRAFTITEMS_PROGRESS";
        m_evt = EQuestEvent.CraftItem;

        // With these defaults HandleQuestEvent only asks for quality of at least Common and a gear
        // score of at least 0, because subtype None matches any subtype; weight 1 means quality is
        // never raised.
        m_quality = ItemQuality.Common;
        m_subtype = ItemSubType.None;
        m_crafting = ECrafting.None;
        m_weight = 1;
        m_minGearscore = 0;

        m_screen = EScreen.Crafting;
    }
    
    /// QUEST constructor
    ///
    public QuestTypeCrafting( QuestSettings settings, ECrafting crafting, int minCount, int maxCount, ItemSubType itemSubtype=ItemSubType.None, ItemQuality itemQuality=ItemQuality.Common, float weight=1 ) 
        : base( settings, EQuestEvent.CraftItem, minCount, maxCount,
                "STR_QUEST_CRAFTITEMS_SUBTYPE_DESC", "STR_QUEST_CRAFTITEMS_PROGRESS")
    {
        // m_minGearscore is not set here, so it keeps the field default of 0 until MinGearscore is
        // assigned.
        m_quality = itemQuality;
        m_subtype = itemSubtype;
        m_weight = weight;
        m_crafting = crafting;
        m_screen = EScreen.Crafting;
    }

    // Properties
    public ItemQuality ItemQuality
    {
        get { return m_quality; }
        set { m_quality = value; }
    }

    public ItemSubType ItemSubType
    {
        get { return m_subtype; }
        set { m_subtype = value; }
    }

    public float Weight
    {
        get { return m_weight; }
        set { m_weight = value; }
    }

    public ECrafting CraftingType
    {
        get { return m_crafting; }
        set { m_crafting = value; }
    }

    public int MinGearscore
    {
        get { return m_minGearscore; }
        set { m_minGearscore = value; }
    }

    /// COPY constructor - Quest instance from quest is built
    ///
    public QuestTypeCrafting(QuestTypeCrafting src, EQuestSlot slot)
            : base(src, slot)
    {
        m_minCount = src.m_minCount;
        m_maxCount = src.m_maxCount;
        m_evt = src.m_evt;
        m_progressStringID = src.m_progressStringID;

        m_quality = src.m_quality;
        m_subtype = src.m_subtype;
        m_crafting = src.m_crafting;
        m_weight = src.m_weight;
        m_minGearscore = src.m_minGearscore;
        // We don't care about the settings but the specifics
        switch ( m_crafting )
        {
            // The re-roll runs after every field is copied because GetRandomQuality starts from
            // the copied quality and weight. None and both Specific modes keep the copied values.
            case ECrafting.Quality:
                m_quality = GetRandomQuality();
                break;
            case ECrafting.RandomSubType:
                m_subtype = GetRandomSubtype();
                break;
            case ECrafting.RandomSubTypeAndQuality:
                m_quality = GetRandomQuality();
                m_subtype = GetRandomSubtype();
                break;
            default:
                break;
        }

        // Each instance starts at zero and gets its own target, rolled from the copied min and max
        // counts.
        m_count = 0;
        m_target = GenerateTargetCount( m_minCount, m_maxCount, 0.075f );
    }

    public override QuestTypeBase Instantiate(EQuestSlot slot)
    {
        return new QuestTypeCrafting(this, slot);
    }

    public override string GetFormattedDescription()
    {
        switch (m_crafting)
        {
            case ECrafting.Quality:
                return string.Format( GameText.Get("STR_QUEST_CRAFTITEMS_QUALITY_DESC"), m_target, InventoryItem.GetQualityName(m_quality));
            case ECrafting.SpecificSubType:
            case ECrafting.RandomSubType:
                {
                    // The subtype is looked up in the wargear database to get its display name.
                    // Only this subtype-only branch and the default branch mention the minimum
                    // gear score.
                    WargearItemDef item = WargearDatabase.GetInstance().GetItemDef(m_subtype);
                    string name = GameText.Get( item.GetStringID());
                    if ( m_minGearscore > 0 )
                    {
                        return string.Format(GameText.Get("STR_QUEST_CRAFTITEMS_SUBTYPE_GEARRATING_DESC"), m_target, name, m_minGearscore);
                    }
                    return string.Format(GameText.Get("STR_QUEST_CRAFTITEMS_SUBTYPE_DESC"), m_target, name);
                }
            case ECrafting.SpecificSubTypeAndQuality:
            case ECrafting.RandomSubTypeAndQuality:
                {
                    WargearItemDef item = WargearDatabase.GetInstance().GetItemDef(m_subtype);
                    string name = GameText.Get(item.GetStringID());
                    return string.Format(GameText.Get("STR_QUEST_CRAFTITEMS_SUBTYPE_QUALITY_DESC"), m_target, name, InventoryItem.GetQualityName(m_quality));
                }
            default:
                {
                    if (m_minGearscore > 0)
                    {
                        return string.Format(GameText.Get("STR_QUEST_CRAFTITEMS_GEARRATING_DESC"), m_target, m_minGearscore);
                    }
                    return string.Format(GameText.Get("STR_QUEST_CRAFTITEMS_DESC"), m_target);
                }
        }
    }

    public override void HandleQuestEvent(EQuestEvent evt, object param1, object param2)
    {
        if (evt != m_evt)
        {
            return;
        }

        // This is a direct cast, so param1 must be an InventoryItem or null; a null item is
        // ignored.
        InventoryItem item = (InventoryItem) param1;
        if (item == null)
        {
            return;
        }

        bool match = true;

        // Quality is a minimum compared in enum order, so a higher quality also counts. Subtype
        // None accepts any subtype, and all three checks must pass.
        if (item.GetQuality() < m_quality)
        {
            match = false;
        }

        if ((m_subtype != ItemSubType.None) && (item.GetSubType() != m_subtype))
        {
            match = false;
        }

        if ( item.CalcGearScore() < m_minGearscore )
        {
            match = false;
        }

        if (match)
        {
            // Completion is not checked first, so matching crafts keep counting past the target.
            // With a target of 3, the third match sets the count to 3 and completes the quest.
            m_count++;
            if ( m_count >= m_target )
            {
                m_isCompleted = true;
            }
        }
    }

    public override bool IsQuestValid()
    {
        // Random-subtype modes also need a subtype to pick from. GetRandomSubtype returns None
        // when no subtype is unlocked for crafting, which makes the quest invalid; the check draws
        // a random number and discards the pick.
        return (base.IsQuestValid() &&
                ((m_crafting != ECrafting.RandomSubType && m_crafting != ECrafting.RandomSubTypeAndQuality) ||
                 GetRandomSubtype() != ItemSubType.None)
            );
    }

    private ItemQuality GetRandomQuality()
    {
        if (m_weight >= 1f)
        {
            return m_quality;
        }

        // Example: weight 0.75 gives mod 0.25, so a roll of 0.1 raises quality one step and a roll
        // of 0.6 keeps it. A raised value past Artifact is held at Artifact.
        float rnd = UnityEngine.Random.Range(0.0f, 1.0f);

        // This is the chance that the quality will end up higher than requested
        float mod = (1f - m_weight);

        // If the random gets below the mod use the higher quality item
        if ( rnd < mod )
        {
            ItemQuality raised = (ItemQuality) (m_quality + 1);
            if ( raised > ItemQuality.Artifact )
            {
                return ItemQuality.Artifact;
            }
            return raised;
        }

        return m_quality;
    }

    private ItemSubType GetRandomSubtype()
    {
        List<ItemSubType> types = WargearDatabase.GetInstance().GetUnlockedForCraftingItemSubTypes();
        if (types.Count == 0)
        {
            return ItemSubType.None;
        }

        // The int overload of Random.Range excludes its upper bound, so the index falls between 0
        // and Count - 1.
        int rnd = UnityEngine.Random.Range(0, types.Count);
        return types[rnd];
    }

    public override void Load(PTKeyValueStore kvs, string prefix)
    {
        base.Load(kvs, prefix);

        // Base state is read first, and the defaults match the default constructor. m_minGearscore
        // is not among the stored keys.
        m_quality = kvs.GetEnum<ItemQuality>(prefix + ".quality", ItemQuality.Common);
        m_subtype = kvs.GetEnum<ItemSubType>(prefix + ".subtype", ItemSubType.None);
        m_crafting = kvs.GetEnum<ECrafting>(prefix + ".crafting", ECrafting.None);
        m_weight = kvs.GetFloat(prefix + ".weight", 1f); 
    }

    public override void Save(PTKeyValueStore kvs, string prefix)
    {
        base.Save(kvs, prefix);

        kvs.SetEnum<ItemQuality>(prefix + ".quality", m_quality);
        kvs.SetEnum<ItemSubType>(prefix + ".subtype", m_subtype);
        kvs.SetEnum<ECrafting>(prefix + ".crafting", m_crafting);
        kvs.SetFloat(prefix + ".weight", m_weight);
    }

    public int GetRemainingItems( )
    {
        // HandleQuestEvent keeps counting after completion, so this can reach zero or go negative.
        return (m_target - m_count);
    }
}
