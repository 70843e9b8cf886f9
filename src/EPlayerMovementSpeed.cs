/// <summary>
/// Player movement speeds. Slow to Sprint run from slowest to fastest, so a value above Walk moves quickly; Pause and Unpause come after them.
/// </summary>
public enum EPlayerMovementSpeed
{
	Slow,
	Walk,
	Run,
	Sprint,
	Pause,
	Unpause
}
