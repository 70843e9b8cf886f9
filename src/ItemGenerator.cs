/*
 * Creates and upgrades inventory items by routing each equipment slot to either the armour or the
 * weapon sub-generator. It may substitute a named item from the item database, using a chance that
 * depends on quality. It also owns the stat-budget logic. A stat template string becomes a
 * weighted list of stat IDs, and the budget is split in proportion to those weights. Each share is
 * then turned into strength, toughness, crit or an item effect. Random draws come from a generator
 * the caller supplies or from a default one seeded once from Unity's random state.
 */
using System.Collections.Generic;
using UnityEngine;



public class ItemGenerator
{
    private ArmorItemGenerator              m_ArmorGenerator;
    private WeaponItemGenerator             m_WeaponGenerator;
    private ItemDatabase                    m_ItemDatabase;

    /// <summary>
    /// These are the chances that ApplyStats adds an item effect, by quality. The 0.8 artifact
    /// value is also reused as the lower bound of every random stat weight range.
    /// </summary>
    private const float k_fChanceOfItemEffect_Superior = 0.05f;
    private const float k_fChanceOfItemEffect_Masterwork = 0.25f;
    private const float k_fChanceOfItemEffect_Artifact = 0.8f;
    private PTRandom m_defaultRNG;

    public ItemGenerator()
    {
        // Seeded from Unity's global random state, so unseeded item rolls differ between runs. It
        // is created before the sub-generators, which receive this generator.
        m_defaultRNG = new PTRandom((uint)Random.Range(0, int.MaxValue), false);
        m_ArmorGenerator = new ArmorItemGenerator(this);
        m_WeaponGenerator = new WeaponItemGenerator(this);
        m_ItemDatabase = new ItemDatabase(this);
    }

    public PTRandom GetRNG()
    {
        return m_defaultRNG;
    }

    public InventoryItem GenerateItem( ItemSlot eSlot, ItemQuality eQuality, int iLevel, ItemSubType subType, PTRandom seededRNG = null, char statBias = '\0', bool allowNamedItems = true )
    {
        if (seededRNG == null)
        {
            seededRNG = m_defaultRNG;
        }

        ItemDatabaseItem candidateNamedItem = null;

        if (allowNamedItems)
        {
            // The chance comes from a per-quality table indexed by the quality's numeric value.
            // The roll is drawn only when named items are allowed, so that flag changes how much
            // of a seeded sequence is used and therefore every later roll.
            float namedItemChance = CoreValues.Get().Loot.NamedItemChance[(int)eQuality];
            float rand = seededRNG.Range(0f, 1f);
            if (rand < namedItemChance)
            {
                candidateNamedItem = GameData.GetInstance().GetItemGenerator().PickNamedItem(eSlot, subType, eQuality, iLevel);
            }
        }

        switch (eSlot)
        {
            case ItemSlot.Helm:
            case ItemSlot.Carapace:
            case ItemSlot.Pauldrons:
            case ItemSlot.Chest:
            case ItemSlot.Legs:
                // If no named item was picked, or the database returned none, a random item is
                // built for the slot instead.
                if (candidateNamedItem != null)
                {
                    return m_ArmorGenerator.GenerateNamedItem(candidateNamedItem, iLevel, eQuality, seededRNG);
                }
                return m_ArmorGenerator.GenerateItem(eSlot, eQuality, iLevel, seededRNG, statBias);
            case ItemSlot.Shield:
            case ItemSlot.Weapon_Gun:
            case ItemSlot.Weapon_Cannon:
            case ItemSlot.Weapon_Carapace:
            case ItemSlot.Weapon_Melee:
                if (candidateNamedItem != null)
                {
                    return m_WeaponGenerator.GenerateNamedItem(candidateNamedItem, iLevel, eQuality, seededRNG);
                }
                return m_WeaponGenerator.GenerateItem(eSlot, eQuality, iLevel, subType, seededRNG, statBias);
        }
        // Slots outside both groups produce no item.
        return null;
    }

