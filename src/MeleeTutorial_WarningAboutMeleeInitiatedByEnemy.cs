using UnityEngine;
using Prime31;

/// <summary>
/// Stage that freezes play, shows the enemy-melee warning, and waits for a tap during melee to
/// resume.
/// </summary>
public class MeleeTutorial_WarningAboutMeleeInitiatedByEnemy : PTTutorialStage 
{
	[SerializeField]
	private string m_WarningStringID = string.Empty;

	private bool m_bDidResumeTap;
	private MeleePlayer m_meleePlayer;
	
	public override void OnEnter()
	{
		base.OnEnter();

		//Hide the crosshairs 
		PlayerWeaponControl.GetInstance().ForceHideCrosshairs();
		// A time scale of zero freezes scaled-time gameplay, and the melee player is also paused
		// through its own flag.
		Time.timeScale = 0f;
		m_bDidResumeTap = false;

		//Stop the meleePlayer game play
		m_meleePlayer = Game.GetInstance().GetPlayer().GetMeleePlayer();
		m_meleePlayer.MeleeTutorialPause = true;
		// A tap during melee is what ends this warning.
		m_meleePlayer.OnTapDuringMelee += OnResumeTap; //Listen for taps during melee to resume

		//Enable the dialog
		Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(true, m_WarningStringID);

		//Show animation as well
		Game.GetInstance().GetTutorialHUD().ToggleAnimatedMeleeIndicatorAnim(true);

		//Update the number of times we've shown this tutorial.
		GameDataTutorials gameDataTutorial = GameData.GetInstance().GetTutorials();
		// The show count goes up every time this stage is entered, even if the player never taps
		// to resume.
		gameDataTutorial.MeleeTutorial_EnemyInitiatedShowCount++;
	}
	
	public override bool Process(float fTimeStep) 
	{

		//On 'Resume Tap' then succeeded
		if( m_bDidResumeTap ) OnSucceeded();

		return GetStageIsCompleted();
	}
	
	public override void OnExit()
	{
		base.OnExit();
		//Unpause the time scale to resume the game
		Time.timeScale = 1f;

		//disable Warning dialog and the melee bar animation if necessary (will be toggled by the melee part of the tutorial
		Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(false, string.Empty);
		Game.GetInstance().GetTutorialHUD().ToggleAnimatedMeleeIndicatorAnim(false);

		//resume melee game play
		m_meleePlayer.MeleeTutorialPause = false;

	}
	
	void OnResumeTap()
	{
		m_bDidResumeTap = true;
	}
};
