/// <summary>
/// Lists the three modes a wargear screen runs in; Normal is 0, the default.
/// </summary>
public enum WargearScreenMode
{
	Normal,
	Deploy,
	CachelessWargearAfterDeath,
}
