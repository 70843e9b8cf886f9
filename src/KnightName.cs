/*
 * Shows the player's knight name, and measures the rendered width of that text for layout.
 */
using UnityEngine;
using TMPro;

public class KnightName : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_text;

    private void Start()
    {
        m_text.text = GameData.GetInstance().GetPlayerData().GetKnightName();
    }

    public void Refresh()
    {
        m_text.text = GameData.GetInstance().GetPlayerData().GetKnightName();
    }

    public float GetTextWidth()
    {
        // Rebuilds the mesh first so the extents match the text just set.
        m_text.ForceMeshUpdate();
        return m_text.m_meshExtents.max.x - m_text.m_meshExtents.min.x;
    }
}
