/// <summary>
/// What the wargear advisor suggests. The first four have no item and are numbered from zero in
/// the order of Crafting_AdvisorAction's icon table.
/// </summary>
public enum WargearAdvisorActionType
{
	GoToChapter,
	GoToPatrols,
	ViewNextLockedChapter,
	GoToSupplyDrop,
	EquipItem,
	CollectItem,
	UpgradeItem,
	CraftNewItem,
	HurryPipeline
}
