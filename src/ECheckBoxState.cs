/// <summary>
/// What a check box shows in text.
/// </summary>
public enum ECheckBoxState
{
	Empty,
	Tick,
	Cross
}
