/*
 * Shows the currency gained from scrapping as a notification. UIScrapCompleteNotificationData
 * stores the currency type and amount, and SetUpNotification passes them to the
 * UIScrapCompleteNotification component, which formats them with GetPlusCurrencyString and makes
 * the label visible.
 */
using TMPro;
using UnityEngine;

//=================================================================================
// A notification which is created when the dome has completed scrapping something
//=================================================================================
public class UIScrapCompleteNotification : UINotification
{
	//-------------------------------------------------------------
	// Private members
	//-------------------------------------------------------------
	[SerializeField]
	TextMeshProUGUI					m_currencyText		= null;

	//-------------------------------------------------------------
	// Public methods
	//-------------------------------------------------------------
	public void SetUp(ECurrencyType type, int value)
	{
		// Only Soft is kept as soft currency; any other type is displayed as Hard.
		if(type == ECurrencyType.Soft)
		{
			m_currencyText.text = GameText.GetPlusCurrencyString(ECurrencyType.Soft, value);
		}
		else
		{
			m_currencyText.text = GameText.GetPlusCurrencyString(ECurrencyType.Hard, value);
		}
		// The label is activated only once its text has been set.
		m_currencyText.gameObject.SetActive(true);
	}
}

public class UIScrapCompleteNotificationData : PTUINotificationData
{
	//-------------------------------------------------------------
	// Public methods
	//-------------------------------------------------------------
	public UIScrapCompleteNotificationData(PTUINotification notification, ECurrencyType type, int value) : base(notification)
	{
		m_type	= type;
		m_value = value;
	}
		
	public override void SetUpNotification()
	{
		PTUINotification notification = GetNotification();
		// The as cast yields null for any other notification type, so the notification passed to
		// the constructor must be a UIScrapCompleteNotification.
		UIScrapCompleteNotification component = notification as UIScrapCompleteNotification;
		component.SetUp(m_type, m_value);
	}

	//-------------------------------------------------------------
	// Private members
	//-------------------------------------------------------------
	ECurrencyType							m_type;
	int										m_value;
}
