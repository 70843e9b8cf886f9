using UnityEngine;
using System.Xml;

/**
 * An Instance of a reward defintition. 
 */
public class RewardDef 
{
	/// <summary>
	/// Weight defaults to 1 both here and when the XML omits it, so unweighted entries count
	/// equally.
	/// </summary>
	protected float 		m_weight 	= 1;
	protected string		m_source 	= string.Empty;
	protected string		m_subset 	= string.Empty;

	/// <summary>
	/// Source and Subset fall back to empty strings, never null, so callers can compare them
	/// without null checks.
	/// </summary>
	public RewardDef(XmlElement xml) 
	{
		m_source 	= XmlUtil.GetString(xml, "Source", string.Empty);
		m_subset 	= XmlUtil.GetString(xml, "Subset", string.Empty);
		m_weight 	= XmlUtil.GetFloat (xml, "Weight", 1);
	}

	public float GetWeight()
	{
		return m_weight;
	}
	
	public void SetWeight( float weight )
	{
		m_weight = weight;
	}

	public string GetSource()
	{
		return m_source;
	}
	
	public string GetSubset()
	{
		return m_subset;
	}

	/**
	 * called to award this item as a special reward.
	 * will add it to the pending rewards list.  
	 * ItemCreateType is the type of creation used and may differe dependin on how 
	 * the reward is handled.
	 */
	public virtual void Award(RewardInstance inst, ItemCrateType crateType)
	{
	}

	/**
	 * Open is called when the player decides to accept this reward.
	 * should contain logic to check if the 
	 * same item is already owned.
	 **/
	
	public virtual void Open(RewardInstance inst)
	{
	}

	/// <summary>
	/// The base returns null; each subclass returns its own data type, which its UpdateData then
	/// fills from this def.
	/// </summary>
	public virtual RewardInstanceData CreateInstanceData()
	{
		return null;
	}

	/**
	 * Anything that could go wrong with parsing or setting up this refwards should be detezred here. 
	 */
	public virtual void Validate()
	{
	}
}
