using UnityEngine;

/// <summary>
/// Stage that waits until the melee marker has stayed in the hit window for a set time before the
/// player may tap.
/// </summary>
public class MeleeTutorial_WaitForMeleeBarToProgressBeforeAllowingTap : PTTutorialStage 
{
	[SerializeField]
	private float m_timeBeforeAllowingInputAfterMarkerReachedHitZone = 0.5f;

	[SerializeField]
	private string m_localisationTextId_HitZoneTapInfo = null;


	/// <summary>
	/// The timer adds up time in the hit window and is not reset when the marker leaves it.
	/// </summary>
	private float m_fMarkerInHitZoneTimer; /**< Timer used to check how long the marker has been in the hit window */

	private MeleePlayer m_meleePlayer; /**< Reference to the MeleePlayer */
	private bool m_meleeBarHintVisible;

	public override void OnEnter()
	{
		base.OnEnter();

		//First, disable tapping the indicator
		Game.GetInstance().GetPlayer().SetThreatIndicatorTapEnabled(false);

		// The timer is reset here so a stage that is run again starts counting from zero.
		m_fMarkerInHitZoneTimer = 0f;

		Player player = Game.GetInstance().GetPlayer();
		m_meleePlayer = player.GetMeleePlayer();

		m_meleeBarHintVisible = false;

	}

	public override bool Process(float fTimeStep) 
	{

		//If the marker is in the hit zone, count the time
		if( m_meleePlayer.IsMeleeMarkerInHitWindow() )
		{
			//We are in the hit zone so count time
			m_fMarkerInHitZoneTimer += Time.unscaledDeltaTime;

			//Check also that we've displayed info about taping the melee bar while in the hit zone 
			if( m_meleeBarHintVisible == false )
			{
				// The hint is shown once, the first frame the marker is in the hit window, and the
				// flag stops it being toggled again every frame.
				Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog( true , m_localisationTextId_HitZoneTapInfo);
				m_meleeBarHintVisible = true;
			}	
			
			//Need enough time in hit zone before stage completed
			if( m_fMarkerInHitZoneTimer >= m_timeBeforeAllowingInputAfterMarkerReachedHitZone )
			{
				//We've had success stage reaching hit zone. Advance to next stage
				OnSucceeded();
			}
		}
		
		return GetStageIsCompleted();

	}

	public override void OnExit()
	{
		base.OnExit();

		//Stage complete so allow player to tap the bar if still in melee mode
		Game.GetInstance().GetPlayer().SetThreatIndicatorTapEnabled(true);

	}
}
