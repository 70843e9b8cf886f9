/// <summary>
/// How a consumable is used: a revive is spent on death, a passive boost lasts a mission.
/// </summary>
public enum EConsumableType
{
	Revive,
	MissionPassive
}
