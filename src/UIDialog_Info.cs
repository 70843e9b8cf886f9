/*
 * Dialog that shows the localised text for a given string ID as its description.
 */
using UnityEngine;

public class UIDialog_Info : PTUIDialogBase
{
	[SerializeField] private PTTextMeshPro		m_descriptionText			= null;

	public void SetUp(string stringID)
	{
		m_descriptionText.text			= GameText.Get(stringID);
	}
}
