/*
 * Quest-complete popup: SetUp puts the quest's formatted description, which includes its target,
 * into the name label.
 */
using UnityEngine;
using TMPro;

public class UIQuestCompleteNotification : UINotification
{
	[SerializeField] private TextMeshProUGUI m_questTypeCompleteLabel = null;
	[SerializeField] private TextMeshProUGUI m_questNameLabel = null;

	private void Awake()
	{
	}

	public void SetUp( QuestTypeBase quest, EQuestSlot slot )
	{
		m_questNameLabel.text = quest.GetFormattedDescription();
	}
}
