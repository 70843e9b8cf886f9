/*
 * Shows a wargear colour's localised name, tinted in that colour's UI colour, with the colour's
 * gradient texture beside it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class KnightColorSelection : MonoBehaviour
{
    public TextMeshProUGUI ColorName;
    public RawImage Gradient;

    public void ShowColor(WargearColor col)
    {
        ColorName.text = GameText.Get(col.m_name);
        ColorName.color = col.m_uiColor;
        Gradient.texture = col.m_gradientTex;
    }
}
