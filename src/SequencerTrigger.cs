/// <summary>
/// How a level action sequencer begins: by a direct Begin call, or by its key event.
/// </summary>
public enum SequencerTrigger
{
	Manual,
	KeyEvent
}
