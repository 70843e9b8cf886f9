/// <summary>
/// Whether the game's online services are active, or why they are blocked.
/// </summary>
public enum GameSparksActivationStatus
{
	Unset,
	Active,
	Blocked_FromServerSettings,
	Blocked_InvalidVersionOrNoServerSettings,
	Blocked_ClientTooOld,
	Blocked_ServerMaintenance,
	Blocked_FromBeingBanned,
	Blocked_FromProgress,
	Blocked_FromCurrencyCheating,
	Blocked_FromJailBreakCheating,
	Blocked_FromReceiptValidationCheating,
	Blocked_FromUsingCachedServerSettings,
	Blocked_ByNewerServerSettingsVersion
}
