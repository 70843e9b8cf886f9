using UnityEngine;
using UnityEngine.UI;

public class PTTweenLayout : PTTweenerWithCurve
{
  /// <summary>
  /// The start and end value used for tweening.
  /// </summary>
  [System.Serializable]
  public class StartEndFloatPair
  {
    /// <summary>
    /// Start value pair at the start of the tween.
    /// </summary>
    public float StartValue;

    /// <summary>
    /// End value pair at the end of the tween.
    /// </summary>
    public float EndValue;

    /// <summary>
    /// Return true if the pair has a set value.
    /// </summary>
    public bool HasValue
    {
      // A pair with both values at 0 counts as unset, so tweening a layout size to exactly 0 from
      // 0 is skipped.
      get { return (StartValue != 0) || EndValue != 0; }
    }

    /// <summary>
    /// Gets the tweened value pair.
    /// </summary>
    /// <param name="tweenValue">The value to use when lerping between start and end values.</param>
    /// <returns>The tweened value pair.</returns>
    public float GetTweenedValue(float tweenValue)
    {
      return Mathf.Lerp(StartValue, EndValue, tweenValue);
    }
  }

  /// <summary>
  /// The start and end values for the layout width bounds.
  /// </summary>
  public StartEndFloatPair MinWidth;

  /// <summary>
  /// The start and end value for the the layout height bounds.
  /// </summary>
  public StartEndFloatPair MinHeight;

  /// <summary>
  /// The start and end value for the the layout preferred width.
  /// </summary>
  public StartEndFloatPair PreferredWidth;

  /// <summary>
  /// The start and end value for the the layout preferred height. 
  /// </summary>
  public StartEndFloatPair PreferredHeight;

  private bool m_tweenMinWidth;
  private bool m_tweenMinHeight;
  private bool m_tweenPreferredWidth;
  private bool m_tweenPreferredHeight;

  /// <summary>
  /// The layout we will Tween.
  /// </summary>
  protected LayoutElement m_layoutElement;

  /// <summary>
  /// The flags are worked out once, so changes to the pairs after Init do not switch tweening on or
  /// off.
  /// </summary>
  protected override void Init()
  {
    // Get our layout element we need to Tween.
    m_layoutElement = GetComponent<LayoutElement>();

    // Determine if we are going to Tween min width.
    m_tweenMinWidth = MinWidth.HasValue;

    // Determine if we are going to Tween min height.
    m_tweenMinHeight = MinHeight.HasValue;

    // Determine if we are going to Tween preferred width.
    m_tweenPreferredWidth = PreferredWidth.HasValue;

    // Determine if we are going to Tween preferred height.
    m_tweenPreferredHeight = PreferredHeight.HasValue;

    // Init the tween.
    base.Init();
  }

  protected override void ApplyValue()
  {
    // See what curve we are on.
    float tweenValue = GetTweenValue();

    // If we are going to change the min width... change it.
    if (m_tweenMinWidth)
    {
      // Only properties that are switched on are written, so the other layout values keep whatever
      // the inspector set.
      m_layoutElement.minWidth = MinWidth.GetTweenedValue(tweenValue);
    }

    // If we are going to change the min height... change it.
    if (m_tweenMinHeight)
    {
      m_layoutElement.minHeight = MinHeight.GetTweenedValue(tweenValue);
    }

    // If we are going to change the preferred width... change it.
    if (m_tweenPreferredWidth)
    {
      m_layoutElement.preferredWidth = PreferredWidth.GetTweenedValue(tweenValue);
    }

    // If we are going to change the preferred height... change it.
    if (m_tweenPreferredHeight)
    {
      m_layoutElement.preferredHeight = PreferredHeight.GetTweenedValue(tweenValue);
    }
  }
}
