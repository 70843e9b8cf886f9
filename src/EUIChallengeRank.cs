/// <summary>
/// With no members declared, any value of this type comes from a cast, and its default 0 has no
/// name.
/// </summary>
public enum EUIChallengeRank
{
}
