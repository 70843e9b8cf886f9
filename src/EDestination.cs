/// <summary>
/// Kind of destination a small humanoid looks for.
/// </summary>
public enum EDestination
{
	NearestCover
}