    public InventoryItem GenerateNamedItem( string strID, int level, bool bAssertOnFailure = true, PTRandom seededRNG = null )
    {
        ItemDatabaseItem candidateItem = m_ItemDatabase.FindItem(strID);
        if (candidateItem == null)
        {
            return null;
        }
        // Unknown IDs return null. This overload uses the database entry's default quality, while
        // the next one takes the quality from the caller.
        return GenerateNamedItemInternal( candidateItem, level, candidateItem.GetDefaultQuality(), seededRNG );
    }

    public InventoryItem GenerateNamedItem(string strID, int level, ItemQuality qual, bool bAssertOnFailure = true, PTRandom seededRNG = null)
    {
        ItemDatabaseItem candidateItem = m_ItemDatabase.FindItem(strID);
        if (candidateItem == null)
        {
            return null;
        }
        return GenerateNamedItemInternal(candidateItem, level, qual, seededRNG);
    }

    public InventoryItem GenerateNamedItemInternal( ItemDatabaseItem item, int level, ItemQuality qual, PTRandom seededRNG = null)
    {
        switch (item.m_slot)
        {
            case ItemSlot.Helm:
            case ItemSlot.Carapace:
            case ItemSlot.Pauldrons:
            case ItemSlot.Chest:
            case ItemSlot.Legs:
                return m_ArmorGenerator.GenerateNamedItem(item, level, qual, seededRNG);
            case ItemSlot.Shield:
            case ItemSlot.Weapon_Gun:
            case ItemSlot.Weapon_Cannon:
            case ItemSlot.Weapon_Carapace:
            case ItemSlot.Weapon_Melee:
                return m_WeaponGenerator.GenerateNamedItem(item, level, qual, seededRNG);
        }
        return null;
    }

    public void UpgradeItem( InventoryItem item, int numLevels = 1 )
    {
        // Slots outside the armour and weapon groups are left unchanged.
        switch (item.GetSlot())
        {
            case ItemSlot.Helm:
            case ItemSlot.Carapace:
            case ItemSlot.Pauldrons:
            case ItemSlot.Chest:
            case ItemSlot.Legs:
                m_ArmorGenerator.UpgradeItem(item, numLevels);
                break;
            case ItemSlot.Shield:
            case ItemSlot.Weapon_Gun:
            case ItemSlot.Weapon_Cannon:
            case ItemSlot.Weapon_Carapace:
            case ItemSlot.Weapon_Melee:
                m_WeaponGenerator.UpgradeItem(item, numLevels);
                break;
        }
    }

    public bool DoesNamedItemExist( string id )
    {
        return null != m_ItemDatabase.FindItem(id);
    }

    public ItemDatabaseItem GetNamedItemTemplate( string id )
    {
        return m_ItemDatabase.FindItem(id);
    }

    public ItemDatabase GetItemDatabase()
    {
        return m_ItemDatabase;
    }

    public string GetNamedItemNameID( string id )
    {
        ItemDatabaseItem itm = m_ItemDatabase.FindItem(id);
        if (itm != null)
            return itm.m_name;
        return string.Empty;
    }

    public string GetNamedItemNameLocalised( string id )
    {
        return GameText.Get(GetNamedItemNameID(id));
    }

    public bool DoesWeaponTemplateExist( string id )
    {
        return null != m_WeaponGenerator.GetTemplate( id );
    }

    public InventoryItem GenerateItemFromCrate( InventoryItem crate, PTRandom seededRNG = null )
    {
        InventoryItem generated = null;
        // A crate that already holds a generated item becomes that item: its flags are cleared and
        // the same object is returned. A slot of None means the crate names a specific database
        // item. Otherwise a random item is rolled from the crate's slot, quality, level and
        // subtype.
        if( crate.IsAlreadyGenerated() )
        {
            generated = crate;
            generated.SetAlreadyGenerated(false);
            generated.UnsetAsCrate();
        }
        else if (crate.GetSlot() == ItemSlot.None)
        {
            if (crate.GetItemId() != string.Empty)
            {
                generated = GenerateNamedItem(crate.GetItemId(), crate.GetLevel(), crate.GetQuality(), false, seededRNG);
            }
        }
        else
        {
            generated = GenerateItem(crate.GetSlot(), crate.GetQuality(), crate.GetLevel(), crate.GetSubType(), seededRNG);
        }

        // Every item that leaves a crate is flagged as new.
        generated.SetNew(true);

        return generated;
    }

