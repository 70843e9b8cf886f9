/// <summary>
/// Which player abilities are on. A value type, so a copy taken before a tutorial keeps the
/// state it had.
/// </summary>
[System.Serializable]
public struct GameFeaturesData
{
	public bool BasicWeapon;
	public bool BasicZoom;
	public bool CannonWeapon;
	public bool CarapaceWeapon;
	public bool Shield;
	public bool CombatDamageText;
}
