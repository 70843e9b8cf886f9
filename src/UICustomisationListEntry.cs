/*
 * Base class for one row of a customisation scroll list: the base keeps the row index and the
 * selection and lock flags, and subclasses override the data, name, unlock text and Refresh. A
 * click plays a sound and sends OnItemSelected with the row index to m_parentList, whose list then
 * calls SetSelected on every row.
 */
using UnityEngine;

public class UICustomisationListEntry : MonoBehaviour
{
	public GameObject m_parentList;
	
	protected int m_listIdx;
	protected bool m_selected;
    protected bool m_locked;


	// interface

	//called for all newly created customisation elements
	public virtual void Init(object srcData, int listIdx, bool selected)
	{
		m_listIdx = listIdx;
		m_selected = selected;

		// Subclasses store their data and unlock definition before calling base.Init, so this
		// Refresh can already use them.
		Refresh();
	}

    public virtual object GetData()
    {
        return null;
    }

	public virtual void SetSelected(bool sel)
	{
		// Refresh runs only on an actual change of selection.
		if (sel != m_selected)
		{
			m_selected = sel;
			Refresh();
		}
	}

	public virtual void Refresh()
	{
	}

    public virtual string GetName()
    {
        return "No GetName()";
    }

	public virtual string GetUnlockString()
	{
		return "No GetUnlockString()";
	}

    public void OnClicked()
    {
		// A sound plays only when an unselected row is tapped: Nav for locked rows and Select for
		// the rest. m_locked is set by the subclass Refresh.
		if (m_selected == false)
		{
			if (m_locked == true)
			{
				PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Nav);
			}
			else
			{
				PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Select);
			}	
		}

        // SendMessage calls the method by name, so a component on m_parentList must have
        // OnItemSelected(int).
        m_parentList.SendMessage("OnItemSelected", m_listIdx);
    }
}
