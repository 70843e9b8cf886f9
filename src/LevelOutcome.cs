/// <summary>
/// How a level ended.
/// </summary>
public enum LevelOutcome
{
	Failure,
	Success
}
