/// <summary>
/// Pairs a trigger type with a free-form data string.
/// </summary>
public class InterventionTrigger
{
	public string Data;

	public InterventionTriggerType TriggerType;
}
