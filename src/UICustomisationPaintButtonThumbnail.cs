/*
 * Shows a knight's colours for one usage (primary, secondary or trim) as a row of swatches.
 * FindColors gathers the distinct colour ids from each slot that holds an item, or the current
 * trim colour for trim. It then drops empty and "none" ids and resolves the rest to WargearColor.
 * Refresh fills the swatches in that order, hides the spare ones, shows m_none when no colour
 * remains, and stores the count for GetColorCount.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UICustomisationPaintButtonThumbnail : MonoBehaviour
{
    public WargearColorUsage m_colorUsage = WargearColorUsage.Primary;

    public Image[] m_colorSwatches;

    public Image m_none;

    private int m_colorCount;

    public void Refresh(KnightState knightState)
    {
        List<WargearColor> colors = FindColors(knightState);
        
        m_colorCount = colors.Count;

        // Colours beyond the swatch count are not shown: with 4 colours and 3 swatches, three are
        // shown while m_colorCount is still 4.
        for (int i = 0; i < m_colorSwatches.Length; i++)
        {
            if (i < colors.Count)
            {
                m_colorSwatches[i].color = colors[i].m_uiColor;
                m_colorSwatches[i].gameObject.SetActive(true);
            }
            else
            {
                m_colorSwatches[i].gameObject.SetActive(false);
            }
        }

        // The "none" image appears only when no colour was resolved, for example when every slot
        // is empty.
        m_none.gameObject.SetActive(colors.Count == 0);
    }

    private List<WargearColor> FindColors(KnightState knightState)
    {
        List<WargearColor> retList = new List<WargearColor>();

        // gather a list of unique
        List<string> colorIdsInUse = new List<string>();

        List<KnightStateSlot> slots = knightState.GetSlots();

        for (int i = 0; i < slots.Count; i++)
        {
            string colorId = string.Empty;

            // Slots without an item add nothing, so their colour ids are ignored.
            if (slots[i].Item != null)
            {
                if (m_colorUsage == WargearColorUsage.Primary)
                {
                    colorId = slots[i].PrimaryColor;
                }

                if (m_colorUsage == WargearColorUsage.Secondary)
                {
                    colorId = slots[i].SecondaryColor;
                }

                // This removes duplicates and keeps first-seen order: slots red, blue, red give
                // red, blue.
                if (colorIdsInUse.Contains(colorId) == false)
                {
                    colorIdsInUse.Add(colorId);
                }
            }
        }
        
        //add the trim color which isn't always owned by a slot
        if (m_colorUsage == WargearColorUsage.Trim)
        {
            // For Trim, neither branch above sets colorId, so the slots add only "". The list
            // becomes "" then the trim id, and the empty entry is filtered out below.
            colorIdsInUse.Add(knightState.CurrentTrimColor);
        }

        // now convert ids to colors
        for (int i = 0; i < colorIdsInUse.Count; i++)
        {
            // Empty ids and "none" are skipped, and ids the database can't resolve to a colour are
            // dropped.
            if (colorIdsInUse[i] != string.Empty &&
                colorIdsInUse[i] != "none" )
            {
                WargearColor col = WargearDatabase.GetInstance().GetWargearColor(m_colorUsage, colorIdsInUse[i]);
                
                if (col != null)
                {
                    retList.Add(col);
                }
            }
        }

        return retList;
    }

    /// <summary>
    /// Returns the count from the last Refresh, and 0 before the first one.
    /// </summary>
    public int GetColorCount()
    {
        return m_colorCount;

    }
}
