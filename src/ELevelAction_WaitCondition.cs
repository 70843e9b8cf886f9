/// <summary>
/// What a wait level action waits for: a time, or a key event.
/// </summary>
public enum ELevelAction_WaitCondition
{
	Time,
	KeyEvent
}
