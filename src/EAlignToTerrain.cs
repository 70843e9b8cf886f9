/// <summary>
/// How a waypoint mover aligns itself to the ground.
/// </summary>
public enum EAlignToTerrain
{
	None,
	FourPointTank,
	FourPointWheeled
}
