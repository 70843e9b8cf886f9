/*
 * Subscription adding a serialized unit ID, attack source and delay to the base fields.
 */
using UnityEngine;
using System;

[Serializable]
public class KeyEventSub_KillUnit : KeyEventSub
{
    [SerializeField] private AttackSource   m_KillAttackSource;
    [SerializeField] private string         m_UnitIDToKill = string.Empty;
    [SerializeField] private float          m_delay = 0.0f;
}
