/*
 * Holds one inventory item: its slot, quality, subtype, state flags, localized name text IDs,
 * appearance strings and an optional ItemStats that carries the level. LoadFromXml and SaveToXml
 * round-trip that data: saving omits default values and empty child elements, and loading falls
 * back to the same defaults. Gear score and upgrade cost are computed from level and quality, with
 * static overloads for items that do not exist yet. The upgrade-planning helpers assume each
 * upgrade raises the level by one. The display helpers build localized names and TextMeshPro
 * colour tags through GameText.
 */
using UnityEngine;
using System.Xml;

public class InventoryItem  
{
    private string m_strItemID = string.Empty;

    private ItemSlot m_eSlot;
    private ItemQuality m_eQuality;
    private ItemSubType m_subType = ItemSubType.None;

    public const int NumItemSubTypes = 17;

    /// <summary>
    /// Multiplies the level in every gear score. GetSlotModifier also returns it, whatever the
    /// slot.
    /// </summary>
    private const float k_fGSGlobalModifier = 5;

	/// <summary>
	/// Indexed by (int)ItemQuality in CalcGearScore and GetQualityModifier. It has five entries, so
	/// a quality whose integer value falls outside 0..4 throws IndexOutOfRangeException.
	/// </summary>
	private static readonly float[] k_aGSQualityModifiers = new float[]
	{
		0.6f,
		0.8f,
		1.0f,
		1.2f,
		1.4f
	};

    /// <summary>
    /// Indexed by (int)ItemSlot in GetSlotName and GetSlotNameStringID, so the entry order must
    /// follow the enum's value order. A slot value past the eleventh entry throws.
    /// </summary>
    static string[] s_strItemSlotNameIDs = new string[]
    {
        "STR_ITEMSLOTNAME_NONE",
        "STR_ITEMSLOTNAME_HELM",
        "STR_ITEMSLOTNAME_CARAPACE",
        "STR_ITEMSLOTNAME_PAULDRONS",
        "STR_ITEMSLOTNAME_CHEST",
        "STR_ITEMSLOTNAME_LEGS",
        "STR_ITEMSLOTNAME_SHIELD",
        "STR_ITEMSLOTNAME_GUN",
        "STR_ITEMSLOTNAME_CANNON",
        "STR_ITEMSLOTNAME_CARAPACEWPN",
        "STR_ITEMSLOTNAME_MELEE"
    };

    bool m_bEquipped = false;
    bool m_bCrate = false;
    /// <summary>
    /// While true, SetAsCrate keeps the existing name instead of replacing it with a crate label.
    /// </summary>
    bool m_bAlreadyGenerated = false;
    /// <summary>
    /// Cleared by Equip(true) and otherwise changed only through SetNew or loading.
    /// </summary>
    bool m_bNew = false;
    /// <summary>
    /// Upgrades applied so far. Upgrade compares it with GetMaxNumUpgrades, and the upgrade-cost
    /// helpers use it as the UM table index.
    /// </summary>
    int m_upgrades = 0;

    private ItemPaintState m_ePaintState;
    /// <summary>
    /// Stays null for default-constructed items until LoadFromXml finds a Stats element. Code that
    /// reads the level must handle null, as GetLevel does by returning 0.
    /// </summary>
    ItemStats m_Stats = null;

    string m_strNameID = string.Empty;
    string m_strNamePrefixID = string.Empty;
    string m_strNameSuffixID = string.Empty;
    string m_strIcon = string.Empty;
    string m_strSetID = string.Empty;
    string m_strMainColor = string.Empty;
    string m_strSecondaryColor = string.Empty;

	/// <summary>
	/// Leaves m_Stats null. The item is meant to be filled by LoadFromXml.
	/// </summary>
	public InventoryItem ()
	{
	}

	/// <summary>
	/// Always allocates a fresh ItemStats, so items built here have a level, and CreateCopy can
	/// Copy into it.
	/// </summary>
	public InventoryItem (ItemSlot eSlot, ItemQuality eQuality, int iLevel)
	{
		m_eSlot = eSlot;
		m_eQuality = eQuality;

		m_Stats = new ItemStats ();
		m_Stats.m_iLevel = iLevel;
		m_upgrades = 0;
	}
	
