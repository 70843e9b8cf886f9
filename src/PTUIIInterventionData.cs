/// <summary>
/// The interventions the intervention system runs, by index or by name.
/// </summary>
public interface PTUIIInterventionData
{
	int GetInterventionCount();
	PTUIIIntervention GetIntervention(int index);
	PTUIIIntervention GetIntervention(string data);
	void Reset();
}
