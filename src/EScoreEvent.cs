/// <summary>
/// The events that score points during a mission.
/// </summary>
public enum EScoreEvent
{
	Kill,
	Melee,
	DropCombo,
	SwiftDeath,
	Execution,
	KillStreak,
	KillBeforeSpawnUnits
}
