/// <summary>
/// Animation system a melee character is driven by.
/// </summary>
public enum ECharacterAnimMode
{
	Mecanim_Shooting,
	Legacy_Melee
}
