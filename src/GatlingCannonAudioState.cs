/// <summary>
/// Audio state of the player's gatling cannon.
/// </summary>
public enum GatlingCannonAudioState
{
	Idle,
	AimStart,
	AimLoop,
	FireLoop,
	FireTail,
	DryFire
}
