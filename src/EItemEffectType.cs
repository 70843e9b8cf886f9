/// <summary>
/// The item effects, in the order of ItemEffects.m_effects, which is indexed by this value; None
/// lies past the table.
/// </summary>
public enum EItemEffectType
{
	IncreaseItemDropRate,
	IncreaseResourceDropRate,
	IncreaseShieldRechargeRate,
	BonusDamageVsOrks,
	BonusDamageVsChaos,
	HealthGainOnKill,
	DamageReduction,
	DamageIncrease,
	None
}
