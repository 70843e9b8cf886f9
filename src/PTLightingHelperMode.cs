/// <summary>
/// Which lighting set-up a scene shows: in game, or for baking probes or lightmaps.
/// </summary>
public enum PTLightingHelperMode
{
	Game,
	BakeProbes,
	BakeLightmaps
}
