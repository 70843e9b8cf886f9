/// <summary>
/// The game events that quests count.
/// </summary>
public enum EQuestEvent
{
	Kill,
	Mission,
	MissionChallenge,
	PatrolMission,
	PeriodicChallenge,
	CraftItem,
	OpenCrate,
	Massacre,
	FacebookInvite,
	Complete
}
