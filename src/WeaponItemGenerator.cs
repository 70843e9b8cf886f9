/*
 * Builds weapon inventory items from a loot XML resource of weapon templates and name suffixes.
 * The constructor loads that resource once, and the generator methods read the lists but never
 * change them. GenerateNamedItem turns a database entry into a weapon through its template with
 * optional per-stat modifiers. GenerateItem picks a random eligible subtype, then a template, then
 * an optional suffix that drives extra stats. UpgradeItem raises an existing weapon's stats to a
 * higher level without lowering any. Budgets, stat application, colours and sets are delegated to
 * the parent ItemGenerator and WargearDatabase. Each template turns a level and quality into base
 * stats by interpolating between XML scaling points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

public class WeaponItemGenerator {
    private ItemGenerator m_ItemGenerator;
    private List<WeaponItemGeneratorTemplate> m_Templates = new List<WeaponItemGeneratorTemplate>();
    private List<WeaponItemGeneratorSuffix> m_Suffixes = new List<WeaponItemGeneratorSuffix>();

    public WeaponItemGenerator(ItemGenerator parent) {
        m_ItemGenerator = parent;

        // get its xml
        TextAsset asset = Resources.Load("LootSystem/WeaponItemGenerator") as TextAsset;
        // XmlResolver is null, so external resources referenced by the document are not fetched.
        XmlDocument xdoc = new XmlDocument();
        xdoc.XmlResolver = null;
        try {
            // The resource lookup runs inside this try, so a missing asset or malformed XML leaves
            // both lists empty; GetSubtypes then returns an empty array and GenerateItem returns
            // null.
            xdoc.Load(new StringReader(asset.text));
        } catch {
            return;
        }

        // process data
        XmlNode xdef = xdoc.SelectSingleNode("WeaponItemGenerator");
        if (xdef == null) {
            return;
        }

        XmlNodeList itemNodes = xdef.SelectNodes("Template");
        foreach (XmlNode node in itemNodes) {
            // Each Template child becomes one template, in document order; that order decides
            // first-match results in GetTemplate and UpgradeItem.
            m_Templates.Add(new WeaponItemGeneratorTemplate(node as XmlElement));
        }

        XmlNodeList suffixNodes = xdef.SelectNodes("Suffix");
        foreach (XmlNode suffixNode in suffixNodes) {
            m_Suffixes.Add(new WeaponItemGeneratorSuffix(suffixNode as XmlElement));
        }
    }

    /// <summary>
    /// Returns each subtype used by a template in this slot once, in template order, with no level
    /// or quality filter.
    /// </summary>
    public ItemSubType[] GetSubtypes(ItemSlot eSlot) {
        List<ItemSubType> itemTypes = new List<ItemSubType>();
        for (int i = 0; i < m_Templates.Count; i++) {
            WeaponItemGeneratorTemplate template = m_Templates[i];
            if (eSlot == template.eSlot && !itemTypes.Contains(template.subType)) {
                itemTypes.Add(template.subType);
            }
        }
        return itemTypes.ToArray();
    }

    /// <summary>
    /// Returns the first template whose id matches exactly, or null.
    /// </summary>
    public WeaponItemGeneratorTemplate GetTemplate(string id) {
        for (int i = 0; i < m_Templates.Count; i++) {
            if (m_Templates[i].strId == id) {
                return m_Templates[i];
            }
        }
        return null;
    }

    public InventoryItem GenerateNamedItem(ItemDatabaseItem dbItem, int iLevel, ItemQuality eQuality, PTRandom seededRNG = null) {
        if (seededRNG == null) {
            // Uses the parent generator's RNG when no seeded one is given.
            seededRNG = m_ItemGenerator.GetRNG();
        }
        InventoryItem newItem = new InventoryItem(dbItem.m_slot, eQuality, iLevel);
        PlayerLevelScaling sItemScalingData = GameData.GetInstance().GetLevellingData().GetItemScalingData(iLevel);

        // Set up the item from the data
        newItem.SetName(dbItem.m_name);

        GameDataLevelling levellingData = GameData.GetInstance().GetLevellingData();
        // The named path uses the raw level budget without the template's fStatBudget factor,
        // unlike GenerateItem.
        float fBudget = levellingData.GetItemScalingData(iLevel).fItemBudget;
        fBudget = m_ItemGenerator.ScaleItemBudgetForQuality(fBudget, eQuality);

        // find template
        WeaponItemGeneratorTemplate template = GetTemplate(dbItem.m_template);
        // A missing template gives null even though the item was already created above.
        if (template == null) {
            // no valid template
            return null;
        }

        newItem.SetSubType(template.subType);

        // assign stats from the template
        WeaponItemGeneratorStats stats = template.GetWeaponStats(iLevel, eQuality, seededRNG);
        ItemStats newItemStats = newItem.GetStats();
        // Each stat follows the same pattern: the template value, passed through the entry's
        // modifier if present, then stored on the item.
        float finalVal = stats.fDamage * sItemScalingData.fBaseDamageScale;
        if (dbItem.m_damageModifier != null) {
            finalVal = dbItem.m_damageModifier.Modify(finalVal);
        }
        newItemStats.m_fWeaponDamage = finalVal;

        finalVal = stats.fReloadTime;
        if (dbItem.m_reloadTimeModifier != null) {
            finalVal = dbItem.m_reloadTimeModifier.Modify(finalVal);
        }
        // Stored reload rate is the reload time times 1000.
        newItemStats.m_fReloadRate = finalVal * 1000.0f;

        finalVal = stats.fSpeed;
        if (dbItem.m_speedModifier != null) {
            finalVal = dbItem.m_speedModifier.Modify(finalVal);
        }
        // Attack rate is 1000 divided by speed, e.g. speed 2 gives 500; a speed of zero or below
        // stores 0 instead of dividing.
        if (finalVal > 0) {
            newItemStats.m_fAttackRate = (1.0f / finalVal) * 1000.0f;
        } else {
            newItemStats.m_fAttackRate = 0.0f;
        }

        finalVal = stats.fCapacity;
        if (dbItem.m_capacityModifier != null) {
            finalVal = dbItem.m_capacityModifier.Modify(finalVal);
        }
        newItemStats.m_fWeaponCapacity = finalVal;

        finalVal = stats.fBlock;
        if (dbItem.m_blockModifier != null) {
            finalVal = dbItem.m_blockModifier.Modify(finalVal);
        }
        newItemStats.m_fBlockPercent = finalVal;

        finalVal = stats.fBlastRadius;
        if (dbItem.m_blastRadiusModifier != null) {
            finalVal = dbItem.m_blastRadiusModifier.Modify(finalVal);
        }
        newItemStats.m_fBlastRadius = finalVal;

        // apply stats
        if (dbItem.m_statBudgetModifier != null) {
            fBudget = dbItem.m_statBudgetModifier.Modify(fBudget);
        }

        // Passes the named entry's own stat distribution, with 100 and false where GenerateItem
        // passes its computed stat layer and true.
        m_ItemGenerator.ApplyStats(newItem, dbItem.m_statDistribution, iLevel, fBudget, 100, false, seededRNG);

        // only legendaries get named items, so all of them should also be in a set
        if (dbItem.m_setId != string.Empty && WargearDatabase.GetInstance().IsSetValid(dbItem.m_setId, newItem.GetSlot(), newItem.GetSubType())) {
            // Keeps the entry's set only when it is non-empty and valid for this slot and subtype;
            // otherwise a set is chosen for the slot with no subtype restriction.
            newItem.SetSetID(dbItem.m_setId);
        } else {
            newItem.SetSetID(WargearDatabase.GetInstance().SelectValidSet(dbItem.m_slot, ItemSubType.None, eQuality, iLevel, seededRNG));
        }

        // Random colours come first, so the entry's non-empty primary and secondary colours below
        // override them.
        m_ItemGenerator.AssignRandomColors(newItem, seededRNG);

        if (dbItem.m_primaryColor != string.Empty) {
            newItem.SetMainColor(dbItem.m_primaryColor);
        }

        if (dbItem.m_secondaryColor != string.Empty) {
            newItem.SetSecondaryColor(dbItem.m_secondaryColor);
        }

        newItem.SetNew(true);

        return newItem;
    }

    /// <summary>
    /// Unlike GenerateNamedItem, there is no fallback to the parent RNG, so callers must supply
    /// seededRNG. statBias of '\0' means no bias.
    /// </summary>
    public InventoryItem GenerateItem(ItemSlot eSlot, ItemQuality eQuality, int iLevel, ItemSubType subType, PTRandom seededRNG, char statBias = '\0') {
        List<ItemSubType> itemTypes = new List<ItemSubType>();
        for (int i = 0; i < m_Templates.Count; i++) {
            WeaponItemGeneratorTemplate template = m_Templates[i];
            if (eSlot == template.eSlot) {
                //only add item if it is appropriate level and quality
                template.bValid = (iLevel >= template.iMinLevel && ItemGenerator.QualityInString(eQuality, template.strAllowedQualities));
                // bValid is written onto the shared template objects here: true when in this slot,
                // at or above its minimum level and allowed at this quality, false otherwise. The
                // second pass reads it back, and the flag stays set until the next call.
                if (template.bValid && !itemTypes.Contains(template.subType)) {
                    // ItemSubType.None accepts any subtype; any other value restricts the pool to
                    // that subtype.
                    if (subType == ItemSubType.None || template.subType == subType) {
                        itemTypes.Add(template.subType);
                    }
                }
            } else {
                template.bValid = false;
            }
        }

        if (itemTypes.Count > 0) {
            //pick a type or subtype within the appropriate level
            int idx = seededRNG.Range(0, itemTypes.Count);
            // Picks a subtype first, then a template within it, so each subtype is equally likely.
            // With three valid pistol templates and one rifle, the rifle comes up half the time
            // and each pistol a sixth.
            ItemSubType item = itemTypes[idx];
            List<WeaponItemGeneratorTemplate> templates = new List<WeaponItemGeneratorTemplate>(); //Stores all valid weapons that match the random weapon subtype that was selected

            for (int i = 0; i < m_Templates.Count; i++) {
                WeaponItemGeneratorTemplate template = m_Templates[i];
                if (template.bValid && template.subType == item) {
                    templates.Add(template);
                }
            }

            // build a weapon
            if (templates.Count > 0) {
                // select template from those of the correct level
                InventoryItem weapon = new InventoryItem(eSlot, eQuality, iLevel);
                // Scaling data is fetched for the requested level, and its base damage scale
                // multiplies the template damage below.
                PlayerLevelScaling sItemScalingData = GameData.GetInstance().GetLevellingData().GetItemScalingData(iLevel);

                idx = seededRNG.Range(0, templates.Count);
                WeaponItemGeneratorTemplate template = templates[idx];

                // Set up the weapon from the template
                weapon.SetName(template.strName);

                // Decide the set
                if (template.strSetID != string.Empty) {
                    // the set ID is already decided since this weapon
                    // has no eligible sets
                    weapon.SetSetID(template.strSetID);
                } else {
                    //select a valid set
                    weapon.SetSetID(WargearDatabase.GetInstance().SelectValidSet(eSlot, template.subType, eQuality, iLevel, seededRNG));
                }

                // Base stats below are set directly from the template with no per-entry modifiers;
                // reload and attack rate use the same times-1000 and reciprocal rules as the named
                // path.
                weapon.SetSubType(template.subType);

                // Assign the stats from the template
                WeaponItemGeneratorStats stats = template.GetWeaponStats(iLevel, eQuality, seededRNG);
                ItemStats newItemStats = weapon.GetStats();
                newItemStats.m_fWeaponDamage = stats.fDamage * sItemScalingData.fBaseDamageScale;
                newItemStats.m_fReloadRate = (stats.fReloadTime * 1000.0f);
                if (stats.fSpeed > 0) {
                    newItemStats.m_fAttackRate = (1.0f / stats.fSpeed) * 1000.0f;
                } else {
                    newItemStats.m_fAttackRate = 0.0f;
                }
                newItemStats.m_fWeaponCapacity = stats.fCapacity;
                newItemStats.m_fBlockPercent = stats.fBlock;
                newItemStats.m_fBlastRadius = stats.fBlastRadius;

                List<WeaponItemGeneratorSuffix> suffixes = new List<WeaponItemGeneratorSuffix>();
                // Only suffixes whose quality string accepts this quality are eligible.
                for (int i = 0; i < m_Suffixes.Count; i++) {
                    if (ItemGenerator.QualityInString(eQuality, m_Suffixes[i].strAllowedQualities)) {
                        suffixes.Add(m_Suffixes[i]);
                    }
                }

                // try to slap an affix on it
                if (suffixes.Count > 0) {
                    // With a bias, picks the suffix whose stat template holds the most copies of
                    // the bias character; ties keep the earliest, and if none contain it, index 0
                    // is used.
                    int suffixIdx = 0;
                    if (statBias == '\0') {
                        suffixIdx = seededRNG.Range(0, suffixes.Count);
                    } else {
                        // find the suffix that has the most of the bias stat (if there's more than one, sadly you get the first one of those)
                        // this is how we favour based on goal and sub-goal combos
                        int mostCount = 0;
                        int mostIdx = 0;
                        for (int i = 0; i < suffixes.Count; i++) {
                            int count = suffixes[i].GetStatCount(statBias);
                            if (count > mostCount) {
                                mostCount = count;
                                mostIdx = i;
                            }
                        }
                        suffixIdx = mostIdx;
                    }

                    // Suffix text is only shown on the name from Reinforced quality upward, but
                    // the suffix's stats apply at any quality.
                    if (string.Empty != suffixes[suffixIdx].strTextID && eQuality >= ItemQuality.Reinforced) {
                        weapon.SetNameSuffix(suffixes[suffixIdx].strTextID);
                    }

                    // Masterwork gives 2 layers, and a Masterwork melee weapon gets 3 after the
                    // increment below; qualities not listed stay at 0.
                    int statLayer = 0;
                    if (eQuality == ItemQuality.Reinforced) {
                        statLayer = 0;
                    }

                    if (eQuality == ItemQuality.Superior) {
                        statLayer = 1;
                    }

                    if (eQuality == ItemQuality.Masterwork) {
                        statLayer = 2;
                    }

                    if (eQuality == ItemQuality.Artifact) {
                        statLayer = 3;
                    }

                    if (eSlot == ItemSlot.Weapon_Melee && eQuality != ItemQuality.Broken) {
                        statLayer++; //melee weapons get an extra inherent stat
                    }

                    GameDataLevelling levellingData = GameData.GetInstance().GetLevellingData();
                    // Level budget times the template's stat budget factor, then scaled for
                    // quality by the parent.
                    float fBudget = levellingData.GetItemScalingData(iLevel).fItemBudget * stats.fStatBudget;
                    fBudget = m_ItemGenerator.ScaleItemBudgetForQuality(fBudget, eQuality);
                    // Extra stats are only applied when an eligible suffix exists; without one the
                    // weapon keeps just its template stats.
                    m_ItemGenerator.ApplyStats(weapon, suffixes[suffixIdx].strStatTemplate, iLevel, fBudget, statLayer, true, seededRNG);
                }

                weapon.SetNew(true);

                // set color
                m_ItemGenerator.AssignRandomColors(weapon, seededRNG);

                return weapon;
            }
        }

        return null;
    }

    /// <summary>
    /// Moves a weapon up numLevels, capped at the item level cap, and never lowers a stat.
    /// </summary>
    public void UpgradeItem(InventoryItem item, int numLevels) {
        ItemQuality quality = item.GetQuality();
        int oldLevel = item.GetLevel();
        int level = Mathf.Min(oldLevel + numLevels, GameDataLevelling.GetItemLevelCap());

        // Base stats come from the first template of the item's subtype with minimum level 1, so
        // such a template must exist for this subtype. List.Find returns null when none matches.
        WeaponItemGeneratorTemplate template = m_Templates.Find(x => x.subType == item.GetSubType() && x.iMinLevel == 1);

        // Null RNG makes the template jitter use UnityEngine.Random, so the target values are not
        // reproducible.
        WeaponItemGeneratorStats targetLevelStats = template.GetWeaponStats(level, quality, null);
        GameDataLevelling levellingData = GameData.GetInstance().GetLevellingData();

        ItemStats newItemStats = item.GetStats();
        // Damage, capacity, block and blast radius keep the larger of current and target, while
        // reload and attack rate keep the smaller.
        newItemStats.m_fWeaponDamage = Mathf.Max(newItemStats.m_fWeaponDamage, targetLevelStats.fDamage * levellingData.GetItemScalingData(level).fBaseDamageScale);
        //-- reload time goes down to improve
        newItemStats.m_fReloadRate = Mathf.Min(newItemStats.m_fReloadRate, targetLevelStats.fReloadTime * 1000.0f);

        float newAttackRate = 0.0f;
        if (targetLevelStats.fSpeed > 0) {
            newAttackRate = (1.0f / targetLevelStats.fSpeed) * 1000.0f;
        }
        newItemStats.m_fAttackRate = Mathf.Min(newAttackRate, newItemStats.m_fAttackRate);

        newItemStats.m_fWeaponCapacity = Mathf.Max(newItemStats.m_fWeaponCapacity, targetLevelStats.fCapacity);
        newItemStats.m_fBlockPercent = Mathf.Max(newItemStats.m_fBlockPercent, targetLevelStats.fBlock);
        newItemStats.m_fBlastRadius = Mathf.Max(newItemStats.m_fBlastRadius, targetLevelStats.fBlastRadius);

        // Both budgets use the target level's stat budget factor, so only the change in level
        // budget counts. UpgradeStats receives the difference, for example 130 minus 100 gives 30
        // after quality scaling.
        float fOldBudget = levellingData.GetItemScalingData(oldLevel).fItemBudget * targetLevelStats.fStatBudget;
        fOldBudget = m_ItemGenerator.ScaleItemBudgetForQuality(fOldBudget, quality);

        float fNewBudget = levellingData.GetItemScalingData(level).fItemBudget * targetLevelStats.fStatBudget;
        fNewBudget = m_ItemGenerator.ScaleItemBudgetForQuality(fNewBudget, quality);

        m_ItemGenerator.UpgradeStats(item, fNewBudget - fOldBudget, numLevels);
    }
}

/// <summary>
/// One weapon definition read from a Template element, with its level-based scaling points.
/// </summary>
public class WeaponItemGeneratorTemplate {
    public string strId;
    public ItemSlot eSlot;
    public string strName;
    private string strSubType;
    public ItemSubType subType;
    public string strSetID;
    public string strAllowedQualities;
    public int iMinLevel;
    /// <summary>
    /// Scratch flag rewritten by each GenerateItem call.
    /// </summary>
    public bool bValid;

    public List<WeaponItemGeneratorStatScalingPoint> statScalingPoints = new List<WeaponItemGeneratorStatScalingPoint>();

    public WeaponItemGeneratorTemplate(XmlElement xml) {
        strId = XmlUtil.GetString(xml, "id", string.Empty);
        eSlot = XmlUtil.GetEnum<ItemSlot>(xml, "slot", ItemSlot.None);
        strName = XmlUtil.GetString(xml, "name", "STR_INVALID");
        subType = XmlUtil.GetEnum<ItemSubType>(xml, "subtype", ItemSubType.None);
        strSetID = XmlUtil.GetString(xml, "set", string.Empty);
        strAllowedQualities = XmlUtil.GetString(xml, "quality", string.Empty);
        // Templates without a minlevel attribute default to 1.
        iMinLevel = XmlUtil.GetInt(xml, "minlevel", 1);

        //parse stat points
        XmlNodeList statNodes = xml.SelectNodes("Stats");
        foreach (XmlElement node in statNodes) {
            statScalingPoints.Add(new WeaponItemGeneratorStatScalingPoint(node));
        }
    }

    //---------------------
    //--- Scaling Functions
    //---------------------
    public WeaponItemGeneratorStats GetWeaponStats(int iLevel, ItemQuality eQuality, PTRandom seededRNG = null) {
        // Requires at least one scaling point. Finds the first consecutive pair whose levels
        // bracket iLevel; if none does, the last pair is used and the unclamped lerp extrapolates.
        // With points at 1 and 11, level 6 gives 0.5 and level 15 gives 1.4. A single point uses
        // that point for both ends.
        int idx = 0;
        int idx2 = 0;
        //determine which points we are within
        if (statScalingPoints.Count > 1) {
            for (int i = 0; i < statScalingPoints.Count - 1; i++) {
                idx = i;
                idx2 = i + 1;
                if (iLevel >= statScalingPoints[idx].level && iLevel <= statScalingPoints[idx2].level) {
                    break;
                }
            }
        }

        //find our desired interpolated values
        WeaponItemGeneratorStatScalingPoint tempLevelScaling = new WeaponItemGeneratorStatScalingPoint(statScalingPoints[idx], statScalingPoints[idx2], iLevel);

        // find the value between the low and high
        WeaponItemGeneratorStats result = new WeaponItemGeneratorStats();
        WeaponItemGeneratorStats low = tempLevelScaling.lowQualityStats;
        WeaponItemGeneratorStats high = tempLevelScaling.highQualityStats;
        // Quality position between the low and high stats: an enum value of 2 gives 0.5, 4 gives
        // 1.0 and 0 gives 0.
        float lerp = 0.5f + ((int)eQuality - 2) * 0.25f;
        // Each stat gets its own jitter of up to 0.05 either way, clamped to 0..1. The draw order
        // is fixed, so reordering these lines changes results for a given seed.
        float lerpAdjust = Mathf.Clamp01(lerp + Random_Range(seededRNG, -0.05f, 0.05f));
        result.fDamage = Mathf.Lerp(low.fDamage, high.fDamage, lerpAdjust);
        lerpAdjust = Mathf.Clamp01(lerp + Random_Range(seededRNG, -0.05f, 0.05f));
        result.fBlastRadius = Mathf.Lerp(low.fBlastRadius, high.fBlastRadius, lerpAdjust);
        lerpAdjust = Mathf.Clamp01(lerp + Random_Range(seededRNG, -0.05f, 0.05f));
        result.fSpeed = Mathf.Lerp(low.fSpeed, high.fSpeed, lerpAdjust);
        lerpAdjust = Mathf.Clamp01(lerp + Random_Range(seededRNG, -0.05f, 0.05f));
        result.fReloadTime = Mathf.Lerp(low.fReloadTime, high.fReloadTime, lerpAdjust);
        lerpAdjust = Mathf.Clamp01(lerp + Random_Range(seededRNG, -0.05f, 0.05f));
        result.fCapacity = Mathf.Lerp(low.fCapacity, high.fCapacity, lerpAdjust);
        lerpAdjust = Mathf.Clamp01(lerp + Random_Range(seededRNG, -0.05f, 0.05f));
        result.fBlock = Mathf.Lerp(low.fBlock, high.fBlock, lerpAdjust);
        lerpAdjust = Mathf.Clamp01(lerp + Random_Range(seededRNG, -0.05f, 0.05f));
        result.fStatBudget = Mathf.Lerp(low.fStatBudget, high.fStatBudget, lerpAdjust);

        return result;
    }

    /// <summary>
    /// Draws from the seeded RNG when given, otherwise from UnityEngine.Random.
    /// </summary>
    private float Random_Range(PTRandom seededRNG, float min, float max) {
        if (seededRNG != null) {
            return seededRNG.Range(min, max);
        } else {
            return UnityEngine.Random.Range(min, max);
        }
    }

}

/// <summary>
/// Stats at one level for both ends of the quality range, read from a Stats element or interpolated
/// between two points.
/// </summary>
public class WeaponItemGeneratorStatScalingPoint {
    public int level;
    public WeaponItemGeneratorStats lowQualityStats;
    public WeaponItemGeneratorStats highQualityStats;

    public WeaponItemGeneratorStatScalingPoint(XmlElement xml) {
        // Missing Level attributes read as 0.
        level = XmlUtil.GetInt(xml, "Level", 0);
        XmlNode low = xml.SelectSingleNode("LowQ");
        XmlNode high = xml.SelectSingleNode("HighQ");
        lowQualityStats = new WeaponItemGeneratorStats(low as XmlElement);
        highQualityStats = new WeaponItemGeneratorStats(high as XmlElement);
    }

    public WeaponItemGeneratorStatScalingPoint(WeaponItemGeneratorStatScalingPoint p0, WeaponItemGeneratorStatScalingPoint p1, int targetLevel) {
        float lerp = 0.0f;
        level = targetLevel;
        // Equal levels, or a second point below the first, leave lerp at 0 and copy the first
        // point; otherwise the lerp is left unclamped so levels outside the pair extrapolate.
        if (p1.level > p0.level) {
            lerp = (targetLevel - p0.level) / (float)(p1.level - p0.level);
        }
        lowQualityStats = new WeaponItemGeneratorStats(p0.lowQualityStats, p1.lowQualityStats, lerp);
        highQualityStats = new WeaponItemGeneratorStats(p0.highQualityStats, p1.highQualityStats, lerp);
    }
}

public class WeaponItemGeneratorStats {
    public float fDamage;
    public float fSpeed;
    public float fReloadTime;
    public float fCapacity;
    public float fBlock;
    public float fBlastRadius;
    public float fStatBudget;

    public WeaponItemGeneratorStats() {
    }

    /// <summary>
    /// Each missing attribute reads as 0, and a speed of 0 later turns into an attack rate of 0.
    /// </summary>
    public WeaponItemGeneratorStats(XmlElement xml) {
        fDamage = XmlUtil.GetFloat(xml, "damage", 0f);
        fSpeed = XmlUtil.GetFloat(xml, "speed", 0f);
        fReloadTime = XmlUtil.GetFloat(xml, "reloadtime", 0f);
        fCapacity = XmlUtil.GetFloat(xml, "capacity", 0f);
        fBlock = XmlUtil.GetFloat(xml, "block", 0f);
        fBlastRadius = XmlUtil.GetFloat(xml, "blastradius", 0f);
        fStatBudget = XmlUtil.GetFloat(xml, "statbudget", 0f);
    }

    /// <summary>
    /// Unclamped, so a lerp outside 0..1 extends the line past either end.
    /// </summary>
    public WeaponItemGeneratorStats(WeaponItemGeneratorStats p0, WeaponItemGeneratorStats p1, float lerp) {
        fDamage = PTMath.LerpUnclamped(p0.fDamage, p1.fDamage, lerp);
        fSpeed = PTMath.LerpUnclamped(p0.fSpeed, p1.fSpeed, lerp);
        fReloadTime = PTMath.LerpUnclamped(p0.fReloadTime, p1.fReloadTime, lerp);
        fCapacity = PTMath.LerpUnclamped(p0.fCapacity, p1.fCapacity, lerp);
        fBlock = PTMath.LerpUnclamped(p0.fBlock, p1.fBlock, lerp);
        fBlastRadius = PTMath.LerpUnclamped(p0.fBlastRadius, p1.fBlastRadius, lerp);
        fStatBudget = PTMath.LerpUnclamped(p0.fStatBudget, p1.fStatBudget, lerp);
    }
}

/// <summary>
/// Name suffix from a Suffix element; its stats string is the stat template passed to ApplyStats.
/// </summary>
class WeaponItemGeneratorSuffix {
    public string strTextID;
    public string strAllowedQualities;
    public string strStatTemplate;

    public WeaponItemGeneratorSuffix(XmlElement xml) {
        // Missing attributes default to STR_INVALID.
        strTextID = XmlUtil.GetString(xml, "text", "STR_INVALID");
        strAllowedQualities = XmlUtil.GetString(xml, "quality", "STR_INVALID");
        strStatTemplate = XmlUtil.GetString(xml, "stats", "STR_INVALID");
    }

    /// <summary>
    /// Counts occurrences of one character in the stats string, e.g. 2 for 'a' in "aab";
    /// GenerateItem uses this to rank suffixes for a bias.
    /// </summary>
    public int GetStatCount(char statID) {
        return strStatTemplate.Count(x => x == statID);
    }
}
