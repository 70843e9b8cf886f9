/*
 * One level and multiplier pair, each defaulting to 1 when absent from the XML.
 */
using System.Xml;

public class RewardScalingPoint
{
  public int m_level;
  public float m_multiplier;

  public RewardScalingPoint(XmlElement elt)
  {
    m_level = XmlUtil.GetInt(elt, "Level", 1);
    m_multiplier = XmlUtil.GetFloat(elt, "Multiplier", 1f);
  }
}
