/// <summary>
/// Substitutes the current knight name for each "$p$" in a string; other text is unchanged.
/// </summary>
public class GameTextTokenReplacer : PTIStringTokenReplacer
{
    public string ReplaceTokens(string str)
    {
        if (str.Contains("$p$"))
        {
            str = str.Replace("$p$", GameData.GetInstance().GetPlayerData().GetKnightName());
        }

        return str;
    }
}
