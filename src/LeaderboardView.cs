/// <summary>
/// Which part of a leaderboard is shown; Default keeps the current one.
/// </summary>
public enum LeaderboardView
{
	Default,
	MyScore,
	Friends,
	Global
}
