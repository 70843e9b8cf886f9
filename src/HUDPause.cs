/*
 * Shows or hides the pause button through a four-state machine: ToggleButton starts Enabling or
 * Disabling, and Update sets the image alpha and then completes the transition.
 */
using UnityEngine;
using UnityEngine.UI;


public class HUDPause : MonoBehaviour
{        
    [SerializeField] private Button m_button = null;
    [SerializeField] private Image m_ButtonImage = null;

    private enum EHUDPauseState 
    {
        Enabled,
        Enabling,
        Disabled,
        Disabling
    }

    /// <summary>
    /// Defaults to Enabled, the first enum value, so ToggleButton(true) has no effect until the
    /// button has been disabled.
    /// </summary>
    private EHUDPauseState m_currentState;

    public bool IsEnabled()
    {
        return m_currentState == EHUDPauseState.Enabled;
    }

	// Use this for initialization
	void Start ()
    {
	    // intentionally left blank
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (m_currentState == EHUDPauseState.Enabling)
        {
            Color color = m_ButtonImage.color;
            Color c = color;
            c.a = 1.0f;
            m_ButtonImage.color = c;
            // The alpha is set in a single step, so the transition completes on the same Update.
            if (c.a >= 1.0f)
            {
                m_currentState = EHUDPauseState.Enabled;
            }
        }

        else if (m_currentState == EHUDPauseState.Disabling)
        {
            Color color = m_ButtonImage.color;
            Color c = color;
            c.a = 0.0f;
            m_ButtonImage.color = c;
            if (c.a <= 0.0f)
            {
                m_currentState = EHUDPauseState.Disabled;
                // The button stops taking clicks only after Disabling completes, while Enabling
                // turns it back on at once in ToggleButton.
                m_button.enabled = false;
            }  
        }
    }

    public void ToggleButton ( bool enabled )
    {
        // Requests made mid-transition or for the state already reached are ignored.
        if (enabled && m_currentState == EHUDPauseState.Disabled)
        {
            m_currentState = EHUDPauseState.Enabling;
            m_button.enabled = enabled;
        }

        if ( !enabled && m_currentState == EHUDPauseState.Enabled)
        {
            m_currentState = EHUDPauseState.Disabling;
        }
    }


}
