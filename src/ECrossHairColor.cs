/// <summary>
/// Original is 0 and so the default; GrayedOut is 1.
/// </summary>
public enum ECrossHairColor
{
	Original,
	GrayedOut,
}
