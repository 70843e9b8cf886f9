/*
 * Succeeds or fails at once on entry, depending on whether the active knight's item in
 * m_RequiredItemSlot has subtype m_RequiredItemSubtype. Process only reports that fixed outcome.
 */
using UnityEngine;

public class BaseTutorial_IsPlayerEquipedWithItem : PTTutorialStage
{
	[SerializeField] private ItemSlot m_RequiredItemSlot;		// Which slot to check
	[SerializeField] private ItemSubType m_RequiredItemSubtype;
	
	#region PTTutorialStage implementation
	public override void OnEnter()
	{
		base.OnEnter();
		
		bool bConditionMet = IsPlayerWieldingRequiredItem();
		
		if(bConditionMet)
			OnSucceeded();
		else
			OnFailed();
	}
	
	public override bool Process(float fTimeStep)
	{	
		return GetStageIsCompleted();
	}
	private bool IsPlayerWieldingRequiredItem()
	{
		if(GameData.GetInstance().GetActiveKnightState().GetEquippedItem(m_RequiredItemSlot).GetSubType() == m_RequiredItemSubtype)
		{
			return true;
		}
		return false;
	}
	#endregion
}
