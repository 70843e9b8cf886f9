/// <summary>
/// What the game does when it leaves an in-game menu.
/// </summary>
public enum EExitUIType
{
	None,
	Resume,
	Restart,
	ExitToFE,
	Revive
}
