using UnityEngine;
using TMPro;

public class NewsHolder : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_numberText;

    public void Refresh()
    {
        int num = GameData.GetInstance().GetSettings().GetNumberOfNewNewsItems();
        // The counter hides itself completely when there are no new news items.
        if (num > 0)
        {
            gameObject.SetActive(true);
            m_numberText.text = string.Format(GameText.Get("STR_FORMAT_INT"), num);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
