/// <summary>
/// The kinds of patrol spawner, numbered from zero; Count is how many there are.
/// </summary>
public enum PatrolSpawnerTypes
{
	Human_Assault,
	Human_Rockets,
	Human_Grenades,
	Human_Captain,
	Vehicle_Air,
	Vehicle_APC,
	Vehicle_DropPod,
	Vehicle_Fast,
	Vehicle_Hover,
	Vehicle_Tanks,
	Melee,
	Melee_Air,
	Melee_APC,
	Melee_LongRange,
	Count
}
