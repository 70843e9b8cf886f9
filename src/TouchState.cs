/// <summary>
/// State of the player's touch input.
/// </summary>
public enum TouchState
{
	Idle,
	SingleTapActive,
	SingleTouchHeld,
	DoubleTapActive,
	DualTouchHeld
}
