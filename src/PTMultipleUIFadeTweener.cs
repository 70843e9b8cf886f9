/*
 * Cycles through groups of UI elements: it fades the active group out, switches to the next group,
 * fades that group in and holds it for m_WaitTime seconds. One alpha value is shared by all phases
 * and written to the CanvasRenderer of each Transform in the active group. Reset shows group 0 at
 * full alpha, hides every other group and starts in FadeOut.
 */
using UnityEngine;

/// <summary>
///   Fades through groups of UI elements one group after another.
/// </summary>
public class PTMultipleUIFadeTweener : MonoBehaviour
{
  [SerializeField]
  private UIElementToFade[] m_UIElementListToFade;
  private int               m_indexUIGroupActive;
  private float             m_currentWaitTime;
  public bool               m_bReset;

  [Range( 0f, 1f )]
  public float m_activeElementAlphaValue = 1f;

  [SerializeField]
  private float m_WaitTime = 1f;

  private FadeState m_currentFadingState = FadeState.FadeOut;

  [SerializeField]
  private float FadeSpeed = 1f;

  private void OnEnable()
  {
    Reset();
  }

  private void Update()
  {
    // Setting m_bReset from outside restarts the cycle on the next frame and clears the flag.
    if ( m_bReset )
    {
      m_bReset = false;
      Reset();
    }

    if ( m_UIElementListToFade == null )
    {
      return;
    }

    if ( m_currentFadingState == FadeState.FadeOut )
    {
      // Alpha is not clamped here, so overshoot carries into the next phase; for example, an alpha
      // of 0.01 with a FadeSpeed of 1 and a 0.02 s frame becomes -0.01, and FadeIn starts from
      // there.
      m_activeElementAlphaValue -= FadeSpeed * Time.deltaTime;
    }
    else if ( m_currentFadingState == FadeState.FadeIn )
    {
      m_activeElementAlphaValue += FadeSpeed * Time.deltaTime;
    }
    else if ( m_currentFadingState == FadeState.Wait )
    {
      m_currentWaitTime += Time.deltaTime;

      if ( m_currentWaitTime < m_WaitTime )
      {
        return;
      }

      TransitionToNextFadeStage();
      return;
    }

    foreach ( Transform element in m_UIElementListToFade[m_indexUIGroupActive].m_transformList )
    {
      CanvasRenderer canvasRenderer = element.GetComponent<CanvasRenderer>();

      if ( canvasRenderer != null )
      {
        // Values above 1 are capped when written, but the stored alpha keeps its overshoot.
        canvasRenderer.SetAlpha( Mathf.Min( 1f, m_activeElementAlphaValue ) );
      }
    }

    if ( m_currentFadingState == FadeState.FadeOut && m_activeElementAlphaValue <= 0f )
    {
      TransitionToNextFadeStage();
    }

    if ( m_currentFadingState == FadeState.FadeIn && m_activeElementAlphaValue >= 1f )
    {
      TransitionToNextFadeStage();
    }
  }

  private int GetNextUIGroupIndex()
  {
    int nextIndex = m_indexUIGroupActive;
    nextIndex++;

    // Wraps to the first group; with three groups, index 2 is followed by 0.
    if ( nextIndex >= m_UIElementListToFade.Length )
    {
      nextIndex = 0;
    }

    return nextIndex;
  }

  /// <summary>
  ///   Handles the transition from one fade stage to another.
  /// </summary>
  private void TransitionToNextFadeStage()
  {
    if ( m_currentFadingState == FadeState.FadeIn )
    {
      m_currentFadingState = FadeState.Wait;
      m_currentWaitTime    = 0f;
    }
    else if ( m_currentFadingState == FadeState.Wait )
    {
      m_currentFadingState = FadeState.FadeOut;
    }
    else if ( m_currentFadingState == FadeState.FadeOut )
    {
      // The new group fades in from the alpha at which the previous fade out stopped.
      m_currentFadingState = FadeState.FadeIn;
      m_indexUIGroupActive    = GetNextUIGroupIndex();
    }
  }

  /// <summary>
  ///   Resets all UI elements to their original state.
  /// </summary>
  public void Reset()
  {
    m_activeElementAlphaValue = 1f;

    for ( int i = 0; i < m_UIElementListToFade.Length; i++ )
    {
      // Only the first group starts visible.
      float alpha = i != 0 ? 0f : m_activeElementAlphaValue;

      foreach ( Transform element in m_UIElementListToFade[i].m_transformList )
      {
        CanvasRenderer canvasRenderer = element.GetComponent<CanvasRenderer>();

        if ( canvasRenderer != null )
        {
          canvasRenderer.SetAlpha( alpha );
        }
      }
    }

    m_currentFadingState = FadeState.FadeOut;
    m_indexUIGroupActive = 0;
  }

  private enum FadeState
  {
    FadeIn,
    Wait,
    FadeOut
  }

  [System.Serializable]
  private struct UIElementToFade
  {
    public Transform[] m_transformList;
  }
}
