/*
 * Caches the Image component for subclasses before base initialisation runs.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class PTTweenImage : PTTweenerWithCurve
{
  protected Image m_image;

  protected override void Awake()
  {
    m_image = GetComponent<Image>();
    base.Awake();
  }
}