	/// <summary>
	/// Builds the copy through the slot/quality/level constructor so it gets its own ItemStats
	/// instance, then copies every other field. The mission-condition flags are included, although
	/// SaveToXml does not persist them.
	/// </summary>
	public InventoryItem CreateCopy()
	{
		InventoryItem item = new InventoryItem (m_eSlot, 
			m_eQuality, 
			GetLevel());

		item.m_subType = m_subType;
		item.m_strItemID = m_strItemID;

		item.m_bEquipped = m_bEquipped;
		item.m_bCrate = m_bCrate;
		item.m_bAlreadyGenerated = m_bAlreadyGenerated;
		item.m_bNew = m_bNew;
		item.m_upgrades = m_upgrades;

		item.m_strNameID = m_strNameID;
		item.m_strNamePrefixID = m_strNamePrefixID;
		item.m_strNameSuffixID = m_strNameSuffixID;
		item.m_strIcon = m_strIcon;
		item.m_strSetID = m_strSetID;
		item.m_strMainColor = m_strMainColor;
		item.m_strSecondaryColor = m_strSecondaryColor;
		item.m_ePaintState = m_ePaintState;
		
		// If the source has no stats, the ItemStats the constructor just made is dropped, so the
		// copy matches the source's null state.
		if (m_Stats != null)
			item.m_Stats.Copy(m_Stats);
		else
			item.m_Stats = null;

		item.m_satisfiesMissionEntryConditions = this.m_satisfiesMissionEntryConditions;
		item.m_canBeUpgradedToSatisfyEntryConditions = this.m_canBeUpgradedToSatisfyEntryConditions;
		
		return item;
	}

	/// <summary>
	/// Reads slot, quality, subtype and item ID from attributes, with defaults. The State, Name,
	/// Appearance and Stats children are optional; when one is missing, its fields keep whatever
	/// values they already had instead of being reset. The method always returns true.
	/// </summary>
	public bool LoadFromXml ( XmlElement xmlItem )
	{
		m_eSlot = XmlUtil.GetEnum<ItemSlot> (xmlItem, "slot", ItemSlot.None);
		m_eQuality = XmlUtil.GetEnum<ItemQuality> (xmlItem, "quality", ItemQuality.Common);
        m_subType = XmlUtil.GetEnum<ItemSubType> (xmlItem, "subtype", ItemSubType.None);
        m_strItemID = XmlUtil.GetString(xmlItem, "itemid", string.Empty);

        XmlElement stateNode = xmlItem.SelectSingleNode("State") as XmlElement;
        if (stateNode != null)
        {
            m_bEquipped = XmlUtil.GetBool(stateNode, "equipped", false);
            m_bCrate = XmlUtil.GetBool(stateNode, "crate", false);
            m_bAlreadyGenerated = XmlUtil.GetBool(stateNode, "alreadyGen", false);
            m_bNew = XmlUtil.GetBool(stateNode, "new", false);
            m_upgrades = XmlUtil.GetInt(stateNode, "upgrades", 0);
        }

        XmlElement nameNode = xmlItem.SelectSingleNode("Name") as XmlElement;
        if (nameNode != null)
        {
            m_strNameID = XmlUtil.GetString(nameNode, "main", string.Empty);
            m_strNamePrefixID = XmlUtil.GetString(nameNode, "prefix", string.Empty);
            m_strNameSuffixID = XmlUtil.GetString(nameNode, "suffix", string.Empty);
        }

        XmlElement appearanceNode = xmlItem.SelectSingleNode("Appearance") as XmlElement;
        if (appearanceNode != null)
        {
            m_strIcon = XmlUtil.GetString(appearanceNode, "icon", string.Empty);
            m_strSetID = XmlUtil.GetString(appearanceNode, "set", string.Empty);
            m_strMainColor = XmlUtil.GetString(appearanceNode, "cola", string.Empty);
            m_strSecondaryColor = XmlUtil.GetString(appearanceNode, "colb", string.Empty);
            m_ePaintState = XmlUtil.GetEnum<ItemPaintState>(appearanceNode, "paint", ItemPaintState.Unpainted);
        }

        XmlElement statsNode = xmlItem.SelectSingleNode("Stats") as XmlElement;
        if (statsNode != null)
        {
            // m_Stats is replaced only when a Stats element exists; otherwise the existing stats
            // object, or null, is kept.
            m_Stats = new ItemStats();
            m_Stats.LoadFromXml(statsNode);
        }

		return true;
	}

