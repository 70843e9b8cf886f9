/*
 * Maps tween progress to an alpha between startAlpha and endAlpha; for example, 0 to 1 at progress
 * 0.25 gives 0.25.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTTweenAlpha : PTTweenerWithCurve
{
  public float endAlpha = 1f;
  public float startAlpha;
  private bool m_affectCanvasGroup;
  private bool m_affectGraphicComponents;
  protected Graphic[] m_graphicComponents;
  protected CanvasGroup m_canvasGroup;

  public float GetAlphaValue()
  {
    return Mathf.Lerp( startAlpha, endAlpha, GetTweenValue() );
  }

  protected override void Awake()
  {
    base.Awake();

    m_canvasGroup = GetComponent<CanvasGroup>();

    // A CanvasGroup takes precedence, and Graphic components are only collected when there is
    // none, so at most one kind of target is written.
    if ( m_canvasGroup != null )
    {
      m_affectCanvasGroup = true;
    }
    else
    {
      m_graphicComponents = GetComponents<Graphic>();

      // With neither component present, ApplyValue changes nothing.
      if ( m_graphicComponents.Length > 0 )
      {
        m_affectGraphicComponents = true;
      }
    }
  }

  protected override void ApplyValue()
  {
    if ( m_affectGraphicComponents )
    {
      for ( int i = 0; i < m_graphicComponents.Length; i++ )
      {
        Color color = m_graphicComponents[i].color;
        color.a = GetAlphaValue();
        m_graphicComponents[i].color = color;
      }
    }

    if ( m_affectCanvasGroup )
    {
      m_canvasGroup.alpha = GetAlphaValue();
    }
  }
}
