/// <summary>
/// Player command type carried by a player key event.
/// </summary>
public enum EPlayerCommand
{
}
