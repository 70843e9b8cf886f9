/// <summary>
/// When an item effect applies; AlwaysOn is the default, the others fire on a gameplay event.
/// </summary>
public enum EItemEffectTrigger
{
	AlwaysOn,
	OnHit,
	OnKill,
	OnBlock
}
