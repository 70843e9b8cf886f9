/*
 * Increments the saved shield tutorial show count on entry and succeeds at once.
 */
using UnityEngine;

public class ShieldTutorial_End : PTTutorialStage 
{	
	public override void OnEnter()
	{
		base.OnEnter();

		GameDataTutorials gameTutorial = GameData.GetInstance().GetTutorials();
		gameTutorial.ShieldTutorial_RS02ShowCount++;
		OnSucceeded();
	}
}
