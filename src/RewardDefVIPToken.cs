/// <summary>
/// VIP token reward that copies the XML Count (default 0) into instance data. Award only tags the
/// instance with its crate type and queues it as pending in the reward system. Open later adds the
/// count to the player's VIP tokens.
/// </summary>
public class RewardDefVIPToken : RewardDef
{
  private int m_count;

  public RewardDefVIPToken(System.Xml.XmlElement xml)
    : base(xml)
  {
    m_count = XmlUtil.GetInt(xml, "Count", 0);
  }

  public override RewardInstanceData CreateInstanceData()
  {
    return new RewardInstanceDataVIPToken();
  }

  public void PopulateInstanceData(RewardInstanceDataVIPToken instData)
  {
    var count = m_count;
    instData.m_count = count;
  }
  public override void Award(RewardInstance inst, ItemCrateType crateType)
  {
    inst.SetCrateType(crateType);
    GameData.GetInstance().GetRewardSystem().AddPendingReward(inst);
  }
  public override void Open(RewardInstance inst)
  {
    RewardInstanceDataVIPToken instanceData = inst.GetInstanceData() as RewardInstanceDataVIPToken;
    if (instanceData == null) return;

    var playerData = GameData.GetInstance().GetPlayerData();
    playerData.AddVIPTokens(instanceData.m_count);
  }
}
