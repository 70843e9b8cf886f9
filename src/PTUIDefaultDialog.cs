/*
 * Shows a dialog with a title, a message and up to three buttons, all filled from the
 * PTUIDialogDefinition passed to Open. Open stores the definition and sets the title,
 * UpdateMessage and UpdateButtons read the definition, and then the base Open activates the object
 * and resets the result. A button press records its Result value, tells the definition which
 * button was pressed and closes the dialog, so GetResult afterwards holds the choice. Each frame,
 * if exactly one button is visible, the back button presses it.
 */
using UnityEngine;

public class PTUIDefaultDialog : PTUIDialogBase
{
	/// <summary>
	/// Values stored through SetResult. None (-1) matches what the base Open resets the result to,
	/// and the buttons map to 0, 1 and 2.
	/// </summary>
	public enum Result : int
	{
		Aborted = -2,
		None = -1,
		ButtonA = 0,
		ButtonB = 1,
		ButtonC = 2,
	}

	[SerializeField]
	public PTUIDialogDefinition m_definition;

	[SerializeField]
	public PTTextStringID m_title;

	[SerializeField]
	public PTTextStringID m_message;
	
	[SerializeField]
	public PTTextStringID m_buttonAText;
	
	[SerializeField]
	public PTTextStringID m_buttonBText;
	
	[SerializeField]
	public PTTextStringID m_buttonCText;
	
	[SerializeField]
	public GameObject m_buttonA;

	[SerializeField]
	public GameObject m_buttonB;

	[SerializeField]
	public GameObject m_buttonC;
	
	public virtual void UpdateMessage()
	{
		// A null or empty message ID passes null to SetMessage, which clears the string part and
		// keeps only the extended text.
		if(m_definition.GetMessageStringID()!=null && m_definition.GetMessageStringID()!=string.Empty)
		{
			this.SetMessage( m_definition.GetMessageStringID(), m_definition.GetExtendedMessage() );
		}
		else
		{
			this.SetMessage( null, m_definition.GetExtendedMessage() );
		}
	}
	
	public virtual void UpdateButtons()
	{
		PTUIDialogDefinition definition = m_definition;

		if(this.m_buttonA != null)
		{
			// Each slot is hidden first so a button from an earlier definition does not stay
			// visible when the new definition has no ID for it. Slots with no object assigned are
			// skipped.
			this.m_buttonA.SetActive(false);
			
			if(definition.GetButtonAStringID()!=null && definition.GetButtonAStringID()!=string.Empty )
			{
				this.EnableButtonA( definition.GetButtonAStringID() );
			}
		}
		
		if(this.m_buttonB != null)
		{
			this.m_buttonB.SetActive(false);
			
			if(definition.GetButtonBStringID()!=null && definition.GetButtonBStringID()!=string.Empty )
			{
				this.EnableButtonB( definition.GetButtonBStringID() );
			}
		}
		
		if(this.m_buttonC != null)
		{
			this.m_buttonC.SetActive(false);
			
			if(definition.GetButtonCStringID()!=null && definition.GetButtonCStringID()!=string.Empty )
			{
				this.EnableButtonC( definition.GetButtonCStringID() );
			}
		}
	}
	
	protected override void Update()
	{
		base.Update();
		
		int count = 0;
		if(m_buttonA!=null && m_buttonA.activeSelf)
		{
			count++;
		}
		if(m_buttonB!=null && m_buttonB.activeSelf)
		{
			count++;
		}
		if(m_buttonC!=null && m_buttonC.activeSelf)
		{
			count++;
		}
		
		// With two or three visible buttons the back button does nothing here.
		if(count==1 && Global.BackButtonPressed())
		{
			if(m_buttonA!=null && m_buttonA.activeSelf)
			{
				PushButtonA();
			}
			else if(m_buttonB!=null && m_buttonB.activeSelf)
			{
				PushButtonB();
			}
			else if(m_buttonC!=null && m_buttonC.activeSelf)
			{
				PushButtonC();
			}
		}
	}

	public override void Open(PTUIDialogDefinition def)
	{
		this.m_definition = def;

		// An empty title ID leaves the title text as it was.
		if(def.GetTitleStringID()!=null && def.GetTitleStringID()!=string.Empty)
		{
			m_title.StringID = def.GetTitleStringID();
			m_title.RefreshTextFromStringID();
		}
		
		UpdateMessage();
		UpdateButtons();
		
		Open();
	}
	
	public void PushButtonA()
	{
		SetResult((int)Result.ButtonA);
		m_definition.PressButtonA();
		Close();
	}
	public void PushButtonB()
	{
		SetResult((int)Result.ButtonB);
		m_definition.PressButtonB();
		Close();
	}
	public void PushButtonC()
	{
		SetResult((int)Result.ButtonC);
		m_definition.PressButtonC();
		Close();
	}
	
	public void EnableButtonA(string strID)
	{
		m_buttonA.SetActive(true);
		m_buttonAText.StringID = strID;
		m_buttonAText.RefreshTextFromStringID();
	}
	
	public void EnableButtonB(string strID)
	{
		m_buttonB.SetActive(true);
		m_buttonBText.StringID = strID;
		m_buttonBText.RefreshTextFromStringID();
	}
	
	public void EnableButtonC(string strID)
	{
		m_buttonC.SetActive(true);
		m_buttonCText.StringID = strID;
		m_buttonCText.RefreshTextFromStringID();
	}

	public virtual void SetMessage(string strID, string extendedMsg)
	{
		if(strID==null)
		{
			m_message.enabled = false;
			m_message.TMProObject.text = string.Empty;
		}
		else
		{
			m_message.enabled = true;
			m_message.StringID = strID;
			m_message.RefreshTextFromStringID();
		}
		
		// The extended text is appended after a space even when the message was cleared, so a null
		// ID with extended text "X" gives " X".
		if(extendedMsg != null)
		{
			m_message.TMProObject.text = m_message.TMProObject.text + " " + extendedMsg;
		}
	}
}
