/*
 * Reward definition for a customisation item, read from XML as a type and an ID. Award queues the
 * reward instance as pending with its crate type. Open looks up the unlock definition named by the
 * instance data's unlock ID and marks it unlocked. GetUnlockId resolves and caches the
 * definition's own unlock ID on first use, searching the wargear database list that matches the
 * type: liveries, primary then secondary paint, trim colours, emblems, or the pattern maps of the
 * livery with ID LC0.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

/**
 * An Instance of a reward defintition. 
 */
public class RewardDefCustomisation : RewardDef 
{
	public enum ECustomisationType
	{
		Livery,
		Pattern,
		Emblem,
		Paint,
		Trim,
		Subset,
		Invalid
	}

	private ECustomisationType	m_type;
	private string				m_id;
	/// <summary>
	/// Null means not yet resolved; a lookup that finds nothing leaves it null, so GetUnlockId
	/// searches again on the next call.
	/// </summary>
	private string				m_unlockId = null;

	public RewardDefCustomisation(XmlElement xml) : base(xml) {
		m_type = XmlUtil.GetEnum<ECustomisationType> (xml, "Type", ECustomisationType.Invalid );
		m_id = XmlUtil.GetString(xml, "ID", string.Empty);
	}

	public override RewardInstanceData CreateInstanceData()
	{
		return new RewardInstanceDataCustomisation();
	}


	public void PopulateInstanceData(RewardInstanceDataCustomisation instData)
	{
		instData.m_type = m_type;
		instData.m_id = m_id;
	}


	/**
	 * called to award this item as a special reward. will add it to the pending rewards list.  ItemCreateType is the type of creation used and may differe dependin on how the reward is handled.
	 */
	public override void Award(RewardInstance inst, ItemCrateType crateType)
	{
		inst.SetCrateType(crateType);
		GameData.GetInstance().GetRewardSystem().AddPendingReward(inst);
	}

	/**
	 * called when the player decides to accept this reward.
	 * should contain logic to check if the same item is already owned.
	 **/
	public override void Open(RewardInstance inst)
	{
		RewardInstanceDataCustomisation instData = inst.GetInstanceData() as RewardInstanceDataCustomisation;
		if (instData != null)
		{
			UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
			// Uses the unlock ID stored on the instance data, which
			// RewardInstanceDataCustomisation.UpdateData fills from the wargear database.
			UnlockDef def = unlockDefs.GetUnlockDef(instData.m_unlockID);
			def.MarkAsUnlocked();
		}
	}

	public string GetId()
	{
		return m_id;
	}

	public override void Validate()
	{
		// Subset rewards skip the lookup; FindUnlockId has no case for Subset or Invalid in any
		// case.
		if ( m_type != ECustomisationType.Subset )
		{
			bool bFound = FindUnlockId();
		}
	}

	public string GetUnlockId()
	{
		if ( m_unlockId == null )
		{
			FindUnlockId();
		}	
		return m_unlockId;
	}

	/// <summary>
	/// Stores the result directly in m_unlockId and reports success as m_unlockId being non-null,
	/// so a matching entry whose own unlock ID is null counts as not found.
	/// </summary>
	private bool FindUnlockId()
	{
		switch( m_type )
		{
			case ECustomisationType.Livery:		 GetLiveryUnlockID( out m_unlockId, m_id ); break;
			case ECustomisationType.Paint:
			{
				// A paint ID is tried in the primary palette first, then the secondary palette if
				// the first search gives no unlock ID.
				GetColorUnlockID( out m_unlockId, m_id, WargearColorUsage.Primary );
				if ( m_unlockId == null )
				{
					GetColorUnlockID( out m_unlockId, m_id, WargearColorUsage.Secondary );		
				}
				break;
			}
			case ECustomisationType.Trim:		 GetColorUnlockID( out m_unlockId, m_id, WargearColorUsage.Trim ); break;
			case ECustomisationType.Pattern:	 GetPatternUnlockID( out m_unlockId, m_id ); break;
			case ECustomisationType.Emblem:		 GetEmblemUnlockID( out m_unlockId, m_id ); break;

		}

		return m_unlockId != null;
	}

	/// <summary>
	/// Linear search for the first palette entry with a matching ID; the out value is null when
	/// none matches.
	/// </summary>
	private bool GetColorUnlockID( out string unlockId, string colorId, WargearColorUsage usage )
	{
		List<WargearColor> palette = WargearDatabase.GetInstance().GetPalette( usage );
		for ( int i = 0; i < palette.Count; ++i )
		{
			if ( palette[i].m_id == colorId )
			{
				unlockId = palette[i].m_unlockId;
				return true;
			}
		}

		unlockId = null;
		return false;
	}
	
	private bool GetLiveryUnlockID( out string unlockId, string id )
	{
		List<WargearLiveryData> liveries = WargearDatabase.GetInstance().GetLiveries();
		for ( int i = 0; i < liveries.Count; ++i )
		{
			if ( liveries[i].m_id == id )
			{
				unlockId = liveries[i].m_unlockId;
				return true;
			}
		}

		unlockId = null;
		return false;
	}
	
	private bool GetEmblemUnlockID( out string unlockId, string id )
	{
		List<WargearTextureListEntry> emblems = WargearDatabase.GetInstance().GetEmblems();
		
		for ( int i = 0; i < emblems.Count; ++i )
		{
			if ( emblems[i].m_id == id )
			{
				unlockId = emblems[i].m_unlockId;
				return true;
			}
		}

		unlockId = null;
		return false;
	}

	private bool GetPatternUnlockID( out string unlockId, string id )
	{
		// Patterns are looked up only among the pattern maps of the livery with ID LC0.
		WargearLiveryData		liveryCurrent = WargearDatabase.GetInstance().GetLivery( "LC0" );
		List<WargearTextureListEntry> patterns = liveryCurrent.m_patternMaps;

		for ( int i = 0; i < patterns.Count; ++i )
		{
			if ( patterns[i].m_id == id )
			{
				unlockId = patterns[i].m_unlockId;
				return true;
			}
		}

		unlockId = null;
		return false;
	}
}
