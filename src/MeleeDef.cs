/*
 * Holds tunable melee settings as an asset: the attack definition, an optional sequence list that
 * replaces an enemy's defaults, damage scales and a threshold, time scaling and per-index damage
 * multiplier tables.
 */
using UnityEngine;

public class MeleeDef : ScriptableObject
{
	public AttackDef				m_AttackDefiniton;
	public bool							m_PauseForFirstAction;
	public MeleeSequence[]	m_SequenceOverride;
	public float						m_WeaponDamageThreshold 	= 250f;
	public float						m_WeaponDamageScaleHardest	= 0.5f;
	public float						m_WeaponDamageScaleEasiest	= 5f;
	public float						m_MaxAnimSkip				= 1f;
	public float						m_OverallTimeScale			= 1f;
	public float						m_ChargeDamageMultiplier	= 2f;
	public bool							m_PauseInCritZone			= true;
	public float[]						m_PlayerDamageMultipliers = { 1f, 1.5f, 3f, 5f, 10f };
	public float[]						m_EnemyDamageMultipliers = { 1f, 2f, 5f, 20f, 50f, 100f };
}
