/// <summary>
/// An achievement's rank by its value, lowest first.
/// </summary>
public enum AchievementRank
{
	Bronze,
	Silver,
	Gold
}
