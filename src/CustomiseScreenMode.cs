/// <summary>
/// Normal is 0, so a field of this type defaults to it.
/// </summary>
public enum CustomiseScreenMode
{
	Normal,
	NoExit,
}
