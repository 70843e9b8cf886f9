/*
 * Shows the cannon cooldown. The bar fills as the current charge reloads and is full when every
 * charge is loaded, flashing once when that state is first reached. The pips follow the charge
 * counts.
 */
using UnityEngine;

using UnityEngine.UI;

public class HUDCooldownCannon : HUDCooldown 
{
	public ReplicateImage	m_ammoDots;

	int		m_loaded;
	/// <summary>
	/// -1 never matches a real capacity, so the first Process always fills in the pips.
	/// </summary>
	int		m_capacity = -1;
	bool 	m_prevFullyLoaded = true;

	public override void Process ( PlayerCooldown cd )
	{
		base.Process( cd );

		if ( cd == null )
		{
			return;
		}

		int chargeCapacity = m_playerCooldown.GetMaxCharges();
		int chargeAvailable = m_playerCooldown.GetNumCharges();

		float percent = 1.0f - m_playerCooldown.GetTimerValue();

		bool fullyLoaded = ( chargeAvailable == chargeCapacity );
		if ( fullyLoaded )
		{
			percent = 1.0f;
		}
		
		// trigger flash on transition to fully loaded
		if ( fullyLoaded && ( m_prevFullyLoaded == false ) )
		{
			TriggerFlash();
		}
		
		m_prevFullyLoaded = fullyLoaded;
	
		SetBarFill ( percent );

		// The color flag is set while no charge remains.
		SetColor ( m_playerCooldown.GetNumCharges() == 0 );
		
		// update the pip counter
		if ( ( chargeCapacity != m_capacity ) || ( chargeAvailable != m_loaded ) )
		{
			m_capacity = chargeCapacity;
			m_loaded = chargeAvailable;
			
			m_ammoDots.count = m_capacity;
			m_ammoDots.litCount = m_loaded;
			
			// The pip row is hidden when capacity is 1 or less.
			m_ammoDots.gameObject.SetActive( m_capacity > 1);
		}
	}
}
