/// <summary>
/// A livery from the database is Premium; the customisation screen adds one Customizable entry.
/// </summary>
public enum WargearLiveryType
{
	Premium,
	Customizable
}
