/*
 * Shows the carapace cooldown as one bar across all charges. It flashes when the charges become
 * full and plays a ready sound through the cooldown callback set in Init.
 */
using UnityEngine;

using UnityEngine.UI;

public class HUDCooldownCarapace : HUDCooldown 
{
	bool 	m_prevFullyLoaded = true;

	protected override void Init( PlayerCooldown cd )
	{
		base.Init( cd );

		if ( cd != null )
		{
			cd.Callback = OnCooldownReady;
		}

		// Starting as full means no flash fires until the charges have dropped and then refilled.
		m_prevFullyLoaded = true; 	// force the state!
	}

	public override void Process ( PlayerCooldown cd )
	{
		base.Process( cd );

		if ( cd == null )
		{
			return;
		}

		float percent = ( 1.0f - m_playerCooldown.GetTimerValue() );
		float availFloat = (float)m_playerCooldown.GetNumCharges();
		
		// Whole charges plus the reload fraction, over capacity; 1 of 3 charges with timer 0.25
		// gives (1 + 0.75) / 3, about 0.58.
		float combined = ( availFloat + percent ) / m_playerCooldown.GetMaxCharges();

		bool fullyLoaded = ( m_playerCooldown.GetNumCharges() == m_playerCooldown.GetMaxCharges() );
		if ( fullyLoaded )
		{
			combined = 1.0f;
		}

		// trigger flash on transition to fully loaded
		if ( fullyLoaded && ( m_prevFullyLoaded == false ) )
		{
			TriggerFlash();
		}

		m_prevFullyLoaded = fullyLoaded;

		SetBarFill ( combined );

		SetColor ( !fullyLoaded );
	}

	public void OnCooldownReady ()
	{
		// ping sfx
		if ( m_playerCooldown.GetNumCharges() == m_playerCooldown.GetMaxCharges() )
		{
			PTAudio.GetInstance().Play("Player_CarapaceReady", transform.position, false );
		}
	}
}
