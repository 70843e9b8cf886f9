/// <summary>
/// How long a mission dialog stays up; None keeps it until closed.
/// </summary>
public enum EMissionDialogPositionTimeToLive
{
	None,
	Short,
	Medium,
	Long
}
