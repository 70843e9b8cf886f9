public enum ELoyaltyLevels
{
	/// <summary>
	/// Numbering starts at 1, so the type's default, 0, has no name.
	/// </summary>
	Loyalty_1 = 1,
}
