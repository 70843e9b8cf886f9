/// <summary>
/// The knight a periodic challenge hands the player: the quality and level its generated
/// armour and weapons take, or (UsePlayerKnight) the player's own knight instead.
/// </summary>
public class PeriodicChallengeKnight
{
	public ItemQuality Quality = ItemQuality.Common;
	public int Level = 1;
	public bool UsePlayerKnight = true;
}
