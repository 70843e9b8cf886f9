/*
 * Extends the crosshair with the player cannon's charge state, read fresh each frame after the
 * base update. The pip bar mirrors the maximum and current charge counts. When the cannon is
 * empty, two reload bars move apart, widen and fade as the cooldown timer runs.
 */
using UnityEngine;

using UnityEngine.UI;

public class CannonCrosshair : BaseCrosshair
{
	public ReplicateImage	m_AmmoBar;

	public Image			m_ReloadIndicatorL;
	public Image			m_ReloadIndicatorR;

	public override void Update()
	{
		base.Update();

		PlayerCannon cannon = Game.GetInstance().GetPlayer().GetCannon();
		// update the pip counter
		int available = cannon.GetCooldown().GetNumCharges();
		int capacity = cannon.GetCooldown().GetMaxCharges();
		m_AmmoBar.count = capacity;
		m_AmmoBar.litCount = available;

		// The reload bars show only while the crosshair is active and no charge is left.
		if ( ( available > 0 ) || ( m_bActive == false ) )
		{
			m_ReloadIndicatorL.enabled = false;
			m_ReloadIndicatorR.enabled = false;
		}
		else
		{
			m_ReloadIndicatorL.enabled = true;
			m_ReloadIndicatorR.enabled = true;

			float 		targetOffsetStart = 35.0f;
			float		targetOffsetEnd = 142.0f;
			// Each bar sits 35 units from the center at timer 0 and 142 units at timer 1, mirrored
			// left and right.
			float		targetOffset = Mathf.Lerp( targetOffsetStart, targetOffsetEnd, cannon.GetCooldown().GetTimerValue() );

			// Lerp clamps its factor, so alpha stays 1 until the timer reaches 0.75 and then falls
			// to 0 at 1; a timer of 0.9 gives 0.4.
			float		alpha = Mathf.Lerp( 0.0f, 1.0f, ( 1.0f - cannon.GetCooldown().GetTimerValue() ) * 4.0f );

			// Width reaches its 0.5 cap halfway through the timer; a timer of 0.25 gives 0.375.
			float 		targetScale = Mathf.Lerp( 0.25f, 0.5f, cannon.GetCooldown().GetTimerValue() * 2.0f );

			Vector3		scale, pos;
			scale = m_ReloadIndicatorL.transform.localScale;
			scale.x = targetScale;
			pos = m_ReloadIndicatorL.transform.localPosition;
			pos.x = -targetOffset;
			m_ReloadIndicatorL.transform.localPosition = pos;
			m_ReloadIndicatorL.transform.localScale = scale;
			
			scale = m_ReloadIndicatorR.transform.localScale;
			scale.x = targetScale;
			pos = m_ReloadIndicatorR.transform.localPosition;
			pos.x = targetOffset;
			m_ReloadIndicatorR.transform.localPosition = pos;
			m_ReloadIndicatorR.transform.localScale = scale;

			Color 		c = m_ReloadIndicatorL.color;
			// Sets the image's alpha directly from the timer, independent of the previous
			// frame's value.
			c.a = alpha;
			m_ReloadIndicatorL.color = c;
			m_ReloadIndicatorR.color = c;
		}
		
	}
}
