/// <summary>
/// Which of a unit's weapons an attack behaviour drives, matched to the weapon waypoint commands.
/// </summary>
public enum EBHWeaponType
{
	Primary,
	Secondary,
	Tertiary,
	Quaternary
}
