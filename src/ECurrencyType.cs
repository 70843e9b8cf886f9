public enum ECurrencyType
{
	Soft,
	Hard,
	/// <summary>
	/// Count is 2, the number of members before it; keep it last.
	/// </summary>
	Count,
}
