/*
 * Fills a reward dialog panel with the reason text, an optional image, extra strings and up to
 * three reward previews, hiding the unused preview slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ServerRewardSubDialogPanel : MonoBehaviour
{
  private const int c_maxRewardViewObjectsInLayout = 3;
  [SerializeField]
  private PTTextMeshPro m_RewardReasonDesc;
  [SerializeField]
  private PTTextMeshPro[] m_ExtraStrings;
  [SerializeField]
  private Text[] m_ExtraSpecialStrings;
  [SerializeField]
  private UIRewardView[] m_rewardPreviewObjs;
  [SerializeField]
  private Image m_image;

  public void Setup(List<RewardInstance> rewardInstanceList, string rewardReasonText, List<string> extraStrings, Sprite imgSprite, uint? itemGenSeed = null)
  {
    m_RewardReasonDesc.text = rewardReasonText;
    // Unity's object comparison also treats a destroyed image as null.
    if ((Object) null != (Object) m_image)
      m_image.sprite = imgSprite;
    // Extra strings fill the text-mesh slots first, then the plain Text slots; with two and one
    // slots, three strings use both, while four strings set none at all.
    if (extraStrings != null && extraStrings.Count <= m_ExtraStrings.Length + m_ExtraSpecialStrings.Length)
    {
      for (int index = 0; index < extraStrings.Count; ++index)
      {
        if (index < m_ExtraStrings.Length)
          m_ExtraStrings[index].text = extraStrings[index];
        else if (index - m_ExtraStrings.Length >= 0 && index - m_ExtraStrings.Length < m_ExtraSpecialStrings.Length)
          m_ExtraSpecialStrings[index - m_ExtraStrings.Length].text = extraStrings[index];
      }
    }
    SetupRewardPreviewList(rewardInstanceList, itemGenSeed);
  }

  private void SetupRewardPreviewList(List<RewardInstance> rewardInstanceList, uint? itemGenSeed = null)
  {
    int count = rewardInstanceList.Count;
    // At most three previews are shown, or fewer if fewer view objects exist, and any surplus
    // reward instances are not displayed.
    int previewCount = Mathf.Min(m_rewardPreviewObjs.Length, c_maxRewardViewObjectsInLayout);
    for (int index = 0; index < previewCount; ++index)
    {
      if (index < count)
      {
        m_rewardPreviewObjs[index].gameObject.SetActive(true);
        m_rewardPreviewObjs[index].ShowReward(rewardInstanceList[index], itemGenSeed);
      }
      else
        m_rewardPreviewObjs[index].gameObject.SetActive(false);
    }
  }
}
