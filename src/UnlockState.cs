/// <summary>
/// Names an unlock status; ProgressLocked shares Locked's value 0, so Unlocked is 1.
/// </summary>
public enum UnlockState
{
	Locked,
	ProgressLocked = Locked,
	Unlocked,
	CurrencyLocked,
	Locked_Cannot_Afford,
}
