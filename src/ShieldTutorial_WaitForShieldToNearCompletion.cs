/*
 * Polls the timer of the threat indicator stored on the parent FB_BaseTutorial and succeeds once
 * its value is at or below the threshold, which defaults to 0.1.
 */
using UnityEngine;

public class ShieldTutorial_WaitForShieldToNearCompletion : PTTutorialStage 
{
	[SerializeField]
	private float m_timeLeftInShieldIndicatorBeforeNearCompletion = 0.1f;
	
	public override void OnEnter()
	{
		base.OnEnter();
	}
	
	public override bool Process(float fTimeStep) 
	{		

		if( ((FB_BaseTutorial)m_parentTutorial).ThreatIndicator.GetTimerValue() <= m_timeLeftInShieldIndicatorBeforeNearCompletion )
		{
			OnSucceeded();
		}

		return GetStageIsCompleted();
	}
	
	public override void OnExit()
	{
		base.OnExit();
	}
}
