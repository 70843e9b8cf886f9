/*
 * On each Process call, scans the HUD's threat indicator children and, for a child that is still
 * blockable, stores it on the parent FB_BaseTutorial and succeeds.
 */
using UnityEngine;

public class ShieldTutorial_FindRandomAttackableEnemyWithShieldIndicator : PTTutorialStage 
{
	private HUDThreatIndicator m_ThreatIndicator;
	private HUD m_hud;
	
	public override void OnEnter()
	{
		base.OnEnter();

		m_hud = Game.GetInstance().GetHUD();
		m_ThreatIndicator = null;
	}

	public override bool Process(float fTimeStep) 
	{
		
		int v_iIndicCount = m_hud.m_ThreatIndicatorParent.transform.childCount;
		if( v_iIndicCount > 0 )
		{
			// The loop does not stop at a match, so the last blockable indicator is the one
			// stored; a child without a HUDThreatIndicator calls OnFailed.
			for(int i = 0; i < v_iIndicCount; i++ )
			{
				HUDThreatIndicator indic = m_hud.m_ThreatIndicatorParent.transform.GetChild(i).GetComponent<HUDThreatIndicator>();
				if( null == indic )
				{
					OnFailed();
				}
				else if( indic.IsStillBlockable() )
				{
					m_ThreatIndicator 
						= indic; 
					((FB_BaseTutorial)m_parentTutorial).ThreatIndicator 
						= m_ThreatIndicator;
					OnSucceeded();
				}
			}
		}
		
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
	}
};
