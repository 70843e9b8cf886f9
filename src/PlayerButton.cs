using UnityEngine;

public class PlayerButton : MonoBehaviour
{
    [SerializeField]
    private KnightName m_knightName;

    [SerializeField]
    private GameObject m_playerLevelDisplay;

    public void Refresh()
    {
        m_knightName.Refresh();
        RectTransform r1 = m_playerLevelDisplay.GetComponent<RectTransform>();
        float x1 = r1.sizeDelta.x;
        float x2 = m_knightName.GetTextWidth();
        RectTransform r2 = GetComponent<RectTransform>();
        Vector2 newSize = r2.sizeDelta;
        // The button width is the level display width plus the name text width plus 56 units of
        // padding, e.g. 80 + 120 + 56 = 256.
        newSize.x = x1 + x2 + 56f;
        r2.sizeDelta = newSize;
    }
}
