using System;

/// <summary>
/// What the anti-cheat clock asks of the back end: the server-synced time, once there is one.
/// </summary>
public interface PTIBackEnd
{
	bool IsSyncedTimeValid();
	DateTime GetCurrentSyncedUTCTime();
}
