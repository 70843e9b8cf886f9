/// <summary>
/// Item reward definition whose constructor sorts the XML into a named item, a weapon from a
/// generator template, armour for a slot, or a random drop, and records level, quality, slot and
/// subtype. PopulateInstanceData turns those into display data for a RewardInstance. Award later
/// builds the actual item with an RNG seeded from the instance's stored seed, records its subtype
/// and adds it to the inventory.
/// </summary>
public class RewardDefItem : RewardDef
{
  private string m_id;
  private RewardDefItem.EType m_type;
  private ItemSubType m_subtype;
  private int m_level;
  private ItemQuality m_quality;
  private ItemSlot m_slot;
  public RewardDefItem(System.Xml.XmlElement xml)
    : base(xml)
  {
    m_id = XmlUtil.GetString(xml, "NamedItem", string.Empty);
    m_subtype = XmlUtil.GetEnum<ItemSubType>(xml, "SubType", ItemSubType.None);
    // A NamedItem entry takes precedence over Template and Slot; its slot comes from the named
    // template, and Quality defaults to 5 and Level to 0.
    if (m_id != string.Empty)
    {
      m_type = EType.NamedItem;
      m_quality = (ItemQuality) XmlUtil.GetInt(xml, "Quality", 5);
      m_level = XmlUtil.GetInt(xml, "Level", 0);
      m_slot = GameData.GetInstance().GetItemGenerator().GetNamedItemTemplate(m_id).m_slot;
    }
    else
    {
      m_quality = (ItemQuality) XmlUtil.GetInt(xml, "Quality", 5);
      m_level = XmlUtil.GetInt(xml, "Level", 0);
      m_id = XmlUtil.GetString(xml, "Template", string.Empty);
      // A Template keeps the weapon type even when the lookup returns null; the slot then stays
      // None and the subtype keeps its XML value.
      if (m_id != string.Empty)
      {
        m_type = EType.GeneratedWeaponByTemplate;
        WeaponItemGeneratorTemplate weaponTemplate = GameData.GetInstance().GetItemGenerator().GetWeaponTemplate(m_id);
        if (weaponTemplate != null)
        {
          m_subtype = weaponTemplate.subType;
          m_slot = weaponTemplate.eSlot;
        }
      }
      else
      {
        m_slot = XmlUtil.GetEnum<ItemSlot>(xml, "Slot", ItemSlot.None);
        if (m_slot == ItemSlot.None)
        {
          m_type = EType.GeneratedRandom;
        }
        else
        {
          // The subtype read from XML only serves as a lookup key here and is replaced by the
          // subtype of the matching wargear definition.
          WargearItemDef wargearItemDef = WargearDatabase.GetInstance().FindItemDef(m_slot, m_subtype);
          m_subtype = wargearItemDef.subType;
          m_type = EType.GeneratedArmorBySlot;
        }
      }
    }
  }
  public override RewardInstanceData CreateInstanceData()
  {
    return new RewardInstanceDataItem();
  }
  public void PopulateInstanceData(RewardInstanceDataItem instData, PTRandom rng, int scalingLevel)
  {
    // Level 0 or below follows the caller's scaling level: m_level 0 with scalingLevel 12 gives
    // 12, while m_level 7 gives 7 at any scaling level.
    instData.m_level = m_level <= 0 ? scalingLevel : m_level;
    instData.m_quality = m_quality;
    if (m_type == EType.GeneratedArmorBySlot)
    {
      instData.m_nameStringID = InventoryItem.GetSlotNameStringID(m_slot);
      instData.m_itemTypeKnown = true;
    }
    else if (m_type == EType.GeneratedWeaponByTemplate)
    {
      // Shields are named by their slot, and other template weapons by their weapon subtype.
      if (m_slot == ItemSlot.Shield)
        instData.m_nameStringID = InventoryItem.GetSlotNameStringID(m_slot);
      else
        instData.m_nameStringID = InventoryItem.GetNameForWeaponSubtypeStringID(m_subtype);
      instData.m_itemTypeKnown = true;
    }
    else if (m_type == EType.NamedItem)
    {
      instData.m_nameStringID = GameData.GetInstance().GetItemGenerator().GetNamedItemTemplate(m_id).m_name;
      instData.m_itemTypeKnown = true;
    }
    else
    {
      // Random drops show a generic name and mark the item type as unknown.
      instData.m_nameStringID = "STR_WARGEAR_ITEM_GENERIC";
      instData.m_itemTypeKnown = false;
    }
    instData.m_subType = m_subtype;
    // Gear score uses the resolved level, so a scaled reward shows the score for its scaling
    // level.
    instData.m_gearScore = InventoryItem.CalcGearScore(instData.m_level, instData.m_quality);
  }
  public override void Award(RewardInstance inst, ItemCrateType crateType)
  {
    // Only item instance data can be awarded here; any other data makes the call return without
    // awarding.
    RewardInstanceDataItem data = inst.GetInstanceData() as RewardInstanceDataItem;
    if (data == null)
      return;
    // The RNG is seeded from the seed stored on the instance, the same one that is saved with it.
    PTRandom seededRNG = new PTRandom((uint) inst.RandomSeed, false);
    InventoryItem rewardedItem = this.GenerateItemFromRewardInst(data, seededRNG);
    rewardedItem.SetAsCrate(crateType);
    // Writes back the subtype of the item actually created, which for random drops is known only
    // after generation.
    data.m_subType =  rewardedItem.GetSubType();
    GameData.GetInstance().GetInventory().AddItem(rewardedItem);
  }

  public InventoryItem GenerateItemFromRewardInst(RewardInstanceDataItem rewardInst, PTRandom seededRNG)
  {
    InventoryItem inventoryItem = null;
    // Slot is tested before type, so every entry whose slot is None takes the loot-table path,
    // including a template whose lookup returned null.
    if (m_slot == ItemSlot.None)
    {
      LootDrops instance = LootDrops.GetInstance();
      // Weights are recalculated for this reward's quality before each pick.
      instance.RecalcWeights(true, m_quality);
      LootDroppable weightedRandomDroppable = instance.PickWeightedRandomDroppable();
      inventoryItem = instance.GenerateItemCrate(weightedRandomDroppable, rewardInst.m_level, m_quality, 0.0f);
    }
    else if (m_type == EType.NamedItem)
    {
      inventoryItem = GameData.GetInstance().GetItemGenerator().GenerateNamedItem(m_id, rewardInst.m_level, m_quality, true, seededRNG);
      inventoryItem.SetAlreadyGenerated(true);
    }
    else
    {
      inventoryItem = new InventoryItem(m_slot, m_quality, rewardInst.m_level);
      inventoryItem.SetSubType(m_subtype);
    }
    return inventoryItem;
  }

  public ItemSubType GetItemSubType()
  {
    return m_subtype;
  }

  public ItemQuality GetQuality()
  {
    return m_quality;
  }

  public void SetQuality(ItemQuality itemQuality)
  {
    m_quality = itemQuality;
  }

  private enum EType
  {
    GeneratedRandom,
    GeneratedArmorBySlot,
    GeneratedWeaponByTemplate,
    NamedItem,
  }
}