    /// <summary>
    /// Writes into a caller-supplied element created from doc. A value is written only when it
    /// differs from the default LoadFromXml uses: false flags, zero upgrades, empty strings and
    /// Unpainted are left out. Reloading therefore gives the same values while keeping the XML
    /// small.
    /// </summary>
    public void SaveToXml(XmlDocument doc, XmlElement xmlItem)
    {
		// Main attributes of the item
		xmlItem.SetAttribute ("slot", m_eSlot.ToString());
		xmlItem.SetAttribute ("quality", m_eQuality.ToString());
		xmlItem.SetAttribute ("subtype", m_subType.ToString());
		if ( m_strItemID != string.Empty )
		{
			xmlItem.SetAttribute("itemid", m_strItemID);
		}

		XmlElement stateNode = doc.CreateElement("State");
		if ( m_bEquipped )
		{
			XmlUtil.SetBool(stateNode, "equipped", m_bEquipped);
		}
		if ( m_bCrate )
		{
			XmlUtil.SetBool(stateNode, "crate", m_bCrate);
		}
		if ( m_bAlreadyGenerated )
		{
			XmlUtil.SetBool(stateNode, "alreadyGen", m_bAlreadyGenerated);
		}
		if ( m_bNew )
		{
			XmlUtil.SetBool(stateNode, "new", m_bNew);
		}
        if ( m_upgrades > 0 )
        {
            XmlUtil.SetInt(stateNode, "upgrades", m_upgrades);
        }
		// A State element with no attributes is not appended, so an item with all-default state
		// writes no State child.
		if (stateNode.Attributes.Count > 0)
		{
			xmlItem.AppendChild(stateNode);
		}


		XmlElement nameNode = doc.CreateElement("Name");
		if (m_strNameID != string.Empty)
		{
			nameNode.SetAttribute("main", m_strNameID);
		}
		if ( m_strNamePrefixID != string.Empty )
		{
			nameNode.SetAttribute("prefix", m_strNamePrefixID);
		}
		if ( m_strNameSuffixID != string.Empty )
		{
			nameNode.SetAttribute("suffix", m_strNameSuffixID);
		}
		if (nameNode.Attributes.Count > 0)
		{
			xmlItem.AppendChild(nameNode);
		}


		XmlElement appearanceNode = doc.CreateElement("Appearance");
        if (m_strIcon != string.Empty)
        {
            appearanceNode.SetAttribute("icon", m_strIcon);
		}
        if (m_strSetID != string.Empty)
        {
            appearanceNode.SetAttribute("set", m_strSetID);
        }
        if (m_strMainColor != string.Empty)
        {
            appearanceNode.SetAttribute("cola", m_strMainColor);
        }
        if (m_strSecondaryColor != string.Empty)
        {
            appearanceNode.SetAttribute("colb", m_strSecondaryColor);
        }
        // Unpainted is the load default, so it is not written.
        if (m_ePaintState != ItemPaintState.Unpainted)
        {
            appearanceNode.SetAttribute("paint", m_ePaintState.ToString());
        }
		if (appearanceNode.Attributes.Count > 0)
		{
			xmlItem.AppendChild(appearanceNode);
		}


        // Stats are written whenever present. On load, a missing Stats element leaves m_Stats
        // unchanged.
        if ( m_Stats != null )
        {
			XmlElement statsNode = doc.CreateElement("Stats");
			m_Stats.SaveToXml(doc, statsNode);
			xmlItem.AppendChild(statsNode);
		}
	}
    
