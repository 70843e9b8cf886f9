/// <summary>
/// Kind of target the carapace weapon locks on to, in lock priority terms.
/// </summary>
public enum AttackableLockType
{
	Default,
	GroundTroop,
	GroundFastMover,
	LargeUnit,
	Flying,
	Projectile,
	Captain
}
