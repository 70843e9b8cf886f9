/// <summary>
/// Usage flags to keep, as PTUIScreenManager.UnloadScreenGroups takes them: a group sharing no bit
/// with the flags is unloaded.
/// </summary>
public static class PTUIScreenUnloadFlags
{
	public const int CloseAll = 0;
}
