/// <summary>
/// How a spawner path is smoothed when it is baked into points.
/// </summary>
public enum SpawnerPathSmoothing
{
}
