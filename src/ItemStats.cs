/*
 * Holds one item's numeric stats, reads and writes them as XML attributes, and turns them into
 * display text, per-stat numbers, a comparison score and normalised bias weights. LoadFromXml and
 * SaveToXml use the same attribute names and defaults, so a stat left at its default is omitted on
 * save and restored on load. The display methods share the same conversions: attack and reload
 * values are divided by 1000, and crit values are scaled by GetCritPercentage. AddUsedStatIDs
 * collects the stat rows that a set of items needs, and GetStatHeadingText, GetValueText and
 * GetValue then fill each row for a given item.
 */
using System;
using System.Xml;
using System.Collections.Generic;

public class ItemStats
{
    /// <summary>
    /// Identifies one row of a stat table. Type, GearScore and Quality come from the InventoryItem
    /// rather than from these fields, and WeaponDamagePerSecond is derived from damage and attack
    /// rate.
    /// </summary>
    public enum StatID
    {
        Type,
        GearScore,
        Quality,
        Strength,
        Toughness,
        WeaponDamage,
        WeaponDamagePerSecond,
        Capacity,
        AttackRate,
        Reload,
        BlastRadius,
        BlockPercent,
        CritChance,
        CritDamage,
        Effect
    }

    /// <summary>
    /// Length of the array returned by GetStatBiases. Its indices follow the order in the trailing
    /// comment and must stay in step with that method.
    /// </summary>
    public const int BiasableStatsCount = 5; // Strength, Toughness, CritChance, CritDamage, Effect

    /// <summary>
    /// Sprite IDs inserted into &lt;sprite=...&gt; tags by GetCurrentUpgradeStateString for filled
    /// and empty upgrade dots.
    /// </summary>
    private const string c_spriteID_FullUpgradeDot = "13";
    private const string c_spriteID_EmptyUpgradeDot = "14";

    private const string NEW_LINE = "\n";

    /// <summary>
    /// These defaults match the values that LoadFromXml falls back to and SaveToXml leaves out:
    /// level 1, zero for every float, and no effect.
    /// </summary>
    public int m_iLevel = 1;
    public float m_fStrength;
    public float m_fToughness;
    public float m_fCritChance;
    public float m_fCritDamage;
    public float m_fWeaponDamage;
    public float m_fWeaponCapacity;
    public float m_fAttackRate;
    public float m_fReloadRate;
    public float m_fBlockPercent;
    public float m_fBlastRadius;
    public float m_fEffectValue;
    public EItemEffectType m_eEffectType = EItemEffectType.None;

    public ItemStats()
    {
    }

    /// <summary>
    /// Overwrites every field with the value from stats, so stats must not be null. A new field has
    /// to be added here, in LoadFromXml and in SaveToXml to keep the three in step.
    /// </summary>
    public void Copy(ItemStats stats)
    {
        m_iLevel = stats.m_iLevel;
        m_fStrength = stats.m_fStrength;
        m_fToughness = stats.m_fToughness;
        m_fCritChance = stats.m_fCritChance;
        m_fCritDamage = stats.m_fCritDamage;
        m_fWeaponDamage = stats.m_fWeaponDamage;
        m_fWeaponCapacity = stats.m_fWeaponCapacity;
        m_fAttackRate = stats.m_fAttackRate;
        m_fReloadRate = stats.m_fReloadRate;
        m_fBlockPercent = stats.m_fBlockPercent;
        m_fBlastRadius = stats.m_fBlastRadius;
        m_fEffectValue = stats.m_fEffectValue;
        m_eEffectType = stats.m_eEffectType;
    }

