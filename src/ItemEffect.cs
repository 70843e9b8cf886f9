/*
 * Holds one item effect's fixed definition together with its live state. RecalcStats adds up the
 * effect's strength from equipped items and any customisation bonus. OnTriggerEvent starts a timed
 * activation for triggered effects, and Process counts the duration and cooldown timers down each
 * step. Always-on effects take their total at recalc and never time out. Triggered effects report
 * a non-zero active percentage only while their duration timer runs.
 */
using System.Collections.Generic;
using UnityEngine;

  
public class ItemEffect
{
    EItemEffectType m_effectType;
    char m_statID;
    EItemEffectTrigger m_trigger;
    float m_chance;
    float m_duration;
    float m_cooldown;
    float m_statScale;
    float m_statRarity;
    string m_descTextID;
    /// <summary>
    /// Stored as a fraction, not a percent. An item effect value of 1500 adds 1500 / 10000 = 0.15,
    /// and a customisation bonus of 15 adds 15 * 0.01 = 0.15.
    /// </summary>
    float m_totalStatPercentage;
    float m_activeStatPercentage;

    float m_timer;
    float m_cooldownTimer;

    public ItemEffect(EItemEffectType effectType, char statID, EItemEffectTrigger trigger, float chance, float duration, float cooldown, float statScale, float statRarity, string descTextID)
    {
        m_effectType = effectType;
        m_trigger = trigger;
        m_chance = chance;
        m_duration = duration;
        m_cooldown = cooldown;
        m_statRarity = statRarity;
        m_statScale = statScale;
        m_statID = statID;
        m_descTextID = descTextID;
    }

    public void RecalcStats(List<InventoryItem> equippedItems, EItemEffectType customisationBonusType, float customisationBonusPercent)
    {
        m_totalStatPercentage = 0f;
        m_activeStatPercentage = 0f;

        // Timers are cleared as well, so any running activation or cooldown ends on recalc. A
        // triggered effect's active value then stays zero until its next successful trigger.
        m_timer = 0f;
        m_cooldownTimer = 0f;

        if (m_effectType == customisationBonusType)
        {
            m_totalStatPercentage += ((float)customisationBonusPercent) * 0.01f;
        }

        foreach (InventoryItem item in equippedItems)
        {
            ItemStats stats = item.GetStats();
            if (stats != null && stats.m_eEffectType == m_effectType)
            {
                m_totalStatPercentage += ((float)stats.m_fEffectValue) / 10000.0f;
            }

            // This is set on every pass, so after the loop an always-on effect's active value
            // equals the full total.
            if (m_trigger == EItemEffectTrigger.AlwaysOn)
            {
                m_activeStatPercentage = m_totalStatPercentage;
            }
        }
    }


    public void Process(float timeStep)
    {
        if (m_trigger != EItemEffectTrigger.AlwaysOn)
        {
            if (m_timer > 0f)
            {
                m_timer =Mathf.Max(0f, m_timer - timeStep);
                if (m_timer <= 0f)
                {
                    m_activeStatPercentage = 0f;
                }
            }

            if (m_cooldownTimer > 0f)
            {
                m_cooldownTimer = Mathf.Max(0f, m_cooldownTimer - timeStep);
            }
        }
    }

    public bool OnTriggerEvent()
    {
        // Fires only when no activation is running and the cooldown has elapsed, and then only if
        // the chance roll succeeds. For the health-on-kill entry (chance 0.1, duration 2, cooldown
        // 10), a success keeps the bonus active for 2 seconds and blocks new triggers for 10, with
        // both timers starting now.
        if (m_cooldownTimer <= 0f && m_timer <= 0f && Random.Range(0f, 1f) < m_chance)
        {
            m_timer = m_duration;
            m_cooldownTimer = m_cooldown;
            m_activeStatPercentage = m_totalStatPercentage;
            return true;
        }
        return false;
    }

    public float GetNormalizedTimer()
    {
        return m_timer / m_duration;
    }

    public float GetStatRarity()
    {
        return m_statRarity;
    }

    public float GetStatScale()
    {
        return m_statScale;
    }

    public char GetStatID()
    {
        return m_statID;
    }

    public EItemEffectType GetEffectType() { return m_effectType; }

    public EItemEffectTrigger GetTrigger() { return m_trigger; }

    public string GetDescTextID() { return m_descTextID; }

    public float GetActivePercentage()
    {
        return m_activeStatPercentage;
    }

    public float GetDuration()
    {
        return m_duration;
    }
};
