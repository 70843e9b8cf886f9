/// <summary>
/// Where a crate came from; it picks the crate's name and is kept with a reward.
/// </summary>
public enum ItemCrateType
{
	Invalid,
	Armor,
	Weapon,
	Bonus,
	Crafted,
	QuestReward,
	Supply,
	DailyReward
}
