/*
 * Builds the row of advisor action buttons from the WargearAdvisor's current actions and
 * highlights the ones to draw attention to. Refresh rebuilds the list and scrolls it back to the
 * position captured in Awake, while RefreshHurryTimerOnly rebuilds it without touching the scroll.
 * RefreshActions matches each child of the list to the advisor action with the same index.
 */
using UnityEngine;
using UnityEngine.UI;

//=================================================================================
// The Advisor Hotlinks section: the buttons that links to other sections (active actions, workshop, upgrade forge)
//=================================================================================
public class WargearAdvisorHotlinks : MonoBehaviour
{
	//-------------------------------------------------------------
	// Private members
	//-------------------------------------------------------------
	[SerializeField]
	ScrollRect		m_actionsScrollArea = null;
	[SerializeField]
	GameObject		m_actionsList = null;
	[SerializeField]
	GameObject		m_actionsTemplate = null;

	/// <summary>
	/// Holds the scroll position the area had when Awake ran; Refresh restores it.
	/// </summary>
	float			m_scrollResetPosition = 0.0f;

	//-------------------------------------------------------------
	// Public methods
	//-------------------------------------------------------------
	void Awake()
	{
		m_scrollResetPosition = m_actionsScrollArea.horizontalNormalizedPosition;
	}

	public void Refresh()
	{
		RefreshActions();
		m_actionsScrollArea.GetComponent<ScrollRect>().horizontalNormalizedPosition = m_scrollResetPosition;
	}

	public void RefreshHurryTimerOnly()
	{
		RefreshActions();
	}

	//-------------------------------------------------------------
	// Private methods
	//-------------------------------------------------------------
	void RefreshActions()
	{
		WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
		int numActions = wargearAdvisor.GetNumActions();
		// After this call the list is expected to have at least numActions children, in the same
		// order as the advisor's actions.
		PTUIObjectListHelper.RepopulateObjectList(numActions, m_actionsTemplate, m_actionsList);
		
		Crafting_AdvisorAction hurryAction		= null;
		Crafting_AdvisorAction collectAction	= null;
		Crafting_AdvisorAction upgradeAction	= null;
		Crafting_AdvisorAction newAction		= null;
		for (int i = 0; i < numActions; ++i)
		{
			GameObject go = m_actionsList.transform.GetChild(i).gameObject;
			Crafting_AdvisorAction action = go.GetComponent<Crafting_AdvisorAction>();
			WargearAdvisorAction actionData = wargearAdvisor.GetAction(i);
			action.Refresh(actionData);
			// Every highlight is cleared first so that only the choices made after the loop stay
			// lit.
			action.HighlightButton(false);

			WargearAdvisorActionType actionType = actionData.GetActionType();
			go.name = "WargearAdvisorHotlink_" + actionType.ToString();
			// If two actions share a type, the later index overwrites the earlier one, so only the
			// last of them can be highlighted.
			switch (actionType)
			{
				case WargearAdvisorActionType.CollectItem:
				{
					collectAction = action;
					break;
				}
				case WargearAdvisorActionType.UpgradeItem:
				{
					upgradeAction = action;
					break;
				}
				case WargearAdvisorActionType.CraftNewItem:
				{
					newAction = action;
					break;
				}
				case WargearAdvisorActionType.HurryPipeline:
				{
					hurryAction = action;
					break;
				}
			}
		}

		// Depending on what's available, highlight the buttons
		if (collectAction != null)
		{
			// Only one of collect, hurry and upgrade is lit, in that priority; for example, with
			// hurry and upgrade present but no collect, only hurry lights up.
			collectAction.HighlightButton(true);
		}
		else if (hurryAction != null)
		{
			hurryAction.HighlightButton(true);
		}
		else if (upgradeAction != null)
		{
			upgradeAction.HighlightButton(true);
		}
		if (newAction != null)
		{
			// Crafting a new item is highlighted independently of the chain above, so up to two
			// buttons can be lit at once.
			newAction.HighlightButton(true);
		}
	}
}
