/*
 * Two plain data holders. WargearAdvisorAction carries one suggested action (its type, item,
 * pipeline or mission index, target gear score and subtype) through getters and setters.
 * WargearAdvisorEvaluation pairs an item with a slot condition and stores the item's gear score
 * once, when it is built.
 */
using UnityEngine;

public class WargearAdvisorAction
{
	private WargearAdvisorActionType m_actionType;
	private InventoryItem m_item;
	private int m_pipelineOrMissionIndex;
	private int m_targetGearScore;
	private ItemSubType m_targetSubType;
	
	public WargearAdvisorAction()
	{
		// -1 marks an action with no pipeline or mission set; the gear score and subtype keep
		// their type defaults.
		m_pipelineOrMissionIndex = -1;
		m_item = null;
	}
	
	public WargearAdvisorActionType GetActionType()
	{
		return m_actionType;
	}
	
	public void SetActionType(WargearAdvisorActionType type)
	{
		m_actionType = type;
	}
	
	public InventoryItem GetItem()
	{
		return m_item;
	}
	
	public void SetItem(InventoryItem item)
	{
		m_item = item;
	}
	
	/// <summary>
	/// One index field holds either a pipeline or a mission, so the action type decides how to read
	/// it.
	/// </summary>
	public void SetPipelineOrMission(int pipeline)
	{
		m_pipelineOrMissionIndex = pipeline;
	}
	
	public int GetPipelineOrMission()
	{
		return m_pipelineOrMissionIndex;
	}
	
	public void SetTargetGearScore(int targetGearScore)
	{
		m_targetGearScore = targetGearScore;
	}
	
	public int GetTargetGearScore()
	{
		return m_targetGearScore;
	}
	
	public void SetTargetSubType(ItemSubType targetSubType)
	{
		m_targetSubType = targetSubType;
	}
	
	public ItemSubType GetTargetSubType()
	{
		return m_targetSubType;
	}
}

public class WargearAdvisorEvaluation
{
	private InventoryItem m_item;
	private ItemSlotCondition m_condition;
	private int m_itemGearScore;

	public WargearAdvisorEvaluation(InventoryItem item, ItemSlotCondition condition)
	{
		m_item = item;
		// item must be non-null. The score is computed once here, so later changes to the item
		// don't show up in GetItemGearScore.
		m_itemGearScore = m_item.CalcGearScore();
		m_condition = condition;
	}
	
	public InventoryItem GetItem()
	{
		return m_item;
	}
	
	public int GetItemGearScore()
	{
		return m_itemGearScore;
	}
	
	public ItemSlotCondition GetCondition()
	{
		return m_condition;
	}
}
