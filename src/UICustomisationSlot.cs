/*
 * A button for one equipment slot: clicking it passes m_slot to the customisation screen, and
 * SetSelected shows or hides the highlight object. m_slotName is returned as stored, without
 * localisation.
 */
using UnityEngine;
using TMPro;

public class UICustomisationSlot : MonoBehaviour
{
    public string m_slotName = string.Empty;
	public ItemSlot m_slot;

	public GameObject m_highlight;

	private bool m_selected;


	public void OnClicked()
    {
        UIScreen_Customisation.GetInstance().OnSlotButtonClicked(m_slot);
    }

    public void SetSelected(bool sel)
    {
		m_selected = sel;
		Refresh();
    }

	void Refresh()
	{
		m_highlight.SetActive(m_selected);
	}

    public ItemSlot GetItemSlot()
    {
        return m_slot;
    }

    public string GetSlotName()
    {
        return m_slotName;
    }

}
