public enum ELootNagFunction
{
	/// <summary>
	/// Restart is 0 and so the default; Quit is 1.
	/// </summary>
	Restart,
	Quit,
}
