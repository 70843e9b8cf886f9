/// <summary>
/// What a UI level action does.
/// </summary>
public enum LevelActionUICommand
{
	ClearDialogPopups,
	ShowTutorialScreen
}
