/*
 * Per-instance currency reward data: UpdateData lets the base set up m_rng, then the matching
 * definition fills the amount, currency type and conceal flag. The UI getters pick icon, colour
 * and backing art from the currency type.
 */
using UnityEngine;

public class RewardInstanceDataCurrency : RewardInstanceData 
{
	public int m_count;
	public ECurrencyType m_curType;
	public bool m_concealValue;

	public RewardInstanceDataCurrency()
	{
	}

	override public void UpdateData(RewardInstance inst, int seed, int scalingLevel)
	{
		base.UpdateData(inst, seed, scalingLevel);
		RewardDefCurrency def = inst.GetRewardDef() as RewardDefCurrency;
		if ( def != null )
		{
			def.PopulateInstanceData( this, m_rng, scalingLevel );
		}
	}

	public override Color GetKeyColor()
	{
		return UIIcons.GetInstance().GetCurrencyIconColour(m_curType);
	}

	public override Sprite GetSmallSprite()
	{
		return UIIcons.GetInstance().GetCurrencyIcon(m_curType);
	}

	/// <summary>
	/// Hard currency gets the gold backing and Soft the ore backing; any other type returns null.
	/// </summary>
	public override Sprite GetBackingArt()
	{
		switch (m_curType) 
		{
			case ECurrencyType.Hard:
				return UIIcons.GetInstance().GetRewardBacking(ERewardBackings.Gold);
			case ECurrencyType.Soft:
				return UIIcons.GetInstance().GetRewardBacking(ERewardBackings.Ore);
			default:
				return null;
		}
	}
}
