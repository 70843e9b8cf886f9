/*
 * Loads reward scaling tables and reward sets from the RewardSystem XML resource, keyed by ID. It
 * creates RewardInstances from them by filtered index, by weighted roll that follows subset links,
 * or for every def in a set. It also scales values through the tables and keeps a queue of pending
 * rewards, each removed once it has been opened.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class RewardSystem
{
  private Dictionary<string, RewardScalingTable> m_scalingTables = new Dictionary<string, RewardScalingTable>();
  private Dictionary<string, RewardSet> m_rewardSets = new Dictionary<string, RewardSet>();
  private List<RewardInstance> m_pendingRewards = new List<RewardInstance>();

  public RewardSystem()
  {
    TextAsset textAsset = Resources.Load("RewardSystem") as TextAsset;
    XmlDocument xmlDocument = new XmlDocument();
    // With no XmlResolver, external references in the document are not fetched while parsing.
    xmlDocument.XmlResolver = null;
    try
    {
      xmlDocument.Load(new StringReader(textAsset.text));
    }
    catch
    {
      return;
    }
    XmlNode node = xmlDocument.SelectSingleNode("RewardSystem");
    if (node == null)
      return;
    foreach (XmlNode selectNode in node.SelectNodes("RewardScalingTable"))
    {
      XmlElement xml = selectNode as XmlElement;
      string tableId = XmlUtil.GetString(xml, "ID", string.Empty);
      // Dictionary.Add throws on a repeated ID, including two entries that both lack an ID.
      m_scalingTables.Add(tableId, new RewardScalingTable(xml));
    }
    foreach (XmlNode selectNode in node.SelectNodes("RewardSet"))
    {
      XmlElement xml = selectNode as XmlElement;
      string setId = XmlUtil.GetString(xml, "ID", string.Empty);
      m_rewardSets.Add(setId, new RewardSet(xml));
    }

  }

  public RewardSet GetRewardSet(string id)
  {
    RewardSet rewardSet = null;
    // Unknown IDs return null, but a null id makes TryGetValue throw.
    if (m_rewardSets.TryGetValue(id, out rewardSet))
      return rewardSet;
    return null;
  }

  public Dictionary<string, RewardSet> GetAllRewardSets()
  {
    return m_rewardSets;
  }

  public RewardInstance GetRewardInstance(string setId, string source, int scalingLevel, int seed, int idx)
  {
    RewardSet rewardSet = GetRewardSet(setId);
    RewardInstance rewardInstance = null;
    if (rewardSet != null)
    {
      List<RewardDef> rewardDefList = new List<RewardDef>();
      int numRewardDefs = rewardSet.GetNumRewardDefs();
      for (int index = 0; index < numRewardDefs; ++index)
      {
        RewardDef rewardDef = rewardSet.GetRewardDef(index);
        if (source == null || source == string.Empty || rewardDef.GetSource() == source)
          rewardDefList.Add(rewardDef);
      }
      // idx counts among the defs matching source and is mapped back to the full set: with A(x),
      // B(y), C(x), source x and idx 1, C is chosen at index 2. idx must not be negative.
      if (idx < rewardDefList.Count)
      {
        for (int index = 0; index < numRewardDefs; ++index)
        {
          if (rewardSet.GetRewardDef(index) ==  rewardDefList[idx])
            rewardInstance = new RewardInstance(setId, index, scalingLevel, seed);
        }
      }
    }
    return rewardInstance;
  }

  public RewardInstance GetRewardInstance(string setId, string source, int scalingLevel, int seed, bool usePTRandom = false)
  {
    RewardSet set = GetRewardSet(setId);
    PTRandom rng=null;
    if(usePTRandom ==true)
      rng = new PTRandom((uint) seed, false);

    // The set must exist and hold a def matching source.
    int defIdx = set.GetWeightedRandomRewardDefIdx(source, false, rng);
    RewardDef rewardDef = set.GetRewardDef(defIdx);
    // A def with a subset redirects to a second roll inside that set, with no source filter and
    // the same RNG, and the instance then refers to the subset.
    if (rewardDef.GetSubset() != null && rewardDef.GetSubset() != string.Empty)
    {
      set = GetRewardSet(rewardDef.GetSubset());
      defIdx = set.GetWeightedRandomRewardDefIdx(null, false, rng);
      setId = rewardDef.GetSubset();
    }
    RewardDefCustomisation customisationDef = set.GetRewardDef(defIdx) as RewardDefCustomisation;
    if (customisationDef != null)
    {
      // A rolled customisation gets weight 0, shrinking its range to a single point in later
      // rolls. Once every def in the set has weight 0, the def that led here is zeroed too;
      // without a subset, that is the same def.
      customisationDef.SetWeight(0.0f);
      int zeroWeightCount = 0;
      List<RewardDef>.Enumerator setDefs = set.GetAllRewardDef().GetEnumerator();
      try
      {
        while (setDefs.MoveNext())
        {
          RewardDef setDef = setDefs.Current;
          if (setDef.GetWeight() <= 0.0)
            ++zeroWeightCount;
        }
      }
      finally
      {
        setDefs.Dispose();
      }
      if (zeroWeightCount >= set.GetNumRewardDefs())
        rewardDef.SetWeight(0.0f);
    }
    return new RewardInstance(setId, defIdx, scalingLevel, seed);
  }

  public RewardInstance GetRewardInstance(
    string setId,
    string source,
    int scalingLevel)
  {
    // Unity's integer Random.Range excludes the max, so int.MaxValue itself is never drawn.
    int seed = Random.Range(int.MinValue, int.MaxValue);
    return GetRewardInstance(setId, source, scalingLevel, seed, false);
  }

  public RewardInstance CreateRewardInstance(
    string setId,
    string source,
    int scalingLevel,
    bool allowReturningNull = false)
  {
    RewardSet rewardSet = GetRewardSet(setId);
    // The set must exist unless allowReturningNull is set; any pick that finds no matching def
    // returns null.
    if (allowReturningNull && rewardSet == null)
      return null;
    int idx = rewardSet.GetWeightedRandomRewardDefIdx(source, allowReturningNull);
    if (idx < 0)
      return null;
    int randomSeed = Random.Range(int.MinValue, int.MaxValue);
    return new RewardInstance(setId, idx, scalingLevel, randomSeed);
  }

  public List<RewardInstance> CreateAllRewardInstances(string setId, int seed) 
  {
    List<RewardInstance> instanceList = new List<RewardInstance>();
    // Every instance shares the seed and the player's current level, and a missing set gives an
    // empty list.
    RewardSet rewardSet = GameData.GetInstance().GetRewardSystem().GetRewardSet(setId);
    if(rewardSet != null)
    {
      for (int idx = 0; idx < rewardSet.GetNumRewardDefs(); ++idx)
      {
        instanceList.Add(new RewardInstance(setId, idx, GameData.GetInstance().GetPlayerData().GetCurrentLevel(), seed));
      }
    }
    return instanceList;
  }

  public int ScaleRewardValue(int unscaledValue, string scalingTableID, int scalingLevel)
  {
    int scaledValue = unscaledValue;
    // Returns the value unchanged when the ID is empty or names no table.
    if (scalingTableID != null && scalingTableID != string.Empty)
    {
      RewardScalingTable scalingTable = null;
      if (m_scalingTables.TryGetValue(scalingTableID, out scalingTable))
        scaledValue = scalingTable.ScaleValue(unscaledValue, scalingLevel);
    }
    return scaledValue;
  }

  public void AddPendingReward(RewardInstance rwd)
  {
    // Duplicates are checked by reference, so the same instance is queued only once.
    if (m_pendingRewards.Contains(rwd))
      return;
    m_pendingRewards.Add(rwd);
  }

  public int GetNumPendingRewards()
  {
    return m_pendingRewards.Count;
  }

  public List<RewardInstance> GetPendingRewards()
  {
    return m_pendingRewards;
  }

  public void OpenPendingReward(RewardInstance inst)
  {
    // Only queued instances are opened, and each is removed right after Open runs.
    if (!m_pendingRewards.Contains(inst))
      return;
    inst.Open();
    m_pendingRewards.Remove(inst);
  }
}
