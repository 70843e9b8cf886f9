public enum FEKnightLocation
{
	/// <summary>
	/// Default is 0, so an unset field of this type gives Default.
	/// </summary>
	Default,
	EventKnight,
	OtherKnightProfile,
}
