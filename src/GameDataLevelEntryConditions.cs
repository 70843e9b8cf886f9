/*
 * Turns a level's entry-requirement XML into a required total gear score and a list of per-subtype
 * minimums, each tagged with the equipment slot its item definition belongs to. When only weapon
 * subtypes have minimums and the stated total exceeds their per-slot sum, the gap is spread across
 * the first six non-weapon subtypes in enum order; otherwise the total is replaced by that
 * per-slot sum. The query methods filter the resulting list by slot or subtype, picking the lowest
 * score where a slot has several.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One minimum gear score for a single item subtype, with the slot its item definition occupies.
/// </summary>
public class ItemSlotCondition
{
    public ItemSubType m_subType;
    public ItemSlot m_slot;
    public int m_gearScore;

    public ItemSlotCondition(ItemSubType subtype, ItemSlot slot, int gearScore)
    {
        m_slot = slot;
        m_subType = subtype;
        m_gearScore = gearScore;
    }
}

public class GameDataLevelEntryConditions
{
    public GameDataLevelEntryConditions()
    {
        m_requiredGearScore = 0;
        // With no conditions, slot queries return an empty list or null and the required score is
        // 0.
        m_slotConditions = null;
    }

    public GameDataLevelEntryConditions(XmlElement conditions)
    {
        m_requiredGearScore = 0;

        if (conditions != null)
        {
            m_requiredGearScore = XmlUtil.GetInt(conditions, "ArmourTotal", 0);

            //build a list of slots with the lowest specified level in the slot
            bool bDirectArmourConditionTotalSpecified = false;
            float previousTotalSpecifiedArmour = 0.0f;
            List<ItemSlotCondition> bestSlotConditions = new List<ItemSlotCondition>();
            // Indices 0 to 16 are cast to ItemSubType and each member name is read as an
            // attribute; an absent or zero attribute adds no condition.
            for (int subtypeIndex = 0; subtypeIndex < 17; ++subtypeIndex)
            {
                string subTypeString = ((ItemSubType)subtypeIndex).ToString();
                int subTypeArmourCondition = XmlUtil.GetInt(conditions, subTypeString, 0);
                if (subTypeArmourCondition > 0)
                {
                    if (m_slotConditions == null)
                        m_slotConditions = new List<ItemSlotCondition>();

                    WargearItemDef def = WargearDatabase.GetInstance().GetItemDef((ItemSubType)subtypeIndex);
                    ItemSlot retSlot = def.slot;

                    if (!InventoryItem.SlotIsWeapon(retSlot)) //specified a direct amour condition
                        bDirectArmourConditionTotalSpecified = true;

                    ItemSlotCondition slotCondition = new ItemSlotCondition((ItemSubType)subtypeIndex, retSlot, subTypeArmourCondition);
                    m_slotConditions.Add(slotCondition);

                    // Keeps, per slot, the lowest minimum among its subtypes: two subtypes sharing
                    // a slot at 30 and 20 leave 20, so the sum below counts each slot once at its
                    // easiest requirement.
                    ItemSlotCondition bestSlotCondition = bestSlotConditions.Find(x => x.m_slot == retSlot);
                    if (bestSlotCondition == null)
                    {
                        bestSlotConditions.Add(slotCondition);
                    }
                    else if (slotCondition.m_gearScore < bestSlotCondition.m_gearScore)
                    {
                        bestSlotConditions.Remove(bestSlotCondition);
                        bestSlotConditions.Add(slotCondition);
                    }
                }
            }

            //if some item slots don't have conditions we need to distribute
            //the armour requirements between them until we reach or exceed the
            //armour condition if one was specified
            for (int i = 0; i < bestSlotConditions.Count; i++ )
            {
                previousTotalSpecifiedArmour += bestSlotConditions[i].m_gearScore;
            }

            if (!bDirectArmourConditionTotalSpecified && m_requiredGearScore > previousTotalSpecifiedArmour)
            {
                if (m_slotConditions == null)
                    m_slotConditions = new List<ItemSlotCondition>();

                int numArmourPieces = 6;
                for (int subtypeIndex = 0; subtypeIndex < 17; ++subtypeIndex)
                {
                    WargearItemDef def = WargearDatabase.GetInstance().GetItemDef((ItemSubType)subtypeIndex);
                    ItemSlot retSlot = def.slot;

                    if (!InventoryItem.SlotIsWeapon(retSlot))
                    {
                        float diff = m_requiredGearScore - previousTotalSpecifiedArmour;
                        // Each piece takes the remaining gap divided by the pieces left, rounded
                        // half up, and the gap is recomputed after each, so rounding is absorbed
                        // by later pieces. Example: a gap of 25 over six pieces gives 4, 4, 4, 4,
                        // 5, 4, totalling exactly 25.
                        int additionalArmourForThisPiece = (int)(0.5f + diff / numArmourPieces);
                        m_slotConditions.Add(new ItemSlotCondition((ItemSubType)subtypeIndex, retSlot, additionalArmourForThisPiece));
                        previousTotalSpecifiedArmour += additionalArmourForThisPiece;
                        numArmourPieces--;

                        if (numArmourPieces == 0)
                            break;
                    }
                }
            }
            else //armour condition was exceeded so just set the armour which is required
            {
                // Also reached when any armour subtype had its own minimum, so an ArmourTotal of
                // 100 with a single armour condition of 30 ends as a required score of 30.
                m_requiredGearScore = (int)previousTotalSpecifiedArmour;
            }
        }
    }

    public int GetRequiredGearScore()
    {
        return m_requiredGearScore;
    }

    public List<ItemSlotCondition> GetSlotConditions(ItemSlot slot)
    {
        // Returns a new list, empty when nothing matches, so callers may change it without
        // touching m_slotConditions.
        List<ItemSlotCondition> slotConditions = new List<ItemSlotCondition>();
        
        if (m_slotConditions != null)
        {
            for (int i = 0; i < m_slotConditions.Count; i++)
            {
                if (m_slotConditions[i].m_slot == slot)
                    slotConditions.Add(m_slotConditions[i]);
            }
        }

        return slotConditions;
    }

    public ItemSlotCondition GetLowestSlotCondition(ItemSlot slot)
    {
        ItemSlotCondition ret = null;

        int lowestGearScore = int.MaxValue;
        List<ItemSlotCondition> slotConditions = GetSlotConditions(slot);
        for (int i = 0; i < slotConditions.Count; i++)
        {
            // Strict less-than keeps the earliest entry on ties; null comes back when the slot has
            // no condition.
            if (slotConditions[i].m_gearScore < lowestGearScore)
            {
                lowestGearScore = slotConditions[i].m_gearScore;
                ret = slotConditions[i];
            }
        }

        return ret;
    }

    public ItemSlotCondition GetSubTypeCondition(ItemSubType subType)
    {
        if (m_slotConditions != null)
        {
            for (int i = 0; i < m_slotConditions.Count; i++)
            {
                if (m_slotConditions[i].m_subType == subType)
                    return m_slotConditions[i];
            }
        }

        return null;
    }

    public ItemSubType GetSubTypeForAutoLoadout(ItemSlot slot, ItemSubType defaultSubType)
    {
        ItemSubType ret = defaultSubType;

        List<ItemSlotCondition> slotConditions = GetSlotConditions(slot);
        
        // The sentinel exceeds any int, so the first condition always replaces the default; with
        // no conditions for the slot, defaultSubType is returned unchanged.
        float lowestGearScore = 100000000000.0f;

        int count = slotConditions.Count;
        for (int i = 0; i < count; i++)
        {
            if (slotConditions[i].m_gearScore < lowestGearScore)
            {
                ret = slotConditions[i].m_subType;
                lowestGearScore = slotConditions[i].m_gearScore;
            }
        }

        return ret;
    }

    public int m_requiredGearScore;

    public List<ItemSlotCondition> m_slotConditions;
}
