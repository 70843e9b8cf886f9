/// <summary>
/// Small maths helpers.
/// </summary>
public static class MathUtil
{
	/// <summary>
	/// Maps a value linearly from one range onto another, without clamping: 5 in 0..10 onto 0..1
	/// gives 0.5, and 15 gives 1.5. An empty source range gives the start of the target range.
	/// </summary>
	public static float ConvertRangeFloat(float fValue, float fFromMin, float fFromMax, float fToMin, float fToMax)
	{
		float fFromRange = fFromMax - fFromMin;
		if (fFromRange == 0.0f)
		{
			return fToMin;
		}

		return fToMin + (fValue - fFromMin) / fFromRange * (fToMax - fToMin);
	}
}
