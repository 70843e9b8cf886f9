using UnityEngine;

/// <summary>
/// Succeeds when the parent tutorial's attackable object is alive, fails when it is dead. Assumes
/// the parent is an FB_BaseTutorial.
/// </summary>
public class BaseTutorial_CheckAttackableObjectIsAlive : PTTutorialStage
{
	public override void OnEnter()
	{
		base.OnEnter();

		// Check if the attackable object is alive
		bool bObjIsDead = ((FB_BaseTutorial)m_parentTutorial).AttackableObject.IsDead();
		if(!bObjIsDead)
		{
			OnSucceeded();
		}
		else
		{
			OnFailed();
		}

	}
}