    public static Color GetWarningColor()
    {
        return s_ItemWarningColour;
    }

    #region Item quality colours

    static Color s_ItemQualityColor_None = new Color32(200, 200, 200, 255);
    static Color s_ItemQualityColor_Reinforced = new Color32(20, 229, 164, 255);
    static Color s_ItemQualityColor_Superior = new Color32(65, 200, 255, 255);
    static Color s_ItemQualityColor_Masterwork = new Color32(165, 108, 255, 255);
    static Color s_ItemQualityColor_Artifact = new Color32(255, 144, 14, 255);
    static Color s_ItemWarningColour = new Color32(208, 64, 54, 255);

    /// <summary>
    /// Uses the same mapping as the static overload. Common, and any quality not listed, falls
    /// through to the grey None colour.
    /// </summary>
    public Color GetQualityColor()
    {
        if (m_eQuality == ItemQuality.Superior)
            return s_ItemQualityColor_Superior;
        if (m_eQuality == ItemQuality.Reinforced)
            return s_ItemQualityColor_Reinforced;
        if (m_eQuality == ItemQuality.Masterwork)
            return s_ItemQualityColor_Masterwork;
        if (m_eQuality == ItemQuality.Artifact)
            return s_ItemQualityColor_Artifact;

        return s_ItemQualityColor_None;
    }

    public static Color GetQualityColor(ItemQuality q)
    {
        if (q == ItemQuality.Superior)
            return s_ItemQualityColor_Superior;
        if (q == ItemQuality.Reinforced)
            return s_ItemQualityColor_Reinforced;
        if (q == ItemQuality.Masterwork)
            return s_ItemQualityColor_Masterwork;
        if (q == ItemQuality.Artifact)
            return s_ItemQualityColor_Artifact;

        return s_ItemQualityColor_None;
    }

    /// <summary>
    /// Checks the same four weapon slots as IsWeapon and ItemDatabaseItem.IsWeapon.
    /// </summary>
    public static bool SlotIsWeapon(ItemSlot s)
    {
        return s == ItemSlot.Weapon_Gun || s == ItemSlot.Weapon_Cannon || s == ItemSlot.Weapon_Carapace || s == ItemSlot.Weapon_Melee;
    }

    #endregion

    public ItemQuality GetQuality()
    {
        return m_eQuality;
    }

    public ItemSlot GetSlot()
    {
        return m_eSlot;
    }

    /// <summary>
    /// Returns 0 when there are no stats, so callers cannot tell "no stats" from a level-0 item.
    /// </summary>
    public int GetLevel()
    {
        if (m_Stats != null)
            return m_Stats.m_iLevel;
        return 0;
    }

    public int GetNumUpgrades()
    {
        return m_upgrades;
    }

    /// <summary>
    /// Common allows no upgrades; every other quality allows its enum integer value plus one. For
    /// example, a quality whose value is 2 allows 3.
    /// </summary>
    public int GetMaxNumUpgrades()
    {
        if (m_eQuality == ItemQuality.Common)
            return 0;
        return (int)m_eQuality + 1;
    }

    /// <summary>
    /// Returns 0 for Common items and for items already at their upgrade cap. Otherwise it prices
    /// the next upgrade at the current level and upgrade count. The cap test repeats the
    /// GetMaxNumUpgrades formula.
    /// </summary>
    public int CalcUpgradeCost()
    {
        int itemLevel = GetLevel();
        int cost = 0;
        if (m_eQuality != ItemQuality.Common) 
        {
            int upgrades = m_upgrades;
            if (upgrades < (int)m_eQuality + 1)
            {
                cost = CalcUpgradeCost(itemLevel, m_upgrades, m_eQuality);
            }
        }
        return cost;
    }

