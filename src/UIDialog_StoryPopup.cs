/*
 * Plays a scripted conversation as pages of character speech popups, one or two boxes at a time.
 * SetUp takes the page texts, character image names and voice bank from an InterventionPopup's
 * custom scene, and must run before Open, which shows the first page. Update runs a small state
 * machine: the slots of a page open one after another with a short delay, a screen touch closes
 * the page, and once the closing boxes are idle the next page opens or the intervention is
 * cleared. m_popupIndex (next page) and m_focusIndex (next slot) are the shared cursors that all
 * these steps advance.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Definition for story popup UI dialog class
/// </summary>
public class UIDialog_StoryPopup : PTUIDialogBase
{
	//-----------------------------------------------------------------------------
	
	[SerializeField]
	private HUDMissionDialogPopup[] m_dialogPopup = null;
	[SerializeField]
	private HUDMissionDialogPopupAdjuster[] m_dialogPopupAdjuster = null;
	[SerializeField]
	private Sprite[] m_characterSprites = null;

	/// <summary>
	/// Phases of the paging loop. Normal waits for a touch. Delay staggers the opening of the next
	/// slot on the same page. WaitForClear waits for closing boxes before the next page opens.
	/// Continue opens the next popup on the following frame.
	/// </summary>
	private enum State
	{
		Normal,
		Delay,
		WaitForClear,
		Continue,
	}

	//TutorialCallOut input button
	private	TutorialCallOut	m_tutorialCallOut;
	
	private InterventionPopup m_interventionPopup;
	private string[] m_textStrings;
	private string[] m_imageStrings;
	/// <summary>
	/// Index of the next entry in both m_textStrings and m_imageStrings, which are read with the
	/// same index, so there must be at least as many images as texts.
	/// </summary>
	private int m_popupIndex;
	/// <summary>
	/// Per slot, true when ClosePopups kept that box open because the next page shows the same
	/// character image; WaitForClear does not wait on those slots.
	/// </summary>
	private bool[] m_continuing;
	private int m_focusIndex;
	private int m_numSimulataneousPopups;
	private State m_state;
	private float m_timer;
	[SerializeField]
	private Vector3 m_singlePopupPosition;
	private const float WaitTime = 0.2f;
	private Vector3[] m_originalPosition;
	private PTAudioBank	m_audioBank;
	private string m_audioBankName;

	//--------------------------------------------------------------------------
	void Awake() {
		// The inspector positions are stored so that two-character pages can put each box back in
		// its own place after a single-character page moved it to m_singlePopupPosition.
		m_continuing = new bool[m_dialogPopup.Length];
		m_originalPosition = new Vector3[m_dialogPopup.Length];
		for( int i = 0; i < m_dialogPopup.Length; ++i )
		{
			m_originalPosition[i] = m_dialogPopup[i].transform.localPosition;
		}
	}

	//--------------------------------------------------------------------------
	public virtual void SetUp(InterventionPopup scene)
	{
		m_tutorialCallOut = TutorialCallOut.GetInstance();
		m_interventionPopup = scene;
		
		PTUICustomLayoutScene popupData = scene.CustomScene;
		if (popupData != null)
		{
			//Load audio if it isn't already
			m_audioBankName = scene.CustomScene.AudioBank;
			// The voice bank is loaded only when a name is set and that bank is not already
			// registered; the resource path adds an English-locale suffix to the name.
			if( m_audioBankName != null && !PTAudio.GetInstance().GetLoadedAudioBanks().ContainsKey( m_audioBankName ) )
			{
				m_audioBank = Resources.Load( "Audio/AudioBanks/VO/" + m_audioBankName + "_en_GB", typeof( PTAudioBank ) ) as PTAudioBank;
				if( m_audioBank != null )
				{
					PTAudio.GetInstance().LoadAudioBank( m_audioBank );
				}
			}
			
			// Grab the strings
			m_textStrings = popupData.Strings;
			m_imageStrings = popupData.Images;

			// Only "TwoCharacter" gives two slots per page; "NoCharacter" and every other layout,
			// including the "OneCharacter" layout built by ThrowFakeStoryPopup, give one.
			if (popupData.Layout == "NoCharacter")
			{
				m_numSimulataneousPopups = 1;
			}
			else if (popupData.Layout == "TwoCharacter")
			{
				m_numSimulataneousPopups = 2;
			}
			else
			{
				m_numSimulataneousPopups = 1;
			}
		}

	}
	
	//--------------------------------------------------------------------------
	public override void Open()
	{
		m_tutorialCallOut.Close();
		m_focusIndex = 0;
		m_popupIndex = 0;
		base.Open ();
		OpenNextPopup();
	}

	//--------------------------------------------------------------------------
	//Use this method to close from a button instead base::close.
	public void CloseAndClearIntervention()
	{		
		// A non-empty button name hands the intervention back to the tutorial callout, which Open
		// closed.
		if( m_interventionPopup.ButtonName != null && m_interventionPopup.ButtonName != string.Empty )
		{
			m_tutorialCallOut.Open( m_interventionPopup );
		}
		
		if (m_interventionPopup.TriggerToolTips)
		{
			UIFrontEndScreen currentScreen = PTUIScreenManager.GetInstance().GetCurrentScreen() as UIFrontEndScreen;
			if (currentScreen != null)
			{
				currentScreen.TriggerInterventionToolTips();
			}
		}
		
		PTInterventionSystem.ClearIntervention();

		//We don't want to close the screen if it's a dialogue only intervention popup.
		if( m_interventionPopup.CustomScene.Layout != "ButtonOnly" )
		{
			base.Close();
		}
	}

	//--------------------------------------------------------------------------------
	protected override void Update()
	{
		base.Update();
		
		if(m_state == State.Delay)
		{
			// m_focusIndex is at least 1 here because OpenNextPopup has just advanced it; the
			// delay only counts down after the box it opened reports IsWaiting.
			if (m_dialogPopup[m_focusIndex - 1].IsWaiting())
			{
				if (m_timer < 0)
				{
					OpenNextPopup();
				}
				else
				{
					m_timer -= RealTime.deltaTime;
				}
			}
		}
		else if (m_state == State.Continue)
		{
			OpenNextPopup();
		}
		else if (m_state == State.WaitForClear)
		{
			// Slots marked as continuing are skipped, so a character who also speaks on the next
			// page keeps its box while the other boxes close.
			bool allClosed = true;
			for (int i = 0; i < m_dialogPopup.Length; ++i)
			{
				if (!m_continuing[i] && !m_dialogPopup[i].IsIdle())
				{
					allClosed = false;
					break;
				}
			}
			
			if (allClosed)
			{
				if( m_popupIndex < m_textStrings.Length )
				{
					OpenNextPopup();
				}
				else
				{
					CloseAndClearIntervention();
					m_state = State.Normal;
				}
			}
		}
	}
	
	//--------------------------------------------------------------------------------
	private void OpenNextPopup()
	{
		Sprite sprite = FindCharacterSprite( m_imageStrings[m_popupIndex] );
		string text = m_textStrings[m_popupIndex];
		// An empty text still shows the character, but the adjuster is told there is no dialogue.
		m_dialogPopupAdjuster[m_focusIndex].SetDialogueOn( text != string.Empty );
		m_dialogPopup[m_focusIndex].Show( sprite, text, -1f, true, m_audioBankName, true );
		Vector3 offset = Vector3.zero;
		if (m_interventionPopup.DialogOffset != null && m_focusIndex < m_interventionPopup.DialogOffset.Length)
		{
			offset = m_interventionPopup.DialogOffset[m_focusIndex];
		}
		if (m_numSimulataneousPopups == 1)
		{
			m_dialogPopup[m_focusIndex].transform.localPosition = m_singlePopupPosition + offset;
		}
		else
		{
			m_dialogPopup[m_focusIndex].transform.localPosition = m_originalPosition[m_focusIndex] + offset;
		}
		m_focusIndex++;
		m_popupIndex++;
		// Example with TwoCharacter and 3 texts: Open fills slot 0 (cursors become 1,1) and enters
		// Delay. Update fills slot 1 (2,2) and stops at Normal. After a touch, page two fills slot
		// 0 with text 2 (1,3) and stops, because 3 is not below 3.
		if (m_focusIndex < m_numSimulataneousPopups && m_popupIndex < m_textStrings.Length)
		{
			m_state = State.Delay;
			m_timer = WaitTime;
		}
		else
		{
			m_state = State.Normal;
		}
	}
	
	//--------------------------------------------------------------------------------
	private void ClosePopups()
	{
		for (int i = 0; i < m_numSimulataneousPopups; ++i)
		{
			// Slot i compares the image of the next page's entry with the image it shows now,
			// which is m_numSimulataneousPopups entries back. A match keeps the box open; a
			// mismatch, or no next entry, clears it. The argument to Clear is true only when no
			// pages remain.
			if( m_popupIndex + i >= m_imageStrings.Length || m_imageStrings[m_popupIndex + i] != m_imageStrings[m_popupIndex + i - m_numSimulataneousPopups] )
			{
				m_dialogPopup[i].Clear(m_popupIndex >= m_imageStrings.Length);
				m_continuing[i] = false;
			}
			else
			{
				m_continuing[i] = true;
			}
			
			//This bit is essential.  It stops the VO from continuing playing after the box closes.
			if( m_popupIndex + i >= m_imageStrings.Length || m_textStrings[m_popupIndex + i] == string.Empty )
			{
				m_dialogPopup[i].FadeVOAudio();
			}
		}
		
		m_focusIndex = 0;
		m_state = State.WaitForClear;
	}
	
	//--------------------------------------------------------------------------------
	private Sprite FindCharacterSprite(string name)
	{
		Sprite sprite = null;
		// Matches on the sprite asset name. An unknown name falls back to the first sprite, so the
		// array must not be empty.
		for (int i = 0; i < m_characterSprites.Length; ++i)
		{
			if (m_characterSprites[i].name == name)
			{
				sprite = m_characterSprites[i];
				break;
			}
		}
		if (sprite == null)
		{
			sprite = m_characterSprites[0];
		}
		return sprite;
	}
	
	//--------------------------------------------------------------------------------
	public void TouchedScreen()
	{
		// Touches are ignored while slots are still opening or boxes are still closing, so a page
		// can only be dismissed once it is fully shown.
		if( m_state == State.Normal )
		{
			ClosePopups();
		}
	}
	
	//--------------------------------------------------------------------------
	public static void ThrowFakeStoryPopup( string messageStrID, string character )
	{
		// Builds a one-page scene from a single text id and character image, then sets up the
		// listed dialog and queues it with a solid background.
		UIDialog_StoryPopup dialog = (UIDialog_StoryPopup)PTUIDialogManager.GetListedDialog( "UIDialog_StoryPopup" );

		InterventionPopup ip = new InterventionPopup();
		ip.CustomScene = new PTUICustomLayoutScene();
		ip.CustomScene.Name = "Temporary";
		ip.CustomScene.Images = new string[1];
		ip.CustomScene.Images[0] = character;
		ip.CustomScene.Strings = new string[1];
		ip.CustomScene.Strings[0] = messageStrID;
		ip.CustomScene.Layout = "OneCharacter";

		dialog.SetUp( ip );
		PTUIDialogManager.QueueDialog( dialog, PTUIDialogManager.BackgroundMode.Solid );
	}
}
