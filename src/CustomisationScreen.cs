/*
 * Plain data holders: one groups the customisation screen's preview state (tab, locked selection,
 * knight state to revert to, slot), and the other pairs an unlock state with an ID and display
 * name.
 */
using UnityEngine;

public class CustomisationPreviewStateInfo
{
	public UIScreen_Customisation.CustomisationTab m_selectedTab;
	public CustomisationLockedSelection m_lockedSelection;
	public KnightState m_tabRevertKnightState;
	public ItemSlot m_selectedSlot;
}

public class CustomisationLockedSelection
{
	public UnlockState m_state;
	public string m_id;
	public string m_dispName;
	
	public CustomisationLockedSelection(UnlockState state, string id, string dispName)
	{
		m_state = state;
		m_id = id;
		m_dispName = dispName;		
	}
}
