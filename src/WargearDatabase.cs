/*
 * Holds the wargear catalogue as a Unity asset that GetInstance loads lazily. It stores serialized
 * lists of item sets, liveries, colour palettes and emblems, plus a static table of item
 * definitions and attachment ids shared by every caller. Set selection matches item definitions
 * against each set's item names by substring and filters by level. UpdateItemSubTypeUnlocking
 * caches unlock flags on the static definitions and GetUnlockedItemSubTypes reads them back, so
 * that update must run first. Palette, texture and livery lists are ordered by unlock state, and
 * colour gradients are built on demand into a 16-slot least-recently-used cache.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

public class WargearDatabase : ScriptableObject
{
	/// <summary>
	/// Resource paths are relative to a Resources folder and go to Resources.Load without an
	/// extension, while asset paths are project-relative; GetInstance joins the resource path and
	/// asset name into Wargear/WargearDatabase.
	/// </summary>
	private const string 	k_strWargearDatabaseAssetName			= "WargearDatabase";
	private const string	k_strWargearDatabaseResourcePath		= "Wargear";
	private const string	k_strWargearDatabaseAssetPath			= "BravaDex/Wargear/Resources/Wargear";

	private const string	k_strWargearItemResourcePath			= "Wargear/WargearItems";
	private const string	k_strWargearItemAssetPath				= "Assets/BravaDex/Wargear/Resources/Wargear/WargearItems";

	private const string	k_strWargearLiveryResourcePath			= "Wargear/Liveries"; 
	private const string	k_strWargearLiveryAssetPath				= "Assets/Bravadex/Wargear/Resources/Wargear/Liveries";

	private const string	k_strWargearEmblemsResourcePath			= "Wargear/Emblems";
	private const string	k_strWargearEmblemsAssetPath			= "Assets/Bravadex/Wargear/Resources/Wargear/Emblems";

	private const string	k_strWargearItemTextureResourcePath			= "Wargear/ItemTextures";
	private const string	k_strWargearItemTextureAssetPath			= "Assets/Bravadex/Wargear/Resources/Wargear/ItemTextures";

	private const string 	k_strWargearAssetPath					= "Assets/Bravadex/Wargear/Resources/Wargear";

	/// <summary>
	/// Shared textures and materials assigned in the asset and exposed through the properties at
	/// the end of the class.
	/// </summary>
	[SerializeField] protected Texture2D								m_checkerboardTexture		= null;
	[SerializeField] protected Texture2D								m_plainBlackTexture			= null;
	[SerializeField] protected Material									m_simpleBlitMtl				= null;
	[SerializeField] protected Material									m_maskedColourizeMtl		= null;
	[SerializeField] protected Material									m_emblemsAndPatternMtl		= null;

	/// <summary>
	/// Serialized contents of the asset; GetSets, GetLiveries and GetEmblems hand out these same
	/// list objects, so changes made by callers alter the database itself.
	/// </summary>
	[SerializeField] protected List<WargearSetData>						m_sets						= new List<WargearSetData>();
	[SerializeField] protected List<WargearLiveryData>					m_liveries					= new List<WargearLiveryData>();
	[SerializeField] protected List<Material>							m_itemSlotMaterials			= new List<Material>();
	[SerializeField] protected List<WargearColor>						m_colorsPrimary				= new List<WargearColor>();
	[SerializeField] protected List<WargearColor>						m_colorsTrim				= new List<WargearColor>();
	[SerializeField] protected List<WargearColor>						m_colorsSecondary			= new List<WargearColor>();
	[SerializeField] protected List<WargearTextureListEntry>			m_emblemOverlays			= new List<WargearTextureListEntry>();

	/// <summary>
	/// Cached singleton, filled by the first GetInstance call that manages to load the asset.
	/// </summary>
	private	static WargearDatabase	s_Instance					= null;
	private	PTRandom				m_SeededRandom				= null;

	/// <summary>
	/// Static table shared by all instances; UpdateItemSubTypeUnlocking overwrites its unlocked and
	/// availableForCrafting flags and treats index 0 as the chainsword, and GetItemDef indexes it
	/// by the numeric ItemSubType value, so entry order matters.
	/// </summary>
	private 	static WargearItemDef[]	s_ItemDefs					= new WargearItemDef[] 
																	{
																		// Weapons:
																		new WargearItemDef("Chainsword",		ItemSlot.Weapon_Melee,		ItemSubType.Chainsword,		true,  false, "WT1", new Rect(0f, 0f, 1f, 1f)),
																		new WargearItemDef("PowerFist",			ItemSlot.Weapon_Melee,		ItemSubType.PowerFist,		true,  false, "WT1", new Rect(0f, 0f, 1f, 1f)),
																		new WargearItemDef("Stubber",			ItemSlot.Weapon_Gun,		ItemSubType.Stubber,		true,  false, "WT1", new Rect(0f, 0f, 1f, 1f)),
																		new WargearItemDef("Melta",				ItemSlot.Weapon_Gun,		ItemSubType.Melta,			true,  false, "WT1", new Rect(0f, 0f, 1f, 1f)),
																		new WargearItemDef("BattleCannon",		ItemSlot.Weapon_Cannon,		ItemSubType.BattleCannon,	true,  false, "WT1", new Rect(0f, 0f, 1f, 1f)),
																		new WargearItemDef("ThermalCannon",		ItemSlot.Weapon_Cannon,		ItemSubType.ThermalCannon,	true,  false, "WT1", new Rect(0f, 0f, 1f, 1f)),
																		new WargearItemDef("GatlingCannon",		ItemSlot.Weapon_Cannon,		ItemSubType.GatlingCannon,	true,  false, "WT1", new Rect(0f, 0f, 1f, 1f)),
																		new WargearItemDef("Rockets",			ItemSlot.Weapon_Carapace,	ItemSubType.RocketLauncher,	true,  false, "WT1", new Rect(0f, 0f, 1f, 1f)),
																		new WargearItemDef("Missiles",			ItemSlot.Weapon_Carapace,	ItemSubType.MissileLauncher,true,  false, "WT1", new Rect(0f, 0f, 1f, 1f)),
																		new WargearItemDef("AutoCannon",		ItemSlot.Weapon_Carapace,	ItemSubType.AutoCannon,		true,  false, "WT1", new Rect(0f, 0f, 1f, 1f)),

																		// Armour:
																		new WargearItemDef("Helm",				ItemSlot.Helm,				ItemSubType.Helm,			false, false, "AT1", new Rect(0f, 0f, 1f, 1f)),
																		new WargearItemDef("Shield",			ItemSlot.Shield,			ItemSubType.Shield,			false, true, "LC1", new Rect(850f, 0f, 174f, 425f)),
																		new WargearItemDef("Carapace",			ItemSlot.Carapace,			ItemSubType.Carapace,		false, true, "LC1", new Rect(0f, 414f, 620f, 610f)),
																		new WargearItemDef("Pauldrons",			ItemSlot.Pauldrons,			ItemSubType.Pauldrons,		false, true, "LC1", new Rect(620f, 414f, 404f, 610f)),
																		new WargearItemDef("Chest",				ItemSlot.Chest,				ItemSubType.Chest,			false, true, "LC1", new Rect(390f, 0f, 460f, 416f)),
																		new WargearItemDef("Legs",				ItemSlot.Legs,				ItemSubType.Legs,			false, true, "LC1", new Rect(0f, 0f, 390f, 414f)),

																		// Reward weapons:
																		new WargearItemDef("LightningCannon",	ItemSlot.Weapon_Cannon,		ItemSubType.LightningCannon,			true, false, "WT1", new Rect(0f, 0f, 1f, 1f))
																	};

	/// <summary>
	/// Attachment entries, each pairing an id with a second name; FindAttachmentDef returns the
	/// first entry whose id matches.
	/// </summary>
	private static WargearAttachmentDef[]	s_AttachmentDefs	=	new WargearAttachmentDef[]
																	{
																		new WargearAttachmentDef("Weapon_Gun",  		"SmallGunAttach"),
																		new WargearAttachmentDef("Weapon_Cannon", 		"RightHandFix" ),
																		new WargearAttachmentDef("Weapon_Carapace", 	"CarapaceWeaponAttach"  ),
																		new WargearAttachmentDef("Weapon_Melee_Upper",  "LeftForeArm"  ),
																		new WargearAttachmentDef("Weapon_Melee_Lower",  "LeftHand"  ),
																		new WargearAttachmentDef("Armor_Helm",  		"Head"  )
																	};

	
	/// <summary>
	/// Set WT1 and item Chainsword give Wargear/WargearItems/WT1/WT1_Chainsword for Resources.Load,
	/// or the project asset path with .prefab appended when bPrefabSavePath is true.
	/// </summary>
	public static string GetWargearItemPrefabFilename(string setName, string itemID, bool bPrefabSavePath = false)
	{
		string filename = bPrefabSavePath 
			? String.Format("{0}/{1}/{2}_{3}.prefab", k_strWargearItemAssetPath, setName, setName, itemID)
			: String.Format("{0}/{1}/{2}_{3}", k_strWargearItemResourcePath, setName, setName, itemID);

		return filename;
	}

	
	/// <summary>
	/// Prefixes a livery-relative name with the livery resource folder, e.g. Foo becomes
	/// Wargear/Liveries/Foo.
	/// </summary>
	public static string GetWargearLiveryResourceFileName(string relativeFileName)
	{
		return String.Format("{0}/{1}", k_strWargearLiveryResourcePath, relativeFileName);
	}

	public static string GetWargearLiveryBaseAssetPath()
	{
		return k_strWargearLiveryAssetPath;
	}

	public static string GetWargearEmblemsBaseAssetPath()
	{
		return k_strWargearEmblemsAssetPath;
	}

	public static string GetWargearItemTextureBaseAssetPath()
	{
		return k_strWargearItemTextureAssetPath;
	}
	
	public static string GetWargearLiveryBaseResourcePath()
	{
		return k_strWargearLiveryResourcePath;
	}
	
	public static string GetWargearEmblemsBaseResourcePath()
	{
		return k_strWargearEmblemsResourcePath;
	}

	public static string GetWargearItemTextureBaseResourcePath()
	{
		return k_strWargearItemTextureResourcePath;
	}

	/// <summary>
	/// ReferenceEquals tests for a plain C# null rather than Unity's destroyed-object equality, so
	/// an assigned reference is kept, while a failed load leaves it null and the next call tries
	/// again.
	/// </summary>
	public static WargearDatabase GetInstance()
	{
		if(object.ReferenceEquals(s_Instance, null))
		{
			// Load the asset now lazily, first time its used.
			s_Instance = Resources.Load(k_strWargearDatabaseResourcePath + "/" + k_strWargearDatabaseAssetName) as WargearDatabase;
			if(s_Instance == null)
			{
			}
		}

		return s_Instance;
	}

	public int GetNumSets()
	{
		return m_sets.Count;
	}
	
	/// <summary>
	/// Sums item names across all sets, so an item name listed in two sets counts twice.
	/// </summary>
	public int GetNumItems()
	{
		int count = 0;
		foreach( WargearSetData set in m_sets )
		{
			count += set.m_items.Count;
		}
		return count;
	}

	public int GetNumLiveries()
	{
		return m_liveries.Count;
	}

	public WargearAttachmentDef[] GetAttachmentDefs()
	{
		return s_AttachmentDefs;
	}

	/// <summary>
	/// Guarantees one entry per ItemSlot enum value: when the count differs, the list is replaced
	/// by that many nulls and any assigned materials are dropped, e.g. 3 stored materials against 9
	/// slots would yield 9 nulls.
	/// </summary>
	public List<Material> GetItemSlotMaterials()
	{
		int ntotalSlots = Enum.GetValues(typeof(ItemSlot)).Length;
		if(m_itemSlotMaterials.Count != ntotalSlots)
		{
			m_itemSlotMaterials = new List<Material>(ntotalSlots);
			for(int i=0; i<ntotalSlots; i++)
			{
				m_itemSlotMaterials.Add(null);
			}
		}

		return m_itemSlotMaterials;
	}

	public void RescanData(GameObject root)
	{
	}

    /// <summary>
    /// Refreshes the static flags for each definition: unlocked mirrors GameData's crafting unlock
    /// for the sub-type, and availableForCrafting also requires full crafting to be available.
    /// GetUnlockedItemSubTypes reads these cached flags, so it reflects only the last call here.
    /// </summary>
    public void UpdateItemSubTypeUnlocking(bool checkChainsword = false)
    {
		// Update the unlocked state flag of all ItemSubTypes used by the wargear system.
		// This is based on the currently selected mission plus the  crafting system being available
		// for that mission.  Chainsword has an additional check.
		
		bool fullCraftingAvailable = GameDataUnlocking.IsFullCraftingAvailable();

        int numItemDefs = s_ItemDefs.Length;
        	
        for(int i = 0; i < numItemDefs; i++)
        {
			ItemSubType itemSubType = s_ItemDefs[i].subType;
			bool unlocked = GameData.GetInstance().IsItemSubTypeUnlockedForCrafting(itemSubType);

			s_ItemDefs[i].unlocked = unlocked;
			s_ItemDefs[i].availableForCrafting = unlocked && fullCraftingAvailable; // ie crafting unlocked and mission progress those subtypes 
		}
		
		// When requested, the first definition's crafting availability is replaced outright by
		// whether the selected level's ID is RS03, ignoring its unlocked flag; a negative mission
		// index leaves it untouched.
		if( checkChainsword )
		{
			// Additional check for chainsword (the first item def).
			
			int index = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
			if( index >= 0 )
			{
				s_ItemDefs[0].availableForCrafting = ( GameData.GetInstance().GetLevel(index).GetID() == "RS03" );
			}
		}
    }

    /// <summary>
    /// Reports only what the last UpdateItemSubTypeUnlocking call cached; a sub-type appears once
    /// per definition that uses it.
    /// </summary>
    public List<ItemSubType> GetUnlockedItemSubTypes()
    {
        List<ItemSubType> unlockedSubTypes = new List<ItemSubType>();
        int numItemDefs = s_ItemDefs.Length;

        for (int i = 0; i < numItemDefs; i++)
        {
            if (s_ItemDefs[i].unlocked ==  true)
            {
				unlockedSubTypes.Add( s_ItemDefs[i].subType );
            }
        }        
        return unlockedSubTypes;
    }

    /// <summary>
    /// Unlike GetUnlockedItemSubTypes, this asks GameData on every call instead of using the cached
    /// flags, so it needs no prior update.
    /// </summary>
    public List<ItemSubType> GetUnlockedForCraftingItemSubTypes()
    {
        List<ItemSubType> unlockedSubTypes = new List<ItemSubType>();
		int numItemDefs = s_ItemDefs.Length;
		
		for( int i = 0; i < numItemDefs; i++ )
		{
			if( GameData.GetInstance().IsItemSubTypeUnlockedForCrafting(s_ItemDefs[i].subType) == true )
			{
				unlockedSubTypes.Add( s_ItemDefs[i].subType );
			}
		}
		return unlockedSubTypes;
    }
	
    // Displayed Wargear Database methods ----------------------------------------------------------

    private void ScanForSetsRecursive(Transform t)
	{
		// Depth-first walk over children: a child carrying a WargearSet is added and its own
		// children are not searched, so sets nested under another set are skipped.
		for(int i=0; i<t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			WargearSet wgs = child.GetComponent<WargearSet>();
			if(wgs != null)
			{
				AddSet(wgs);
			}
			else
			{
				ScanForSetsRecursive(child);
			}
		}
	}

	/// <summary>
	/// Same walk as the set scan, but each livery validates and stores its data before that data is
	/// appended; children of a livery are not visited.
	/// </summary>
	private void ScanForLiveriesRecursive(Transform t)
	{
		for(int i=0; i<t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			WargearLivery livery = child.GetComponent<WargearLivery>();
			if(livery != null)
			{
				livery.StoreAndValidateLiveryData();
				m_liveries.Add(livery.GetLiveryData());
			}
			else
			{
				ScanForLiveriesRecursive(child);
			}
		}
	}

	
	/// <summary>
	/// Rescans the component first so its item list is current, then copies name, level range,
	/// named-only flag and item names into a new entry; duplicates are not checked, so scanning
	/// twice appends the set twice.
	/// </summary>
	private void AddSet(WargearSet wgs)
	{
		wgs.RescanData();

		WargearSetData setData = new WargearSetData(wgs.name);
		setData.m_minLevel = wgs.m_minLevel;
		setData.m_maxLevel = wgs.m_maxLevel;
        setData.m_namedItemsOnly = wgs.m_namedItemsOnly;
        foreach( WargearItem attachment in wgs.m_Items )
		{
			setData.m_items.Add(attachment.name);
		}
		m_sets.Add(setData);
	}
	
	
	/// <summary>
	/// The definition lookup keeps the last match in table order, e.g. Weapon_Cannon with None
	/// resolves to LightningCannon, not BattleCannon. A set is a candidate when level is within its
	/// range, it is not named-only, and an item name contains the definition id. With no candidates
	/// the definition's defaultSetId is returned, WT1 for weapons.
	/// </summary>
	public string SelectValidSet(ItemSlot slot, ItemSubType subType, ItemQuality qual, int level, PTRandom seededRNG)
	{
		string defIndex = string.Empty;
		string defaultSet = string.Empty;
		foreach (WargearItemDef itemDef in s_ItemDefs)
		{
			if (itemDef.slot == slot && (subType == ItemSubType.None || itemDef.subType == subType))
			{
				defIndex = itemDef.id;
				defaultSet = itemDef.defaultSetId;
			}
		}
		List<WargearSetData> validSetIDs = new List<WargearSetData>();

		foreach (WargearSetData set in m_sets)
		{
			foreach (string item in set.m_items)
			{
				// A set is added once per matching item name, so a set listing two matching items
				// appears twice among the candidates.
				if (item.Contains(defIndex) && level >= set.m_minLevel && level <= set.m_maxLevel
                    && set.m_namedItemsOnly == false)
				{
					validSetIDs.Add(set);
				}
			}
		}

		if (validSetIDs.Count == 0)
		{
			return defaultSet;
		}

		return validSetIDs[seededRNG.Range(0,validSetIDs.Count)].m_setId;
	}
	
	/// <summary>
	/// Uses the same last-match definition lookup and substring test as SelectValidSet but ignores
	/// level range and the named-only flag, returning true on the first set with the given id that
	/// contains a matching item name.
	/// </summary>
	public bool IsSetValid(string setID, ItemSlot slot, ItemSubType subType)
	{
		string defIndex = string.Empty;
		foreach (WargearItemDef itemDef in s_ItemDefs)
		{
			if (itemDef.slot == slot && (subType == ItemSubType.None || itemDef.subType == subType))
			{
				defIndex = itemDef.id;
			}
		}
		foreach (WargearSetData set in m_sets)
		{
			if (set.m_setId == setID)
			{
				foreach (string item in set.m_items)
				{
					if (item.Contains(defIndex))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Indexes the table by the enum's numeric value rather than searching, so the value must be a
	/// valid position in s_ItemDefs or the array access throws.
	/// </summary>
	public WargearItemDef GetItemDef(ItemSubType defIndex)
	{
		return s_ItemDefs[(int)defIndex];
	}

	public WargearItemDef FindItemDef(string id)
	{
		for(int i=0; i<s_ItemDefs.Length; i++)
		{
			if(s_ItemDefs[i].id == id)
			{
				return s_ItemDefs[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first definition in table order for the slot, e.g. Weapon_Cannon alone yields
	/// BattleCannon; with a sub-type both must match, and null comes back when nothing does.
	/// </summary>
	public WargearItemDef FindItemDef(ItemSlot slot, ItemSubType subType = ItemSubType.None)
	{
		for(int i=0; i<s_ItemDefs.Length; i++)
		{
			if(s_ItemDefs[i].slot == slot)
			{
				if(subType == ItemSubType.None || subType == s_ItemDefs[i].subType)
				{
					return s_ItemDefs[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Exact string comparison here, unlike the substring test used for set selection; every set
	/// with the given id is searched.
	/// </summary>
	public bool DoesItemExist(string wargearItemId, string setId)
	{
		for(int i=0; i<m_sets.Count; i++)
		{
			if(setId == m_sets[i].m_setId)
			{
				List<string> itemList = m_sets[i].m_items;
				for(int k=0; k<itemList.Count; k++)
				{
					if(itemList[k] == wargearItemId)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public bool DoesLiveryExist(string setId)
	{
		for(int i=0; i<m_liveries.Count; i++)
		{
			if(setId == m_liveries[i].m_id)
			{
				return true;
			}
		}
		return false;
	}

	public WargearLiveryData GetLivery(string setId)
	{
		for(int i=0; i<m_liveries.Count; i++)
		{
			if(setId == m_liveries[i].m_id)
			{
				return m_liveries[i];
			}
		}
		return null;
	}

	public List<WargearLiveryData> GetLiveries()
	{
		return m_liveries;
	}

	/// <summary>
	/// Builds a fresh list led by a synthetic customizable entry, adds every non-hidden premium
	/// livery, then orders the lot by unlock state; other livery types never appear here.
	/// </summary>
	public List<WargearLiveryData> GetLiveriesForCustomisationScreen()
	{
		List<WargearLiveryData> res = new List<WargearLiveryData>();

		// Add in the customizable thing:
		WargearLiveryData fake = new WargearLiveryData();
		fake.m_id = "custom001";
		fake.m_name = "[Customizable]";
		fake.m_type = WargearLiveryType.Customizable;
		fake.m_unlockId = string.Empty;

		res.Add(fake);

		// Iterate through m_liveries and create a new list with all the premium options added in:
		foreach(WargearLiveryData Livery in m_liveries )
		{
			if (!Livery.m_hidden && Livery.m_type == WargearLiveryType.Premium)
			{
				res.Add( Livery );
			}
		}

		return GetSortedLiveriesList( res );
	}

	public WargearAttachmentDef FindAttachmentDef(string id)
	{
		for(int i=0; i<s_AttachmentDefs.Length; i++)
		{
			if(s_AttachmentDefs[i].id == id)
			{
				return s_AttachmentDefs[i];
			}
		}
		return null;
	}
	
	public List<WargearSetData> GetSets()
	{
		return m_sets;
	}

	public List<WargearTextureListEntry> GetEmblems()
	{
		return m_emblemOverlays;
	}

	/// <summary>
	/// Unknown ids fall back to the first emblem; null comes back only when there are no emblems at
	/// all.
	/// </summary>
	public WargearTextureListEntry GetEmblem(string id)
	{
		for(int i=0; i<m_emblemOverlays.Count; i++)
		{
			if(id == m_emblemOverlays[i].m_id)
			{
				return m_emblemOverlays[i];
			}
		}
		
		// Default the first emblem
		if (m_emblemOverlays.Count > 0)
		{
			return m_emblemOverlays[0];
		}
		
		return null;
	}

	/// <summary>
	/// Returns the stored list itself, or null for any usage other than Primary, Secondary or Trim;
	/// FindInGradientCache, AddToGradientCache and GetWargearColor expect one of these three.
	/// </summary>
	public List<WargearColor> GetPalette(WargearColorUsage usage)
	{
		if( usage == WargearColorUsage.Primary )
			return m_colorsPrimary;
		else if( usage == WargearColorUsage.Secondary )
			return m_colorsSecondary;
		else if( usage == WargearColorUsage.Trim )
			return m_colorsTrim;
		return null;
	}

	/// <summary>
	/// Picks the palette as GetPalette does, then sorts it stably into buckets: 0 unlocked, 1
	/// currency-locked with no hard currency, 2 currency-locked needing hard currency, 3 anything
	/// else. Four passes copy entries bucket by bucket, e.g. [A locked, B unlocked, C
	/// soft-currency] becomes [B, C, A], and entries in the same bucket keep palette order.
	/// </summary>
	public List<WargearColor> GetSortedPalette(WargearColorUsage usage)
	{
		List<WargearColor> col = null;

		if( usage == WargearColorUsage.Primary )
			col = m_colorsPrimary;
		if( usage == WargearColorUsage.Secondary )
			col = m_colorsSecondary;
		if( usage == WargearColorUsage.Trim )
			col = m_colorsTrim;

		if( col == null )
			return null;

		UnlockDefs				unlockDefs		= GameData.GetInstance().GetUnlockDefs();
		int[]					procList		= new int[col.Count];

		for( int i = 0; i < col.Count; ++i )
		{
			// Every unlock id must resolve to an UnlockDef, since its state is read straight away.
			UnlockDef uD = unlockDefs.GetUnlockDef( col[i].m_unlockId );
			switch(uD.GetUnlockState())
			{
				case UnlockState.Unlocked:			procList[i] = 0; break;
				case UnlockState.CurrencyLocked:	if (uD.m_hardCurrency > 0) { procList[i] = 2; } else { procList[i] = 1; } break;
				default:							procList[i] = 3; break;
			}
		}
		
		List<WargearColor>		newList			= new List<WargearColor>();

		for( int lockState = 0 ; lockState <= 3 ; ++lockState )
		{
			for( int index = 0 ; index < col.Count ; ++index )
			{
				if( procList[index] == lockState )
					newList.Add( col[index] );
			}
		}

		return newList;
	}

	/// <summary>
	/// Applies the same four-bucket unlock ordering to a caller-supplied list and returns a new
	/// list, leaving src unchanged.
	/// </summary>
	public List<WargearTextureListEntry> GetSortedTextureList(List<WargearTextureListEntry> src)
	{
		UnlockDefs				unlockDefs		= GameData.GetInstance().GetUnlockDefs();
		int[]					procList		= new int[src.Count];
		
		for( int i = 0; i < src.Count; ++i )
		{
			UnlockDef uD = unlockDefs.GetUnlockDef( src[i].m_unlockId );
			switch(uD.GetUnlockState())
			{
				case UnlockState.Unlocked:			procList[i] = 0; break;
				case UnlockState.CurrencyLocked:	if (uD.m_hardCurrency > 0) { procList[i] = 2; } else { procList[i] = 1; } break;
				default:							procList[i] = 3; break;
			}
		}
		
		List<WargearTextureListEntry>		newList	= new List<WargearTextureListEntry>();
		
		for( int lockState = 0 ; lockState <= 3 ; ++lockState )
		{
			for( int index = 0 ; index < src.Count ; ++index )
			{
				if( procList[index] == lockState )
					newList.Add( src[index] );
			}
		}
		
		return newList;
	}

	/// <summary>
	/// Same four-bucket ordering for liveries; GetLiveriesForCustomisationScreen passes its
	/// assembled list through here.
	/// </summary>
	public List<WargearLiveryData> GetSortedLiveriesList(List<WargearLiveryData> src)
	{
		UnlockDefs				unlockDefs		= GameData.GetInstance().GetUnlockDefs();
		int[]					procList		= new int[src.Count];
		
		for( int i = 0; i < src.Count; ++i )
		{
			UnlockDef uD = unlockDefs.GetUnlockDef( src[i].m_unlockId );
			switch(uD.GetUnlockState())
			{
				case UnlockState.Unlocked:			procList[i] = 0; break;
				case UnlockState.CurrencyLocked:	if (uD.m_hardCurrency > 0) { procList[i] = 2; } else { procList[i] = 1; } break;
				default:							procList[i] = 3; break;
			}
		}
		
		List<WargearLiveryData>		newList	= new List<WargearLiveryData>();
		
		for( int lockState = 0 ; lockState <= 3 ; ++lockState )
		{
			for( int index = 0 ; index < src.Count ; ++index )
			{
				if( procList[index] == lockState )
					newList.Add( src[index] );
			}
		}
		
		return newList;
	}

	/// <summary>
	/// Tries a cached texture first, then the palette entry's own texture, then builds one into the
	/// cache; null comes back only when col is not in the palette.
	/// </summary>
	public Texture2D GetColorGradient( WargearColorUsage usage, string col)
	{
		Texture2D result = FindInGradientCache(usage, col);
		if( result == null )
		{
			return AddToGradientCache(usage, col);
		}
		return result;
	}

	/// <summary>
	/// One cache slot; id plus usage identify the colour, and lastUsed decides eviction.
	/// </summary>
	private class GradientCacheEntry
	{
		public string				id;
		public WargearColorUsage	usage;
		public Texture2D			gradient;
		public System.DateTime		lastUsed;
	}

	/// <summary>
	/// Fixed 16 slots, filled lazily; slots stay null until AddToGradientCache claims them.
	/// </summary>
	private GradientCacheEntry[]	m_gradientCache		= new GradientCacheEntry[16];
	/// <summary>
	/// On a cache miss this returns the palette entry's own m_gradientTex for col, if it has one.
	/// Returns null otherwise, so GetColorGradient builds a texture for col.
	/// </summary>
	public Texture2D FindInGradientCache( WargearColorUsage usage , string col )
	{
		for(int i=0; i<m_gradientCache.Length; i++)
		{
			GradientCacheEntry gce = m_gradientCache[i];
			// A hit refreshes lastUsed so frequently used gradients survive eviction.
			if(gce != null && gce.id == col && gce.usage == usage && gce.gradient != null)
			{
				// Mark it as used now:
				gce.lastUsed = DateTime.Now;
				
				return gce.gradient;
			}
		}
		
		// Use the palette's own gradient for this color, if it has one:
		List<WargearColor> col_set = GetPalette(usage);
		// Palette-supplied textures are returned without entering the cache, so they never take a
		// slot.
		for(int i=0; i<col_set.Count; i++)
		{
			if( col_set[i].m_id == col && col_set[i].m_gradientTex != null ) 
			{
				return col_set[i].m_gradientTex;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Returns null without touching the cache when col is absent from the palette; otherwise it
	/// claims a slot and fills a new 256x1 ARGB32 texture without mipmaps.
	/// </summary>
	public Texture2D AddToGradientCache( WargearColorUsage usage , string col )
	{
		List<WargearColor> col_set = GetPalette(usage);
		
		// Search color in the list
		for(int i=0; i<col_set.Count; i++)
		{
			if(col_set[i].m_id == col)
			{
				// Find the oldest cache entry ot replace:
				DateTime oldest = DateTime.MaxValue;
				int index = -1;
				// An empty slot wins and sets oldest to MinValue so no used slot can beat it, and
				// with several empty slots the last is taken; with none empty, the earliest
				// lastUsed is reused, ties going to the later slot because of <=.
				for(int k=0; k<m_gradientCache.Length; k++)
				{
					GradientCacheEntry gce = m_gradientCache[k];
					if(gce == null)
					{
						index = k;
						oldest = DateTime.MinValue;
					}
					else if(gce.lastUsed <= oldest)
					{
						index = k;
						oldest = gce.lastUsed;
					}
				}
				
				// Clean up old data:
				if(m_gradientCache[index] == null)
				{
					m_gradientCache[index] = new GradientCacheEntry();
				}
				GradientCacheEntry newGrad = m_gradientCache[index];
				newGrad.lastUsed = DateTime.Now;
				newGrad.id = col;
				newGrad.usage = usage;
				
				// Now create the actual color gradient:
				newGrad.gradient = new Texture2D(256,1,TextureFormat.ARGB32,false);
				Color[] cols = new Color[256];
				
				//Have some variation in the size depending on usage:
				float blackToColorThreshold = 0.25f;
				// Pixels below maxPelWidth ramp from black to the colour, the rest from the colour
				// toward a lightened copy. For Primary, pixel 110 is half the colour (110/220) and
				// pixel 238 is halfway to a colour 25% toward white ((238-220)/36); Trim uses a
				// 180-pixel dark ramp and a 50% lighter end.
				int maxPelWidth = 220;

				if( usage == WargearColorUsage.Trim )
				{
					blackToColorThreshold = 0.5f;
					maxPelWidth = 180;
				}
				
				Color first = col_set[i].m_uiColor;
				Color last = Color.Lerp(first, Color.white, blackToColorThreshold);
				float maxWidth = maxPelWidth;
				for(int t=0; t<maxPelWidth; t++)
				{
					float lerpT = t/maxWidth;
					cols[t] = Color.Lerp(Color.black, first, lerpT);
				}
				for(int t=maxPelWidth; t<256; t++)
				{
					// The divisor is the bright segment's pixel count, so the final pixel reaches
					// 35/36 of the way for Primary and never lands exactly on last.
					float lerpT = (t-maxPelWidth)/(256-maxWidth);
					cols[t] = Color.Lerp(first, last, lerpT);
				}
				newGrad.gradient.SetPixels(cols);
				newGrad.gradient.Apply();
				
				return newGrad.gradient;
			}
		}
		
		return null;
	}

	public WargearColor GetWargearColor(WargearColorUsage usage, string col)
	{
		List<WargearColor> col_set = GetPalette(usage);
		for(int i=0; i<col_set.Count; i++)
		{
			if(col_set[i].m_id == col)
			{
				return col_set[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Takes the palette's first entry, so the palette must not be empty.
	/// </summary>
	public string GetDefaultColor(WargearColorUsage usage)
	{
		List<WargearColor> col_set = GetPalette(usage);
		return col_set[0].m_id;
	}

	/// <summary>
	/// Candidates must be flagged valid for loot and already unlocked; the pick comes from
	/// seededRNG, and an empty candidate list makes the indexing throw.
	/// </summary>
	public WargearColor GetRandomDropColor(WargearColorUsage usage, PTRandom seededRNG)
	{
		List<WargearColor> col_set = GetPalette(usage);
		List<WargearColor> available_colors = new List<WargearColor>();

		// Filter by unlocked state and cost
		UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
		foreach( WargearColor col in col_set )
		{
			if( col.m_validForLoot )
			{
				UnlockDef uD = unlockDefs.GetUnlockDef( col.m_unlockId );
				if( uD.GetUnlockState() == UnlockState.Unlocked )
					available_colors.Add( col );
			}
		}

		int reward_index = seededRNG.Range(0, available_colors.Count);
		return available_colors[reward_index];
	}

	/// <summary>
	/// Ignores the loot flag and uses UnityEngine.Random, whose integer Range excludes the upper
	/// bound, so every unlocked colour is a possible result; an empty list throws on indexing.
	/// </summary>
	public WargearColor GetRandomColor(WargearColorUsage usage)
	{
		List<WargearColor> col_set = GetPalette(usage);
		List<WargearColor> available_colors = new List<WargearColor>();
		
		// Filter by unlocked state and cost
		UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
		foreach( WargearColor col in col_set )
		{
			UnlockDef uD = unlockDefs.GetUnlockDef( col.m_unlockId );
			if( uD.GetUnlockState() == UnlockState.Unlocked )
				available_colors.Add( col );
		}
		
		int reward_index = UnityEngine.Random.Range(0, available_colors.Count);
		return available_colors[reward_index];
	}

	/// <summary>
	/// Same unlocked-only random pick for emblems; at least one emblem must be unlocked.
	/// </summary>
	public WargearTextureListEntry GetRandomEmblem()
	{
		UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
		List<WargearTextureListEntry> available_emblems = new List<WargearTextureListEntry>();
		foreach( WargearTextureListEntry col in m_emblemOverlays )
		{
			UnlockDef uD = unlockDefs.GetUnlockDef( col.m_unlockId );
			if( uD.GetUnlockState() == UnlockState.Unlocked )
				available_emblems.Add( col );
		}

		int reward_index = UnityEngine.Random.Range(0, available_emblems.Count);
		
		return available_emblems[reward_index];
	}

	/// <summary>
	/// The as cast yields null when the resource is missing or is not a Texture2D.
	/// </summary>
	public Texture2D LoadEmblemThumbnail(WargearTextureListEntry tle)
	{
		if(tle==null) return null;
		string res = String.Format("{0}/{1}", GetWargearEmblemsBaseResourcePath(), tle.m_thumbnailFileName);
		return Resources.Load(res) as Texture2D;
	}

	/// <summary>
	/// Pattern thumbnails come from the livery resource folder, the same one LoadLiveryThumbnail
	/// uses.
	/// </summary>
	public Texture2D LoadPatternThumbnail(WargearTextureListEntry tle)
	{
		if(tle==null) return null;

		string res = String.Format("{0}/{1}", GetWargearLiveryBaseResourcePath(), tle.m_thumbnailFileName);
		return Resources.Load(res) as Texture2D;
	}

	public Texture2D LoadLiveryThumbnail(WargearLiveryData liv)
	{
		if(liv==null) return null;

		string res = String.Format("{0}/{1}", GetWargearLiveryBaseResourcePath(), liv.m_thumbnailFileName);
		return Resources.Load(res) as Texture2D;
	}

	/// <summary>
	/// Plain accessors; setters change the asset's serialized fields directly.
	/// </summary>
	public Texture2D			CheckerboardTexture
	{
		get { return m_checkerboardTexture; }
		set { m_checkerboardTexture = value; }
	}

	public Texture2D			PlainBlackTexture
	{
		get { return m_plainBlackTexture; }
		set { m_plainBlackTexture = value; }
	}

	public Material				SimpleBlitMaterial
	{
		get { return m_simpleBlitMtl; }
		set { m_simpleBlitMtl = value; }
	}

	public Material				MaskedColourizeMtl
	{
		get { return m_maskedColourizeMtl; }
		set { m_maskedColourizeMtl = value; }
	}

	public Material				EmblemsAndPatternMtl
	{
		get { return m_emblemsAndPatternMtl; }
		set { m_emblemsAndPatternMtl = value; }
	}
}
