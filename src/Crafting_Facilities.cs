/*
 * Shows what the current crafting level allows, formatting the level and its FacilityGL entry,
 * which is indexed by that level.
 */
using UnityEngine;

public class Crafting_Facilities : MonoBehaviour
{
	[SerializeField]
	private PTTextMeshPro m_facilitesLevelText;
	[SerializeField]
	private PTTextMeshPro m_facilitesInfoText;

	public void Refresh()
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int craftingLevel = craftingData.GetCraftingLevel();
		int gl = CoreValues.Get().FacilityGL[craftingLevel];
		m_facilitesInfoText.text = string.Format(GameText.Get("STR_ALLOWS_CRAFTING_TO_X"), craftingLevel, gl);
	}
}
