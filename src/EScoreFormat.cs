/// <summary>
/// How a score total is written: a plain number, XP or soft currency.
/// </summary>
public enum EScoreFormat
{
	Score,
	XP,
	SoftCurr
}
