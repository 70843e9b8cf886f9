/// <summary>
/// A screen's state, numbered from zero, Inactive through ExitPending.
/// </summary>
public enum PTUIScreenState
{
	Inactive,
	FadingIn,
	Active,
	FadingOut,
	ExitPending,
}
