/*
 * Watches the player's melee events to decide whether this part of the tutorial passed. A melee
 * kill means success. Misses are counted, and any successful hit resets the count to zero.
 * Handlers are attached in OnEnter and detached in both OnExit and Hide. On success, the saved
 * hint counter is also incremented if the melee bar hint was shown.
 */
using UnityEngine;

public class MeleeTutorial_CheckIfUnitKilled : PTTutorialStage
{
	[SerializeField] private float m_timesToMissHitBeforeRestart = 2f;
	bool m_meleeUnitKilled;
	MeleePlayer m_playerMelee;
	float m_amountMissedMeleeHits = 0;
	bool m_startedNewMeleeBar = false;

	#region PTTutorialStage implementation
	public override void OnEnter()
	{
		base.OnEnter();
		m_meleeUnitKilled = false;
		m_amountMissedMeleeHits = 0;
		m_startedNewMeleeBar = false;
		m_playerMelee = Game.GetInstance().GetPlayer().GetMeleePlayer();
		m_playerMelee.OnMeleeHitMissed += OnMeleeHitMiss;
		m_playerMelee.OnStartShowingMeleeBar += OnMeleeBarStarted;
		m_playerMelee.OnMeleeHitSuccess += OnMeleeHitSuccess;
		m_playerMelee.OnMeleeKill += OnMeleeKillEnemy;
	}
	
	public override bool Process(float fTimeStep)
	{
		if(m_meleeUnitKilled)
		{
			OnSucceeded();
		}
		else if(m_amountMissedMeleeHits >= m_timesToMissHitBeforeRestart && m_startedNewMeleeBar)
		{
			OnFailed();
		}
		m_startedNewMeleeBar = false;
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
		m_playerMelee.OnMeleeHitMissed -= OnMeleeHitMiss;
		m_playerMelee.OnStartShowingMeleeBar -= OnMeleeBarStarted;
		m_playerMelee.OnMeleeHitSuccess -= OnMeleeHitSuccess;
		m_playerMelee.OnMeleeKill -= OnMeleeKillEnemy;
	}
	public override void Hide ()
	{
		base.Hide ();
		m_playerMelee.OnMeleeHitMissed -= OnMeleeHitMiss;
		m_playerMelee.OnStartShowingMeleeBar -= OnMeleeBarStarted;
		m_playerMelee.OnMeleeHitSuccess -= OnMeleeHitSuccess;
		m_playerMelee.OnMeleeKill -= OnMeleeKillEnemy;
	}

	protected override void OnSucceeded()
	{
		base.OnSucceeded();
		if(((MeleeTutorial)m_parentTutorial).didShowMeleeBarInteractionHint)
		{
			GameDataTutorials tut = GameData.GetInstance().GetTutorials();
			tut.MeleeTutorial_MeleeBarInteractionHintShowCount++;
		}
	}
	#endregion

	public void OnMeleeKillEnemy()
	{
		m_meleeUnitKilled = true;
	}

	public void OnMeleeHitMiss()
	{
		m_amountMissedMeleeHits++;
		Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(false, string.Empty);
	}

	public void OnMeleeHitSuccess()
	{
		m_amountMissedMeleeHits = 0;
		Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(false, string.Empty);
	}

	public void OnMeleeBarStarted()
	{
		m_startedNewMeleeBar = true;
	}
}
