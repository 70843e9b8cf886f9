/*
 * Polls the Facebook login state every frame and rewrites the label only when the state changes.
 * The label is looked up lazily on this object. Because the state starts as Unknown, the first
 * frame that has a label always writes text. In invite mode, a connected user sees the invite
 * text; otherwise, the disconnect text.
 */
using UnityEngine;

public class UIFacebookButtonText : MonoBehaviour {

	private PTTextMeshPro		m_label;

	[SerializeField] private bool m_switchToInviteText;

	private enum FBState {
		Unknown,
		Connected,
		Disconnected,
	}
	
	private FBState	m_state = FBState.Unknown;


	void Update () {
		if(m_label == null)
		{
			m_label						= GetComponent<PTTextMeshPro>();
		}

		FBState newState				= FBState.Disconnected;

		// Check for facebook state
		if(PTFacebook.IsLoggedIn())
		{
			newState = FBState.Connected;
		}

		// Check if state's changed, and update button text
		if(m_label != null && newState != m_state)
		{
			m_state						= newState;

			string gameText;

			if (m_switchToInviteText)
			{
				gameText = (m_state == FBState.Connected) ?  "STR_FB_INVITE_FRIENDS" : "STR_FBCONNECT" ;
			}
			else
			{
				gameText = (m_state == FBState.Connected) ? "STR_FBDISCONNECT" : "STR_FBCONNECT" ;
			}
			
			m_label.text				= GameText.Get(gameText);
		}
	}
}
