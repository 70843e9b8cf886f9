/// <summary>
/// Whether an attack hits one target or spreads over an area.
/// </summary>
public enum AttackDamageType
{
	Single,
	AOE
}
