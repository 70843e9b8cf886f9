using UnityEngine;
using System.Xml;

/**
 * An Instance of a reward defintition. 
 */
public class RewardDefCurrency : RewardDef 
{
	private ECurrencyType 	m_currencyType;
	private int				m_count;
	private int				m_min;
	private int				m_max;
	private bool			m_concealValue;
	private string			m_scalingTableID = null;

	public RewardDefCurrency(XmlElement xml) : base(xml) {
		// Without a Type attribute the currency falls back to ECurrencyType.Count.
		m_currencyType = XmlUtil.GetEnum<ECurrencyType> (xml, "Type", ECurrencyType.Count );
		m_count = XmlUtil.GetInt(xml, "Count", 0);
		m_min = XmlUtil.GetInt(xml, "Min", 0);
		m_max = XmlUtil.GetInt(xml, "Max", 0);
		m_concealValue = XmlUtil.GetBool(xml, "ConcealValue", false);
		m_scalingTableID = XmlUtil.GetString(xml, "Scaling", null);
	}

	public override RewardInstanceData CreateInstanceData()
	{
		return new RewardInstanceDataCurrency();
	}


	public void PopulateInstanceData(RewardInstanceDataCurrency instData, PTRandom rng, int scalingLevel)
	{
		int count = m_count;
		if (count == 0)
		{
			// As with consumables, the Min and Max range is used only when Count is zero, and
			// scaling comes after the roll.
			count = rng.Range(m_min, m_max);
		}

		RewardSystem rewardsystem = GameData.GetInstance().GetRewardSystem();
		count = rewardsystem.ScaleRewardValue(count, m_scalingTableID, scalingLevel);

		instData.m_count = count;
		instData.m_curType = m_currencyType;
		// The conceal flag is copied per instance so the UI can hide the amount.
		instData.m_concealValue = m_concealValue;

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
		RewardInstanceDataCurrency instData = inst.GetInstanceData() as RewardInstanceDataCurrency;
		if (instData != null)
		{
			// cure bonus
			GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
			int vipLevel = playerData.GetVIPLevel();
			// The amount granted is the count times the VIP multiplier for the player's level. For
			// example, 100 with a multiplier of 1.5 gives 150. The cast truncates, and the VIP
			// level must be a valid index into VIPBens.
			int cureBonus = (int)(instData.m_count * CoreValues.Get().VIPBens[vipLevel].CuRe);
			playerData.AddCurrency(cureBonus, instData.m_curType);
		}
	}
	public ECurrencyType GetCurrencyType()
	{
		return m_currencyType;
	}
}
