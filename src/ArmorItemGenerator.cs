/*
 * Builds armour inventory items in two ways: from fixed database entries, or by random rolls
 * against name, prefix and suffix tables parsed once from an XML text asset. Both ways create the
 * item, take a stat budget from the level scaling table, scale it for quality, and hand stat
 * application, set choice and colouring to the parent ItemGenerator before marking the item new.
 * Random picks draw from the passed PTRandom in a fixed order: name, prefix, suffix, then set and
 * colours. Upgrades reuse the same budget formula and add only the difference between two levels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class ArmorItemGenerator
{

	ItemGenerator m_ItemGenerator;

	List<ArmorItemGeneratorSlotName> m_SlotNames = new List<ArmorItemGeneratorSlotName>();
	List<ArmorItemGeneratorPrefix> m_Prefixes = new List<ArmorItemGeneratorPrefix>();
	List<ArmorItemGeneratorSuffix> m_Suffixes = new List<ArmorItemGeneratorSuffix>();

	/// <summary>
	/// Construction still succeeds if the asset is missing, cannot be parsed or has no
	/// ArmorItemGenerator root. The tables then stay empty, so generated items get no name, prefix,
	/// suffix or suffix stats.
	/// </summary>
	public ArmorItemGenerator( ItemGenerator parent )
	{
		m_ItemGenerator = parent;

		// Parse the XML
		TextAsset file = Resources.Load( "LootSystem/ArmorItemGenerator" ) as TextAsset;
		XmlDocument xmlDocument = new XmlDocument();
		// Clearing the resolver stops the parser from fetching external resources that the
		// document references.
		xmlDocument.XmlResolver = null;
		try
		{
			xmlDocument.Load(new StringReader(file.text));
		}
		catch
		{
			return;
		}

		XmlElement xmlRoot;
		xmlRoot = xmlDocument.SelectSingleNode("ArmorItemGenerator") as XmlElement;
		if (xmlRoot == null)
		{
			return;
		}

		// Slot results
		XmlNodeList slotNameNodes = xmlRoot.SelectNodes( "Name" );
		// Each direct Name child becomes one slot entry, kept in file order. The order matters
		// because GenerateItem lets the last matching slot entry win.
		foreach( XmlNode node in slotNameNodes )
		{
			m_SlotNames.Add( new ArmorItemGeneratorSlotName( node as XmlElement ) );
		}

		XmlNodeList prefixNodes = xmlRoot.SelectNodes( "Prefix" );
		foreach( XmlNode node in prefixNodes )
		{
			m_Prefixes.Add( new ArmorItemGeneratorPrefix( node as XmlElement ) );
		}

		XmlNodeList suffixNodes = xmlRoot.SelectNodes( "Suffix" );
		foreach( XmlNode node in suffixNodes )
		{
			m_Suffixes.Add( new ArmorItemGeneratorSuffix( node as XmlElement ) );
		}
	}

	/// <summary>
	/// Builds a hand-authored item from its database entry, using the parent's RNG when none is
	/// passed.
	/// </summary>
	public InventoryItem GenerateNamedItem( ItemDatabaseItem dbItem, int iLevel, ItemQuality eQuality, PTRandom seededRNG = null )
	{
		if( seededRNG == null )
		{
			seededRNG = m_ItemGenerator.GetRNG();
		}
		InventoryItem newItem = new InventoryItem( dbItem.m_slot, eQuality, iLevel );
		newItem.SetName( dbItem.m_name );
		
		newItem.SetNonWeaponSubTypeFromSlot();

		GameDataLevelling gameDataLevelling = GameData.GetInstance().GetLevellingData();

		float fItemBudget = gameDataLevelling.GetItemScalingData( iLevel ).fItemBudget;
		fItemBudget = m_ItemGenerator.ScaleItemBudgetForQuality( fItemBudget, eQuality );

		// Stats follow the entry's own distribution. This call passes 100 and false where
		// GenerateItem passes its per-quality stat count and true.
		m_ItemGenerator.ApplyStats( newItem, dbItem.m_statDistribution, iLevel, fItemBudget, 100, false, seededRNG );

		// The database set is kept only if it is non-empty and valid for this slot and sub type;
		// otherwise a random valid set is drawn, as for rolled items.
		if( dbItem.m_setId != string.Empty && WargearDatabase.GetInstance().IsSetValid( dbItem.m_setId, newItem.GetSlot(), newItem.GetSubType() ) )
		{
			newItem.SetSetID( dbItem.m_setId );
		}
		else
		{
			newItem.SetSetID( WargearDatabase.GetInstance().SelectValidSet( dbItem.m_slot, ItemSubType.None, eQuality, iLevel, seededRNG ) );
		}

		// Fixed colours from the database are applied after the random ones, so a non-empty entry
		// replaces the rolled colour and an empty one leaves it.
		m_ItemGenerator.AssignRandomColors( newItem, seededRNG );
		
		if( dbItem.m_primaryColor != string.Empty )
		{
			newItem.SetMainColor( dbItem.m_primaryColor );
		}
		
		if( dbItem.m_secondaryColor != string.Empty )
		{
			newItem.SetSecondaryColor( dbItem.m_secondaryColor );
		}
		
		newItem.SetNew( true );

		return newItem;
	}

	/// <summary>
	/// Rolls a random item for a slot. A statBias of '\0' means no bias; any other character steers
	/// the suffix choice toward templates that contain it.
	/// </summary>
	public InventoryItem GenerateItem( ItemSlot eSlot, ItemQuality eQuality, int iLevel, PTRandom seededRNG, char statBias )
	{
		InventoryItem newItem = new InventoryItem( eSlot, eQuality, iLevel );

		newItem.SetNonWeaponSubTypeFromSlot();

		// Every slot entry matching eSlot draws a number and sets the name, so with several
		// matches each one uses a draw and the last name stays.
		for( int i = 0; i < m_SlotNames.Count; ++i )
		{
			if( m_SlotNames[ i ].eSlot == eSlot )
			{
				int iSlotName = seededRNG.Range( 0, m_SlotNames[ i ].iNameCount );

				// strID is a format string filled with the draw plus one as two digits; a draw of
				// 4 gives "05".
				string name = string.Format( m_SlotNames[ i ].strID, ( iSlotName + 1 ).ToString( "D2" ) );
				newItem.SetName( name );
			}
		}

		List<ArmorItemGeneratorPrefix> validPrefixes = new List<ArmorItemGeneratorPrefix>();
		for( int i = 0; i < m_Prefixes.Count; ++i )
		{
			// Level limits are inclusive: a prefix with minlevel 10 and maxlevel 20 qualifies at
			// both 10 and 20.
			if( iLevel >= m_Prefixes[ i ].iMinLevel && iLevel <= m_Prefixes[ i ].iMaxLevel && ItemGenerator.QualityInString( eQuality, m_Prefixes[ i ].strAllowedQualities ) )
			{
				validPrefixes.Add( m_Prefixes[ i ] );
			}
		}

		if( validPrefixes.Count > 0 )
		{
			int prefixIndex = seededRNG.Range( 0, validPrefixes.Count );

			newItem.SetNamePrefix( validPrefixes[ prefixIndex ].strTextID );
		}

		// Suffixes are filtered by quality only, not by level.
		List<ArmorItemGeneratorSuffix> validSuffixes = new List<ArmorItemGeneratorSuffix>();
		for( int i = 0; i < m_Suffixes.Count; ++i )
		{
			if( ItemGenerator.QualityInString( eQuality, m_Suffixes[ i ].strAllowedQualities ) )
			{
				validSuffixes.Add( m_Suffixes[ i ] );
			}
		}

		// With no valid suffix, no stats are applied at all, though a set and colours are still
		// assigned.
		if( validSuffixes.Count > 0 )
		{
			int suffixIndex = 0;

			if( statBias == '\0' )
			{
				suffixIndex = seededRNG.Range( 0, validSuffixes.Count );
			}
			else
			{
				// Find the suffix with the highest stat count that matches the stat bias
				int iHighestStatCount = 0;
				int iHighestStatIndex = 0;
				// Because the test is strictly greater, ties keep the earliest suffix, and if no
				// template holds the bias character, index 0 is used. For bias 'S', templates "ST"
				// and "SST" count 1 and 2, so the second wins.
				for( int i = 0; i < validSuffixes.Count; ++i )
				{
					int iStatCount = validSuffixes[ i ].GetStatCount( statBias );
					if( iStatCount > iHighestStatCount )
					{
						iHighestStatCount = iStatCount;
						iHighestStatIndex = i;
					}
				}

				suffixIndex = iHighestStatIndex;
			}

			// The suffix name appears only from Reinforced upward in enum order, but its stat
			// template is applied at every quality.
			if( string.Empty != validSuffixes[ suffixIndex ].strTextID && (int)eQuality >= (int)ItemQuality.Reinforced )
			{
				newItem.SetNameSuffix( validSuffixes[ suffixIndex ].strTextID );
			}

			// Stat count by quality: Reinforced 2, Superior 3, Masterwork and Artifact 4, anything
			// else 1.
			int iNumStatsApplied = 1;
			if( eQuality == ItemQuality.Reinforced )
			{
				iNumStatsApplied = 2;
			}
			if( eQuality == ItemQuality.Superior )
			{
				iNumStatsApplied = 3;
			}
			if( eQuality == ItemQuality.Masterwork )
			{
				iNumStatsApplied = 4;
			}
			if( eQuality == ItemQuality.Artifact )
			{
				iNumStatsApplied = 4;
			}

			GameDataLevelling gameDataLevelling = GameData.GetInstance().GetLevellingData();

			float fItemBudget = gameDataLevelling.GetItemScalingData( iLevel ).fItemBudget;
			fItemBudget = m_ItemGenerator.ScaleItemBudgetForQuality( fItemBudget, eQuality );

			m_ItemGenerator.ApplyStats( newItem, validSuffixes[ suffixIndex ].strStatTemplate, iLevel, fItemBudget, iNumStatsApplied, true, seededRNG );
		}

		newItem.SetSetID( WargearDatabase.GetInstance().SelectValidSet( eSlot, ItemSubType.None, eQuality, iLevel, seededRNG ) );
		m_ItemGenerator.AssignRandomColors( newItem, seededRNG );
		newItem.SetNew( true );

		return newItem;
	}


	/// <summary>
	/// Raises an item's stats as if it had gained numLevels levels, capped at the item level cap of
	/// 57.
	/// </summary>
	public void UpgradeItem( InventoryItem item, int numLevels )
	{
		ItemQuality quality = item.GetQuality();
		int currentLevel = item.GetLevel();
		// Example: level 56 with numLevels 3 targets min(59, 57) = 57.
		int targetLevel = Mathf.Min( currentLevel + numLevels, GameDataLevelling.GetItemLevelCap() );

		GameDataLevelling gameDataLevelling = GameData.GetInstance().GetLevellingData();

		float fItemBudget = gameDataLevelling.GetItemScalingData( currentLevel ).fItemBudget;
		fItemBudget = m_ItemGenerator.ScaleItemBudgetForQuality( fItemBudget, quality );
		
		float fUpgradedItemBudget = gameDataLevelling.GetItemScalingData( targetLevel ).fItemBudget;
		fUpgradedItemBudget = m_ItemGenerator.ScaleItemBudgetForQuality( fUpgradedItemBudget, quality );

		// Only the budget gain between the two levels is added, while numLevels is passed
		// uncapped, so the example above still passes 3.
		m_ItemGenerator.UpgradeStats( item, fUpgradedItemBudget - fItemBudget, numLevels );
	}
}



/// <summary>
/// One Name entry: the slot, a format string for the name, and how many numbered variants exist.
/// Missing attributes fall back to slot None, STR_INVALID and 1.
/// </summary>
class ArmorItemGeneratorSlotName
{
	public ItemSlot eSlot;

	public string strID;

	public int iNameCount;

	public ArmorItemGeneratorSlotName( XmlElement xml )
	{
		eSlot = XmlUtil.GetEnum<ItemSlot>( xml, "slot", ItemSlot.None );
		strID = XmlUtil.GetString( xml, "text", "STR_INVALID" );
		iNameCount = XmlUtil.GetInt( xml, "count", 1 );
	}
}







/// <summary>
/// Prefix entry; without minlevel or maxlevel the range defaults to 1 through 50.
/// </summary>
class ArmorItemGeneratorPrefix
{
	public int iMinLevel;
	public int iMaxLevel;
	public string strTextID;
	public string strAllowedQualities;

	public ArmorItemGeneratorPrefix( XmlElement xml )
	{
		iMinLevel = XmlUtil.GetInt( xml, "minlevel", 1 );
		iMaxLevel = XmlUtil.GetInt( xml, "maxlevel", 50 );
		strTextID = XmlUtil.GetString( xml, "text", "STR_INVALID" );
		strAllowedQualities = XmlUtil.GetString( xml, "quality", "STR_INVALID" );
	}
}





/// <summary>
/// Suffix entry carrying a stat template string whose characters GetStatCount tallies.
/// </summary>
class ArmorItemGeneratorSuffix
{
	public string strTextID;
	public string strAllowedQualities;
	public string strStatTemplate;

	public ArmorItemGeneratorSuffix( XmlElement xml )
	{
		strTextID = XmlUtil.GetString( xml, "text", "STR_INVALID" );
		strAllowedQualities = XmlUtil.GetString( xml, "quality", "STR_INVALID" );
		strStatTemplate = XmlUtil.GetString( xml, "stats", "STR_INVALID" );
	}

	public int GetStatCount( char statID )
	{
		// Counts occurrences of the character, so "AAB" gives 2 for 'A'.
		return strStatTemplate.Count( x => x == statID );
	}
}
