/// <summary>
/// Where a mission dialog is shown on the HUD.
/// </summary>
public enum EMissionDialogPosition
{
	Left,
	Right,
	Bottom
}
