/// <summary>
/// Condition checked before a mission dialog is shown.
/// </summary>
public enum EMissionDialogShowCondition
{
	None,
	UnitIDStillAlive,
	ForceTouchAvailable,
	ForceTouchNotAvailable
}
