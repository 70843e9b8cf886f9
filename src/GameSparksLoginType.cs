/// <summary>
/// Which account the online services log in with.
/// </summary>
public enum GameSparksLoginType
{
	None,
	Facebook,
	Google,
	GameCenter
}
