/// <summary>
/// Attackable events passed on to the active objectives.
/// </summary>
public enum EObjectiveAttackableEvent
{
	AttackableSpawned,
	AttackableAttacked,
	AttackableKilled,
	AttackableDespawned
}
