/*
 * Caches the RectTransform for subclasses before base initialisation runs.
 */
using UnityEngine;

public abstract class PTTweenRect : PTTweenerWithCurve
{
  protected RectTransform m_rectTransform;

  protected override void Awake()
  {
    m_rectTransform = GetComponent<RectTransform>();
    base.Awake();
  }
}
