/*
 * Keeps one shared table of item effects and forwards per-frame processing, stat recalculation and
 * trigger events to each entry. It also serves item generation by picking a rarity-weighted random
 * effect and by mapping stat-ID characters to effect types. It converts between raw stat values
 * and effect chances, which are stored in hundredths of a percent. Callers reach the table through
 * the lazily created instance returned by GetInstance.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemEffects
{
    static ItemEffects s_Instance = null;
    /// <summary>
    /// Order matters: GetEffect indexes this array by the effect type's numeric value, so each
    /// entry must sit at the position of its own type. Arguments are type, stat ID, trigger,
    /// chance, duration, cooldown, stat scale, rarity weight and description text ID.
    /// </summary>
    public ItemEffect[] m_effects = new ItemEffect[] { 
                    new ItemEffect( EItemEffectType.IncreaseItemDropRate, 'L', EItemEffectTrigger.AlwaysOn, 0.0f, 0.0f, 0.0f, 1.25f, 0.8f, "STR_ITEMEFFECT_INCREASELOOTDROPRATE" ),
                    new ItemEffect( EItemEffectType.IncreaseResourceDropRate, 'R', EItemEffectTrigger.AlwaysOn, 0.0f, 0.0f, 0.0f, 1.25f, 1.0f, "STR_ITEMEFFECT_INCREASERESOURCEDROPRATE" ),
                    new ItemEffect( EItemEffectType.IncreaseShieldRechargeRate, 'S', EItemEffectTrigger.AlwaysOn, 0.0f, 0.0f, 0.0f, 1.25f, 1.2f, "STR_ITEMEFFECT_INCREASESHIELDRECHARGERATE" ),
                    new ItemEffect( EItemEffectType.BonusDamageVsOrks, 'O', EItemEffectTrigger.AlwaysOn, 0.0f, 0.0f, 0.0f, 1.25f, 0.9f, "STR_ITEMEFFECT_BONUSDAMAGEVSORKS" ),
                    new ItemEffect( EItemEffectType.BonusDamageVsChaos, 'C', EItemEffectTrigger.AlwaysOn, 0.0f, 0.0f, 0.0f, 1.25f, 0.9f, "STR_ITEMEFFECT_BONUSDAMAGEVSCHAOS" ),
                    new ItemEffect( EItemEffectType.HealthGainOnKill, 'H', EItemEffectTrigger.OnKill, 0.1f, 2.0f, 10.0f, 1.0f, 0.7f, "STR_ITEMEFFECT_HEALTHGAINONKILL" ),
                    new ItemEffect( EItemEffectType.DamageReduction, 'A', EItemEffectTrigger.OnBlock, 0.5f, 5.0f, 10.0f, 1.0f, 1.2f, "STR_ITEMEFFECT_DAMAGEREDUCTION" ),
                    new ItemEffect( EItemEffectType.DamageIncrease, 'D', EItemEffectTrigger.OnKill, 0.2f, 3.0f, 9.0f, 1.0f, 1.0f, "STR_ITEMEFFECT_DAMAGEINCREASE" )
                };

    public ItemEffects()
    {
    }

    public void Process(float timeStep)
    {
        for (int i = 0; i < m_effects.Length; ++i)
        {
            m_effects[i].Process(timeStep);
        }
    }

    public void RecalcStats(List<InventoryItem> equippedItems)
    {
        EItemEffectType bonusType;
        float bonusValue;
        string srcName;
        // The bonus is read once and passed to every entry, but only the entry whose type equals
        // bonusType adds it.
        GameData.GetInstance().GetWargearData().GetCustomisationBonus(out bonusType, out bonusValue, out srcName);

        for (int i = 0; i < m_effects.Length; ++i)
        {
            m_effects[i].RecalcStats(equippedItems, bonusType, bonusValue);
        }
    }

    public void OnTriggerEvent(EItemEffectTrigger trigger)
    {
        for (int i = 0; i < m_effects.Length; ++i)
        {
            if (m_effects[i].GetTrigger() == trigger)
            {
                // Each matching effect rolls its own chance independently, and whether it fired is
                // not reported back.
                m_effects[i].OnTriggerEvent();
            }
        }
    }

    public float GetItemEffectPercentage(EItemEffectType effectType)
    {
        ItemEffect effect = GetEffect(effectType);
        if (effect != null)
        {
            return effect.GetActivePercentage();
        }
        return 0.0f;
    }

    public static ItemEffects GetInstance()
    {
        // Created on first use and reused afterwards, so effect timers and totals are shared by
        // all callers.
        if( s_Instance == null )
        {
            s_Instance = new ItemEffects();
        }
        return s_Instance;
    }

    public ItemEffect GetEffect(EItemEffectType effectType)
    {
        // None has no table entry, so callers get null and treat it as no effect.
        if (effectType == EItemEffectType.None)
            return null;

        return m_effects[(int)effectType];
    }

    public string GetFormattedEffectString(EItemEffectType effectType, float effectValue)
    {
        ItemEffect effect = GetEffect(effectType);
        if (effect != null)
        {
            // The value is in hundredths of a percent, and the int cast truncates: 1575 becomes
            // 15.75 and is shown as 15. Effects with a duration also pass that duration as a
            // second format argument.
            float effectPercentage = effectValue * 0.01f;  /// effectValue includes 2dp
            if (effect.GetDuration() <= 0f)
                return string.Format(GameText.Get(effect.GetDescTextID()), (int)effectPercentage);
            else
                return string.Format(GameText.Get(effect.GetDescTextID()), (int)effectPercentage, effect.GetDuration());
        }
        return string.Empty;
    }

    public EItemEffectType GetRandomEffect()
    {
        float totalRarity = 0f;
        int count;
        for (count = 0; count < m_effects.Length; ++count)
        {
            totalRarity += m_effects[count].GetStatRarity();
        }

        // This is a weighted pick over the current weights, which sum to 7.7. A draw of 2.5 falls
        // past 0.8 and 1.8 into the third entry's range of 1.8 to 3.0, giving
        // IncreaseShieldRechargeRate. Neighbouring ranges share endpoints, so a draw exactly on a
        // boundary goes to the earlier entry.
        float randRarity = Random.Range(0f, totalRarity);
        totalRarity = 0f;
        for (int i = 0; i < m_effects.Length; ++i)
        {
            float startRange = totalRarity;
            float endRange = totalRarity + m_effects[i].GetStatRarity();
            if (randRarity >= startRange && randRarity <= endRange)
            {
                return m_effects[i].GetEffectType();
            }
            totalRarity = endRange;
        }
        return EItemEffectType.None;
    }

    /// <summary>
    /// Returns the first effect whose stat ID matches exactly, including case, or None for any
    /// other character.
    /// </summary>
    public EItemEffectType GetEffectFromStatID(char cID)
    {
        for (int i = 0; i < m_effects.Length; ++i)
        {
            if (m_effects[i].GetStatID() == cID)
            {
                return m_effects[i].GetEffectType();
            }
        }
        return EItemEffectType.None;
    }

    public float StatValueToEffectChance(float statValue, int level, EItemEffectType effectType)
    {
        PlayerLevelScaling itemScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(level);
        // Example: with a level factor of 0.001, a stat value of 10 gives 10 * 0.001 * 10000 =
        // 100. A stat scale of 1.25 then raises it to 125, which is 1.25%.
        float effectChance = statValue * itemScaling.fItemEffectToPercentage * 10000.0f;   /// * 10000 to 2dp


        ItemEffect effect = GetEffect(effectType);
        if (effect != null)
        {
            effectChance *= effect.GetStatScale();
        }
        return effectChance;
    }

    public float EffectChanceToStatValue(float effectChance, int level, EItemEffectType effectType)
    {
        PlayerLevelScaling itemScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(level);
        // This is the inverse of StatValueToEffectChance: it divides by the same level factor and
        // then by the stat scale, so 125 from that example returns 10.
        float statValue = ((effectChance) / (itemScaling.fItemEffectToPercentage * 10000.0f));
        ItemEffect effect = GetEffect(effectType);
        if (effect != null)
        {
            statValue /= effect.GetStatScale();
        }
        return statValue;
    }
}
