/// <summary>
/// Output resolutions the player may choose, lightest first; Half is the older choice next to Full.
/// </summary>
public enum EUserResolutionLevels
{
	Lowest,
	Reduced,
	Full,
	Half
}