    public ItemSubType[] GetWeaponSubtypes( ItemSlot eSlot )
    {
        return m_WeaponGenerator.GetSubtypes( eSlot );
    }

    public WeaponItemGeneratorTemplate GetWeaponTemplate( string id )
    {
        return m_WeaponGenerator.GetTemplate( id );
    }

    public ItemDatabaseItem PickNamedItem( ItemSlot slot, ItemSubType subtype, ItemQuality qual, int level )
    {
        return m_ItemDatabase.PickItem( slot, subtype, qual, level );
    }

    public static bool QualityInString( ItemQuality q, string strQualities )
    {
        // Matches the quality's digit, 0 to 4, anywhere in the string, so "234" accepts Superior,
        // Masterwork and Artifact. Any other quality returns false.
        if( q == ItemQuality.Common )
        {
            return strQualities.Contains("0");
        }
        else if( q == ItemQuality.Reinforced )
        {
	        return strQualities.Contains("1");
        }
        else if( q == ItemQuality.Superior )
        {
            return strQualities.Contains("2");
        }
        else if( q == ItemQuality.Masterwork )
        {
		    return strQualities.Contains("3");
        }
        else if( q == ItemQuality.Artifact )
        {
            return strQualities.Contains("4");
        }

	    return false;
    }

    public void AssignRandomColors( InventoryItem itm, PTRandom seededRNG )
    {
        WargearDatabase db = WargearDatabase.GetInstance();
        // Only the primary colour is randomised. It uses the seeded generator, so seeded items
        // reproduce it, and the secondary colour is set to the literal "none".
        itm.SetMainColor( db.GetRandomDropColor(WargearColorUsage.Primary, seededRNG).m_id );
        itm.SetSecondaryColor( "none" );
    }

    public float ScaleItemBudgetForQuality( float fItemBudget, ItemQuality eQuality )
    {
        // Multipliers run from 0.7 for Common to 1.3 for Artifact. A budget of 100 at Masterwork
        // becomes 115, and an unlisted quality keeps the budget unchanged.
        if( eQuality == ItemQuality.Common )
        {
            return fItemBudget * 0.7f;
        }
        else if( eQuality == ItemQuality.Reinforced )
        {
            return fItemBudget * 0.85f;
        }
        else if( eQuality == ItemQuality.Superior )
        {
            return fItemBudget * 1.0f;
        }
        else if( eQuality == ItemQuality.Masterwork )
        {
            return fItemBudget * 1.15f;
        }
        else if( eQuality == ItemQuality.Artifact )
        {
            return fItemBudget * 1.3f;
        }

        return fItemBudget;
    }

    public void ApplyStats( InventoryItem item, string strStatTemplate, int iItemLevel, float fItemBudget, int iMaxStats, bool bCanAddItemEffect, PTRandom seededRNG )
    {
        List<ItemGeneratorStat> stats = new List<ItemGeneratorStat>();

        // Each character adds a weight between 0.8 and 1.2, and repeated characters add up:
        // template "sst" gives strength about twice the weight of toughness. Once iMaxStats
        // distinct IDs exist, new IDs are dropped, so "stcd" with a limit of 2 keeps only strength
        // and toughness.
        for (int i = 0; i < strStatTemplate.Length; ++i)
        {
            char cStatID = strStatTemplate[i];
            float fWeight = seededRNG.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            ApplyStats_AddStatWeight(stats, iMaxStats, cStatID, fWeight);
        }

        if (bCanAddItemEffect)
        {
            ItemQuality eQuality = item.GetQuality();

            float fChanceOfItemEffect = 0.0f;
            if (ItemQuality.Superior == eQuality)
            {
                fChanceOfItemEffect = k_fChanceOfItemEffect_Superior;
            }

            if (ItemQuality.Masterwork == eQuality)
            {
                fChanceOfItemEffect = k_fChanceOfItemEffect_Masterwork;
            }

            if (ItemQuality.Artifact == eQuality)
            {
                fChanceOfItemEffect = k_fChanceOfItemEffect_Artifact;
            }

            // Quality sets the chance: 5% for Superior, 25% for Masterwork, 80% for Artifact and
            // none otherwise. The limit is raised by one so the effect can join even when the base
            // stats already fill iMaxStats. 'X' later resolves to a rarity-weighted random effect.
            if (seededRNG.Range(0f, 1f) < fChanceOfItemEffect)
            {
                char cStatID = 'X';
                float fWeight = seededRNG.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
                ApplyStats_AddStatWeight(stats, iMaxStats + 1, cStatID, fWeight);
            }
        }

        SumWeightsAndDistributeStats(item, stats, iItemLevel, fItemBudget);
    }

