/// <summary>
/// Kinds of ring drawn under a unit; a value indexes UnitHighlightManager's defs, None draws nothing.
/// </summary>
public enum EUnitHighlightType
{
	BuffFriendly,
	BuffEnemy,
	None
}
