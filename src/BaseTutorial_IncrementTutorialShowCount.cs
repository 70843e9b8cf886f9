/*
 * Increments whichever saved show counters its two inspector flags select, requests a save and
 * succeeds within OnEnter. Either counter, both or neither may be incremented. The save request is
 * made in every case.
 */
using UnityEngine;

public class BaseTutorial_IncrementTutorialShowCount : PTTutorialStage
{
	#region PTTutorialStage implementation
	public override void OnEnter()
	{
		base.OnEnter();
		if(MeleeTutorial_RS01A)
		{
			GameDataTutorials tut = GameData.GetInstance().GetTutorials();
			tut.MeleeTutorial_SecondBaseHitShowCount++;
		}

		if(MeleeTutorial_Enemy_Initiated)
		{
			GameDataTutorials tut = GameData.GetInstance().GetTutorials();
			tut.MeleeTutorial_EnemyInitiatedShowCount++;
		}
		GameData.GetInstance().RequestSaveGame();
		OnSucceeded();
	}
	#endregion

	[SerializeField] bool MeleeTutorial_RS01A;
	[SerializeField] bool MeleeTutorial_Enemy_Initiated;
}
