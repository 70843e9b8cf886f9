/*
 * Sets the Image's fill amount to startFill lerped toward endFill by tween progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTTweenFillImage : PTTweenImage
{
  public float endFill = 1f;
  public float startFill;

  public float GetFillValue()
  {
    return Mathf.Lerp( startFill, endFill, GetTweenValue() );
  }

  protected override void Awake()
  {
    base.Awake();
  }

  protected override void ApplyValue()
  {
    m_image.fillAmount = GetFillValue();
  }
}
