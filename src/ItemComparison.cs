/*
 * Fills a two-item stat comparison into four text columns: headings, first item values, second
 * item values and arrows. Either item may be null and is then shown as "-". The stat IDs used by
 * both items are combined and sorted, and each stat becomes one row. After each row every column
 * is padded with newlines so that all four end on the same line. The scroll rect is shifted to
 * make room for long item names, and the content area is sized to the tallest column.
 */
using UnityEngine.UI;
using UnityEngine;

public class ItemComparison : MonoBehaviour 
{
	[SerializeField] PTTextMeshPro m_headings;
	[SerializeField] PTTextMeshPro m_item1Name;
	[SerializeField] PTTextMeshPro m_item1;
	[SerializeField] PTTextMeshPro m_item2Name;
	[SerializeField] PTTextMeshPro m_item2;
	[SerializeField] PTTextMeshPro m_arrows;
	[SerializeField] UnityEngine.UI.Image m_iconBG1;
	[SerializeField] UnityEngine.UI.Image m_icon1;
	[SerializeField] UnityEngine.UI.Image m_iconBG2;
	[SerializeField] UnityEngine.UI.Image m_icon2;
	[SerializeField] GameObject m_scrollArea;
	[SerializeField] UINavButton m_cancelButton;

	private RectTransform m_scrollRectRT; 
	private ScrollRect m_scrollRect;
	private float m_originalScrollRectPosY;
	private float m_originalScrollRectHeight;

	private void Awake()
	{
		// The ScrollRect and its RectTransform live on the parent of the scroll area. The original
		// y position and height are recorded once here, so each Show offsets from them rather than
		// from the previous call.
		m_scrollRect = m_scrollArea.gameObject.transform.parent.gameObject.GetComponent<ScrollRect>();
		m_scrollRectRT = m_scrollArea.gameObject.transform.parent.gameObject.GetComponent<RectTransform>();

		m_originalScrollRectPosY = m_scrollRectRT.localPosition.y; 
		m_originalScrollRectHeight = m_scrollRectRT.sizeDelta.y;

	}

