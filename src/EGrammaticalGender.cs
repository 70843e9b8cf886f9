public enum EGrammaticalGender
{
	/// <summary>
	/// Masculine is 0, so an unset field of this type reads as Masculine.
	/// </summary>
	Masculine,
	Feminine,
}
