/// <summary>
/// Which of the knight's colours a palette entry is for.
/// </summary>
public enum WargearColorUsage
{
	Primary,
	Secondary,
	Trim
}
