/*
 * Resizes the player button so it fits the level display and the knight name.
 */
using UnityEngine;

public class PlayerButton : MonoBehaviour
{
    [SerializeField]
    private KnightName m_knightName;

    [SerializeField]
    private GameObject m_playerLevelDisplay;

    public void Refresh()
    {
        // Refreshes the name first so the width is measured on the current text.
        m_knightName.Refresh();
        RectTransform levelDisplayRect = m_playerLevelDisplay.GetComponent<RectTransform>();
        float levelDisplayWidth = levelDisplayRect.sizeDelta.x;
        float nameWidth = m_knightName.GetTextWidth();
        RectTransform buttonRect = GetComponent<RectTransform>();
        Vector2 newSize = buttonRect.sizeDelta;
        // Adds 56 units of padding; a 40-wide level display and a 100-wide name give 196.
        newSize.x = levelDisplayWidth + nameWidth + 56f;
        buttonRect.sizeDelta = newSize;
    }
}
