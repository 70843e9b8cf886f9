/// <summary>
/// Condition of a sequencer GOTO command; None always passes.
/// </summary>
public enum EWPCondition
{
	None,
	HealthOver,
	HealthUnder
}
