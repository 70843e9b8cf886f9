/// <summary>
/// When a player speed level action applies its speed.
/// </summary>
public enum EPlayerMovementCondition
{
	Always,
	IsShooting
}
