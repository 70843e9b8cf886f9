public enum UnlockState
{
	Locked,
	Unlocked,
	ProgressLocked,
	CurrencyLocked,
	Locked_Cannot_Afford,
}
