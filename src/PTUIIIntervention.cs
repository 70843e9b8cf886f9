/// <summary>
/// One intervention as the intervention system runs it: where and when it triggers and completes,
/// its conditions and its action.
/// </summary>
public interface PTUIIIntervention
{
	bool IsCompleted();
	string DebugName();
	string GetUniqueIdentifier();
	bool InterruptsScreenTransition();

	string GetTriggerScreen();
	PTUIInterventionTriggerPoint GetTriggerPoint();
	bool CheckTriggerConditions();
	bool TriggerActionNow(PTUIIInterventionData data);

	string GetCompletionScreen();
	PTUIInterventionTriggerPoint GetCompletionPoint();
	bool CheckCompletionConditions();
	void TriggerCompletion();

	void SetUpCheckAndActionFunctions();
}
