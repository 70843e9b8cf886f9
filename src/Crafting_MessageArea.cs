/*
 * Explains why crafting cannot start. With a free pipeline the problem is a lack of items, so the
 * advisor's actions area is shown; with no free pipeline a different message is shown and the
 * actions area hidden. The action list is rebuilt from the advisor in both cases.
 */
using UnityEngine;

public class Crafting_MessageArea : MonoBehaviour
{
	[SerializeField]
	private PTTextMeshPro m_messageText;
	[SerializeField]
	private GameObject m_actionsAreaParent;
	[SerializeField]
	private GameObject m_actionsScrollArea;
	[SerializeField]
	private GameObject m_actionsList;
	[SerializeField]
	private GameObject m_actionsTemplate;
	public void Refresh()
	{
        WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int firstFreePipeline = craftingData.GetFirstFreePipeline();
		if (firstFreePipeline >= 0)
		{
			m_messageText.text = GameText.Get("STR_NOT_ENOUGH_ITEMS_FOR_CRAFTING");
			m_actionsAreaParent.SetActive(true);
		}
		else
		{
			m_messageText.text = GameText.Get("STR_NO_PIPELINES_AVAILABLE");
			m_actionsAreaParent.SetActive(false);
		}
		// Rebuilt even when its parent area is hidden.
		RefreshActions();
	}
	private void RefreshActions()
	{
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
        int numActions = advisor.GetNumActions();
		PTUIObjectListHelper.RepopulateObjectList(numActions, m_actionsTemplate, m_actionsList);
		for (int i = 0; i < numActions; i++)
		{
			GameObject gameObject = m_actionsList.transform.GetChild(i).gameObject;
			Crafting_AdvisorAction component = gameObject.GetComponent<Crafting_AdvisorAction>();
			component.Refresh(advisor.GetAction(i));
		}
	}
	public void GoToPatrols()
	{
	}
	public void GoToChapter()
	{
	}
	/// <summary>
	/// Same navigation as the advisor action's chapter and patrol actions: choose the mission and
	/// first challenge, deactivate the advisor, open the campaign map with Home as its back screen.
	/// </summary>
	private void GoToSuggestedMission(int suggestedMission)
	{
		UIActions_Missions.GetInstance().SetCurrentMission(suggestedMission);
		UIActions_Missions.GetInstance().SetSelectedChallengeIndex(0);
		FrontEnd.GetInstance().GetWargearAdvisor().Deactivate();
		UIActions.GetInstance().GoToScreen("CampaignMap");
		PTUIScreenManager.GetInstance().SetBackScreen("CampaignMap", "Home");
	}
}
