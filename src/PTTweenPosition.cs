/*
 * Offsets the anchored position from its value at Awake by startOffset lerped toward endOffset.
 */
using UnityEngine;

public class PTTweenPosition : PTTweenRect
{
  public Vector3 endOffset     = Vector3.zero;
  private Vector3 m_originalPosition = Vector3.zero;
  public Vector3 startOffset   = Vector3.zero;

  protected override void Awake()
  {
    base.Awake();
    m_originalPosition = m_rectTransform.anchoredPosition;
  }

  protected override void ApplyValue()
  {
    if ( m_rectTransform != null )
    {
      m_rectTransform.anchoredPosition = GetPositionValue();
    }
  }

  public Vector3 GetPositionValue()
  {
    // With an original position of (100, 0), offsets from zero to (0, 50) and progress 0.5 give
    // (100, 25); z is dropped when assigned to the two-dimensional anchored position.
    return m_originalPosition + ( Vector3.Lerp( startOffset, endOffset, GetTweenValue() ) );
  }
}
