/*
 * A generic scroll list that builds rows by cloning a template entry, keeps the clones for reuse
 * and tracks one selected row. PopulateList hides every row, then revives or instantiates one row
 * per source object and marks the row whose data is the selected object. It then focuses the
 * scroll view and updates the selection label. Rows report taps through OnItemSelected, which
 * updates selection on every row, notifies UIScreen_Customisation and refreshes the label.
 * GetSelection reads the selected row's data back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class UICustomisationScrollList<TSrcData> : MonoBehaviour where TSrcData : class
{
	public UICustomisationListEntry m_template;
	public UIScrollRectFocus m_scrollRectFocus;

	public TextMeshProUGUI m_selectionName;

    /// <summary>
    /// This localisation key is shown in the label when nothing is selected.
    /// </summary>
    public string m_noSelectionNameString;

	/// <summary>
	/// When true, tapping the selected row again clears the selection.
	/// </summary>
	public bool m_allowDeselect;

	private UICustomisationListEntry m_selected;
	private List<UICustomisationListEntry> m_entries=new List<UICustomisationListEntry>();

	public void PopulateList(List<TSrcData> srcObjects, TSrcData selected=null)
	{
		m_template.gameObject.SetActive(false);
		m_selected = null;

		// disable all entries to start with
		for (int i = m_entries.Count - 1; i >= 0; i--)
		{
			m_entries[i].gameObject.SetActive(false);
		}

		// now go through our source data needed for each element, finding existing entries to revive
		// or creating new entries from the template
		for (int i = 0; i < srcObjects.Count; i++)
		{
			if (i >= m_entries.Count)
			{
				GameObject newObj = Instantiate(m_template.gameObject) as GameObject;
				m_entries.Add(newObj.GetComponent<UICustomisationListEntry>());
				// Clones share the template's parent, and passing false keeps their local layout
				// values.
				newObj.transform.SetParent(m_template.transform.parent, false);
			}

			// TSrcData is constrained to class, so == compares references; the default null
			// selected matches no row unless srcObjects contains null.
			bool pass = (selected == srcObjects[i]);

			if (pass)
			{
				m_selected = m_entries[i];
			}

			m_entries[i].Init(srcObjects[i], i, pass);
			m_entries[i].gameObject.SetActive(true);

		}

        
  		// Focuses the first row, then the selected row if there is one, so the view ends on the
  		// selection or otherwise at the top.
  		GameObject selectTarget = m_entries.Count > 0 ? m_entries[0].gameObject : null;

		m_scrollRectFocus.SetSelectedItem(selectTarget, true);

        if (m_selected!=null)
        {
            m_scrollRectFocus.SetSelectedItem(m_selected.gameObject, true);
        }

		UpdateSelectionNameAndUnlockCriteria();
	}

    public TSrcData GetSelection()
    {
        if(m_selected == null)
        {
            return null;
        }

        // as returns null if the row's data isn't a TSrcData.
        return m_selected.GetData() as TSrcData;
    }

	/// <summary>
	/// selection is an index into m_entries as sent by the row, with no bounds check.
	/// </summary>
	public void OnItemSelected(int selection)
	{
		bool changedSelection = false;

		//tapped deselect?
		if (m_allowDeselect==true && m_selected == m_entries[selection])
		{
			m_selected = null;
		}
		else
		{
			//tapped new item clear out other selections
			changedSelection = m_selected != m_entries[selection];
			m_selected = m_entries[selection];
		}

        for (int i = 0; i < m_entries.Count; i++)
        {
			// Each row is told its state, but rows only refresh when their state actually changes.
			m_entries[i].SetSelected(m_selected == m_entries[i]);
        }

		// A deselect and a re-tap both report false here.
		UIScreen_Customisation.GetInstance().OnSelectionTapped(changedSelection);

		if (m_selected != null)
		{
			// An explicit Refresh is needed because SetSelected skips the row that was already
			// selected.
			m_selected.Refresh();
		}
		m_scrollRectFocus.SetSelectedItem(m_selected != null ? m_selected.gameObject : null, false);
		UpdateSelectionNameAndUnlockCriteria();
    }

	private void UpdateSelectionNameAndUnlockCriteria()
	{
		if (m_selectionName != null)
		{
			if (m_selected != null)
			{
				string unlockCriteria = m_selected.GetUnlockString();
				// A null unlock string means the item is unlocked, so only the name is shown;
				// otherwise the criteria go on a second line.
				if (unlockCriteria == null)
				{
					m_selectionName.text = m_selected.GetName();
				}
				else
				{
					m_selectionName.text = m_selected.GetName() + "\n" + unlockCriteria;
				}
			}
			else
			{
				m_selectionName.text = GameText.Get(m_noSelectionNameString);
			}
		}
	}

}
