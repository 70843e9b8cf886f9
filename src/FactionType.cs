/// <summary>
/// Unit factions. Ork and Chaos come first, as a patrol picks its enemy faction from them by number; Count marks no faction.
/// </summary>
public enum FactionType
{
	Ork,
	Chaos,
	DarkAngel,
	DestructibleObject,
	Count
}
