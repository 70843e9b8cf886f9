/// <summary>
/// A patrol's result rank, lowest first; screens index their rank tables by it.
/// </summary>
public enum PatrolRank
{
	Rank1,
	Rank2,
	Rank3,
	Rank4,
	Rank5,
	Earned2Stars = Rank2
}
