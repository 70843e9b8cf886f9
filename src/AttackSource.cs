/// <summary>
/// Who made an attack; NONE, the value of an attack nobody set, does the player no harm.
/// KeyEventObject reads it as a number.
/// </summary>
public enum AttackSource
{
	NONE,
	Player,
	Enemy,
	Environment
}
