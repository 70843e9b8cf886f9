/// <summary>
/// The online services signed in, one bit each, as kept in BackEnd's flags.
/// </summary>
public enum NetworkAvailableFlag
{
	GameSparks = 1,
	Facebook = 2,
	Google = 4,
	GameCenter = 8
}
