/*
 * Shows the info text for one inventory item and resizes its frame to fit. ShowItem fills the body
 * and a title chosen by TitleModes; with a null item it shows a carapace weapon unlock message
 * instead. ShowEmpty shows three blank lines. Both end with UpdateBounds, which rebuilds the text
 * mesh so its bounds match the new text before the frame height is set.
 */
using UnityEngine;
using UnityEngine.UI;

//=================================================================================
// The panel in the bottom that lists info about whichever item you have selected (comparison mode)
//=================================================================================
public class WargearItemInfoPanel : MonoBehaviour
{
	//-------------------------------------------------------------
	// Types
	//-------------------------------------------------------------

	public enum			TitleModes
	{
		SlotName = 0,
		Equipped,
		Selected
	}

	//-------------------------------------------------------------
	// Public vars
	//-------------------------------------------------------------

	public RectTransform							Frame;
	public PTTextMeshPro							BodyText;
	public PTTextMeshPro							Label;

	//-------------------------------------------------------------
	// Public methods
	//-------------------------------------------------------------

	public void				ShowItem(InventoryItem itm, TitleModes titleMode = TitleModes.SlotName)
	{
		m_item = itm;
		if (m_item == null)
		{
			// A null item is treated as the locked carapace weapon slot, and Label is not
			// null-checked on this path.
			BodyText.text = GameText.Get("STR_CARAPACE_WEAPON_UNLOCK_MSG");
			Label.text = GameText.Get("STR_ITEMSLOTNAME_CARAPACEWPN");
		}
		else
		{
			BodyText.text = itm.GetInfoPanelText();
			// Label is optional only when an item is shown.
			if (Label != null)
			{
				switch (titleMode)
				{
					case TitleModes.Equipped:
					{
						Label.text = GameText.Get("STR_EQUIPPED");
						break;
					}
					case TitleModes.Selected:
					{
						Label.text = GameText.Get("STR_SELECTED");
						break;
					}
					case TitleModes.SlotName:
					{
						Label.text = InventoryItem.GetSlotName(m_item.GetSlot());
						break;
					}
					default:
					{
						break;
					}
				}
			}
		}

		UpdateBounds();
	}

	public void				ShowEmpty()
	{
		// Three line breaks give the empty panel roughly the height of a few lines of text.
		BodyText.text = "\n\n\n";
		UpdateBounds();
	}

	void					UpdateBounds()
	{
		// Forces the mesh to rebuild now so the bounds measure the new text rather than the
		// previous text.
		BodyText.ForceMeshUpdate();
		
		Vector2 v = Frame.sizeDelta;
		// Height is the text height plus 32 units of padding; width is left unchanged.
		v.y = BodyText.bounds.size.y + 32;
		Frame.sizeDelta = v;
	}

	public InventoryItem	GetShownItem()
	{
		return m_item;
	}

	
	//-------------------------------------------------------------
	// Private members
	//-------------------------------------------------------------

	InventoryItem			m_item;
}
