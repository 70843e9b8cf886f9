/// <summary>
/// Waypoint commands run by a unit's waypoint command sequencer.
/// </summary>
public enum EWPCommand
{
	SetDirection,
	SetMovementSpeed,
	Pause,
	Jump,
	Despawn,
	PrimaryWeapon,
	SecondaryWeapon,
	TertiaryWeapon,
	QuaternaryWeapon,
	SpawnUnits,
	Melee,
	ToggleDestructibleBodyPart,
	Captain_SetUnitID,
	WaypCommSequence,
	WaypCommSeqGOTO
}
