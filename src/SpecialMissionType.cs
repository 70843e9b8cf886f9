/// <summary>
/// A mission's special kind, if any, named by a challenge's SpecialMission attribute.
/// </summary>
public enum SpecialMissionType
{
	None,
	Prologue,
	Overkill
}
