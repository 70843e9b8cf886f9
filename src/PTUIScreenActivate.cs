/// <summary>
/// Passed with each screen change to PTUIScreenManager; UIActions passes only Normal.
/// </summary>
public enum PTUIScreenActivate
{
	Normal,
	SkipFadeIn,
	SkipFadeOut,
	ExitUI,
	ExitUIWithoutFadeOut,
}
