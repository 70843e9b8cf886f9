public enum EWargearLocked
{
	/// <summary>
	/// Normal is 0 and the default; Cutout is 1.
	/// </summary>
	Normal,
	Cutout,
}
