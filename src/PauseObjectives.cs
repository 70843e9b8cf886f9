/*
 * Holds two panels. LostLootDisplay.Show sorts the given crates, resizes the grid cells to fit a
 * set width, destroys the previous clones and spawns up to m_limit crate icons from a hidden
 * template. PauseObjectives.Refresh reads the selected level, the selected challenge and the level
 * outcome from game singletons. It writes the mission title and the main objective with a state
 * marker. It also writes two parallel texts, one line per non-idle objective with goal text: the
 * goals, and their progress or state markers.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using TMPro;

public class LostLootDisplay : MonoBehaviour
{
	public GameObject m_noLootMessage;
	public LostLootItem m_itemTemplate;
	/// <summary>
	/// Upper bound on the cell size when cells are scaled to m_totalWidth.
	/// </summary>
	public int m_maxSize;
	/// <summary>
	/// A value of zero or less keeps the grid's existing cell size.
	/// </summary>
	public int m_totalWidth;
	/// <summary>
	/// Crates past this count are not shown. Because the list is sorted first, the shown ones are
	/// the first in opening order.
	/// </summary>
	public int m_limit = 5;

	public void Show(List<InventoryItem> crates)
	{
		CrateOpeningOrderComparer crateComparer = new CrateOpeningOrderComparer();
		// The sort works in place, so the caller's list is reordered too.
		crates.Sort(crateComparer); // Sorted in the order you should open them.
		bool bNoLoot = crates.Count <= 0;
		
		// Show or hide the no loot message depending on there being no loot.
		if (m_noLootMessage != null)
		{
			m_noLootMessage.SetActive(bNoLoot);
		}

		// Don't show the template as a crate. Just use it to create all the items.
		m_itemTemplate.gameObject.SetActive(false);
		
		float iconSize;
		
		// You can redefine the total width of all the crates.
		// This will change the size of the crates depending on the number of the crates.
		if (m_totalWidth > 0 && crates.Count > 0)
		{
			// For example, a width of 500 with 4 crates gives 125, which is then clamped to
			// m_maxSize.
			iconSize = (float)m_totalWidth / (float)crates.Count;
			iconSize = Mathf.Clamp(iconSize, 0, m_maxSize);

			// Update the grid layout's cell size to reflect the new size.
			var gridLayout = m_itemTemplate.transform.parent.GetComponent<UnityEngine.UI.GridLayoutGroup>();
			if (gridLayout != null)
			{
				gridLayout.cellSize = new Vector2(iconSize, iconSize);
			}
		}
		
		// Destroy all existing items.
		List<GameObject> oldItems = new List<GameObject>();
		Transform itemParent = m_itemTemplate.transform.parent;
		// Old clones are found by their LostLootItem component, skipping the template, and are
		// destroyed in a separate pass after the scan.
		for (int i = 0; i < itemParent.childCount; i++)
		{
            Transform child = itemParent.GetChild(i);
			if (child.GetComponent<LostLootItem>() != null && child != m_itemTemplate.transform)
			{
				oldItems.Add(child.gameObject);
			}
		}
		foreach (GameObject go in oldItems)
		{
			Destroy(go);
		}

		// Create a crate for each item.
		for (int iCrate = 0; iCrate < crates.Count; ++iCrate)
		{            
			if (iCrate < m_limit)
			{
				GameObject crateCopy = GameObject.Instantiate(m_itemTemplate.gameObject) as GameObject;
				crateCopy.transform.SetParent(m_itemTemplate.transform.parent, false);
					
				LostLootItem crate = crateCopy.GetComponent<LostLootItem>();

				ItemQuality quality = crates[iCrate].GetQuality();
				crate.SetQuality(quality);

				crateCopy.SetActive(true);
			}
		}
	}
}

public class PauseObjectives : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI m_missionTitle;
	[SerializeField]
	private TextMeshProUGUI m_mainObjective;
	[SerializeField]
	private TextMeshProUGUI m_mainObjectiveProgress;
	[SerializeField]
	private TextMeshProUGUI m_objectivesList;
	[SerializeField]
	private TextMeshProUGUI m_objectivesProgress;

	public void Refresh()
	{
		string missionTitle = GameData.GetInstance().GetSelectedLevel().GetMissionTitle();
		m_missionTitle.text = missionTitle;

		StringBuilder goalsText = new StringBuilder();
		StringBuilder progressText = new StringBuilder();

		string shortDesc = GameData.GetInstance().GetSelectedChallenge().GetShortDesc();
		m_mainObjective.text = GameText.Get(shortDesc);

		LevelManager levelManager = Game.GetInstance().GetLevelManager();
		// Any outcome other than Success or Failure counts as still active.
		EObjectiveState mainState = EObjectiveState.Active;
		if (levelManager.GetLevelOutcome() == LevelOutcome.Success)
		{
			mainState = EObjectiveState.Success;
		}
		else if (levelManager.GetLevelOutcome() == LevelOutcome.Failure)
		{
			mainState = EObjectiveState.Failure;
		}
		// A null progress string makes the main objective show the neutral marker instead of a
		// count.
		m_mainObjectiveProgress.text = GetProgressText(mainState, null);

		ObjectiveManager objectiveManager = ObjectiveManager.GetInstance();
		int numObjectives = objectiveManager.GetNumObjectives();
		for (int i = 0; i < numObjectives; i++)
		{
			Objective objective = objectiveManager.GetObjective(i);
			// Objectives are skipped when idle or when they have no goal text. Goal and progress
			// are appended together, so line i of both texts refers to the same objective.
			if (!objective.IsIdle())
			{
				string goal = objective.GetGoalString();
				if (goal != null)
				{
					goalsText.Append(goal);
					goalsText.Append("\n");

					string progress = objective.GetProgressString();
					progressText.Append(GetProgressText(objective.GetState(), progress));
					progressText.Append("\n");
				}
			}
		}

		m_objectivesList.text = goalsText.ToString();
		m_objectivesProgress.text = progressText.ToString();
	}

	/// <summary>
	/// Success and failure always give their own coloured sprite markup and ignore the progress
	/// string. Otherwise the method returns the objective's own progress string, or a grey neutral
	/// marker when that string is null.
	/// </summary>
	private string GetProgressText(EObjectiveState state, string progressString)
	{
		string progressText = null;
		if (state == EObjectiveState.Success)
		{
			progressText = " <#00ff00><sprite=3></color><sprite=2>";
		}
		else if (state == EObjectiveState.Failure)
		{
			progressText = " <#ff0000><sprite=7></color><sprite=6>";
		}
		else if (progressString == null)
		{
			progressText = " <#777777><sprite=5></color><sprite=4>";
		}
		else
		{
			progressText = progressString;
		}
		return progressText;
	}
}