    // Statics for those needing to calculate upgrade costs for items which will be generated, and haven't actually been created.
    public static int CalcUpgradeCost(int itemLevel, int upgrades, ItemQuality itemQuality)
    {
        // SCG is indexed by level minus one, so level must be at least 1 and within the table. UM
        // is indexed by the number of upgrades already done, and QCMs by the quality's integer
        // value.
        float scgBase = CoreValues.Get().CrBase.SCG[itemLevel - 1];
        float modUpgrade = CoreValues.Get().CrBase.UM[upgrades];
        float modQuality = CoreValues.Get().CrBase.QCMs[(int)itemQuality].S;

        // The product is truncated toward zero and then raised to at least 1. For example, 100 ×
        // 1.5 × 0.5 gives 75, while 0.9 × 1 × 1 truncates to 0 and becomes 1.
        int totalCost = Mathf.Max(1, (int)(scgBase * modQuality * modUpgrade));
        return totalCost;
    }

    public int CalcGearScore()
    {
        if (m_Stats == null)
            return 0;
        return CalcGearScore(m_Stats.m_iLevel, m_eQuality);
    }

    // Static helper usable when item hasn't yet actually been generated
    public static int CalcGearScore(int level, ItemQuality quality)
    {
        // Calculation is L * global_modifier * Q

        float globalModifier = k_fGSGlobalModifier;
        // Gear score = level × 5 × quality modifier, rounded. For example, level 7 with the 0.8
        // entry gives 7 × 5 × 0.8 = 28. Mathf.RoundToInt rounds exact halves to the nearest even
        // integer.
        float qualityModifier = k_aGSQualityModifiers[(int)quality];

        float gearScore = level * globalModifier * qualityModifier;

        return Mathf.RoundToInt(gearScore);
    }

    public bool IsEquipped()
    {
        return m_bEquipped;
    }

    public bool IsAlreadyGenerated()
    {
        return m_bAlreadyGenerated;
    }

    public void SetAlreadyGenerated(bool alreadyGenerated)
    {
        m_bAlreadyGenerated = alreadyGenerated;
    }

    /// <summary>
    /// Builds the display name with a word order that depends on the current language. pt_BR gives
    /// main, suffix, prefix. The listed French, Italian, Spanish and Russian variants give main,
    /// prefix, suffix. Any other language gives prefix, main, suffix. Prefix and suffix are skipped
    /// when their IDs are empty, and parts are joined with single spaces.
    /// </summary>
    string GetFullName()
    {
        PTLanguage currLang = PTLanguages.GetCurrentLanguage();
        string sName = GameText.Get(m_strNameID);
        switch (currLang)
        {
            case PTLanguage.pt_BR:
                {
                    if (m_strNameSuffixID != string.Empty)
                    {
                        sName += " " + GameText.Get(m_strNameSuffixID);
                    }

                    if (m_strNamePrefixID != string.Empty)
                    {
                        sName += " " + GameText.Get(m_strNamePrefixID);
                    }
                }
                break;
            case PTLanguage.fr_FR:
            case PTLanguage.it_IT:
            case PTLanguage.es_ES:
            case PTLanguage.ru_RU:
            case PTLanguage.es_MX:
            case PTLanguage.fr_CA:
                {
                    if (m_strNamePrefixID != string.Empty)
                    {
                        sName += " " + GameText.Get(m_strNamePrefixID);
                    }

                    if (m_strNameSuffixID != string.Empty)
                    {
                        sName += " " + GameText.Get(m_strNameSuffixID);
                    }
                }
                break;
            default:
                {
                    if (m_strNamePrefixID != string.Empty)
                    {
                        sName = GameText.Get(m_strNamePrefixID) + " " + sName;
                    }

                    if (m_strNameSuffixID != string.Empty)
                    {
                        sName += " " + GameText.Get(m_strNameSuffixID);
                    }
                }
                break;
        }

        return sName;
    }

	/// <summary>
	/// Joins the raw text IDs with no separator and in a fixed prefix-main-suffix order, whatever
	/// the language.
	/// </summary>
	public string GetFullStrNameById()
	{
		return m_strNamePrefixID + m_strNameID + m_strNameSuffixID;
	}

    /// <summary>
    /// Tests with an ordinal substring match on the joined IDs, so a match can span the boundary
    /// between two adjacent IDs.
    /// </summary>
    public bool ContainsName(string nameSegmentStrID)
    {
		string sName = m_strNamePrefixID + m_strNameID + m_strNameSuffixID;
        return sName.Contains(nameSegmentStrID);
    }

