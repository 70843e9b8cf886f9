using UnityEngine;
using System.Xml;
using System.Collections.Generic;

/**
 * An Instance of a reward defintition. 
 */
public class RewardDefConsumable : RewardDef 
{
	private EConsumable		m_consumable;
	private int				m_count;
	private int				m_min;
	private int				m_max;
	private string			m_scalingTableID = null;

	public RewardDefConsumable(XmlElement xml) : base(xml)
	{
		m_consumable = XmlUtil.GetEnum<EConsumable> (xml, "Type", EConsumable.Invalid );
		m_count = XmlUtil.GetInt(xml, "Count", 0);
		m_min = XmlUtil.GetInt(xml, "Min", 0);
		m_max = XmlUtil.GetInt(xml, "Max", 0);
		m_scalingTableID = XmlUtil.GetString(xml, "Scaling", null);
	}

	public override RewardInstanceData CreateInstanceData()
	{
		return new RewardInstanceDataConsumable();
	}

	/// <summary>
	/// A nonzero Count is used as is; only a zero Count rolls between Min and Max before scaling.
	/// </summary>
	public void PopulateInstanceData(RewardInstanceDataConsumable instData, PTRandom rng, int scalingLevel)
	{
		int count = m_count;
		if (count == 0)
		{
			// The roll happens before scaling, so the scaling table applies to the rolled value
			// and not to the bounds.
			count = rng.Range(m_min, m_max);
		}
		instData.m_consumable = m_consumable;
		if(instData.m_consumable == EConsumable.Random)
		{
			List<EConsumable> consumableValues = new List<EConsumable>();
			// Random draws from the first five enum values; index 1 is skipped at the level cap.
			for (int i = 0; i < 5; ++i)
			{
				if(i == 1 && GameData.GetInstance().GetPlayerData().GetCurrentLevel() >= GameDataLevelling.GetPlayerLevelCap())
				{
					continue;
				}
				consumableValues.Add((EConsumable)i);
			}
			// At the level cap four candidates remain, so each has a one in four chance.
			instData.m_consumable = consumableValues[rng.Range(0, consumableValues.Count)];
		}

		RewardSystem rewardsystem = GameData.GetInstance().GetRewardSystem();
		// A null scaling table ID comes from XML with no Scaling attribute; ScaleRewardValue
		// receives it unchanged.
		count = rewardsystem.ScaleRewardValue(count, m_scalingTableID, scalingLevel);
		instData.m_count = count;

	}


	/**
	 * called to award this item as a special reward. will add it to the pending rewards list.  ItemCreateType is the type of creation used and may differe dependin on how the reward is handled.
	 */
	public override void Award(RewardInstance inst, ItemCrateType crateType)
	{	
		inst.SetCrateType(crateType);
		GameData.GetInstance().GetRewardSystem().AddPendingReward(inst);
	}

	/**
	 * called when the player decides to accept this reward.
	 * should contain logic to check if the same item is already owned.
	 **/
	public override void Open(RewardInstance inst)
	{
		// Data of another type is ignored, so opening grants nothing instead of throwing.
		RewardInstanceDataConsumable instData = inst.GetInstanceData() as RewardInstanceDataConsumable;
		if (instData != null)
		{
			GameDataConsumables consumables = GameData.GetInstance().GetConsumables();
			consumables.AddConsumables(instData.m_consumable, instData.m_count);
		}
	}
	public EConsumable GetConsumableType()
	{
		return m_consumable;
	}
}
