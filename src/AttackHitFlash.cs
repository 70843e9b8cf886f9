/// <summary>
/// Style of hit effect an attack shows.
/// </summary>
public enum AttackHitFlash
{
	Standard,
	Small,
	None
}
