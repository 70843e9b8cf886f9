/// <summary>
/// An enemy count the procedural map watches: when the active count stays at or below minCount
/// for delegateDelay seconds, OnEnemyUnderMinCount is called.
/// </summary>
public class MonitoredEnemyTypeData
{
	public delegate void OnEnemyUnderMinCountDelegate();

	public int minCount;
	public float delegateDelay;
	public OnEnemyUnderMinCountDelegate OnEnemyUnderMinCount;
}
