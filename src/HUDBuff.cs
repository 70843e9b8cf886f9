/*
 * Shows one item effect as an icon whose fill image tracks the effect's normalized timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDBuff : MonoBehaviour
{
	public Image	m_icon;
	public Image	m_iconFill;

	public void	Process( ItemEffect effect, Sprite iconImage=null )
	{
		// Both sprites are reassigned only when the icon changes.
		if ( m_icon.sprite != iconImage )
		{
			m_icon.sprite		= iconImage;
			m_iconFill.sprite	= iconImage;
		}

		m_iconFill.fillAmount	= effect.GetNormalizedTimer();
	}
}
