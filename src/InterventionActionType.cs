/// <summary>
/// What an intervention does when it triggers; the values run from zero, as the action table is indexed by them.
/// </summary>
public enum InterventionActionType
{
	NoAction,
	InterventionPopup,
	Dialog,
	DialogByDefinition,
	JumpToScreen,
	JumpBackToScreen,
	PlayMusic,
	SetSelectedMission,
	SetSelectedMissionAndForce,
	GoToNextLockedChapterGate,
	TriggerSalvage
}
