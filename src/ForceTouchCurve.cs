/*
 * Maps a raw touch force to a 0..1 effect: zero below DeadzoneForce, one above MaxForce, and
 * between them three straight segments joined at (LowCurveXFraction, 0.1) and (HighCurveXFraction,
 * 0.9).
 */
using UnityEngine;

public struct ForceTouchCurve
{
	public const float LowCurveYFraction = 0.1f;
	public const float HighCurveYFraction = 0.9f;

	public float DeadzoneForce;
	public float LowCurveXFraction;
	public float HighCurveXFraction;
	public float MaxForce;

	public float Evaluate(float force)
	{
		if (force < DeadzoneForce)
		{
			return 0f;
		}
		if (force > MaxForce)
		{
			return 1f;
		}

		// 0..1 where 0==DeadzoneForce and 1==MaxForce
		float normXval = Mathf.InverseLerp(DeadzoneForce, MaxForce, force);

		if (normXval <= LowCurveXFraction)
		{
			return (normXval / LowCurveXFraction) * (LowCurveYFraction);
		}
		else if (normXval <= HighCurveXFraction)
		{
			// With deadzone 0.2, max 4.8, low 0.12 and high 0.66, a force of 2.5 gives x = 0.5 and
			// then 0.1 + 0.8 × 0.704 ≈ 0.66.
			return Mathf.Lerp(LowCurveYFraction, HighCurveYFraction, Mathf.InverseLerp(LowCurveXFraction, HighCurveXFraction, normXval));
		}
		else
		{
			return Mathf.Lerp(HighCurveYFraction, 1f, Mathf.InverseLerp(HighCurveXFraction, 1f, normXval));
		}
	}
}
