/*
 * Shows the advisor's remaining requirements as a selectable list and the advisor's actions
 * beneath them. Refresh shows the requirement list when any remain, otherwise a message chosen by
 * whether the wargear screen is in Deploy mode, and always rebuilds the action list. Pressing a
 * requirement calls SelectRequirement, which marks it, makes it the advisor's current requirement
 * and then rebuilds the actions so they are read after that change.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crafting_AdvisorArea : MonoBehaviour
{
	[SerializeField]
	private PTTextMeshPro m_noRequirementsText;
	
	[SerializeField]
	private GameObject m_requirementsScrollArea;
	[SerializeField]
	private GameObject m_requirementsList;
	[SerializeField]
	private GameObject m_requirementTemplate;
	
	[SerializeField]
	private GameObject m_actionsScrollArea;
	[SerializeField]
	private GameObject m_actionsList;
	[SerializeField]
	private GameObject m_actionsTemplate;

	public void Refresh()
	{
        WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
		if (wargearAdvisor.GetNumRequirementsRemaining() > 0)
		{
			m_requirementsScrollArea.SetActive(true);
			m_noRequirementsText.gameObject.SetActive(false);
			RefreshRequirements(wargearAdvisor);
		}
		else
		{
			m_requirementsScrollArea.SetActive(false);
			m_noRequirementsText.gameObject.SetActive(true);
			if (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy)
			{
				m_noRequirementsText.text = GameText.Get("STR_ADVISOR_REQUIREMENTS_DONE");
			}
			else
			{
				m_noRequirementsText.text = GameText.Get("STR_ADVISOR_NO_REQUIREMENTS");
			}
		}
		RefreshActions();
	}
	private void RefreshRequirements(WargearAdvisor advisor)
	{
		int numRequirementsRemaining = advisor.GetNumRequirementsRemaining();
		// Repopulating makes the child count match, which UpdateRequirementsList relies on when it
		// indexes children 0 to count-1.
		PTUIObjectListHelper.RepopulateObjectList(numRequirementsRemaining, m_requirementTemplate, m_requirementsList);
		if (numRequirementsRemaining > 0)
		{
			// Each full refresh selects the first requirement again.
			int selected = 0;
			UpdateRequirementsList(selected);
		}
		// Scrolls the list back to its start.
		m_requirementsScrollArea.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
	}
	public void SelectRequirement(int requirementIndex)
	{
		UpdateRequirementsList(requirementIndex);
		RefreshActions();
		// A new requirement's actions start scrolled to the beginning.
		m_actionsScrollArea.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
	}
	private void UpdateRequirementsList(int selected)
	{
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
        int childCount = advisor.GetNumRequirementsRemaining();
		for (int i = 0; i < childCount; i++)
		{
			GameObject gameObject = m_requirementsList.transform.GetChild(i).gameObject;
			Crafting_AdvisorRequirement component = gameObject.GetComponent<Crafting_AdvisorRequirement>();

			component.Refresh(advisor.GetRequirementItem(i), i, (i == selected));
		}
		advisor.ChangeCurrentRequirement(selected, true);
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
}
