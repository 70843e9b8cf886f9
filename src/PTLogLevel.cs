/// <summary>
/// Log levels, lowest first, in the order of PTLog.s_aLogLevelColours; a module log drops
/// messages below its level.
/// </summary>
public enum PTLogLevel
{
	Verbose,
	VerboseIntermediate,
	Info,
	InfoIntermediate,
	Network,
	NetworkIntermediate,
	Warning,
	WarningIntermediate,
	Assert,
	AssertIntermediate,
	Error,
	ErrorIntermediate
}
