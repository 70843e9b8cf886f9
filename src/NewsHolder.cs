/*
 * Shows the count of new news items as a badge, and hides the whole badge when there are none.
 */
using UnityEngine;
using TMPro;

public class NewsHolder : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_numberText;

    public void Refresh()
    {
        int newItemCount = GameData.GetInstance().GetSettings().GetNumberOfNewNewsItems();
        if (newItemCount > 0)
        {
            gameObject.SetActive(true);
            // Formats the count through the localized integer format.
            m_numberText.text = string.Format(GameText.Get("STR_FORMAT_INT"), newItemCount);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
