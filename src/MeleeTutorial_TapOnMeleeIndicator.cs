/*
 * Tutorial stage that completes once the player taps the melee threat indicator or is already in
 * melee mode. It subscribes to the player's tap event on entry, checks melee mode on each Process
 * call, and unsubscribes on exit. Hide turns off the tap hint and the background hole.
 */
using UnityEngine;

public class MeleeTutorial_TapOnMeleeIndicator : PTTutorialStage
{
	private bool m_bMeleeIndicatorTapped;
	private Player m_player;

	public override void OnEnter()
	{
		base.OnEnter();
		m_player = Game.GetInstance().GetPlayer();
		m_player.OnTapMeleeThreatIndicator += OnPlayerTappedMeleeIndicator;
		m_bMeleeIndicatorTapped = false;
	}
	
	public override bool Process(float fTimeStep)
	{

		if( null == m_player ) m_player = Game.GetInstance().GetPlayer();
		// Being in melee mode counts as success even when no tap event has fired.
		if( m_player.IsInMeleeMode() ) m_bMeleeIndicatorTapped = true;

		//Check success condition
		if( m_bMeleeIndicatorTapped ) OnSucceeded();

		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();

		Player player = Game.GetInstance().GetPlayer();
		player.OnTapMeleeThreatIndicator -= OnPlayerTappedMeleeIndicator;
		
	}

	public override void Hide()
	{
		base.Hide();

		//Disable Tap Info
		TutorialHUD tutHud = Game.GetInstance().GetTutorialHUD();
		tutHud.ToggleBackgroundWithHole(false, Vector2.zero, ETutorialBackgroundHoleScale.Big);
		tutHud.ToggleTapOnMeleeIndicator(false);
	}
	
	public void OnPlayerTappedMeleeIndicator()
	{
		m_bMeleeIndicatorTapped = true;
	}
	

}
