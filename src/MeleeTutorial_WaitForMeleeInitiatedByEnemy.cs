/*
 * Waits for the parent MeleeTutorial's large enemy to raise its forced-melee-start event and
 * succeeds when it does; it fails if the enemy is dead when Process runs.
 */
using UnityEngine;

public class MeleeTutorial_WaitForMeleeInitiatedByEnemy : PTTutorialStage 
{
	private bool m_meleeHasBeenForcedInitiated;
	private AttackableLargeEnemy m_meleeUnit;
	
	public override void OnEnter()
	{
		m_meleeHasBeenForcedInitiated = false;
		// The cast requires the parent to be a MeleeTutorial whose AttackableObject is an
		// AttackableLargeEnemy; otherwise it throws InvalidCastException.
		m_meleeUnit = (AttackableLargeEnemy)((MeleeTutorial)m_parentTutorial).AttackableObject;
		m_meleeUnit.OnMeleeForceStart += OnForceInitiateMelee;

		base.OnEnter();
	}

	public override bool Process(float fTimeStep) 
	{
		if( m_meleeHasBeenForcedInitiated )
		{
			OnSucceeded();
		}
	
		if (m_meleeUnit.IsDead())
		{
			OnFailed();
		}

		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
	}

	void OnForceInitiateMelee()
	{
		m_meleeHasBeenForcedInitiated = true;
	}
};
