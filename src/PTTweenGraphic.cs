/*
 * Caches every Graphic component on the object for subclasses before base initialisation runs.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class PTTweenGraphic : PTTweenerWithCurve
{
  protected Graphic[] m_graphicComponents;

  protected override void Awake()
  {
    m_graphicComponents = GetComponents<Graphic>();
    base.Awake();
  }
}
