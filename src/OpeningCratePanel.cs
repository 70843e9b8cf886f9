/*
 * Shows crate opening progress as the bar image's fill amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpeningCratePanel : MonoBehaviour
{
    public Image m_barFill;

    public OpeningCratePanel()
    {
    }

    public void SetProgress(float percent)
    {
        m_barFill.fillAmount = percent;
    }
}
