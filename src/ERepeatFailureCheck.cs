/// <summary>
/// Which repeated-failure limit a player has passed, if any.
/// </summary>
public enum ERepeatFailureCheck
{
	None,
	SameMission,
	TimeWindow
}
