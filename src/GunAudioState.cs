/// <summary>
/// Audio state of the player's gun.
/// </summary>
public enum GunAudioState
{
	Idle,
	Loop,
	Tail,
	Overheat
}
