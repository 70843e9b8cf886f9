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
    int lowerIndex = 0;
    int upperIndex = 0;
    if (m_scalingPoints.Count > 1)
    {
      // Points must be sorted by level. If no pair brackets the level, the last pair is used, and
      // the clamp pins the result to an end.
      for (int pointIndex = 0; pointIndex < m_scalingPoints.Count - 1; ++pointIndex)
      {
        lowerIndex = pointIndex;
        upperIndex = pointIndex + 1;
        if (level >= m_scalingPoints[lowerIndex].m_level && level <= m_scalingPoints[upperIndex].m_level)
          break;
      }
    }
    // Example: points (1, 1.0) and (11, 2.0) at level 6 give t = 0.5 and a multiplier of 1.5, so
    // an input of 100 becomes about 150 before rounding.
    float levelSpan = m_scalingPoints[upperIndex].m_level - m_scalingPoints[lowerIndex].m_level;
    float levelOffset = level - m_scalingPoints[lowerIndex].m_level;
    // With a single point, or two points at equal levels, this divides by zero; at that level t is
    // 0, and elsewhere Clamp01 of infinity gives 1 and of negative infinity gives 0.
    float t = levelOffset == 0f ? 0f : Mathf.Clamp01(levelOffset / levelSpan);
    float multiplier = Mathf.Lerp(m_scalingPoints[lowerIndex].m_multiplier, m_scalingPoints[upperIndex].m_multiplier, t);
    int scaledValue = PTMath.RoundToNiceFriendlyInt(input * multiplier);
    return scaledValue;
  }
}