    /// <summary>
    /// Reads each stat from an attribute of xmlStats. It passes the same defaults that SaveToXml
    /// omits, so an absent attribute and a saved default load the same way.
    /// </summary>
    public void LoadFromXml(XmlElement xmlStats)
    {
        m_iLevel = XmlUtil.GetInt(xmlStats, "level", 1);
        m_fStrength = XmlUtil.GetFloat(xmlStats, "strength", 0.0f);
        m_fToughness = XmlUtil.GetFloat(xmlStats, "toughness", 0.0f);
        m_fCritChance = XmlUtil.GetFloat(xmlStats, "critchance", 0.0f);
        m_fCritDamage = XmlUtil.GetFloat(xmlStats, "critdamage", 0.0f);
        m_eEffectType = XmlUtil.GetEnum<EItemEffectType>(xmlStats, "effect", EItemEffectType.None);
        m_fEffectValue = XmlUtil.GetFloat(xmlStats, "effectval", 0.0f);
        m_fWeaponDamage = XmlUtil.GetFloat(xmlStats, "weapondamage", 0.0f);
        m_fWeaponCapacity = XmlUtil.GetFloat(xmlStats, "capacity", 0.0f);
        m_fAttackRate = XmlUtil.GetFloat(xmlStats, "attackrate", 0.0f);
        m_fReloadRate = XmlUtil.GetFloat(xmlStats, "reloadrate", 0.0f);
        m_fBlastRadius = XmlUtil.GetFloat(xmlStats, "blastradius", 0.0f);
        m_fBlockPercent = XmlUtil.GetFloat(xmlStats, "block", 0.0f);
    }

