/// <summary>
/// A concrete reward drawn from a reward set, identified by set ID, def index, scaling level and
/// random seed. The def is found through the game's reward system and asked to create and fill the
/// instance data. Both the constructor and Load do this, so a saved instance rebuilds its data from
/// the four stored keys. Award and Open forward to the def and do nothing when the set or index did
/// not resolve.
/// </summary>
public class RewardInstance
{
  private ItemCrateType m_crateType = ItemCrateType.Invalid;
  private string m_rewardSetId;
  private int m_rewardIdx;
  private int m_scalingLevel;
  private int m_randomSeed;
  private RewardDef m_def;
  private RewardInstanceData m_instData;

  public RewardInstance(string setId, int idx, int scalingLevel, int randomSeed)
  {
    m_def = null;
    m_rewardSetId = setId;
    m_rewardIdx = idx;
    m_scalingLevel = scalingLevel;
    m_randomSeed = randomSeed;
    FindRewardDef();
    // An unknown set or index leaves both def and instance data null, so callers of
    // GetInstanceData must handle null.
    if (m_def == null)
      return;
    m_instData = m_def.CreateInstanceData();
    if (m_instData == null)
      return;
    m_instData.UpdateData(this, m_randomSeed, m_scalingLevel);
  }

  public RewardInstance(PTKeyValueStore kvs, string prefix)
  {
    Load(kvs, prefix);
  }

  public int RandomSeed
  {
    get
    {
      return m_randomSeed;
    }
  }

  public void Award(ItemCrateType crateType)
  {
    if (m_def == null)
      return;
    m_def.Award(this, crateType);
  }

  public void Open()
  {
    if (m_def == null)
      return;
    m_def.Open(this);
  }

  private void FindRewardDef()
  {
    RewardSet rewardSet = GameData.GetInstance().GetRewardSystem().GetRewardSet(m_rewardSetId);
    if (rewardSet == null)
      m_def = null;
    else
      m_def = rewardSet.GetRewardDef(m_rewardIdx);
  }

  public virtual void Load(PTKeyValueStore kvs, string prefix)
  {
    m_rewardSetId = kvs.GetString(prefix + ".rewardSetId", string.Empty);
    m_rewardIdx = kvs.GetInt(prefix + ".rewardIdx", 0);
    // Missing keys default to index 0, scaling level 1 and seed 0.
    m_scalingLevel = kvs.GetInt(prefix + ".scalingLevel", 1);
    m_randomSeed = kvs.GetInt(prefix + ".randomSeed", 0);
    FindRewardDef();
    if (m_def == null)
      return;
    m_instData = m_def.CreateInstanceData();
    if (m_instData == null)
      return;
    m_instData.UpdateData(this, m_randomSeed, m_scalingLevel);
  }

  /// <summary>
  /// Only the four identity keys are written; the crate type and instance data are not, and Load
  /// recomputes the data.
  /// </summary>
  public virtual void Save(PTKeyValueStore kvs, string prefix)
  {
    kvs.SetString(prefix + ".rewardSetId", m_rewardSetId);
    kvs.SetInt(prefix + ".rewardIdx", m_rewardIdx);
    kvs.SetInt(prefix + ".scalingLevel", m_scalingLevel);
    kvs.SetInt(prefix + ".randomSeed", m_randomSeed);
  }

  public RewardInstanceData GetInstanceData()
  {
    return m_instData;
  }

  public RewardDef GetRewardDef()
  {
    return m_def;
  }

  public void SetCrateType(ItemCrateType crateType)
  {
    m_crateType = crateType;
  }

  /// <summary>
  /// Has effect only on currency data; since Save does not store it and Load builds new data, the
  /// override is lost across a save and load.
  /// </summary>
  public void OverrideCurrencyValue(int currency)
  {
    RewardInstanceDataCurrency instanceDataCurrency = m_instData as RewardInstanceDataCurrency;
    if (instanceDataCurrency == null)
      return;
    instanceDataCurrency.m_count = currency;
  }
}
