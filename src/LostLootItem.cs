/*
 * Shows a crate icon for lost loot. The sprite comes from casting the item quality straight to the
 * crate icon enum, so the two enums must keep matching orders.
 */
using UnityEngine;
using UnityEngine.UI;

public class LostLootItem : MonoBehaviour
{
    public Image m_Image;
	
	public void SetQuality(ItemQuality q)
	{
		m_Image.sprite = UIIcons.GetInstance().GetCrateIcon((EUICrateIcon)q);
	}
}
