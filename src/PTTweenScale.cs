/*
 * Sets local scale by lerping startScale toward endScale; with the defaults, progress 0.5 gives a
 * uniform 1.25.
 */
using UnityEngine;

public class PTTweenScale : PTTweenRect
{
  public Vector3 endScale = Vector3.one * 1.5f;
  public Vector3 startScale = Vector3.one;

  public Vector3 GetScaleValue()
  {
    return Vector3.Lerp( startScale, endScale, GetTweenValue() );
  }

  protected override void Awake()
  {
    base.Awake();
  }

  protected override void ApplyValue()
  {
    if ( m_rectTransform != null )
    {
      m_rectTransform.localScale = GetScaleValue();
    }
  }
}
