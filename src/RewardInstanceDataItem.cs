/*
 * Display data for an item reward, filled by RewardDefItem.PopulateInstanceData after the base has
 * reseeded the RNG, and mapped to quality colours, crate icons and wargear icons.
 */
using UnityEngine;

public class RewardInstanceDataItem : RewardInstanceData
{
  public int m_level;
  public string m_nameStringID;
  public int m_gearScore;
  public ItemQuality m_quality;
  public bool m_itemTypeKnown;
  public ItemSubType m_subType;

  public override void UpdateData(RewardInstance inst, int seed, int scalingLevel)
  {
    base.UpdateData(inst, seed, scalingLevel);
    RewardDefItem rewardDef = inst.GetRewardDef() as RewardDefItem;
    // The data stays at field defaults when the instance's def is not an item def.
    if (rewardDef == null)
      return;
    rewardDef.PopulateInstanceData(this, m_rng, scalingLevel);
  }

  public override Color GetKeyColor()
  {
    return InventoryItem.GetQualityColor(m_quality);
  }

  public override Sprite GetSmallSprite()
  {
    return null;
  }

  public Sprite GetCrateSprite()
  {
    // Quality is cast to the crate icon enum by numeric value, so the two enums' orders must line
    // up.
    return UIIcons.GetInstance().GetCrateIcon((EUICrateIcon) m_quality);
  }

  public Sprite GetWeaponSprite_Main()
  {
    return UIIcons.GetInstance().GetWargearIconSmall(m_subType, false);
  }

  public Sprite GetWeaponSprite_Glow()
  {
    return UIIcons.GetInstance().GetWargearIconSmall(m_subType, true);
  }
  public override Sprite GetBackingArt()
  {
    return UIIcons.GetInstance().GetRewardBacking(ERewardBackings.Crate_Uncoloured);
  }
}
