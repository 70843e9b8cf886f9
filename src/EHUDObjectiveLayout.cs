/// <summary>
/// Which HUD objective template an objective uses.
/// </summary>
public enum EHUDObjectiveLayout
{
	HealthBar,
	KillCount,
	PercentageBar,
	Timer
}
