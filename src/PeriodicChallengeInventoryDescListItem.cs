/*
 * Shows one row of the inventory description: the icon sprite tinted by item quality, and the item
 * name followed by its gear score in white rich text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PeriodicChallengeInventoryDescListItem : MonoBehaviour
{
	[SerializeField] private Image m_icon = null;
	[SerializeField] private PTTextMeshPro m_desc = null;

	public void Init(Sprite sprite, string name, int gearScore, Color itemQualityColor)
	{
		string nameText = name +
			" <#ffffff>" +
			GameText.GetGearScoreString(gearScore);

		m_icon.sprite = sprite;
		m_icon.color = itemQualityColor;
		m_desc.text = nameText;
	}
}
