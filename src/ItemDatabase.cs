/*
 * Loads item definitions once, from the LootSystem/ItemDatabase text resource, into a dictionary
 * keyed by item ID. FindItem looks up a definition by ID, and PickItem makes a uniform random
 * choice among definitions that fit a slot, quality, level and optional weapon subtype.
 * ItemDatabaseItem parses one Item element. Weapon entries take their slot from an ItemGenerator
 * weapon template and may carry stat modifiers. ItemDatabaseStatModifier parses a modifier string
 * such as "+5", "-2", "x1.5" or "12" and applies it to a stat value.
 */
using UnityEngine;

using System.Collections.Generic;
using System.IO;
using System.Xml;

public class ItemDatabase
{
    /// <summary>
    /// Dictionary.Add throws on a duplicate ID, which aborts the constructor partway through
    /// loading.
    /// </summary>
    Dictionary<string, ItemDatabaseItem> m_items = new Dictionary<string, ItemDatabaseItem>();
    private ItemGenerator m_itemGenerator;

    /// <summary>
    /// If the resource is missing or fails to parse, the exception is caught and the database stays
    /// empty with no error reported. The same happens when the root ItemDatabase element is absent.
    /// </summary>
    public ItemDatabase(ItemGenerator parent)
    {
        m_itemGenerator = parent;
		
		TextAsset docText = Resources.Load("LootSystem/ItemDatabase") as TextAsset;
		XmlDocument doc = new XmlDocument();
		try 
		{
			doc.Load(new StringReader(docText.text));
		}
		catch 
		{
			return;
		}

        XmlNode db = doc.SelectSingleNode("ItemDatabase");
        if (db == null)
            return;

        XmlNodeList items = db.SelectNodes("Item");
        foreach (XmlNode item in items)
        {
            ItemDatabaseItem newItem = new ItemDatabaseItem(item as XmlElement, m_itemGenerator);
            m_items.Add(newItem.m_id, newItem);
        }
    }

