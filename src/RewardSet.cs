/*
 * Ordered list of reward definitions parsed from one XML element, with indexed lookup and a
 * weighted random pick that can be filtered by source.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class RewardSet
{
  protected List<RewardDef> m_rewardDefs = new List<RewardDef>();

  public RewardSet(XmlElement elt)
  {
    XmlNode node = elt;
    // Children are matched by local name and unrecognised ones are skipped, so a def's index
    // counts only recognised children.
    foreach (XmlNode childNode in node.ChildNodes)
    {
      RewardDef rewardDef = null;
      if (childNode.LocalName == "Item")
        rewardDef = new RewardDefItem(childNode as XmlElement);
      if (childNode.LocalName == "Currency")
        rewardDef = new RewardDefCurrency(childNode as XmlElement);
      if (childNode.LocalName == "Consumable")
        rewardDef = new RewardDefConsumable(childNode as XmlElement);
      if (childNode.LocalName == "Customisation")
        rewardDef = new RewardDefCustomisation(childNode as XmlElement);
      if (childNode.LocalName == "VIPToken")
        rewardDef = new RewardDefVIPToken(childNode as XmlElement);
      if (rewardDef != null)
        m_rewardDefs.Add(rewardDef);
    }
  }

  public RewardDef GetRewardDef(int idx)
  {
    if (idx < 0 || idx >= m_rewardDefs.Count)
      return null;
    return m_rewardDefs[idx];
  }

  public List<RewardDef> GetAllRewardDef()
  {
      // Returns the live list, so changes made by callers affect this set.
      return m_rewardDefs;
  }

  public int GetWeightedRandomRewardDefIdx(string source, bool noAssertIfNoneFound = false, PTRandom ptRandom = null)
  {
    float totalWeight = 0.0f;
    for (int index = 0; index < m_rewardDefs.Count; ++index)
    {
      // A null or empty source matches every def.
      if (source == null || source == string.Empty || source == m_rewardDefs[index].GetSource())
        totalWeight += m_rewardDefs[index].GetWeight();
    }
    float rangeStart = 0.0f;
    float roll;
    // Uses Unity's global Random unless a PTRandom is supplied.
    if (ptRandom == null)
      roll = Random.Range(0.0f, totalWeight);
    else
      roll = ptRandom.Range(0.0f, totalWeight);
    for (int index = 0; index < m_rewardDefs.Count; ++index)
    {
      if (source == null || source == string.Empty || source == m_rewardDefs[index].GetSource())
      {
        float low = rangeStart;
        float high = rangeStart + m_rewardDefs[index].GetWeight();
        // Ranges are cumulative and inclusive: weights 2, 3 and 5 give [0,2], [2,5] and [5,10], so
        // a roll of 4 picks index 1 and a roll of exactly 2 picks index 0.
        if (roll >= low && roll <= high)
          return index;
        rangeStart = high;
      }
    }
    // Returns -1 when no matching def's range contains the roll, for example when nothing matches
    // source.
    if (noAssertIfNoneFound)
      return -1;
    return -1;
  }

  public int GetNumRewardDefs()
  {
    return m_rewardDefs.Count;
  }
}
