/// <summary>
/// The back end's timed refreshes, numbered from zero; Count is how many there are.
/// </summary>
public enum RefreshInterval
{
	RetryLogin,
	FriendsList,
	AvatarRequest,
	DailyChallengeState,
	KnightProfile,
	BannedLockedOut,
	Count
}
