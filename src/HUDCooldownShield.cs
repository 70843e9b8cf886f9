using UnityEngine;

public class HUDCooldownShield : HUDCooldown
{
	public HUDShieldCharge[] m_charges;

	/// <summary>
	/// Starts at -1 so the first Process always sets bar visibility, even when max charges is zero.
	/// </summary>
	int m_visibleCharges = -1;

	/// <summary>
	/// Shows one bar per max charge and fills them so the bars below numCharges are full, the bar
	/// at numCharges fills with the timer, and the ones above are empty.
	/// </summary>
	public override void Process( PlayerCooldown cd )
	{
		base.Process( cd );

		//can't handle this
		if ( cd == null )
			return;

		int maxCharges = m_playerCooldown.GetMaxCharges();
		int numCharges = m_playerCooldown.GetNumCharges();

		//if max changes, then we need to change the number of bars
		//visible.
		if( maxCharges != m_visibleCharges )
		{
			m_visibleCharges = maxCharges;
			// Bars beyond m_charges.Length are never shown, so max charges above the array size
			// are silently capped on screen.
			for( int i = 0; i < m_charges.Length; i++ )
			{
				m_charges[i].gameObject.SetActive( i < maxCharges );
			}
		}

		//update fill state of bars
		for( int i = 0; i < m_charges.Length; i++ )
		{
			//full
			if( i < numCharges )
			{
				m_charges[i].SetState( 1 );
			}
			//empty
			else if( i > numCharges )
			{
				m_charges[i].SetState( 0 );
			}

			//filling
			else
			{
				// The bar at index numCharges shows recharge progress; with 3 charges and a timer
				// of 0.25, bar 3 is three quarters full.
				m_charges[i].SetState( 1 - m_playerCooldown.GetTimerValue() );
			}
		}
	}
}
