/// <summary>
/// The value types of the key-value store, in the order of PTKeyValueStore's type letters; Count marks an unknown letter.
/// </summary>
public enum PTDataType
{
	String,
	Int,
	Float,
	Double,
	Bool,
	Date,
	DateTime,
	StringList,
	Count
}
