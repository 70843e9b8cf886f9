using UnityEngine;
using UnityEngine.UI;
using TMPro;

// Fairly generic way of displaying reward items. Made for the login reward flow.
public class UIItemRewardDisplay : MonoBehaviour
{
    /// <summary>
    /// Display references for one reward item.
    /// </summary>
    public CanvasGroup      m_canvasGroup;
    public TextMeshProUGUI  m_nameLabel;
    public TextMeshProUGUI  m_infoLabel;  //This will frequently be blank.
    public Image            m_icon;
    public Image            m_iconFrame;

    public void ShowItem(RewardInstance itm, bool greyedOut = false)
    {
    }
}