	public void Show(ItemSlot slot, InventoryItem itm1, InventoryItem itm2)
	{
		// Show always opens scrolled to the top.
		m_scrollRect.verticalNormalizedPosition = 1f;

		System.Collections.Generic.List<ItemStats.StatID> statIDs = new System.Collections.Generic.List<ItemStats.StatID>();
		m_iconBG1.enabled = m_icon1.enabled = itm1 != null;
		if(itm1 == null)
		{
			m_item1Name.text = "-";
		}else
		{
            m_item1Name.text = "<u>" + itm1.GetNameText() + "</u>";
            // The list returned here already holds the stat IDs of the first item, so the second
            // call adds to it.
            statIDs = itm1.GetStats().AddUsedStatIDs(statIDs);
			m_iconBG1.sprite = UIIcons.GetInstance().GetWargearIconSmall(itm1.GetSubType(), true);
			m_icon1.sprite = UIIcons.GetInstance().GetWargearIconSmall(itm1.GetSubType(), false);
			m_icon1.color = itm1.GetQualityColor();
		}

		m_iconBG2.enabled = m_icon2.enabled = itm2 != null;
		if(itm2 == null)
		{
			m_item2Name.text = "-";
		}else
		{
            m_item2Name.text = "<u>" + itm2.GetNameText() + "</u>";
            statIDs = itm2.GetStats().AddUsedStatIDs(statIDs);
			m_iconBG2.sprite = UIIcons.GetInstance().GetWargearIconSmall(itm2.GetSubType(), true);
			m_icon2.sprite = UIIcons.GetInstance().GetWargearIconSmall(itm2.GetSubType(), false);
			m_icon2.color = itm2.GetQualityColor();
		}


		m_item1Name.ForceMeshUpdate();
		m_item2Name.ForceMeshUpdate();

		int nameLineCount = Mathf.Max(m_item1Name.textInfo.lineCount, m_item2Name.textInfo.lineCount);
		Vector2 scrollRectPos = m_scrollRectRT.localPosition;
		// Each name line beyond the first moves the scroll rect 45 units lower and makes it 45
		// units shorter. For example, a three-line name gives 90 units lower and 90 units shorter.
		scrollRectPos.y = m_originalScrollRectPosY - ((nameLineCount-1) * 45.0f);
		m_scrollRectRT.localPosition = scrollRectPos;

		Vector2 scrollRectSize = m_scrollRectRT.sizeDelta;
		scrollRectSize.y = m_originalScrollRectHeight - ((nameLineCount-1) * 45.0f);
		m_scrollRectRT.sizeDelta = scrollRectSize;

		statIDs.Sort();

		// 3 mesh texts + 1 dummy
		// Texts for each slot need to all end on the same line,
		// Need to use dummy on row where Effect stat type will be empty
		// because we always want arrow to be at bottom of the text block
		int[] lines = new int[4];	

		m_headings.text = string.Empty;
		m_item1.text = string.Empty;
		m_item2.text = string.Empty;
		m_arrows.text = string.Empty;

		for (int i = 0; i < statIDs.Count; i++) 
		{
			ItemStats.StatID id = statIDs [i];

			string color = string.Empty;
			if (id == ItemStats.StatID.Effect)
			{
				color = "<#ffff44>";
			} 
			else 
			{
				// Rows alternate between white and grey by index, and Effect rows are always
				// yellow.
				if (i % 2 == 0)
				{
					color = "<#ffffff>";
				} 
				else 
				{
					color = "<#bbbbbb>";
				}
			}

			// The heading uses the first item's subtype when it is present, otherwise the second
			// item's.
			string stat = ItemStats.GetStatHeadingText(id, slot, (itm1 != null ? itm1 : itm2).GetSubType()) + "\n";

			string stat1 = null;
			string stat2 = null;

			float stat1num = 0;
			float stat2num = 0;

			if (itm1 == null)
			{
				stat1 = "-\n";
			}
			else
			{
				stat1 = itm1.GetStats().GetValueText(id, itm1) + "\n";
				stat1num = itm1.GetStats().GetValue(id, itm1);
			}

			if (itm2 == null)
			{
				stat2 = "-\n";
			}
			else
			{
				stat2 = itm2.GetStats().GetValueText(id, itm2) + "\n";
				stat2num = itm2.GetStats().GetValue(id, itm2);
			}

			m_headings.text += color + stat;
			m_item1.text += color + stat1;
			m_item2.text += color + stat2;

			// For an Effect row, no arrow is shown when an item is missing or the two effect types
			// differ, only a blank line.
			if (id == ItemStats.StatID.Effect && (itm1 == null || itm2 == null || itm1.GetStats().m_eEffectType != itm2.GetStats().m_eEffectType))
			{
				m_arrows.text += "\n";
			}
			else
			{
				// For Reload the values are scaled by 10 and passed in swapped order, so a lower
				// reload counts as better and one decimal survives the int cast. For example, 1.5
				// against 1.2 compares 12 with 15 and gives the green arrow. Other stats are
				// truncated, so 3.2 against 3.7 compares 3 with 3 and shows no arrow.
				m_arrows.text += GetComparisonArrow(id == ItemStats.StatID.Reload ? ((int)(stat2num * 10)) : ((int)stat1num), id == ItemStats.StatID.Reload ? ((int)(stat1num * 10)) : ((int)stat2num));
			}

			m_headings.ForceMeshUpdate();
			m_item1.ForceMeshUpdate();
			m_item2.ForceMeshUpdate();

			lines[0] = m_headings.textInfo.lineCount;
			lines[1] = m_item1.textInfo.lineCount;
			lines[2] = m_item2.textInfo.lineCount;
			// The arrow column is counted by hand because each arrow entry adds exactly one line.
			lines[3]++;

			// For example, if a heading wraps to two lines while both values use one, each value
			// column and the arrow column get one extra newline, so the next row starts level.
			int targetLine = Mathf.Max(lines);
			while (lines[0] < targetLine)
			{
				m_headings.text += "\n";
				lines[0] ++;
			}
			while (lines[1] < targetLine)
			{
				m_item1.text += "\n";
				lines[1] ++;
			}
			while (lines[2] < targetLine)
			{
				m_item2.text += "\n";
				lines[2] ++;
			}
			while (lines[3] < targetLine)
			{
				m_arrows.text += "\n";
				lines[3] ++;
			}
		}
			
		float[] heights = new float[3];
		heights[0] = m_headings.bounds.max.y - m_headings.bounds.min.y;
		heights[1] = m_item1.bounds.max.y - m_item1.bounds.min.y;
		heights[2] = m_item2.bounds.max.y - m_item2.bounds.min.y;

		float maxHeight = Mathf.Max(heights);

		RectTransform rt = m_scrollArea.GetComponent<RectTransform>();
		Vector2 sd = rt.sizeDelta;
		// The content height is the tallest column plus 30 units of padding.
		sd.y = maxHeight+30.0f;
		rt.sizeDelta = sd;

		WargearTutorialsChecker.UpdateTutorialFlags();
		// The cancel button is enabled only once the detail equip tutorial is complete.
		m_cancelButton.SetInteractable(WargearTutorialsChecker.IsWargearDetailEquipTutorialComplete());
	}

	
	/// <summary>
	/// Returns sprite 14 in red when stat2 is lower, sprite 13 in green when it is higher, and a
	/// bare newline when the values are equal. Each result is exactly one line, which the arrow
	/// line count in Show relies on.
	/// </summary>
	private string GetComparisonArrow(int stat1, int stat2)
	{
		string arrow = "\n";

		if (stat1 != stat2)
		{
			int diff = stat2 - stat1;

			if (diff < 0)
			{
				arrow = "<#d50000> <sprite=14>\n";
			}
			else
			{
				arrow = "<#349c51> <sprite=13>\n";
			}
		}

		return arrow;
	}
}
