/*
 * Shows stubber ammo as one bar of stored charges plus the charge in progress, flashing when
 * charges first reach the maximum and colored by overheat.
 */
using UnityEngine;

public class HUDCooldownStubber : HUDCooldown
{
	bool m_prevFullyLoaded = true;

	protected override void Init( PlayerCooldown cd )
	{
		base.Init( cd );
	}

	public override void Process( PlayerCooldown cd )
	{
		base.Process( cd );

		if( cd == null )
			return;

		float cdTimer = 1.0f - m_playerCooldown.GetTimerValue();
		float numCharges = m_playerCooldown.GetNumCharges();
		// E.g. 2 of 4 charges with timer 0.25 gives (2 + 0.75) / 4 = 0.6875.
		float storedCharge = ( numCharges + cdTimer ) / m_playerCooldown.GetMaxCharges();
		bool fullyLoaded = numCharges == m_playerCooldown.GetMaxCharges();

		if( fullyLoaded && !m_prevFullyLoaded )
		{
			TriggerFlash();
		}
		m_prevFullyLoaded = fullyLoaded;

		SetBarFill( storedCharge );

		SetColor( m_playerCooldown.IsOverheated );
	}
}
