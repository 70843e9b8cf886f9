/// <summary>
/// The kind of a challenge; its name also picks the challenge's reward pool.
/// </summary>
public enum EChallengeType
{
	Story,
	Challenge,
	Patrol,
	Periodic,
	Event
}
