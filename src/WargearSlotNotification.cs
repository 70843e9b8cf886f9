/*
 * Extends the nav button notifier with setters for its glow colour, scale and label text, which
 * slot buttons use to style warning and new-item badges.
 */
using UnityEngine;

//=================================================================================
// Notification badge shown on a wargear slot button
//=================================================================================
public class WargearSlotNotification : UINavButtonNotifier
{
	//-------------------------------------------------------------
	// Public methods
	//-------------------------------------------------------------
	public void OverrideGlowColor(Color color)
	{
		m_glow.color = color;
	}

	public void SetScale(float scale)
	{
		// Scales X and Y only; Z stays at 1.
		m_root.transform.localScale = new Vector3(scale, scale, 1.0f);
	}

	public void SetText(string text)
	{
		m_label.text = text;
	}
}
