/*
 * Displays a single loadout slot by tinting the main icon with the item's quality colour, setting
 * the main and glow icons from the item's subtype, and showing its gear score.
 */
using UnityEngine;
using UnityEngine.UI;


public class PeriodicChallengeLoadoutItem : MonoBehaviour
{
	//------------------------------------------------------------------------
	public PTTextMeshPro m_itemText;
	public Image m_itemIconMain;
	public Image m_itemIconGlow;
	//------------------------------------------------------------------------
	public void Show(InventoryItem itm)
	{
		// A null item hides the whole slot, so callers can pass empty slots straight in; a later
		// non-null call shows it again.
		if (itm == null)
		{
			gameObject.SetActive(false);
		}
		else
		{
			m_itemIconMain.color = itm.GetQualityColor();
			m_itemIconMain.sprite = UIIcons.GetInstance().GetWargearIconSmall(itm.GetSubType());
			m_itemIconGlow.sprite = UIIcons.GetInstance().GetWargearIconSmall(itm.GetSubType(), true);
			m_itemText.text = GameText.GetGearScoreString(itm.CalcGearScore());


			gameObject.SetActive(true);
		}
	}
	//------------------------------------------------------------------------
}
