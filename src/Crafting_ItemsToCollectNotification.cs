/*
 * Shows the crafting notifier with the count of completed pipelines when there are any, and hides
 * it otherwise.
 */
using UnityEngine;



public class Crafting_ItemsToCollectNotification : MonoBehaviour
{
	[SerializeField]
	private UINavButtonNotifier m_craftingNotification;
	public void Refresh()
	{
		int numCompletedPipelines = GameData.GetInstance().GetCraftingData().GetNumCompletedPipelines();
		if (numCompletedPipelines > 0)
		{
			m_craftingNotification.SetState(true, numCompletedPipelines, true);
		}
		else
		{
			m_craftingNotification.SetState(false, 1, false);
		}
	}
}