    /// <summary>
    /// Writes only values that differ from their defaults, and doc is not used here. A zero stat
    /// leaves no attribute, which LoadFromXml reads back as zero.
    /// </summary>
    public void SaveToXml(XmlDocument doc, XmlElement xmlStats)
    {
        if (m_iLevel != 1)
        {
            XmlUtil.SetInt(xmlStats, "level", m_iLevel);
        }
        if (m_fStrength != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "strength", m_fStrength);
        }
        if (m_fToughness != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "toughness", m_fToughness);
        }
        if (m_fCritChance != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "critchance", m_fCritChance);
        }
        if (m_fCritDamage != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "critdamage", m_fCritDamage);
        }
        if (m_eEffectType != EItemEffectType.None)
        {
            // The effect type is stored as the name of its enum member.
            xmlStats.SetAttribute("effect", m_eEffectType.ToString());
        }
        if (m_fEffectValue != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "effectval", m_fEffectValue);
        }
        if (m_fWeaponDamage != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "weapondamage", m_fWeaponDamage);
        }
        if (m_fWeaponCapacity != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "capacity", m_fWeaponCapacity);
        }
        if (m_fAttackRate != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "attackrate", m_fAttackRate);
        }
        if (m_fReloadRate != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "reloadrate", m_fReloadRate);
        }
        if (m_fBlastRadius != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "blastradius", m_fBlastRadius);
        }
        if (m_fBlockPercent != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "block", m_fBlockPercent);
        }
    }

    /// <summary>
    /// Scales a stored crit value by 0.01, so 250 becomes 2.5.
    /// </summary>
    public static float GetCritPercentage(float iStatValue)
    {
        return (iStatValue) * 0.01f;
    }

    /// <summary>
    /// Builds the multi-line info panel text. It starts with an optional header of quality, gear
    /// score and upgrade dots, then adds one colour-tagged line per non-zero stat in a fixed order.
    /// The item supplies subtype, slot, level and header data, and this object supplies the stat
    /// values.
    /// </summary>
    public string GetInfoPanelText(InventoryItem item, bool includeQualityAndGear=true)
    {
        string statText = string.Empty;

        bool gatling = (item.GetSubType() == ItemSubType.GatlingCannon);
        if (includeQualityAndGear)
        {
            statText = string.Format("{0}, <#ffffff>{1}, {2}\n",
                                     InventoryItem.GetQualityName(item.GetQuality()), 
                                     GameText.GetGearScoreString(item.CalcGearScore()), 
                                     GetCurrentUpgradeStateString(item));
        }

        if (m_fWeaponDamage != 0.0f)
        {
            if (m_fAttackRate != 0.0f)
            {
                // The attack rate is divided by 1000 and inverted, and damage is multiplied by
                // that reciprocal. For example, rate 500 gives 0.5 and then 2.0, so damage 30
                // shows as 60 after truncation to int.
                float fRoundsPerSec = m_fAttackRate / 1000.0f;
                float fSecondsPerRound = 1.0f / fRoundsPerSec;
                int iWeaponDamagePerSecond = (int)((fSecondsPerRound) * m_fWeaponDamage);
                statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONDPS"), "<#ffffffff>", iWeaponDamagePerSecond) + NEW_LINE;
            }
            else if (item.GetSubType() == ItemSubType.LightningCannon)
            {
                // With no attack rate, a lightning cannon still uses the DPS label but shows the
                // raw damage value. Other items show plain damage.
                statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONDPS"), "<#ffffffff>", (int)m_fWeaponDamage) + NEW_LINE;
            }
            else
            {
                statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONDAMAGE"), "<#ffffffff>", (int)m_fWeaponDamage) + NEW_LINE;
            }
        }
        if (m_fBlastRadius != 0.0f)
        {
            if (item.GetSubType() == ItemSubType.LightningCannon)
            {
                // A lightning cannon labels the same radius value as an arc radius.
                statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_ARCRADIUS"), "<#ffffffff>", (int)m_fBlastRadius) + NEW_LINE;
            }
            else
            {
                statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_BLASTRADIUS"), "<#ffffffff>", (int)m_fBlastRadius) + NEW_LINE;
            }
        }
        if (m_fBlockPercent != 0.0f)
        {
            // The block value is cast to int before it is multiplied by the item level. For
            // example, 5.7 at level 3 shows 15.
            int iBlockPercent = (int)m_fBlockPercent * item.GetLevel();
            statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_SHIELDBLOCK"), "<#ffffffff>", iBlockPercent) + NEW_LINE;
        }
        if (m_fAttackRate != 0.0f)
        {
            float fRoundsPerSec = m_fAttackRate / 1000.0f;
            float fSecsPerRounds = 1.0f / fRoundsPerSec;
            // The value is rounded to a whole number, and "n0" prints it without decimals. For
            // example, rate 1500 gives 1.5, then 0.667, which rounds to 1.
            fSecsPerRounds = UnityEngine.Mathf.Round(fSecsPerRounds);
            if (gatling)
            {
                statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONSPEED_GATLING"), "<#ffffffff>", fSecsPerRounds.ToString("n0")) + NEW_LINE;
            }
            else
            {
                statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONSPEED"), "<#ffffffff>", fSecsPerRounds.ToString("n0")) + NEW_LINE;
            }
        }
        if (m_fWeaponCapacity != 0.0f)
        {
            // The shield label takes priority, then the gatling label, then the default weapon
            // label.
            if (item.GetSlot() == ItemSlot.Shield)
            {
                statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_SHIELDCAPACITY"), "<#ffffffff>", (int)m_fWeaponCapacity) + NEW_LINE;
            }
            else if (gatling)
            {
                statText +=  string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONCAPACITY_GATLING"), "<#ffffffff>", (int)m_fWeaponCapacity) + NEW_LINE;
            }
            else
            {
                statText +=  string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONCAPACITY"), "<#ffffffff>", (int)m_fWeaponCapacity)+ NEW_LINE;
            }
        }
        if (m_fReloadRate != 0f)
        {
            // Reload is divided by 1000. Shields show that value per round, while other items
            // multiply it by capacity to show a full reload, so 200 with capacity 10 gives 2.
            float weaponRateOfReload = m_fReloadRate / 1000f;

            if (item.GetSlot() == ItemSlot.Shield)
            {
                statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_SHIELDRELOAD_SPR"), "<#ffffffff>", weaponRateOfReload) + NEW_LINE;
            }
            else
            {
                float totalWeaponReload = weaponRateOfReload * m_fWeaponCapacity;
                statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONRELOAD"), "<#ffffffff>", totalWeaponReload) + NEW_LINE;
            }
        }
        if (m_fStrength != 0.0f)
        {
            statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_STRENGTH"), "<#ffffffff>", (int)m_fStrength) + NEW_LINE;
        }
        if (m_fToughness != 0.0f)
        {
            statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_TOUGHNESS"), "<#ffffffff>", (int)m_fToughness) + NEW_LINE;
        }
        if (m_fCritChance != 0.0f)
        {
            // Crit lines use a green tag and pass the float from GetCritPercentage, so the
            // localised format string controls its precision.
            statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_CRITCHANCE"), "<#22ff22>", GetCritPercentage(m_fCritChance)) + NEW_LINE;
        }
        if (m_fCritDamage != 0.0f)
        {
            statText += string.Format(GameText.Get("STR_ITEMSTATPANEL_CRITDAMAGE"), "<#22ff22>", GetCritPercentage(m_fCritDamage)) + NEW_LINE;
        }
        // The effect line is chosen by effect value, not effect type, and it is appended without a
        // trailing newline.
        if (m_fEffectValue != 0.0f)
        {
            statText += "<#ffff44>";
            statText += ItemEffects.GetInstance().GetFormattedEffectString(m_eEffectType, m_fEffectValue);
        }

        return statText;
    }

    public string GetCurrentUpgradeStateString(InventoryItem item)
    {
        // Reads the dot counts from the item and delegates to the overload below.
        return GetCurrentUpgradeStateString(item.GetNumUpgrades(), item.GetMaxNumUpgrades());
    }

    /// <summary>
    /// Emits totalDots sprite tags, with the first solidDots filled and the rest empty, so 2 of 4
    /// gives full, full, empty, empty. A totalDots of zero or less gives an empty string, and a
    /// solidDots above totalDots fills every dot.
    /// </summary>
    public string GetCurrentUpgradeStateString(int solidDots, int totalDots)
    {
        string dotString = string.Empty;
        for (int i = 0; i < totalDots; i++)
        {
            dotString += string.Format("<sprite={0}>", (i < solidDots)
                                                        ? c_spriteID_FullUpgradeDot
                                                        : c_spriteID_EmptyUpgradeDot);
        }
        return dotString;
    }

    /// <summary>
    /// Adds the rows this item needs to usedStatIDs in place and returns that same list. Calling it
    /// once per item therefore builds the union of rows for a comparison table without duplicates.
    /// Type, GearScore and Quality are always added, and every other row only when its stat is
    /// non-zero.
    /// </summary>
    public List<StatID> AddUsedStatIDs(List<StatID> usedStatIDs)
    {
        AddStatIDIfNotPresent(usedStatIDs, StatID.Type);
        AddStatIDIfNotPresent(usedStatIDs, StatID.GearScore);
        AddStatIDIfNotPresent(usedStatIDs, StatID.Quality);
        if (m_fWeaponDamage != 0.0f)
        {
            // DPS replaces plain damage only when there is an attack rate, since GetValue and
            // GetValueText need a non-zero rate to derive DPS.
            if (m_fAttackRate != 0.0f)
            {
                AddStatIDIfNotPresent(usedStatIDs, StatID.WeaponDamagePerSecond);
            }
            else
            {
                AddStatIDIfNotPresent(usedStatIDs, StatID.WeaponDamage);
            }
        }
        if (m_fBlastRadius != 0.0f)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.BlastRadius);
        }
        if (m_fBlockPercent != 0.0f)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.BlockPercent);
        }
        if (m_fAttackRate != 0.0f)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.AttackRate);
        }
        if (m_fWeaponCapacity != 0.0f)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.Capacity);
        }
        if (m_fReloadRate != 0f)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.Reload);
        }
        if (m_fStrength != 0.0f)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.Strength);
        }
        if (m_fToughness != 0.0f)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.Toughness);
        }
        if (m_fCritChance != 0.0f)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.CritChance);
        }
        if (m_fCritDamage != 0.0f)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.CritDamage);
        }
        if (m_fEffectValue != 0.0f)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.Effect);
        }
        return usedStatIDs;
    }

    /// <summary>
    /// Uses a linear Contains check, so rows keep the order in which they were first added.
    /// </summary>
    private void AddStatIDIfNotPresent(List<StatID> usedStatIDs, StatID statID)
    {
        if (!usedStatIDs.Contains(statID))
        {
            usedStatIDs.Add(statID);
        }
    }

    /// <summary>
    /// Maps a stat row to its localised heading. Slot and subtype change the wording only for blast
    /// radius, capacity and reload. Every StatID member has a case, so null is returned only for a
    /// value outside the enum.
    /// </summary>
    public static string GetStatHeadingText(StatID statID, ItemSlot slot = ItemSlot.None, ItemSubType subtype = ItemSubType.None)
    {
        string text = null;
        switch (statID)
        {
            case StatID.Type:
                text = GameText.Get("STR_TYPE");
                break;
            case StatID.Quality:
                text = GameText.Get("STR_QUALITY");
                break;
            case StatID.GearScore:
                text = GameText.Get("STR_GEARSCORE_HEADER");
                break;
            case StatID.WeaponDamage:
                text = GameText.Get("STR_WEAPONDAMAGE");
                break;
            case StatID.WeaponDamagePerSecond:
                text = GameText.Get("STR_WEAPONDPS");
                break;
            case StatID.BlastRadius:
                if (subtype == ItemSubType.LightningCannon)
                {
                    text = GameText.Get("STR_ARCRADIUS");
                }
                else
                {
                    text = GameText.Get("STR_BLASTRADIUS");
                }
                break;
            case StatID.BlockPercent:
                text = GameText.Get("STR_SHIELDBLOCK");
                break;
            case StatID.AttackRate:
                text = GameText.Get("STR_WEAPONSPEED");
                break;
            case StatID.Capacity:
                if (slot == ItemSlot.Shield)
                {
                    text = GameText.Get("STR_SHIELDCAPACITY");
                }
                else
                {
                    text = GameText.Get("STR_WEAPONCAPACITY");
                }
                break;
            case StatID.Reload:
                if (slot == ItemSlot.Shield)
                {
                    text = GameText.Get("STR_SHIELDRELOAD");
                }
                else
                {
                    text = GameText.Get("STR_WEAPONRELOAD");
                }
                break;
            case StatID.Strength:
                text = GameText.Get("STR_STRENGTH");
                break;
            case StatID.Toughness:
                text = GameText.Get("STR_TOUGHNESS");
                break;
            case StatID.CritChance:
                text = GameText.Get("STR_CRITCHANCE");
                break;
            case StatID.CritDamage:
                text = GameText.Get("STR_CRITDAMAGE");
                break;
            case StatID.Effect:
                text = GameText.Get("STR_SPECIAL");
                break;
        }
        return text;
    }

    /// <summary>
    /// Returns a number for each row, for comparing stats numerically. Type has no case and falls
    /// to the default of 0. Derived rows use the same conversions as the text methods, but DPS is
    /// not truncated here.
    /// </summary>
    public float GetValue(StatID statID, InventoryItem item)
    {
        switch (statID)
        {
            case StatID.Quality:
                return (int) item.GetQuality();
            case StatID.GearScore:
                return item.CalcGearScore();
            case StatID.WeaponDamage:
                return m_fWeaponDamage;
            case StatID.WeaponDamagePerSecond:
                // Avoids dividing by zero when taking the reciprocal of the attack rate.
                if (m_fAttackRate == 0.0f)
                {
                    return 0.0f;
                }
                float fRoundsPerSec = m_fAttackRate / 1000.0f;
                float fSecondsPerRounds = 1.0f / fRoundsPerSec;
                return fSecondsPerRounds * m_fWeaponDamage;
            case StatID.BlastRadius:
                return m_fBlastRadius;
            case StatID.BlockPercent:
                return m_fBlockPercent;
            case StatID.AttackRate:
                if (m_fAttackRate == 0.0f)
                {
                    return 0f;
                }
                float fRoundsPerSecond = m_fAttackRate / 1000.0f;
                float fSecondsPerRound = 1.0f / fRoundsPerSecond;
                return UnityEngine.Mathf.Round(fSecondsPerRound);
            case StatID.Capacity:
                return m_fWeaponCapacity;
            case StatID.Reload:
                // Shields give reload per round, and other items give reload times capacity, so
                // 200 with capacity 10 returns 2.
                if (item.GetSlot() == ItemSlot.Shield)
                {
                    return m_fReloadRate / 1000f;
                }
                else
                {
                    return m_fReloadRate * m_fWeaponCapacity / 1000f;
                }
            case StatID.Strength:
                return m_fStrength;
            case StatID.Toughness:
                return m_fToughness;
            case StatID.CritChance:
                return GetCritPercentage(m_fCritChance);
            case StatID.CritDamage:
                return GetCritPercentage(m_fCritDamage);
            case StatID.Effect:
                return m_fEffectValue;
            default:
                return 0.0f;
        }
    }

    /// <summary>
    /// Returns the cell text for one stat row. Unlike GetValue, numbers are truncated to int, and
    /// several rows are wrapped in localised format strings.
    /// </summary>
    public string GetValueText(StatID statID, InventoryItem item)
    {
        string text = null;
        switch (statID)
        {
            case StatID.Type:
                // Looks up the item definition by subtype to get the name's string ID, so a
                // definition must exist for that subtype.
                text = GameText.Get(WargearDatabase.GetInstance().GetItemDef(item.GetSubType()).GetStringID());
                break;
            case StatID.Quality:
                text = InventoryItem.GetQualityName(item.GetQuality());
                break;
            case StatID.GearScore:
                int gearScore = item.CalcGearScore();
                text = gearScore.ToString();
                break;
            case StatID.WeaponDamage:
                int weaponDamage = (int)m_fWeaponDamage;
                text = weaponDamage.ToString();
                break;
            case StatID.WeaponDamagePerSecond:
                // Only a positive rate produces DPS; a zero or negative rate shows "0".
                if (m_fAttackRate > 0.0f)
                {
                    float fRoundsPerSec = m_fAttackRate / 1000.0f;
                    float fSecondsPerRound = 1.0f / fRoundsPerSec;
                    int iWeaponDamagePerSecond = (int)((fSecondsPerRound) * m_fWeaponDamage);
                    text = iWeaponDamagePerSecond.ToString();
                }
                else
                {
                    text = "0";
                }
                break;
            case StatID.BlastRadius:
                int blastRadius = (int)m_fBlastRadius;
                text = blastRadius.ToString();
                break;
            case StatID.BlockPercent:
                // Shows the scaled total followed by an info string built from the truncated base
                // value and the item level. For example, base 5 at level 3 gives "15 " and then
                // that info.
                int blockPercent = (int)m_fBlockPercent * item.GetLevel();
                text = blockPercent.ToString() + " ";
                text += string.Format(GameText.Get("STR_SHIELDBLOCKINFO"), (int)m_fBlockPercent, item.GetLevel());
                break;
            case StatID.AttackRate:
                if (m_fAttackRate == 0.0f)
                {
                    // Returns straight away, skipping the shared return at the end.
                    return "0";
                }
                float fRoundsPerSecond = m_fAttackRate / 1000.0f;
                float fSecsPerRound = 1.0f / fRoundsPerSecond;
                fSecsPerRound = UnityEngine.Mathf.Round(fSecsPerRound);
                int attackRate = (int)fSecsPerRound;
                text = attackRate.ToString();
                break;
            case StatID.Capacity:
                text = ((int)m_fWeaponCapacity).ToString();
                break;
            case StatID.Reload:
                float fReloadSecsPerRound = m_fReloadRate / 1000f;
                if (item.GetSlot() == ItemSlot.Shield)
                {
                    text = string.Format(GameText.Get("STR_SHIELDRELOAD_SPR"), fReloadSecsPerRound);
                }
                else
                {
                    float fTotalReloadSecs = fReloadSecsPerRound * m_fWeaponCapacity;
                    // Total reload seconds are formatted to one decimal place with "n1".
                    text = string.Format(GameText.Get("STR_WEAPONRELOAD_SECS"), fTotalReloadSecs.ToString("n1"));
                }
                break;
            case StatID.Strength:
                text = string.Format(GameText.Get("STR_PLUS_INT"), (int)m_fStrength);
                break;
            case StatID.Toughness:
                text = string.Format(GameText.Get("STR_PLUS_INT"), (int)m_fToughness);
                break;
            case StatID.CritChance:
                // The crit percentage is truncated to int, so a stored 250 shows as 2.
                text = string.Format(GameText.Get("STR_CRIT"), (int)GetCritPercentage(m_fCritChance));
                break;
            case StatID.CritDamage:
                text = string.Format(GameText.Get("STR_CRIT"), (int)GetCritPercentage(m_fCritDamage));
                break;
            case StatID.Effect:
                text = ItemEffects.GetInstance().GetFormattedEffectString(m_eEffectType, m_fEffectValue);
                break;
        }
        return text;
    }

    /// <summary>
    /// Scores this item against another by counting the 11 fields where it is higher (+1) or lower
    /// (-1), then maps the net count, which ranges from -11 to 11, onto -3 to 3. Attack rate and
    /// reload rate are subtracted the other way round, so a lower value counts in this item's
    /// favour. Level, effect type and the size of each difference play no part.
    /// </summary>
    public int Compare(ItemStats otherItemStats)
    {
        const int statCounts = 11;
        float[] statDeltas = new float[statCounts];
        
        statDeltas[0] = this.m_fStrength - otherItemStats.m_fStrength;
        statDeltas[1] = this.m_fToughness - otherItemStats.m_fToughness;
        statDeltas[2] = this.m_fCritChance - otherItemStats.m_fCritChance;
        statDeltas[3] = this.m_fCritDamage - otherItemStats.m_fCritDamage;
        statDeltas[4] = this.m_fWeaponDamage - otherItemStats.m_fWeaponDamage;
        statDeltas[5] = this.m_fWeaponCapacity - otherItemStats.m_fWeaponCapacity;
        statDeltas[6] = otherItemStats.m_fAttackRate - this.m_fAttackRate;
        statDeltas[7] = otherItemStats.m_fReloadRate - this.m_fReloadRate;
        statDeltas[8] = this.m_fBlockPercent - otherItemStats.m_fBlockPercent;
        statDeltas[9] = this.m_fBlastRadius - otherItemStats.m_fBlastRadius;
        statDeltas[10] = this.m_fEffectValue - otherItemStats.m_fEffectValue;

        int colour = 0;
        for (int i = 0; i < statCounts; i++)
        {
            if (statDeltas[i] > 0)
            {
                colour++; // better item is a better stat
            }
            else if (statDeltas[i] < 0)
            {
                colour--; // better item is worse stat
            }
        }

        // very good
        if (colour > 4)
        {
            // A net count of 5 or more returns 3; for example, six better stats and one worse stat
            // give 5.
            return 3;
        }
        // good
        else if (colour > 2)
        {
            return 2;
        }
        // better
        else if (colour > 0)
        {
            return 1;
        }
        // very bad
        if (colour < -4)
        {
            return -3;
        }
        // bad
        else if (colour < -2)
        {
            return -2;
        }
        // worse
        else if (colour < 0)
        {
            return -1;
        }
        // Reached only when the better and worse counts cancel out exactly, including when all
        // stats are equal.
        return 0; // same
    }

    /// <summary>
    /// Returns weights for the five biasable stats in the order given with BiasableStatsCount, each
    /// divided by their sum so positive weights total 1. For example, strength 30 and toughness 10
    /// give 0.75 and 0.25. Crit and effect values are first converted using level-based scaling,
    /// and when the sum is not positive the converted values are returned without division.
    /// </summary>
    public float[] GetStatBiases()
    {
        float biasTotal = 0f;
        float[] stats = new float[BiasableStatsCount];
        if (m_fStrength != 0.0f)
        {
            stats[0] = (float)m_fStrength;
            biasTotal += stats[0];
        }
        if (m_fToughness != 0.0f)
        {
            stats[1] = (float)m_fToughness;
            biasTotal += stats[1];
        }
        if (m_fCritChance != 0.0f)
        {
            stats[2] = CritChanceToStatValue(m_fCritChance, m_iLevel);
            biasTotal += stats[2];
        }
        if (m_fCritDamage != 0.0f)
        {
            stats[3] = CritDamageToStatValue(m_fCritDamage, m_iLevel);
            biasTotal += stats[3];
        }
        if (m_fEffectValue != 0.0f)
        {
            stats[4] = ItemEffects.GetInstance().EffectChanceToStatValue(m_fEffectValue, m_iLevel, m_eEffectType);
            biasTotal += stats[4];
        }
        if (biasTotal > 0)
        {
            for (int i = 0; i < BiasableStatsCount; i++)
            {
                stats[i] /= biasTotal;
            }
        }
        return stats;
    }

    private float CritChanceToStatValue(float value, int iItemLevel)
    {
        // Looks up the scaling for the item's level and divides by its crit-chance factor times
        // 10000. The crit-damage method below follows the same pattern with its own factor.
        PlayerLevelScaling scaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        return value / (scaling.fCritChanceToPercentage * 10000);
    }

    private float CritDamageToStatValue(float value, int iItemLevel)
    {
        PlayerLevelScaling scaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        return value / (scaling.fCritDamageToPercentage * 10000);
    }
}
