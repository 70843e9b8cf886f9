/*
 * Per-instance consumable reward data: UpdateData lets the base set up m_rng, then the matching
 * definition fills the count and consumable type, which choose the icon and colour shown.
 */
using UnityEngine;

public class RewardInstanceDataConsumable : RewardInstanceData 
{
	public int m_count;
	public EConsumable m_consumable;

	public RewardInstanceDataConsumable()
	{
	}

	override public void UpdateData(RewardInstance inst, int seed, int scalingLevel)
	{
		base.UpdateData(inst, seed, scalingLevel);

		RewardDefConsumable def = inst.GetRewardDef() as RewardDefConsumable;
		if (def != null)
		{
			// The definition rolls with this instance's m_rng, so the same seed gives the same
			// roll.
			def.PopulateInstanceData(this, m_rng, scalingLevel);
		}
	}
	
	public override Color GetKeyColor()
	{
		return UIIcons.GetInstance().GetConsumableIconColour(m_consumable);
	}

	public override Sprite GetSmallSprite()
	{
		return UIIcons.GetInstance().GetConsumableIcon(m_consumable);
	}

	public override Sprite GetBackingArt()
	{
		return UIIcons.GetInstance().GetRewardBacking(ERewardBackings.Blessings);
	}
}
