/// <summary>
/// Which look an opened crate takes: the item colours by quality first, then the non-item rewards.
/// </summary>
public enum CrateModelType
{
	White,
	Green,
	Blue,
	Purple,
	Orange,
	Consumable,
	Gold,
	Ore,
	VIPToken
}