    public ItemStats GetStats()
    {
        return m_Stats;
    }

    public string GetSetID()
    {
        return m_strSetID;
    }

    public void SetSetID(string setID)
    {
        m_strSetID = setID;
    }

    public string GetMainColor()
    {
        return m_strMainColor;
    }

    public string GetSecondaryColor()
    {
        return m_strSecondaryColor;
    }

    public ItemPaintState GetPaintState()
    {
        return m_ePaintState;
    }

    public void SetMainColor(string col)
    {
        m_strMainColor = col;
    }

    public void SetSecondaryColor(string col)
    {
        m_strSecondaryColor = col;
    }

    public void SetPaintState(ItemPaintState state)
    {
        m_ePaintState = state;
    }

    /// <summary>
    /// Equipping clears the new flag; unequipping leaves it unchanged.
    /// </summary>
    public void Equip ( bool bEquip )
    {
        m_bEquipped = bEquip;

        if (bEquip)
        {
            m_bNew = false;
        }
    }

    /// <summary>
    /// Always marks the item as a crate. The name is replaced by a crate text ID only for items not
    /// yet generated, and any crate type not listed leaves the name unchanged.
    /// </summary>
    public void SetAsCrate(ItemCrateType eType)
    {
        m_bCrate = true;

        if ( !m_bAlreadyGenerated )
        {
            if (eType == ItemCrateType.Armor)
            {
                m_strNameID = string.Format("STRI_CRATE_ARMOR");
            }
            if (eType == ItemCrateType.Weapon)
            {
                m_strNameID = string.Format("STRI_CRATE_WEAPON");
            }
            if (eType == ItemCrateType.Bonus)
            {
                m_strNameID = string.Format("STRI_CRATE_BONUS");
            }
            if (eType == ItemCrateType.Crafted)
            {
                m_strNameID = string.Format("STRI_CRATE_CRAFTED");
            }
            if (eType == ItemCrateType.QuestReward)
            {
                m_strNameID = string.Format("STRI_CRATE_QUEST");
            }
        }
    }

    /// <summary>
    /// Clears only the flag; a crate name set by SetAsCrate stays in place.
    /// </summary>
    public void UnsetAsCrate()
    {
        m_bCrate = false;
    }

    public bool IsWeapon()
    {
        return m_eSlot == ItemSlot.Weapon_Gun || m_eSlot == ItemSlot.Weapon_Cannon || m_eSlot == ItemSlot.Weapon_Carapace || m_eSlot == ItemSlot.Weapon_Melee;
    }

    public bool IsCrate()
    {
        return m_bCrate;
    }

    public void SetName(string strTextID)
    {
        m_strNameID = strTextID;
    }

    public void SetNamePrefix(string strTextID)
    {
        m_strNamePrefixID = strTextID;
    }

    public void SetNameSuffix(string strTextID)
    {
        m_strNameSuffixID = strTextID;
    }

    public ItemSubType GetSubType()
    {
        return m_subType;
    }

    public void SetSubType(ItemSubType subType)
    {
        m_subType = subType;
    }

    public void SetItemId(string id)
    {
        m_strItemID = id;
    }

    public string GetItemId()
    {
        return m_strItemID;
    }

    public void SetSlot(ItemSlot slot)
    {
        m_eSlot = slot;
    }

    /// <summary>
    /// The result of FindItemDef is dereferenced without a check, so the current slot must have a
    /// definition registered with subtype None.
    /// </summary>
    public void SetNonWeaponSubTypeFromSlot()
    {
        WargearItemDef itemDef = WargearDatabase.GetInstance().FindItemDef(m_eSlot, ItemSubType.None);
        m_subType = itemDef.subType;
    }

