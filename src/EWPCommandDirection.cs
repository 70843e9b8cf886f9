/// <summary>
/// Direction carried by a player key event command.
/// </summary>
public enum EWPCommandDirection
{
}
