/*
 * Shows the player's current total star count through the localized integer format.
 */
using UnityEngine;
using TMPro;

public class StarsDisplay : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_numberText;

    public void Refresh()
    {
        int totalStars = GameDataUnlocking.GetCurrentTotalStars();
        m_numberText.text = string.Format(GameText.Get("STR_FORMAT_INT"), totalStars);
    }
}
