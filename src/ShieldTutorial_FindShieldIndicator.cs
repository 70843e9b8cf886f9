/*
 * Takes the threat indicator from the primary weapon of the parent tutorial's attackable object on
 * entry. On the first Process call it stores the indicator on the parent and succeeds, or fails if
 * none was found.
 */
using UnityEngine;

public class ShieldTutorial_FindShieldIndicator : PTTutorialStage 
{
	private HUDThreatIndicator m_TreatIndicator;
	
	public override void OnEnter()
	{
		base.OnEnter();

		m_TreatIndicator = null;
		if( null != ((FB_BaseTutorial)m_parentTutorial).AttackableObject )
		{
			m_TreatIndicator =((AttackableSmallHumanoid)((FB_BaseTutorial)m_parentTutorial).AttackableObject).PrimaryWeapon.GetThreatIndicator();
		}
	}

	public override bool Process(float fTimeStep) 
	{
		if( null != m_TreatIndicator )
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
};