    /// <summary>
    /// Returns null for unknown IDs. A null ID makes the dictionary throw ArgumentNullException.
    /// </summary>
    public ItemDatabaseItem FindItem(string itemID)
    {
        ItemDatabaseItem item = null;
        if (m_items.TryGetValue(itemID, out item) == true)
        {
            return item;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// An entry qualifies when its slot matches, it is marked for random drop, its quality string
    /// contains the requested quality and the level lies within its inclusive min..max range. When
    /// subtype is not None, the entry must also have a weapon template with that subtype, which
    /// rules out entries without a template. Returns null when nothing qualifies.
    /// </summary>
    public ItemDatabaseItem PickItem(ItemSlot slot, ItemSubType subtype, ItemQuality qual, int level)
    {
        // filter out all valid items
        List<ItemDatabaseItem> validItems = new List<ItemDatabaseItem>();
        ItemGenerator generator = GameData.GetInstance().GetItemGenerator();

        foreach (var pair in m_items)
        {
            ItemDatabaseItem item = pair.Value;

            if (item.m_slot == slot && item.m_randomDrop && ItemGenerator.QualityInString(qual, item.m_qualities) &&
                level >= item.m_minLevel && level <= item.m_maxLevel)
            {
                bool valid = true;
                if (subtype != ItemSubType.None)
                {
                    WeaponItemGeneratorTemplate template = generator.GetWeaponTemplate(item.m_template);
                    valid = template != null && template.subType == subtype;
                }

                if (valid == true)
                {
                    // this is a valid item, so add it to the pool
                    validItems.Add(item);
                }
            }
        }
        

        if (validItems.Count == 0)
        {
            return null;
        }

        // Random.Range with int arguments excludes the upper bound, so every valid index from 0 to
        // Count - 1 is equally likely.
        return validItems[Random.Range(0, validItems.Count)];
    }

    public Dictionary<string, ItemDatabaseItem> GetItems()
    {
        return m_items;
    }
};



public class ItemDatabaseItem
{
    public string m_id = string.Empty;
    public ItemSlot m_slot;
    /// <summary>
    /// A string of quality digits. QualityInString tests against it, and GetDefaultQuality reads
    /// its first character.
    /// </summary>
    public string m_qualities = "0";
    public string m_name = string.Empty;
    public bool m_randomDrop = true;
    public int m_minLevel = 1;
    public int m_maxLevel = 1;
    public string m_statDistribution = string.Empty;
    public string m_setId = "t1";
    public string m_primaryColor = string.Empty;
    public string m_secondaryColor = string.Empty;

    public ItemDatabaseStatModifier m_damageModifier;
    public ItemDatabaseStatModifier m_speedModifier;
    public ItemDatabaseStatModifier m_capacityModifier;
    public ItemDatabaseStatModifier m_reloadTimeModifier;
    public ItemDatabaseStatModifier m_statBudgetModifier;
    public ItemDatabaseStatModifier m_blockModifier;
    public ItemDatabaseStatModifier m_blastRadiusModifier;
    public string m_template = string.Empty;

    /// <summary>
    /// Defaults differ by source: without a Style element, the set stays "t1" and the colours stay
    /// empty, but a Style element missing the set attribute sets it to empty. The XML maxlevel
    /// default is 50, unlike the field's initial 1.
    /// </summary>
    public ItemDatabaseItem(XmlElement xmlItem, ItemGenerator itemGen)
    {
		m_id = XmlUtil.GetString(xmlItem, "id", string.Empty);
		m_slot = XmlUtil.GetEnum<ItemSlot>(xmlItem, "slot", ItemSlot.None);
		m_qualities = XmlUtil.GetString(xmlItem, "quality", "0");
		m_name = XmlUtil.GetString(xmlItem, "name", string.Empty);

		XmlElement details = (XmlElement)xmlItem.SelectSingleNode("Details");
		m_randomDrop = XmlUtil.GetBool(details, "drop", true);
		m_minLevel = XmlUtil.GetInt(details, "minlevel", 1);
		m_maxLevel = XmlUtil.GetInt(details, "maxlevel", 50);
        m_statDistribution = XmlUtil.GetString(details, "stats", string.Empty);

		XmlElement appearanceNode = (XmlElement)xmlItem.SelectSingleNode("Style");
		if (appearanceNode != null)
		{
	        m_setId = XmlUtil.GetString(appearanceNode, "set", string.Empty);
	        m_primaryColor = XmlUtil.GetString(appearanceNode, "cola", string.Empty);
	        m_secondaryColor = XmlUtil.GetString(appearanceNode, "colb", string.Empty);
		}
		
        // weapon data
		XmlElement weaponNode = (XmlElement)xmlItem.SelectSingleNode("Weapon");
		if (weaponNode != null)
		{
			m_template = XmlUtil.GetString(weaponNode, "template", string.Empty);
			// The template is dereferenced without a check, so a weapon entry must name a template
			// the generator knows. The template's slot then replaces any slot attribute.
			WeaponItemGeneratorTemplate template = itemGen.GetWeaponTemplate(m_template);
			m_slot = template.eSlot;
			
			// Each modifier stays null when its attribute is absent or empty, so readers must
			// null-check before calling Modify.
			m_damageModifier = ItemDatabaseStatModifier.CreateFromXml(weaponNode, "damage");
			m_speedModifier = ItemDatabaseStatModifier.CreateFromXml(weaponNode, "speed");
			m_capacityModifier = ItemDatabaseStatModifier.CreateFromXml(weaponNode, "capacity");
			m_reloadTimeModifier = ItemDatabaseStatModifier.CreateFromXml(weaponNode, "reload");
			m_statBudgetModifier = ItemDatabaseStatModifier.CreateFromXml(weaponNode, "statbudget");
			m_blockModifier = ItemDatabaseStatModifier.CreateFromXml(weaponNode, "block");
			m_blastRadiusModifier = ItemDatabaseStatModifier.CreateFromXml(weaponNode, "blastradius");
		}
	}


    /// <summary>
    /// Maps only the first digit. For example, "23" gives Superior. A null or empty string, or any
    /// unlisted character, gives Common.
    /// </summary>
    public ItemQuality GetDefaultQuality()
    {
        if (m_qualities == null || m_qualities.Length < 1)
            return ItemQuality.Common;

        char q = m_qualities[0];
        switch (q)
        {
            case '1':
                return ItemQuality.Reinforced;
            case '2':
                return ItemQuality.Superior;
            case '3':
                return ItemQuality.Masterwork;
            case '4':
                return ItemQuality.Artifact;
            default:
                return ItemQuality.Common;
        }
    }

    public bool IsWeapon()
    {
        return m_slot == ItemSlot.Weapon_Cannon || m_slot == ItemSlot.Weapon_Gun || m_slot == ItemSlot.Weapon_Carapace || m_slot == ItemSlot.Weapon_Melee;
    }
};

public class ItemDatabaseStatModifier
{
    private enum ModifierOp
    {
        Replace,
        Add,
        Sub,
        Mul
    };

    private ModifierOp m_eOp;
    private float m_value;

    /// <summary>
    /// The first character picks the operation: '+' for add, '-' for subtract, '*' or 'x' for
    /// multiply, and anything else for replace. So "-2" subtracts 2 and cannot mean "replace with
    /// -2". The string must be non-empty, which CreateFromXml ensures. Parsing uses the invariant
    /// culture, and a non-numeric remainder throws FormatException.
    /// </summary>
    public ItemDatabaseStatModifier(string strMod)
    {
        m_eOp = ModifierOp.Replace;
        if (strMod[0] == '+')
            m_eOp = ModifierOp.Add;
        if (strMod[0] == '-')
            m_eOp = ModifierOp.Sub;
        if ((strMod[0] == '*') || (strMod[0] == 'x'))
            m_eOp = ModifierOp.Mul;

        if (m_eOp == ModifierOp.Replace)
            m_value = System.Convert.ToSingle(strMod, System.Globalization.CultureInfo.InvariantCulture);
        else
            m_value = System.Convert.ToSingle(strMod.Substring(1), System.Globalization.CultureInfo.InvariantCulture);
    }

	/// <summary>
	/// Returns null when the attribute is missing or empty instead of building a modifier.
	/// </summary>
	static public ItemDatabaseStatModifier CreateFromXml(XmlElement elt, string attrib)
	{
		string stat = XmlUtil.GetString(elt, attrib, string.Empty);
		if (stat == string.Empty)
		{
			return null;
		}
		return new ItemDatabaseStatModifier (stat);
	}

    /// <summary>
    /// Replace ignores the input. For example, with the input 10, "-2" yields 8, "x1.5" yields 15
    /// and "4" yields 4.
    /// </summary>
    public float Modify(float fStat)
    {
        switch (m_eOp)
        {
            case ModifierOp.Add:
                fStat += m_value;
                break;
            case ModifierOp.Sub:
                fStat -= m_value;
                break;
            case ModifierOp.Mul:
                fStat *= m_value;
                break;
            default:
                fStat = m_value;
                break;
        }
        return fStat;
    }
};
