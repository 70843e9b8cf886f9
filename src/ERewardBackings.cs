/// <summary>
/// Values run from 0 to 3 in order; inserting a member renumbers those after it.
/// </summary>
public enum ERewardBackings
{
	Ore,
	Gold,
	Blessings,
	Crate_Uncoloured,
}
