/// <summary>
/// Melee mode of a melee waypoint command, carried as a whole number in the command's parameter.
/// </summary>
public enum EWPCommandMelee
{
	Disable,
	Enable_CamA,
	Enable_CamB,
	Enable_CamC,
	ForceInitiate
}
