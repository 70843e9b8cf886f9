/*
 * Completes once strictly more than fTimeToWait seconds have accumulated. No time is counted while
 * the game is paused. With ignoreTimeScale the timer uses Time.unscaledDeltaTime, so it keeps
 * advancing even when timeScale is 0.
 */
using UnityEngine;

public class BaseTutorial_Wait : PTTutorialStage
{
	[SerializeField] float fTimeToWait = 2f;
	private float fTimer;
	[SerializeField] bool ignoreTimeScale;
	#region PTTutorialStage implementation
	public override void OnEnter ()
	{
		base.OnEnter ();
		fTimer = 0f;
	}
	
	public override bool Process (float fTimeStep)
	{
		if(!Game.GetInstance().IsPaused())
		{
			if (ignoreTimeScale) {
				fTimer += Time.unscaledDeltaTime;
			}
			else {
				fTimer += fTimeStep;
			}
		}
		
		if(fTimer > fTimeToWait)
		{
			OnSucceeded();
		}
		
		return GetStageIsCompleted();
	}
	
	public override void OnExit ()
	{
		base.OnExit ();
	}
	#endregion
}