    /// <summary>
    /// Builds the rich-text panel: a quality colour tag, the name at size 32, a newline, then the
    /// stats text at size 28. It passes true to ItemStats.GetInfoPanelText, whereas
    /// GetItemStatsText passes false.
    /// </summary>
    public string GetInfoPanelText()
    {
        string t = GetTMProColor(this.GetQualityColor()) + "<size=32>" + GetFullName() + "\n";
        if (m_Stats != null)
        {
            t += "<size=28>" + m_Stats.GetInfoPanelText(this, true);
        }

        return t;
    }

    public string GetItemStatsText()
    {
        if (m_Stats != null)
        {
            return m_Stats.GetInfoPanelText(this, false);
        }
        // Items without stats show a single question mark.
        return "?";
    }

    public static string GetTMProColor(Color col)
    {
        return GameText.GetTMProColorTag(col);
    }

    /// <summary>
    /// Indexes the slot table and looks up the localized text; GetSlotNameStringID returns the same
    /// ID without the lookup.
    /// </summary>
    public static string GetSlotName(ItemSlot eSlot)
    {
        string stringID = s_strItemSlotNameIDs[(int)eSlot];
        string stringEntry = GameText.Get(stringID);
        return stringEntry;
    }

    public static string GetSlotNameStringID(ItemSlot eSlot)
    {
        string stringID = s_strItemSlotNameIDs[(int)eSlot];
        return stringID;
    }

    /// <summary>
    /// The text ID is built from the quality's integer value, so renumbering the enum changes which
    /// strings are used.
    /// </summary>
    public static string GetQualityName(ItemQuality q)
    {
        return GameText.Get(string.Format("STRI_QUALITY_Q{0}", (int)q));
    }

    public static string GetQualityStrID(ItemQuality q)
    {
        return string.Format("STRI_QUALITY_Q{0}", (int)q);
    }
    
    /// <summary>
    /// The text ID is built from the enum member's name, so renaming a subtype requires a matching
    /// text entry.
    /// </summary>
    public static string GetNameForWeaponSubtype(ItemSubType subtype)
    {
        return GameText.Get(string.Format("STRI_WEAPONSUBTYPE_{0}", subtype.ToString()));
    }

    public static string GetNameForWeaponSubtypeStringID(ItemSubType subtype)
    {
        return string.Format("STRI_WEAPONSUBTYPE_{0}", subtype.ToString());
    }

    /// <summary>
    /// Returns an empty string when there are no stats or the level is not positive. Level 12 gives
    /// "12" in short form and "lv 12" otherwise.
    /// </summary>
    public string GetLevelText(bool bShort)
    {
        if (m_Stats != null && m_Stats.m_iLevel > 0)
        {
            if (bShort)
                return m_Stats.m_iLevel.ToString();
            return string.Format("lv {0}", m_Stats.m_iLevel.ToString());
        }
        return string.Empty;
    }

    public string GetNameText()
    {
        return GetTMProColor(this.GetQualityColor()) + GetFullName();
    }

    public string GetNameText_NoColour()
    {
        return GetFullName();
    }
    
    /// <summary>
    /// The five armour slots share one label, and melee gets its own label separate from the other
    /// three weapon slots. None and any unlisted slot get the unknown label.
    /// </summary>
    public string GetTypeText()
    {
        switch (m_eSlot)
        {
            case ItemSlot.Helm:
            case ItemSlot.Carapace:
            case ItemSlot.Pauldrons:
            case ItemSlot.Chest:
            case ItemSlot.Legs:
                return GameText.Get("STR_ITEMTYPE_ARMOR");
            case ItemSlot.Weapon_Gun:
            case ItemSlot.Weapon_Cannon:
            case ItemSlot.Weapon_Carapace:
                return GameText.Get("STR_ITEMTYPE_WEAPON");
            case ItemSlot.Weapon_Melee:
                return GameText.Get("STR_ITEMTYPE_MELEEWEAPON");
            case ItemSlot.Shield:
                return GameText.Get("STR_ITEMTYPE_SHIELD");
        }

        return GameText.Get("STR_ITEMTYPE_UNKNOWN");
    }
    
    public bool GeneratedHardCurrency()
    {
        float chanceOfHardCurrencyDrop = 0.0f;
        float dice = Random.Range(0.0f, 1.0f);
        return dice < chanceOfHardCurrencyDrop;
    }

