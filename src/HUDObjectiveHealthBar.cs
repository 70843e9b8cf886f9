/*
 * An objective entry with a localized label and a fill bar; Refresh clamps its value, so 1.3 shows
 * a full bar.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUDObjectiveHealthBar : HUDObjective
{
    [SerializeField] private TextMeshProUGUI m_infoLabel;
    [SerializeField] private Image m_healthBar;

    public void Init( string strInfoID )
    {
        m_infoLabel.text = GameText.Get( strInfoID );
    }

    public void Refresh( float scale )
    {
        m_healthBar.fillAmount = Mathf.Clamp( scale, 0.0f, 1.0f );
    }
}
