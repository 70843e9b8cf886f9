/*
 * Requires the player to tap shield threat indicators a configured number of times, counting taps
 * through the player's event between OnEnter and OnExit. A top dialog shows how many blocks
 * remain, using the single-block or multi-block string. The dialog is hidden once the target is
 * reached, and Process then succeeds.
 */
using UnityEngine;
using System;

public class ShieldTutorial_BlockShieldXTimes : PTTutorialStage 
{
	[SerializeField]
	private int m_shieldBlockTimes = 1;
	[SerializeField]
	private string StringIDMultiBlock = string.Empty;
	[SerializeField]
	private string StringIDSingleBlock = string.Empty;
	
	private int m_shieldBlockedCounter;
	public override void OnEnter()
	{
		base.OnEnter();
		m_shieldBlockedCounter = 0;
		int v_blockTimes = m_shieldBlockTimes - m_shieldBlockedCounter;
		// With 3 required blocks, the dialog first shows the multi-block string with 3; after two
		// taps 1 remains and the single-block string is used.
		String v_DialogStringID = v_blockTimes <= 1 ? StringIDSingleBlock : StringIDMultiBlock;
		Game.GetInstance().GetTutorialHUD().ToggleLargeTopDialog(true, v_DialogStringID,v_blockTimes);
		Game.GetInstance().GetPlayer().OnTapShieldThreatIndicator 
			+= OnShieldBlocked;

	}

	public override bool Process(float fTimeStep) 
	{
		if( m_shieldBlockedCounter >= m_shieldBlockTimes )
		{
			OnSucceeded();
		}

		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		Game.GetInstance().GetPlayer().OnTapShieldThreatIndicator 
			-= OnShieldBlocked;
		base.OnExit();
	}

	private void OnShieldBlocked()
	{
		m_shieldBlockedCounter++;
		// Reaching the target hides the dialog here; success itself is signalled only on the next
		// Process call.
		if( m_shieldBlockedCounter >= m_shieldBlockTimes )
		{
			Game.GetInstance().GetTutorialHUD().ToggleLargeTopDialog(false, string.Empty);
		}
		else
		{
			int v_blockTimes = m_shieldBlockTimes - m_shieldBlockedCounter;
			String v_DialogStringID = v_blockTimes <= 1 ? StringIDSingleBlock : StringIDMultiBlock;
			Game.GetInstance().GetTutorialHUD().ToggleLargeTopDialog(true, v_DialogStringID,v_blockTimes);
		}
	}

	public override void Hide()
	{
		base.Hide();

		Game.GetInstance().GetTutorialHUD().ToggleLargeTopDialog(false, string.Empty);
	}

}
