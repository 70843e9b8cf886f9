/// <summary>
/// How a worn item is coloured: not at all, with the knight's paint, or with a special livery.
/// </summary>
public enum ItemPaintState
{
	Unpainted,
	Painted,
	SpecialLivery
}
