/// <summary>
/// Style of hit effect an attack shows; NONE, the value of an attack nobody set, shows none.
/// </summary>
public enum AttackHitFlash
{
	NONE,
	Standard,
	Small
}
