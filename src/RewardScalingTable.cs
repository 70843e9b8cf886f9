using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Piecewise-linear multiplier over player level, built from the scaling points in XML order.
/// </summary>
public class RewardScalingTable
{
  protected List<RewardScalingPoint> m_scalingPoints = new List<RewardScalingPoint>();

  public RewardScalingTable(XmlElement elt)
  {
    foreach (XmlNode selectNode in (elt).SelectNodes("RewardScalingPoint"))
      m_scalingPoints.Add(new RewardScalingPoint(selectNode as XmlElement));
  }

  public int ScaleValue(int input, int level)
  {
    int index1 = 0;
    int index2 = 0;
    if (m_scalingPoints.Count > 1)
    {
      // Points must be sorted by level. If no pair brackets the level, the last pair is used, and
      // the clamp pins the result to an end.
      for (int index3 = 0; index3 < m_scalingPoints.Count - 1; ++index3)
      {
        index1 = index3;
        index2 = index3 + 1;
        if (level >= m_scalingPoints[index1].m_level && level <= m_scalingPoints[index2].m_level)
          break;
      }
    }
    // Example: points (1, 1.0) and (11, 2.0) at level 6 give t = 0.5 and a multiplier of 1.5, so
    // an input of 100 becomes about 150 before rounding.
    float num1 = m_scalingPoints[index2].m_level - m_scalingPoints[index1].m_level;
    float num2 = level - m_scalingPoints[index1].m_level;
    // With a single point, or two points at equal levels, this divides by zero; at that level t is
    // 0, and elsewhere Clamp01 of infinity gives 1 and of negative infinity gives 0.
    float t = num2 == 0f ? 0f : Mathf.Clamp01(num2 / num1);
    float num3 = Mathf.Lerp(m_scalingPoints[index1].m_multiplier, m_scalingPoints[index2].m_multiplier, t);
    int num4 = PTMath.RoundToNiceFriendlyInt(input * num3);
    return num4;
  }
}
