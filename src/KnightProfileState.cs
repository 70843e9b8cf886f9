/// <summary>
/// Where the download of another player's knight profile stands.
/// </summary>
public enum KnightProfileState
{
	Idle,
	Waiting,
	Success,
	Failure
}
