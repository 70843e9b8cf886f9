public enum ELootNagLocation
{
	/// <summary>
	/// PauseScreen is the only member, with value 0.
	/// </summary>
	PauseScreen,
}
