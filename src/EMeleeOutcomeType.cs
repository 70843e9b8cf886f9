/// <summary>
/// Result of a melee timing press; the early misses run from the earliest band inwards.
/// </summary>
public enum EMeleeOutcomeType
{
	ExtremelyEarly,
	Early,
	SlightlyEarly,
	Hit,
	Critical,
	Late
}
