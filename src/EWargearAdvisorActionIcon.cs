/// <summary>
/// Values 0 to 3 follow declaration order; reordering changes the number behind each name.
/// </summary>
public enum EWargearAdvisorActionIcon
{
	CampaignMapMissions,
	CampaignMapPatrols,
	LockedChapter,
	SupplyDrop,
}
