/// <summary>
/// Read by name from a challenge def's "specialType"; None when absent or unknown.
/// </summary>
public enum PeriodicChallengeSpecialType
{
	None,
	Renegade,
	CustomPlayerPatrol,
}
