/// <summary>
/// The consumables, numbered from zero in the order GameDataConsumables holds them; MAX counts
/// them. Random, None and Invalid lie past the stored range.
/// </summary>
public enum EConsumable
{
	Revive,
	BoostXP,
	BoostLoot,
	BoostCurrency,
	BoostKnight,
	MAX,
	Random,
	None,
	Invalid
}
