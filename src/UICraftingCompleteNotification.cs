/*
 * Fills a crafting-complete notification with the item's name and its two-layer small icon, with
 * the foreground tinted by the item's quality colour, as the upgrade panel does for its title.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICraftingCompleteNotification : UINotification
{
    [SerializeField]
    public PTTextMeshPro m_nameText;

    [SerializeField]
    private Image m_iconBG;

    [SerializeField]
    private Image m_icon;

    public void SetUp(InventoryItem item)
    {
        m_nameText.text = item.GetNameText();

        ItemSubType itemSubType = item.GetSubType();
        m_iconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(itemSubType, true);
        m_icon.sprite = UIIcons.GetInstance().GetWargearIconSmall(itemSubType, false);
        m_icon.color = item.GetQualityColor();
    }
}
