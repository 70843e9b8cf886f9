/// <summary>
/// Event fired at a time on a melee animation track.
/// </summary>
public enum EMeleeTrackEvent
{
	Undetermined,
	Impact,
	Audio,
	StopLoopingAudio,
	PlayerFX,
	EnemyFX
}
