/*
 * Per-instance customisation reward data. UpdateData copies the type and ID from the definition,
 * then looks the ID up in the wargear database list for that type to fill the display label key,
 * item name, thumbnail, UI colour and the unlock ID that RewardDefCustomisation.Open uses. Colours
 * have no thumbnail and supply the key colour; no small sprite or backing art is given.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardInstanceDataCustomisation : RewardInstanceData 
{
	public RewardDefCustomisation.ECustomisationType	m_type;
	public string										m_id;

	public string m_typeStringID;
	
	public string m_nameStringID;

	public Texture2D			m_thumbnail;
	
	public Color				m_uiColor;

	public string				m_unlockID		  = null;

	public RewardInstanceDataCustomisation()
	{
	}

	override public void UpdateData(RewardInstance inst, int seed, int scalingLevel)
	{
		base.UpdateData(inst, seed, scalingLevel);
		RewardDefCustomisation def = inst.GetRewardDef() as RewardDefCustomisation;
		if (def != null)
		{
			def.PopulateInstanceData(this);
		}

		// Cleared before the lookup so that an ID with no match leaves no unlock ID from an
		// earlier update.
		m_unlockID = null;

		// If the definition is not a customisation definition, m_type and m_id keep their earlier
		// values.
		switch( m_type )
		{
			case RewardDefCustomisation.ECustomisationType.Livery:
			{
				m_typeStringID = "STR_CUSTOMISATIONREWARD_LIVERY";
				GetLiveryDetails( m_id );
				break;
			}
			case RewardDefCustomisation.ECustomisationType.Pattern:
			{
				m_typeStringID = "STR_CUSTOMISATIONREWARD_PATTERN";
				GetPatternDetails( m_id );
				break;
			}
			case RewardDefCustomisation.ECustomisationType.Emblem:
			{
				m_typeStringID = "STR_CUSTOMISATIONREWARD_EMBLEM";
				GetEmblemDetails( m_id );
				break;
			}
			case RewardDefCustomisation.ECustomisationType.Paint:
			{
				m_typeStringID = "STR_CUSTOMISATIONREWARD_PAINT";
				// Cleared so that an empty name after the primary search means no primary entry
				// matched, which triggers the secondary search.
				m_nameStringID = string.Empty;
				GetColorDetails( m_id, WargearColorUsage.Primary, false );
				if ( m_nameStringID == string.Empty ) // not found
				{
					GetColorDetails( m_id, WargearColorUsage.Secondary, true );
				}
				break;
			}
			case RewardDefCustomisation.ECustomisationType.Trim:
			{
				m_typeStringID = "STR_CUSTOMISATIONREWARD_TRIM";
				GetColorDetails( m_id, WargearColorUsage.Trim, true );
				break;	
			}
			default:
			{
				// Subset and Invalid types get this label and no lookup.
				m_typeStringID = "[Invalid Item Type]";
				break;
			}
		}
	}

	/// <summary>
	/// Takes the first palette entry with the given ID; colours set no thumbnail.
	/// </summary>
	private void GetColorDetails( string id, WargearColorUsage usage, bool assertIfMissing )
	{
		List<WargearColor> palette = WargearDatabase.GetInstance().GetPalette( usage );
		for ( int i = 0; i < palette.Count; ++i )
		{
			if ( palette[i].m_id == id )
			{
				m_nameStringID = palette[i].m_name;
				m_thumbnail = null;
				m_uiColor = palette[i].m_uiColor;
				m_unlockID = palette[i].m_unlockId;
				break;
			}
		}
	}

	private void GetLiveryDetails( string id )
	{
		List<WargearLiveryData> liveries = WargearDatabase.GetInstance().GetLiveries();
		for ( int i = 0; i < liveries.Count; ++i )
		{
			if ( liveries[i].m_id == id )
			{
				m_nameStringID = liveries[i].m_name;
				m_thumbnail = WargearDatabase.GetInstance().LoadLiveryThumbnail( liveries[i] );
				m_unlockID = liveries[i].m_unlockId;
				break;
			}
		}
	}

	private void GetEmblemDetails( string id )
	{
		List<WargearTextureListEntry> emblems = WargearDatabase.GetInstance().GetEmblems();
		
		for ( int i = 0; i < emblems.Count; ++i )
		{
			if ( emblems[i].m_id == id )
			{
				m_nameStringID = emblems[i].m_name;
				m_thumbnail = WargearDatabase.GetInstance().LoadEmblemThumbnail( emblems[i] );
				m_unlockID = emblems[i].m_unlockId;
				break;
			}
		}
	}

	private void GetPatternDetails( string id )
	{
		// Pattern names and thumbnails come from the pattern maps of the livery with ID LC0.
		WargearLiveryData		liveryCurrent = WargearDatabase.GetInstance().GetLivery( "LC0" );
		List<WargearTextureListEntry> patterns = liveryCurrent.m_patternMaps;

		for ( int i = 0; i < patterns.Count; ++i )
		{
			if ( patterns[i].m_id == id )
			{
				m_nameStringID = patterns[i].m_name;
				m_thumbnail = WargearDatabase.GetInstance().LoadPatternThumbnail( patterns[i] );
				m_unlockID = patterns[i].m_unlockId;
				break;
			}
		}
	}

	public override Color GetKeyColor()
	{
		return m_uiColor;
	}

	public override Sprite GetSmallSprite()
	{
		return null;
	}

	public override Sprite GetBackingArt()
	{
		return null;
	}
}
