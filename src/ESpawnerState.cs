/// <summary>
/// State of a spawner.
/// </summary>
public enum ESpawnerState
{
	Ready,
	Spawning,
	Done
}
