/// <summary>
/// The special knight met at the end of a patrol, if any.
/// </summary>
public enum EPatrolSpecialKnightType
{
	None,
	RenegadeKnight,
	CustomPlayer
}
