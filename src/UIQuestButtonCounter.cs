/*
 * Sets the quest button's badge each frame: hidden with no quests, the completed count with its
 * highlight flag when any are completed, otherwise the active count.
 */
using UnityEngine;

public class UIQuestButtonCounter : MonoBehaviour
{
	public UINavButtonNotifier m_notifier;

	private void Awake()
	{
		// Hidden until the first Update reads the quest system.
		m_notifier.SetState(false, 0, false);
	}

	private void Update()
	{
		QuestSystem questSys = GameData.GetInstance().GetQuestSystem();
		int numActive = questSys.GetNumActiveQuests();
		int numCompleted = questSys.GetNumCompletedQuests();
		int totalNum = numActive + numCompleted;
		if( totalNum == 0 )
		{
			m_notifier.SetState(false, 0, false);
		}
		else if( numCompleted > 0 )
		{
			m_notifier.SetState(true, numCompleted, true);
		}
		else
		{
			m_notifier.SetState(true, numActive, false);
		}
	}
}
