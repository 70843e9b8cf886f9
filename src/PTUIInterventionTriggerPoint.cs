/// <summary>
/// When in a screen's life an intervention is checked.
/// </summary>
public enum PTUIInterventionTriggerPoint
{
	ScreenEntry,
	ScreenEntered,
	ScreenActivation,
	PostScreenLoading,
	Refresh,
	ScreenExit,
	Immediate
}
