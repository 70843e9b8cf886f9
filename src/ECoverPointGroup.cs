/// <summary>
/// Cover point group; values from North on are named groups, None is ungrouped.
/// </summary>
public enum ECoverPointGroup
{
	None,
	North
}
