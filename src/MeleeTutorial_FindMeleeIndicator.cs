/*
 * Gets the melee indicator from the parent's attackable object, treated as an
 * AttackableLargeEnemy, and stores it as the parent's ThreatIndicator. The first Process call
 * decides the outcome: a missing object or indicator fails the stage.
 */
using UnityEngine;

public class MeleeTutorial_FindMeleeIndicator : PTTutorialStage
{
	HUDThreatIndicator m_TreatIndicator;
	
	#region PTTutorialStage implementation
	public override void OnEnter()
	{
		base.OnEnter();

		m_TreatIndicator = null;
		if(null != ((FB_BaseTutorial)m_parentTutorial).AttackableObject)
		{
			m_TreatIndicator = ((AttackableLargeEnemy)((FB_BaseTutorial)m_parentTutorial).AttackableObject).GetMeleeIndicator();
		}
	}
	
	public override bool Process(float fTimeStep)
	{
		if(null != m_TreatIndicator)
		{
			((FB_BaseTutorial)m_parentTutorial).ThreatIndicator = m_TreatIndicator;
			OnSucceeded();
		}
		else
		{
			OnFailed();
		}

		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
	}
	#endregion
}
