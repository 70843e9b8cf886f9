/*
 * Polls Google Play Games authentication every frame and relabels the button to sign in or sign
 * out when the state changes. OnEnable writes the label for the stored state. Before the first
 * Update, that state is still Unknown, so the placeholder text shows until the first poll replaces
 * it.
 */
using UnityEngine;

public class UIGameServicesButton : MonoBehaviour {

	private enum GPGSState {
		Unknown,
		Connected,
		Disconnected,
	}

	private GPGSState		m_state = GPGSState.Unknown;

	public PTTextMeshPro		m_label;

	void Update () {

		GPGSState newState			= GPGSState.Unknown;
		bool authenticated			= PTGPGServicesManager.GetInstance().IsAuthenticated();
		newState					= authenticated ? GPGSState.Connected : GPGSState.Disconnected;

		if(newState != m_state)
		{
			m_state					= newState;

			UpdateLabel();
		}
	}

	void OnEnable()
	{
		UpdateLabel();
	}

	private void UpdateLabel()
	{
		switch(m_state)
		{
			case GPGSState.Disconnected:
				m_label.text		= GameText.Get("STR_SOCIAL_GPGS_SIGNIN");
				break;

			case GPGSState.Connected:
				m_label.text		= GameText.Get("STR_SOCIAL_GPGS_SIGNOUT");
				break;

			case GPGSState.Unknown:
				m_label.text		= "## ANDROID-ONLY ##";
				break;
		}
	}
}
