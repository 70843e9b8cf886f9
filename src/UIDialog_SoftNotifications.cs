/*
 * Dialog that asks the player about notifications. The message depends on a category stored
 * through SetCategory, which must be called before Open, because Open reads it. None and any
 * category without a case fall back to a confirmation text. Only the message goes through
 * ReplaceTokens. Accept calls AcceptNotifications for any category except None, calls
 * JumpToiOSSettings for None, and closes the dialog either way.
 */
using UnityEngine;

public class UIDialog_SoftNotifications : PTUIDialogBase
{
	[SerializeField] private PTTextMeshPro			m_title			= null;
	[SerializeField] private PTTextMeshPro			m_message		= null;

	private GameDataNotifications.SoftNotificationMessage 				m_softNotificationMessage;

	public override void Open()
	{
		base.Open();

		string						title								= GameText.Get("STR_SOFT_NOTIFICATION_TITLE");
		string						message								= "";

		switch(m_softNotificationMessage)
		{
		case GameDataNotifications.SoftNotificationMessage.Crafting:
			message							= GameText.Get("STR_SOFT_NOTIFICATION_FORGING");
			break;
		case GameDataNotifications.SoftNotificationMessage.Patrol:
			message							= GameText.Get("STR_SOFT_NOTIFICATION_PATROLS");
			break;
		case GameDataNotifications.SoftNotificationMessage.Repairs:
			message							= GameText.Get("STR_SOFT_NOTIFICATION_REPAIRS");
			break;
		case GameDataNotifications.SoftNotificationMessage.SupplyRun:
			message							= GameText.Get("STR_SOFT_NOTIFICATION_SALVAGE");
			break;
		default:
			message							= GameText.Get("STR_SOFT_NOTIFICATION_CONFIRM");
			break;
		}

		m_title.text					= title;
		m_message.text					= GameText.ReplaceTokens(message);
	}

	public void SetCategory(GameDataNotifications.SoftNotificationMessage msg	)
	{
		m_softNotificationMessage		= msg;
	}

	public void Accept()
	{
		// Jump if sending to settings
		if(m_softNotificationMessage != GameDataNotifications.SoftNotificationMessage.None)
		{
			UIActions.GetInstance().AcceptNotifications();
		}
		else
		{
			UIActions.GetInstance().JumpToiOSSettings();
		}

		Close();
	}
}
