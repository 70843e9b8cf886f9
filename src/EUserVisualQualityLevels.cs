/// <summary>
/// Visual quality levels the player may choose, lightest first.
/// </summary>
public enum EUserVisualQualityLevels
{
	Low,
	Medium,
	High,
	SuperHigh
}