    public void UpgradeStats( InventoryItem item, float fItemBudget, int numLevels )
    {
        ItemStats itemStats = item.GetStats();
        // The level rises by numLevels but never goes past the item level cap.
        itemStats.m_iLevel = Mathf.Min(itemStats.m_iLevel + numLevels, GameDataLevelling.GetItemLevelCap());
        List<ItemGeneratorStat> stats = new List<ItemGeneratorStat>();

        // Whole-number values are kept so the code can tell, after distribution, whether the
        // displayed strength or toughness changed. A rise from 10.3 to 10.9 still counts as
        // unchanged.
        int cached_strength = (int)itemStats.m_fStrength;
        int cached_toughness = (int)itemStats.m_fToughness;

        // Only stats the item already has get new budget, with limits too large to drop any.
        // Weights come from Unity's global random state rather than a seeded generator, so
        // upgrades cannot be reproduced from a seed.
        if (itemStats.m_fStrength > 0.0f)
        {
            float fWeight = Random.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            ApplyStats_AddStatWeight(stats, 100, 's', fWeight);
        }

        if (itemStats.m_fToughness > 0.0f)
        {
            float fWeight = Random.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            ApplyStats_AddStatWeight(stats, 100, 't', fWeight);
        }

        if (itemStats.m_fCritChance > 0.0f)
        {
            float fWeight = Random.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            ApplyStats_AddStatWeight(stats, 100, 'c', fWeight);
        }

        if (itemStats.m_fCritDamage > 0.0f)
        {
            float fWeight = Random.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            ApplyStats_AddStatWeight(stats, 100, 'd', fWeight);
        }

        if (item.GetStats().m_eEffectType != EItemEffectType.None)
        {
            float fWeight = Random.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            // Here 'X' adds to the existing effect's value, because SetStatByID only picks a new
            // effect type when the item has none.
            ApplyStats_AddStatWeight(stats, 101, 'X', fWeight);
        }

        // Shares are added to the current values, so the new budget stacks on top of the item's
        // existing stats.
        SumWeightsAndDistributeStats(item, stats, itemStats.m_iLevel, fItemBudget);

        //== After stat dist, Check if strength, toughness or crit stats were not increased, and if so, manually boost one for the sake of 'incrementing' diaplayed information =====================
        if ((itemStats.m_fCritChance == 0.0f) &&
            (itemStats.m_fCritDamage == 0.0f) &&
            ((int)(itemStats.m_fStrength) == cached_strength) &&
            ((int)(itemStats.m_fToughness) == cached_toughness))
        {
            // Even odds decide which crit stat receives the flat value of 10.
            float fChance = Random.Range(0f, 1f);
            if (fChance < 0.5f)
                itemStats.m_fCritDamage = 10.0f;
            else
                itemStats.m_fCritChance = 10.0f;
        }
    }

    private void ApplyStats_AddStatWeight( List<ItemGeneratorStat> stats, int iMaxStats, char cStatID, float fWeight )
    {
        // Merges by ID. An existing entry gains the weight even when the list is at the limit, and
        // a new ID is added only while the list holds fewer than iMaxStats entries.
        for( int i = 0; i < stats.Count; ++i )
        {
            if( stats[i].cStatID == cStatID )
            {
                stats[i].fWeight += fWeight;
                return;
            }
        }

        if( stats.Count < iMaxStats )
        {
            stats.Add( new ItemGeneratorStat(cStatID, fWeight) );
        }
    }

