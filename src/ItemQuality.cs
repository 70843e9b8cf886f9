/// <summary>
/// Item qualities from lowest to highest, numbered from zero (tables are indexed by them); Count
/// marks no quality. Rare, Epic and Legendary are older names of the middle three.
/// </summary>
public enum ItemQuality
{
	Common,
	Reinforced,
	Superior,
	Masterwork,
	Artifact,
	Count,
	Broken,
	Rare = Reinforced,
	Epic = Superior,
	Legendary = Masterwork
}
