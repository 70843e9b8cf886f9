using UnityEngine;

/// <summary>
/// A tween whose value follows a curve over its progress.
/// </summary>
public abstract class PTTweenerWithCurve : PTTweenerExtended
{
	public AnimationCurve curve;

	public override float GetTweenValue()
	{
		return curve.Evaluate( m_fValue );
	}
}
