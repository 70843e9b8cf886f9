/// <summary>
/// Action of a fight sequence timeline entry.
/// </summary>
public enum FSAction
{
}
