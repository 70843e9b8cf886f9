/*
 * Display data for a VIP token reward that holds the token count copied from its def, uses the VIP
 * token icon and colour, and has no backing art.
 */
using UnityEngine;

public class RewardInstanceDataVIPToken : RewardInstanceData
{
  public int m_count;

  public override void UpdateData(RewardInstance inst, int seed, int scalingLevel)
  {
    base.UpdateData(inst, seed, scalingLevel);
    RewardDefVIPToken rewardDef = inst.GetRewardDef() as RewardDefVIPToken;
    // The count stays 0 when the def is not a VIP token def.
    if (rewardDef == null)
      return;
    rewardDef.PopulateInstanceData(this);
  }

  public override Color GetKeyColor()
  {
    return UIIcons.GetInstance().GetMiscIconColour(EMiscUIIcon.VIPToken);
  }

  public override Sprite GetSmallSprite()
  {
    return UIIcons.GetInstance().GetMiscIcon(EMiscUIIcon.VIPToken);
  }

  public override Sprite GetBackingArt()
  {
    return null;
  }
}
