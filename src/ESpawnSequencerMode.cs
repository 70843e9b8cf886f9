/// <summary>
/// How a spawn sequencer runs its events: once in order, or shuffled and looping until its key event.
/// </summary>
public enum ESpawnSequencerMode
{
	Standard,
	ShuffleUntilKeyEvent
}
