/*
 * Tints the VIP button with the colour of the player's VIP level, taken from the VIP benefits
 * table indexed by that level.
 */
using UnityEngine;
using UnityEngine.UI;

public class VIPButton : MonoBehaviour
{
    [SerializeField]
    private Image m_image;

    public void Refresh()
    {
        int level = GameData.GetInstance().GetPlayerData().GetVIPLevel();
        m_image.color = CoreValues.Get().VIPBens[level].Colour;
    }
}
