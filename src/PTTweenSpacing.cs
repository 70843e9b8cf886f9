/*
 * Lerps the layout group's spacing from StartSpacing to FinishSpacing by tween progress; 0 to 10
 * at progress 0.3 gives 3.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTTweenSpacing : PTTweenerWithCurve
{
  public  float                       FinishSpacing = 10.0f;
  public  float                       StartSpacing;
  protected HorizontalOrVerticalLayoutGroup m_layoutGroup;

  protected override void Init()
  {
    m_layoutGroup = GetComponent<HorizontalOrVerticalLayoutGroup>();
    base.Init();
  }

  protected override void ApplyValue()
  {
    float tweenValue = GetTweenValue();

    m_layoutGroup.spacing = Mathf.Lerp( StartSpacing, FinishSpacing, tweenValue );
  }
}
