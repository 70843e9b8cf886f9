#pragma warning disable

using UnityEngine;
using System;

// This is a wrapper for using on-screen controls to play advertisements
// It requires refs to a sub-button, a timer, and a text element to be set up
public class UIAdButton : MonoBehaviour
{
	// mandatory UI parts
	[SerializeField]
	private GameObject m_videoImage = null;

	/// <summary>
	/// The timer is optional in SetAdActive but used without a check in UpdateTimer.
	/// </summary>
	[SerializeField]
	private UINavButtonTimer m_timer = null;

	[SerializeField]
	private UINavButton m_button = null;

	[SerializeField]
	private PTTextMeshPro m_textLabel = null;

	// privates
	private bool m_isActive = false;

	/// <summary>
	/// The timer shows only while the ad is unavailable; the button is interactable only while it
	/// is available.
	/// </summary>
	public void SetAdActive( bool isActive )
	{
		m_isActive = isActive;
		m_videoImage.SetActive( isActive );
		if( m_timer != null )
		{
			m_timer.SetState( !isActive );
		}
		m_button.SetInteractable( isActive );
	}

	public void SetText( string text )
	{
		m_textLabel.text = text;
	}

	public void UpdateTimer( TimeSpan timeSpan )
	{
		// Passes the inverse of the active flag so a running countdown stays hidden once the ad
		// becomes playable.
		m_timer.SetState( !m_isActive, timeSpan, false, false );
	}
}