    private void SumWeightsAndDistributeStats( InventoryItem item, List<ItemGeneratorStat> stats, int iItemLevel, float fItemBudget )
    {
        // With an empty list nothing is set, and the zero sum is never used as a divisor.
        float fWeightSum = 0.0f;
        for (int i = 0; i < stats.Count; ++i)
        {
            fWeightSum += stats[i].fWeight;
        }

        for (int i = 0; i < stats.Count; ++i )
        {
            float fNormalizedWeight = (stats[i].fWeight / fWeightSum);
            // Each stat gets the budget in proportion to its weight: weights of 1.0 and 1.0 with a
            // budget of 100 give 50 each, while 1.2 and 0.8 give 60 and 40.
            float fUnscaledStatValue = fItemBudget * fNormalizedWeight;

            SetStatByID(item, stats[i].cStatID, fUnscaledStatValue, iItemLevel );
        } 
    }

    private void SetStatByID( InventoryItem item, char cStatID, float value, int iItemLevel)
    {
        ItemStats itemStats = item.GetStats();
        if (itemStats != null)
        {
            // Lowercase s, t, c and d are the base stats. Crit values go through the level
            // conversion, while strength and toughness are added raw. Every other character is
            // treated as an effect ID.
            switch (cStatID)
            {
                case 's':
                    itemStats.m_fStrength += value;
                    break;
                case 't':
                    itemStats.m_fToughness += value;
                    break;
                case 'c':
                    itemStats.m_fCritChance += StatValueToCritChance(value, iItemLevel);
                    break;
                case 'd':
                    itemStats.m_fCritDamage += StatValueToCritDamage(value, iItemLevel);
                    break;
                default:
                    // An item carries at most one effect. The first effect ID sets the type and
                    // value, and any later effect share adds to that type's value whatever its
                    // character. Characters that map to no effect are ignored.
                    if (itemStats.m_eEffectType == EItemEffectType.None)
                    {
                        EItemEffectType effectType = EItemEffectType.None;
                        switch (cStatID)
                        {
                            case 'X':
                                effectType = ItemEffects.GetInstance().GetRandomEffect();
                                break;
                            default:
                                effectType = ItemEffects.GetInstance().GetEffectFromStatID(cStatID);
                                break;
                        }

                        if (effectType != EItemEffectType.None)
                        {
                            itemStats.m_eEffectType = effectType;
                            itemStats.m_fEffectValue = ItemEffects.GetInstance().StatValueToEffectChance(value, iItemLevel, effectType);
                        }
                    }
                    else
                    {
                        itemStats.m_fEffectValue += ItemEffects.GetInstance().StatValueToEffectChance(value, iItemLevel, itemStats.m_eEffectType);
                    }
                    break;
            }
        }
    }

    float StatValueToCritChance(float value, int iItemLevel)
    {
        PlayerLevelScaling itemScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        // Uses the same hundredths-of-a-percent scale as effect values: value times the level's
        // crit-chance factor times 10000.
        float chance = value * itemScaling.fCritChanceToPercentage * 10000.0f;
        return chance;
    }

    float StatValueToCritDamage(float value, int iItemLevel)
    {
        PlayerLevelScaling itemScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        // Mirrors StatValueToCritChance, using the level's crit-damage factor instead.
        float chance = value * itemScaling.fCritDamageToPercentage * 10000.0f;
        return chance;
    }
}

/// <summary>
/// Working entry for stat distribution: a stat ID and its accumulated random weight.
/// ApplyStats_AddStatWeight merges entries, and SumWeightsAndDistributeStats normalises the
/// weights.
/// </summary>
public class ItemGeneratorStat
{
    public char cStatID = '-';
    public float fWeight;

    public ItemGeneratorStat(char _cStatID, float _fWeight)
    {
        cStatID = _cStatID;
        fWeight = _fWeight;
    }
}