    public static float GetQualityModifier(ItemQuality quality)
    {
        return k_aGSQualityModifiers[(int)quality];
    }

    public static float GetSlotModifier(ItemSlot slot)
    {
		float slotModifier = k_fGSGlobalModifier;
		return slotModifier;
    }

    public bool IsNew()
    {
        return m_bNew;
    }

    public void SetNew(bool isNew)
    {
        m_bNew = isNew;
    }

    /// <summary>
    /// Set by outside code and copied by CreateCopy, but not written by SaveToXml or read by
    /// LoadFromXml, so they reset to false after reload.
    /// </summary>
    bool m_satisfiesMissionEntryConditions = false;
    bool m_canBeUpgradedToSatisfyEntryConditions = false;

    public void SetSatisfiesMissionEntryConditions(bool ok)
    {
        m_satisfiesMissionEntryConditions = ok;
    }

    public bool GetSatisfiesMissionEntryConditions()
    {
        return m_satisfiesMissionEntryConditions;
    }

    public void SetCanBeUpgradedToSatisfyEntryConditions(bool ok)
    {
        m_canBeUpgradedToSatisfyEntryConditions = ok;
    }

    public bool CanBeUpgradedToSatisfyEntryConditions()
    {
        return m_canBeUpgradedToSatisfyEntryConditions;
    }

    /// <summary>
    /// The guard checks only the current count, so callers must keep numUpgrades within the
    /// remaining allowance to stay under the cap. At the cap, the call does nothing. The count
    /// rises before the item generator applies the upgrade to the stats.
    /// </summary>
    public void Upgrade(int numUpgrades = 1)
    {
        if (m_upgrades < GetMaxNumUpgrades())
        {
            m_upgrades += numUpgrades;

            GameData.GetInstance().GetItemGenerator().UpgradeItem(this, numUpgrades);
        }
    }

    #region Convenience methods
    /// <summary>
    /// Requires non-null stats. It assumes each remaining upgrade adds one level. For example,
    /// level 10, three allowed upgrades and one already done gives level 12; with the 1.0 modifier
    /// that is a score of 60, so a target of 55 returns true.
    /// </summary>
    public bool CanBeUpgradedToGearScore(int targetGearScore)
    {
        int iLevel = m_Stats.m_iLevel;

        // Given potential new level from max upgrades, calculate gear score
        int maximumPossibleLevel = iLevel + GetMaxNumUpgrades() - m_upgrades;
        int maxGearScore = CalcGearScore(maximumPossibleLevel, m_eQuality);

        return (maxGearScore >= targetGearScore);
    }

    /// <summary>
    /// Requires non-null stats. It walks the remaining upgrades one at a time, adding each step's
    /// cost at its pre-upgrade level and count, and stops once the score reaches the target or the
    /// cap is hit. The target is checked only after an upgrade, so if any upgrade remains, the
    /// result includes at least one. For example, level 10, no upgrades, cap 2, modifier 1.0,
    /// target 55: one step at (10, 0) reaches level 11 with score 55, so numUpgrades is 1.
    /// </summary>
    public int GetCostOfUpgradingToGearScore(int targetGearScore, out int numUpgrades)
    {
        int upgradeCost = 0;

        int startingUpgrades = m_upgrades;
        int maxPossibleUpgrades = GetMaxNumUpgrades();

        int iLevel = m_Stats.m_iLevel;

        while (startingUpgrades < maxPossibleUpgrades)
        {
            // Add cost of this upgrade
            upgradeCost += CalcUpgradeCost(iLevel, startingUpgrades, m_eQuality);

            // Advance upgrades and level
            iLevel++;
            startingUpgrades++;

            // Calculate new gear score & see if we've reached our target.
            int gearScore = CalcGearScore(iLevel, m_eQuality);

            if (gearScore >= targetGearScore)
                break;
        }

        // When the item is already capped, the loop does not run, and both the count and the cost
        // are 0.
        numUpgrades = startingUpgrades - m_upgrades;
        return upgradeCost;
    }

    #endregion Convenience methods
}
