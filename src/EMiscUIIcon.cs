public enum EMiscUIIcon
{
	/// <summary>
	/// VIPToken is 0, so it is also the default value.
	/// </summary>
	VIPToken,
}
