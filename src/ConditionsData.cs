/// <summary>
/// Holds a screen, a match mode defaulting to "All", a trigger point and triggers.
/// </summary>
public class ConditionsData
{
	public string Screen = string.Empty;

	public string AnyOrAll = "All";

	public bool AsAbove;

	public bool AsBelow;

	public PTUIInterventionTriggerPoint When;

	public InterventionTrigger[] Triggers;
}
