using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// What a dialog shows and does: its title, message and button labels (string IDs), an extended
/// message added after the message, and the event each button raises. QueueDialog opens the
/// definition's dialog with it (the default dialog when it has none).
/// </summary>
public class PTUIDialogDefinition : MonoBehaviour
{
	[SerializeField] private PTUIDialogBase m_dialog;
	[SerializeField] private string m_titleStringID;
	[SerializeField] private string m_messageStringID;
	[SerializeField] private string m_buttonAStringID;
	[SerializeField] private string m_buttonBStringID;
	[SerializeField] private string m_buttonCStringID;
	[SerializeField] private UnityEvent m_onButtonA = new UnityEvent();
	[SerializeField] private UnityEvent m_onButtonB = new UnityEvent();
	[SerializeField] private UnityEvent m_onButtonC = new UnityEvent();

	private string m_extendedMessage;
	private bool m_buttonBDisabled;

	public PTUIDialogBase GetDialog()
	{
		return m_dialog;
	}

	public void SetDialog( PTUIDialogBase dialog )
	{
		m_dialog = dialog;
	}

	public string GetTitleStringID()
	{
		return m_titleStringID;
	}

	public string GetMessageStringID()
	{
		return m_messageStringID;
	}

	public void SetMessageStringID( string strID )
	{
		m_messageStringID = strID;
	}

	public string GetExtendedMessage()
	{
		return m_extendedMessage;
	}

	public void SetExtendedMessage( string message )
	{
		m_extendedMessage = message;
	}

	public string GetButtonAStringID()
	{
		return m_buttonAStringID;
	}

	/// <summary>
	/// Null while button B is disabled, so the dialog doesn't show it.
	/// </summary>
	public string GetButtonBStringID()
	{
		return m_buttonBDisabled ? null : m_buttonBStringID;
	}

	public string GetButtonCStringID()
	{
		return m_buttonCStringID;
	}

	public void DisableButtonB( bool disable )
	{
		m_buttonBDisabled = disable;
	}

	/// <summary>
	/// The event replaces what button A did before.
	/// </summary>
	public void SetOnButtonAEvent( UnityEvent onPress )
	{
		m_onButtonA = onPress;
	}

	public void SetOnButtonBEvent( UnityEvent onPress )
	{
		m_onButtonB = onPress;
	}

	public void PressButtonA()
	{
		Raise( m_onButtonA );
	}

	public void PressButtonB()
	{
		Raise( m_onButtonB );
	}

	public void PressButtonC()
	{
		Raise( m_onButtonC );
	}

	private static void Raise( UnityEvent onPress )
	{
		onPress.Invoke();
	}
}
