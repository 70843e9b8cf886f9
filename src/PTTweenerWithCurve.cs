using UnityEngine;

/// <summary>
/// A tween whose value follows a curve over its progress (linear when it has none).
/// </summary>
public abstract class PTTweenerWithCurve : PTTweenerExtended
{
	public AnimationCurve curve;

	public override float GetTweenValue()
	{
		if ( curve == null )
		{
			return m_fValue;
		}
		return curve.Evaluate( m_fValue );
	}
}
