/// <summary>
/// Melee animation tracks. The first four index MeleePlayer's animation arrays and name the clips; Undetermined marks an unset track.
/// </summary>
public enum EMeleeTrack
{
	Hit_Kill,
	Hit_Continue,
	Miss_Die,
	Miss_Continue,
	Undetermined
}
