/*
 * Rotates a RectTransform about the z axis from m_startRotation to m_endRotation degrees by tween
 * progress.
 */
using UnityEngine;

public class PTTweenRotation : PTTweenRect
{
  public float m_endRotation = 180f;
  public float m_startRotation;

  public Quaternion GetRotationValue()
  {
    // The angle is negated: 0 to 180 at progress 0.5 gives a z angle of -90.
    return Quaternion.Euler( 0f, 0f, -Mathf.Lerp( m_startRotation, m_endRotation, GetTweenValue() ) );
  }

  protected override void Awake()
  {
    base.Awake();
  }

  protected override void ApplyValue()
  {
    if ( m_rectTransform != null )
    {
      m_rectTransform.localRotation = GetRotationValue();
    }
  }
}
