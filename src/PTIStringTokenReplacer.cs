/// <summary>
/// Replaces the game's tokens in a text before a custom layout shows it.
/// </summary>
public interface PTIStringTokenReplacer
{
	string ReplaceTokens(string str);
}
