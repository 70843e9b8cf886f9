/*
 * Holds a quest and slot until SetUpNotification runs, then casts its notification to
 * UIQuestCompleteNotification and passes both to SetUp.
 */
using UnityEngine;

public class UIQuestCompleteNotificationData : PTUINotificationData
{
	private QuestTypeBase	m_quest;
	private	EQuestSlot		m_slot;

	public UIQuestCompleteNotificationData( PTUINotification notification, QuestTypeBase quest, EQuestSlot slot ) : base( notification )
	{
		m_quest	= quest;
		m_slot	= slot;
	}

	public override void SetUpNotification()
	{
		PTUINotification		notif = GetNotification();
		UIQuestCompleteNotification	questNotif = notif as UIQuestCompleteNotification;

		questNotif.SetUp( m_quest, m_slot );
	}
}
