/// <summary>
/// Who made an attack; KeyEventObject reads it as a number.
/// </summary>
public enum AttackSource
{
	Player,
	Enemy,
	Environment,
	None
}
