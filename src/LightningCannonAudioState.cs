/// <summary>
/// Audio state of the player's lightning cannon.
/// </summary>
public enum LightningCannonAudioState
{
	Idle,
	AimStart,
	AimLoop,
	Fire,
	DryFire
}
