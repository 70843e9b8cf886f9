/// <summary>
/// How a store purchase ended.
/// </summary>
public enum EPurchaseResult
{
	Succeeded,
	Failed,
	Cancelled
}
