/*
 * Keeps the player's item list, unopened crates included, and moves it to and from a key-value
 * save store as one XML string per item under an indexed key. The constructor hands Load and Save
 * to GameData as save-game handlers, and Load falls back to a named default set from a resource
 * file when no item loads. Queries filter the shared m_ItemList by slot, subtype, crate flag,
 * equip state or gear score, and sort the results with the comparer classes at the end. Equipping
 * unequips the slot's other items, flags the slot as newly equipped and refreshes the main knight
 * and player stats.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;

using System.Xml;

using UnityEngine;

public class Inventory
{
    static TalroLor s_Log = TalroLor.Create("Inventory");

    /// <summary>
    /// Holds Below, the enum's first member, until UpdateLimitStatus runs; Load sets it only when
    /// saved items were found.
    /// </summary>
    Inventory.LimitStatus m_limitStatus;

    /// <summary>
    /// The single store for items and crates; GetAllItems hands out this same list, and Save and
    /// GetWorstItems reorder it in place.
    /// </summary>
    List<InventoryItem> m_ItemList = new List<InventoryItem>();
    /// <summary>
    /// Slots touched by EquipItem since the last clear, kept free of duplicates by
    /// MarkSlotAsNewlyEquipped.
    /// </summary>
    List<ItemSlot> m_SlotsNewlyEquipped = new List<ItemSlot>();

    public Inventory()
    {
        // Registers both handlers at construction, so GameData can call Load and Save on this
        // instance without further setup.
        GameData.GetInstance().RegisterSaveGameHandlers(this.Load, this.Save);
    }

    // ----------------------------------------------------------------------
    // POPULATE / SAVE

    public void Load(PTKeyValueStore kvs)
    {
        // Start with an empty list.  We will add to it.
        m_ItemList.Clear();
        // The count bounds the read loop; keys are zero-padded to six digits, so item 7 is read
        // from "Inventory.Items[000007]".
        int numItems = kvs.GetInt("Inventory.NumItems", 0);
        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("Root");
        doc.AppendChild(root);
        // One document, root and fragment are reused for every item: setting InnerXml parses the
        // stored string and appending the fragment moves its nodes under the root.
        XmlDocumentFragment docfrag = doc.CreateDocumentFragment();

        for (int i = 0; i < numItems; ++i)
        {
            string key = "Inventory.Items[" + i.ToString("D6") + "]";
            string value = kvs.GetString(key, string.Empty);
            docfrag.InnerXml = value;
            // The root is emptied before each append so SelectSingleNode below only sees the
            // current item's nodes.
            root.RemoveAll();
            root.AppendChild(docfrag);

            // A stored string without an "Item" element, or one LoadFromXml rejects, is skipped,
            // so the list can end up shorter than NumItems.
            XmlElement xmlItm = root.SelectSingleNode("Item") as XmlElement;
            if (xmlItm != null)
            {
                InventoryItem itm = new InventoryItem();
                if (itm.LoadFromXml(xmlItm))
                {
                    m_ItemList.Add(itm);
                }
            }
        }

        // Only an inventory with no loaded items gets the default set; in that case
        // UpdateLimitStatus is not called here and m_limitStatus keeps its earlier value.
        if (m_ItemList.Count == 0)
        {
            LoadDefaultInventory("default");
        }
        else
        {
            // Make sure any gear score limit is set correctly
            UpdateLimitStatus();
        }

        // EquipItem marks slots while the default set is equipped, so the marks are cleared last
        // to start each load with none flagged.
        ClearSlotsMarkedAsNewlyEquipped();
    }

    public void Save(PTKeyValueStore kvs)
    {
        // NumItems is written from the in-memory count; Load may later drop entries it cannot
        // parse.
        int numItems = m_ItemList.Count;
        kvs.SetInt("Inventory.NumItems", numItems);
        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("Item");

        // Just quickly sort it so that the gear that you have equipped is always 
        // saved first across all saved items.  Means we don't have to scan the 
        // entire inventory at load time to resolve multiply-equipped slots.
        IComparer<InventoryItem> comp = new InventoryItemComparerForSave();
        // The sort reorders m_ItemList itself, so after a save the in-memory order matches the
        // saved key order.
        m_ItemList.Sort(comp);

        using (StringWriter strWriter = new StringWriter())
        {
            using (XmlTextWriter xmlWriter = new XmlTextWriter(strWriter))
            {
                // No formatting or indentation keeps each saved value a single compact XML string.
                xmlWriter.Formatting = Formatting.None;
                xmlWriter.Indentation = 0;

                for (int i = 0; i < numItems; ++i)
                {
                    InventoryItem itm = m_ItemList[i];
                    root.RemoveAll();
                    itm.SaveToXml(doc, root);
                    // The StringBuilder is emptied before each item so the value read back holds
                    // only this item's XML.
                    strWriter.GetStringBuilder().Length = 0;
                    root.WriteTo(xmlWriter);

                    string value = strWriter.ToString();
                    string key = "Inventory.Items[" + i.ToString("D6") + "]";
                    kvs.SetString(key, value);
                }

                // Clear out any items beyond the number of items we actually have
                for (int i = numItems; kvs.ContainsKey("Inventory.Items[" + i.ToString("D6") + "]"); ++i)
                {
                    kvs.Remove("Inventory.Items[" + i.ToString("D6") + "]");
                }
            }
        }
    }

    // ----------------------------------------------------------------------
    // LOAD DEFAULT

    public void LoadDefaultInventory(string name, KnightState targetKnight = null)
    {
        // Any failure to read or parse the asset, including a missing asset, is caught and leaves
        // the inventory unchanged.
        TextAsset txt = Resources.Load("LootSystem/DefaultInventory") as TextAsset;
        XmlDocument doc = new XmlDocument();
        try
        {
            doc.Load(new StringReader(txt.text));
        }
        catch
        {
            return;
        }

        XmlNode xmlRoot = doc.SelectSingleNode("Inventories");
        if (xmlRoot == null)
        {
            return;
        }

        XmlNodeList xmlInventories = xmlRoot.SelectNodes("Inventory");

        // Generated items use the player's current level unless a target knight is given, whose
        // level then wins.
        int playerLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
        if (targetKnight != null)
        {
            playerLevel = targetKnight.Level;
        }

        // Every Inventory element whose name attribute matches is applied, so duplicate names add
        // their items together.
        foreach (XmlNode xmlInv in xmlInventories)
        {
            string currname = XmlUtil.GetString(xmlInv as XmlElement, "name", string.Empty);
            if (name == currname)
            {
                XmlNodeList xmlItems = xmlInv.SelectNodes("Item");
                foreach (XmlNode xmlItem in xmlItems)
                {
                    string itemRef = XmlUtil.GetString(xmlItem as XmlElement, "id", string.Empty);
                    bool bEquip = XmlUtil.GetBool(xmlItem as XmlElement, "equipped", false);
                    // Items are generated by id through the item generator; an id it cannot
                    // produce gives null and is skipped.
                    InventoryItem item = GameData.GetInstance().GetItemGenerator().GenerateNamedItem(itemRef, playerLevel);

                    if (item != null)
                    {
                        // With a target knight the item only fills that knight's slot and never
                        // enters m_ItemList.
                        if (targetKnight != null)
                        {
                            KnightStateSlot slot = targetKnight.GetSlot(item.GetSlot());
                            slot.PopulateFromItem(item);
                        }
                        else
                        {
                            m_ItemList.Add(item);
                            if (bEquip)
                            {
                                // EquipItem unequips the slot's previous item, so if two items for
                                // one slot are flagged equipped, the later one ends up equipped.
                                EquipItem(item);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills each armor slot of knightState with a generated item at the challenge knight's quality
    /// and level; a null result leaves that slot as it was.
    /// </summary>
    private void GenerateDailyPlayArmor(PeriodicChallengeKnight pcKnight, int seed, KnightState knightState)
    {
        ItemSlot[] armorSlots = new ItemSlot[] { ItemSlot.Chest, ItemSlot.Helm, ItemSlot.Legs, ItemSlot.Pauldrons, ItemSlot.Shield, ItemSlot.Carapace };
        // Armor and weapons each build their own PTRandom from the same seed, so the weapon draws
        // do not depend on how many values the armor loop consumed.
        PTRandom rand = new PTRandom((uint)seed);

        for (int ii = 0; ii < armorSlots.Length; ++ii)
        {
            InventoryItem newItem = GameData.GetInstance().GetItemGenerator().GenerateItem(armorSlots[ii], pcKnight.Quality,
                pcKnight.Level, ItemSubType.None, rand);
            if (newItem != null)
            {
                knightState.GetSlot(armorSlots[ii]).PopulateFromItem(newItem);
            }
        }
    }

    /// <summary>
    /// loadout is read by slot index, so it needs at least four entries, lined up with gun, cannon,
    /// carapace weapon and melee in that order.
    /// </summary>
    private void GenerateDailyPlayWeapons(PeriodicChallengeKnight pcKnight, int seed, ItemSubType[] loadout, KnightState knightState)
    {
        ItemSlot[] weaponSlots = new ItemSlot[] { ItemSlot.Weapon_Gun, ItemSlot.Weapon_Cannon, ItemSlot.Weapon_Carapace, ItemSlot.Weapon_Melee };
        PTRandom rand = new PTRandom((uint)seed);

        for (int ii = 0; ii < weaponSlots.Length; ++ii)
        {
            InventoryItem newItem = GameData.GetInstance().GetItemGenerator().GenerateItem(weaponSlots[ii], pcKnight.Quality,
                pcKnight.Level, loadout[ii], rand);
            if (newItem != null)
            {
                knightState.GetSlot(weaponSlots[ii]).PopulateFromItem(newItem);
            }
        }
    }

    /// <summary>
    /// Makes the same generator calls as GenerateDailyPlayWeapons, in the same slot order with a
    /// fresh PTRandom from iSeed, but takes the loadout from the active periodic challenge and
    /// returns the items instead of storing them.
    /// </summary>
    public List<InventoryItem> PeakAtDailyChallengeWeapons(ItemQuality eItemQual, int iLevel, int iSeed)
    {
        List<InventoryItem> result = new List<InventoryItem>();

        ItemSlot[] weaponSlots = new ItemSlot[] { ItemSlot.Weapon_Gun, ItemSlot.Weapon_Cannon, ItemSlot.Weapon_Carapace, ItemSlot.Weapon_Melee };
        ItemSubType[] loadout = GameData.GetInstance().GetActivePeriodicChallenge().GetWeaponLoadout();
        PTRandom rand = new PTRandom((uint)iSeed);

        for (int ii = 0; ii < weaponSlots.Length; ++ii)
        {
            InventoryItem newItem = GameData.GetInstance().GetItemGenerator().GenerateItem(weaponSlots[ii], eItemQual,
                iLevel, loadout[ii], rand);
            // No null check here, so the result always has four entries, one per weapon slot, and
            // any of them may be null.
            result.Add(newItem);
        }

        return result;
    }

    /// <summary>
    /// Armor is generated before weapons; each has its own random source seeded from seed.
    /// </summary>
    public void GeneratePeriodicChallengeSpecialKnightInventory(PeriodicChallengeKnight PCKnight, int seed, ItemSubType[] loadout, KnightState knightState)
    {
        GenerateDailyPlayArmor(PCKnight, seed, knightState);
        GenerateDailyPlayWeapons(PCKnight, seed, loadout, knightState);
    }

    // ----------------------------------------------------------------------
    // INVENTORY GETTERS

    public InventoryItem GetEquippedItem(ItemSlot eSlot)
    {
        // Returns the first equipped match in list order, or null when the slot has nothing
        // equipped.
        for (var ii = 0; ii < m_ItemList.Count; ++ii)
        {
            if (m_ItemList[ii].GetSlot() == eSlot && m_ItemList[ii].IsEquipped())
            {
                return m_ItemList[ii];
            }
        }

        return null;
    }

    /// <summary>
    /// Crates are never returned; with sort on, the copy is ordered highest gear score first.
    /// </summary>
    public List<InventoryItem> GetItemListForSlot(ItemSlot eSlot, bool bIncludeEquipped = true, bool sort = true)
    {
        List<InventoryItem> inventoryItemList = new List<InventoryItem>();

        for (var ii = 0; ii < m_ItemList.Count; ++ii)
        {
            if (m_ItemList[ii].GetSlot() == eSlot)
            {
                if (bIncludeEquipped || !m_ItemList[ii].IsEquipped())
                {
                    if (m_ItemList[ii].IsCrate() == false)
                    {
                        inventoryItemList.Add(m_ItemList[ii]);
                    }
                }
            }
        }

        if (sort)
        {
            IComparer<InventoryItem> comp = new GearScoreItemComparer();
            inventoryItemList.Sort(comp);
        }
        return inventoryItemList;
    }

    public List<InventoryItem> GetNewItemListForSlot(ItemSlot eSlot, out ItemQuality bestQuality)
    {
        // Starts at Common and only rises, so it stays Common when no new items match; the
        // comparison relies on the ItemQuality enum's numeric order.
        bestQuality = ItemQuality.Common;
        List<InventoryItem> inventoryItemList = new List<InventoryItem>();

        for (var ii = 0; ii < m_ItemList.Count; ++ii)
        {
            InventoryItem item = m_ItemList[ii];
            if (item.GetSlot() == eSlot)
            {
                if (!item.IsCrate() && item.IsNew())
                {
                    inventoryItemList.Add(item);

                    ItemQuality newQual = item.GetQuality();
                    if (bestQuality < newQual)
                    {
                        bestQuality = newQual;
                    }
                }
            }
        }

        return inventoryItemList;
    }

    /// <summary>
    /// Same filter as GetItemListForSlot but matched on subtype, and unsorted unless asked.
    /// </summary>
    public List<InventoryItem> GetItemListBySubType(ItemSubType subType, bool bIncludeEquipped, bool sort = false)
    {
        List<InventoryItem> inventoryItemList = new List<InventoryItem>();

        for (var ii = 0; ii < m_ItemList.Count; ++ii)
        {
            if (m_ItemList[ii].GetSubType() == subType)
            {
                if (bIncludeEquipped || !m_ItemList[ii].IsEquipped())
                {
                    if (m_ItemList[ii].IsCrate() == false)
                    {
                        inventoryItemList.Add(m_ItemList[ii]);
                    }
                }
            }
        }

        if (sort)
        {
            IComparer<InventoryItem> comp = new GearScoreItemComparer();
            inventoryItemList.Sort(comp);
        }
        return inventoryItemList;
    }

    // ----------------------------------------------------------------------
    // FindCurrentBestItem variants

    public InventoryItem FindCurrentBestItem(ItemSlot slot, ItemSubType subtype, float minGearScore = 0)
    {
        // minGearScore is inclusive, and ">=" below means a later item with an equal score
        // replaces an earlier one. Crates are skipped, but equipped items are not filtered out here.
        float bestGearScore = minGearScore;
        InventoryItem bestItm = null;
        int count = m_ItemList.Count;
        int idx = 0;

        while (idx < count)
        {
            var itm = m_ItemList[idx];
            if (itm.GetSlot() == slot && !itm.IsCrate())
            {
                // ItemSubType.None acts as a wildcard matching every subtype in the slot.
                if (subtype == ItemSubType.None || itm.GetSubType() == subtype)
                {
                    float edgeScore = itm.CalcGearScore();
                    if (edgeScore >= bestGearScore)
                    {
                        bestGearScore = edgeScore;
                        bestItm = itm;
                    }
                }
            }

            idx++;
        }

        return bestItm;
    }

    /// <summary>
    /// The gear score limit is inclusive, and the default int.MaxValue lets every non-crate
    /// through.
    /// </summary>
    public List<InventoryItem> GetItemListForCrafting(bool sort = true, int gearScoreLimit = int.MaxValue)
    {
        List<InventoryItem> itemList = new List<InventoryItem>();

        for (int ii = 0; ii < m_ItemList.Count; ii++)
        {
            InventoryItem item = m_ItemList[ii];
            if (!item.IsCrate() && (item.CalcGearScore() <= gearScoreLimit))
            {
                itemList.Add(m_ItemList[ii]);
            }
        }

        if (sort)
        {
            IComparer<InventoryItem> comp = new CraftingOrderComparer();
            itemList.Sort(comp);
        }
        return itemList;
    }

    public List<InventoryItem> GetItemListForUpgrading(bool sort = true, int gearScoreLimit = int.MaxValue, bool missionRequirements = false)
    {
        List<InventoryItem> itemList = new List<InventoryItem>();

        for (int ii = 0; ii < m_ItemList.Count; ii++)
        {
            InventoryItem item = m_ItemList[ii];
            if (!item.IsCrate() && (item.CalcGearScore() <= gearScoreLimit))
            {
                int maxUpgrades = item.GetMaxNumUpgrades();
                // Keeps only items that can be upgraded at all and still have upgrades left; an
                // item at 3 of 3 is excluded.
                if (maxUpgrades > 0 && item.GetNumUpgrades() < maxUpgrades)
                {
                    itemList.Add(item);
                }
            }
        }

        if (sort)
        {
            UpgradingOrderComparer comp = new UpgradingOrderComparer(missionRequirements);
            itemList.Sort(comp);
        }
        return itemList;
    }

    /// <summary>
    /// Always sorted by distance from the target score; List.Sort is not stable, so equal distances
    /// keep no set order.
    /// </summary>
    public List<InventoryItem> GetItemsNearestToGearScore(int targetGearScore, bool includeEquipped)
    {
        List<InventoryItem> itemList = new List<InventoryItem>();

        for (int ii = 0; ii < m_ItemList.Count; ii++)
        {
            InventoryItem item = m_ItemList[ii];

            if (!item.IsCrate() && (!item.IsEquipped() || includeEquipped))
            {
                itemList.Add(item);
            }
        }

        IComparer<InventoryItem> comp = new TargetGearScoreOrderComparer(targetGearScore);
        itemList.Sort(comp);

        return itemList;
    }

    /// <summary>
    /// Only crates of exactly eQuality are returned, lowest level first after sorting.
    /// </summary>
    public List<InventoryItem> GetCrates(ItemQuality eQuality)
    {
        List<InventoryItem> inventoryItemList = new List<InventoryItem>();

        for (var ii = 0; ii < m_ItemList.Count; ++ii)
        {
            if (m_ItemList[ii].GetQuality() == eQuality)
            {
                if (m_ItemList[ii].IsCrate())
                {
                    inventoryItemList.Add(m_ItemList[ii]);
                }
            }
        }

        IComparer<InventoryItem> comp = new CrateOpeningOrderComparer();
        inventoryItemList.Sort(comp);
        return inventoryItemList;
    }

    /// <summary>
    /// Sorted lowest quality first, then lowest level first.
    /// </summary>
    public List<InventoryItem> GetAllCrates()
    {
        List<InventoryItem> inventoryItemList = new List<InventoryItem>();

        for (var ii = 0; ii < m_ItemList.Count; ++ii)
        {
            if (m_ItemList[ii].IsCrate())
            {
                inventoryItemList.Add(m_ItemList[ii]);
            }
        }

        IComparer<InventoryItem> comp = new CrateOpeningOrderComparer();
        inventoryItemList.Sort(comp);
        return inventoryItemList;
    }

    /// <summary>
    /// Unlike GetItemListForSlot, sorting here is opt-in.
    /// </summary>
    public List<InventoryItem> GetNonCrates(bool sort)
    {
        List<InventoryItem> inventoryItemList = new List<InventoryItem>();
        for (var ii = 0; ii < m_ItemList.Count; ++ii)
        {
            if (m_ItemList[ii].IsCrate() == false)
            {
                inventoryItemList.Add(m_ItemList[ii]);
            }
        }

        if (sort)
        {
            IComparer<InventoryItem> comp = new GearScoreItemComparer();
            inventoryItemList.Sort(comp);
        }

        return inventoryItemList;
    }

    public int GetNumCrates()
    {
        int nCrates = 0;
        for (var ii = 0; ii < m_ItemList.Count; ++ii)
        {
            if (m_ItemList[ii].IsCrate())
            {
                ++nCrates;
            }
        }

        return nCrates;
    }

    // Slow because it has to iterate to count.
    public int GetNumNonCrates()
    {
        // Counts crates through GetNumCrates and subtracts them from the full list size.
        return m_ItemList.Count - GetNumCrates();
    }

    // Quickly returns number of items, use GetNumCrates() if count is important
    public int GetNumItemsIfKnownToBeNoCrates()
    {
        // Crates are included in this count.
        return m_ItemList.Count;
    }

    public Inventory.LimitStatus GetLimitStatus()
    {
        return m_limitStatus;
    }

    // ----------------------------------------------------------------------
    // INVENTORY SETTERS

    public void UpdateLimitStatus()
    {
        // Counts through the GameData inventory rather than this instance, and crates count toward
        // the limits.
        int itemCount = GameData.GetInstance().GetInventory().GetNumItemsIfKnownToBeNoCrates();

        InventoryLimits inventoryLimits = CoreValues.Get().InventoryLimits;

        // Thresholds are checked from highest to lowest so the first match wins; if Low were 50
        // and Mid 80, 60 items gives Soft and 80 gives Severe, since the Mid threshold maps to
        // Severe.
        if (itemCount >= inventoryLimits.UltraHard)
        {
            m_limitStatus = LimitStatus.UltraHard;
        }
        else if (itemCount >= inventoryLimits.SuperHard)
        {
            m_limitStatus = LimitStatus.SuperHard;
        }
        else if (itemCount >= inventoryLimits.Hard)
        {
            m_limitStatus = LimitStatus.Hard;
        }
        else if (itemCount >= inventoryLimits.Mid)
        {
            m_limitStatus = LimitStatus.Severe;
        }
        else if (itemCount >= inventoryLimits.Low)
        {
            m_limitStatus = LimitStatus.Soft;
        }
        else
        {
            m_limitStatus = LimitStatus.Below;
        }
    }

    public bool UpdateAndCheckLimitStatus(LimitStatus testLimit)
    {
        UpdateLimitStatus();
        // True only when the refreshed status is strictly below testLimit in enum order; with
        // status Soft and testLimit Severe it returns true, and with testLimit Soft it returns
        // false.
        return (m_limitStatus < testLimit);
    }

    public void AddItem(InventoryItem item)
    {
        // An item already in the list is ignored entirely, so adding it twice never equips or
        // records it twice.
        if (m_ItemList.Contains(item))
        {
            return;
        }

        if (!item.IsCrate())
        {
            // Auto-equips only when no item of any kind, crates included, already uses this slot;
            // the item is equipped before it joins the list, so EquipItem's unequip loop cannot
            // see it.
            if (m_ItemList.Find((InventoryItem x) => { return (x.GetSlot() == item.GetSlot()); }) == null)
            {
                EquipItem(item);
            }

            // These flags are also set by EquipItem, so owning either subtype is recorded whether
            // or not it gets equipped here.
            if( item.GetSubType() == ItemSubType.PowerFist)
            {
                GameData.GetInstance().GetPlayerData().SetHasEverOwnedAPowerFist();
            }

            if (item.GetSubType() == ItemSubType.LightningCannon)
            {
                GameData.GetInstance().GetPlayerData().SetHasEverOwnedALightningCannon();
            }
        }

        // Crates skip the equip and ownership steps and are only appended.
        m_ItemList.Add(item);
    }

    public void RemoveItem(InventoryItem item)
    {
        if (m_ItemList.Contains(item))
        {
            m_ItemList.Remove(item);
        }
    }

    public List<InventoryItem> GetWorstItems(int numWorst)
    {
        // GetAllItems returns m_ItemList itself, so the sort below reorders the live inventory.
        List<InventoryItem> fullList = GetAllItems();
        List<InventoryItem> outputList = new List<InventoryItem>();

        IComparer<InventoryItem> comp = new GearScoreItemComparer();
        fullList.Sort(comp);
        // Walks from the lowest score upward, skipping equipped items and crates; asking for 2
        // from scores 90, 50, 40, 10 with 10 equipped returns the items scoring 40 and 50.
        for (var ii = fullList.Count - 1; ii >= 0 && numWorst > 0; --ii)
        {
            if (!fullList[ii].IsEquipped() && !fullList[ii].IsCrate())
            {
                outputList.Add(fullList[ii]);
                --numWorst;
            }
        }

        return outputList;
    }

    public InventoryItem GetWorstEquippedItem()
    {
        int worstGearScore = int.MaxValue;
        InventoryItem worstItem = null;
        int count = m_ItemList.Count;
        for (var ii = 0; ii < count; ++ii)
        {
            InventoryItem item = m_ItemList[ii];
            if (item.IsEquipped() && !item.IsCrate())
            {
                int gearScore = item.CalcGearScore();
                // Strict "<" keeps the earliest item in list order on ties; the result is null
                // when nothing is equipped.
                if (gearScore < worstGearScore)
                {
                    worstGearScore = gearScore;
                    worstItem = item;
                }
            }
        }

        return worstItem;
    }

    public List<InventoryItem> GetEquippedItems()
    {
        List<InventoryItem> result = new List<InventoryItem>();

        int count = m_ItemList.Count;
        for (var ii = 0; ii < count; ++ii)
        {
            InventoryItem item = m_ItemList[ii];
            if (item.IsEquipped())
            {
                result.Add(item);
            }
        }

        return result;
    }

    public List<InventoryItem> GetAllItems()
    {
        // The live list, not a copy: callers that add, remove or sort it change the inventory.
        return m_ItemList;
    }

    public void EquipItemAndRefreshKnight(InventoryItem itm)
    {
        // Refreshes the knight through WargearManager after the state and stats updates EquipItem
        // already does.
        EquipItem(itm);

        WargearManager.GetInstance().RefreshKnight();
    }

    public void EquipItem(InventoryItem itm)
    {
        // A null item skips equipping but still triggers the knight and stats refresh at the end.
        if (itm != null)
        {
            // Un-equip whatever is already in that slot.
            for (var ii = 0; ii < m_ItemList.Count; ++ii)
            {
                if (m_ItemList[ii].GetSlot() == itm.GetSlot() && m_ItemList[ii].IsEquipped())
                {
                    m_ItemList[ii].Equip(false);
                }
            }

            GameDataWargear wargearData = GameData.GetInstance().GetWargearData();
            // The slot is marked and the item recorded only when wargear data exists.
            if (wargearData != null)
            {
                // this item slot has been changed, let's flag it
                MarkSlotAsNewlyEquipped(itm.GetSlot());

                // keep track of which items were ever worn
                wargearData.OnItemEquipped(itm);
            }

            if (itm.GetSubType() == ItemSubType.PowerFist)
            {
                GameData.GetInstance().GetPlayerData().SetHasEverOwnedAPowerFist();
            }

            if (itm.GetSubType() == ItemSubType.LightningCannon)
            {
                GameData.GetInstance().GetPlayerData().SetHasEverOwnedALightningCannon();
            }

            // Equipped last, after the loop above cleared every equipped item in this slot, so
            // only this one stays equipped.
            itm.Equip(true);
        }

        GameData.GetInstance().GetMainKnightState().RefreshFromInventoryAndGameData();
        GameData.GetInstance().GetPlayerData().RecalcStats();
    }

    public void MarkSlotAsNewlyEquipped(ItemSlot slot)
    {
        if (!m_SlotsNewlyEquipped.Contains(slot))
        {
            m_SlotsNewlyEquipped.Add(slot);
        }
    }

    public void ClearSlotsMarkedAsNewlyEquipped()
    {
        m_SlotsNewlyEquipped.Clear();
    }

    public List<ItemSlot> GetSlotsMarkedAsNewlyEquipped()
    {
        // Returns the live list, so later marks and clears show through to callers holding it.
        return m_SlotsNewlyEquipped;
    }

    /// <summary>
    /// Unequips every equipped item in the slot but, unlike EquipItem, refreshes neither knight
    /// state nor stats.
    /// </summary>
    public void UnEquipItem(ItemSlot eSlot)
    {
        for (var ii = 0; ii < m_ItemList.Count; ++ii)
        {
            if (m_ItemList[ii].IsEquipped() && m_ItemList[ii].GetSlot() == eSlot)
            {
                m_ItemList[ii].Equip(false);
            }
        }
    }

    public void ReplaceItem(ItemSlot eSlot, InventoryItem itm)
    {
        bool bSlotFoundAndReplaced = false;
        for (var ii = 0; ii < m_ItemList.Count; ++ii)
        {
            // Matches on itm's slot; each equipped item there is swapped out of the list for itm,
            // so the old item is dropped from the inventory rather than kept unequipped.
            if (m_ItemList[ii].GetSlot() == itm.GetSlot() && m_ItemList[ii].IsEquipped())
            {
                m_ItemList[ii] = itm;
                m_ItemList[ii].Equip(true);
                bSlotFoundAndReplaced = true;
            }
        }

        // With nothing equipped in that slot, itm is appended and equipped; either way only the
        // main knight state is refreshed.
        if (!bSlotFoundAndReplaced)
        {
            m_ItemList.Add(itm);
            itm.Equip(true);
        }

        GameData.GetInstance().GetMainKnightState().RefreshFromInventoryAndGameData();
    }

    public InventoryItem CreateItemFromCrate(InventoryItem crate)
    {
        InventoryItem outItem = GameData.GetInstance().GetItemGenerator().GenerateItemFromCrate(crate, null);
        // The crate is removed before AddItem so it cannot count as an occupant of its slot and
        // block the new item's auto-equip.
        m_ItemList.Remove(crate);
        AddItem(outItem);
        return outItem;
    }

    public bool CanEquipBestItem(ItemSlot slot, ItemSubType subType)
    {
        // Uses the default minimum score of 0, so any non-crate in the slot with a non-negative
        // score counts.
        InventoryItem bestItem = FindCurrentBestItem(slot, subType);
        return (bestItem != null);
    }

    public InventoryItem EquipBestItem(ItemSlot slot, ItemSubType subType)
    {
        InventoryItem bestItem = FindCurrentBestItem(slot, subType);
        if (bestItem != null)
        {
            EquipItem(bestItem);
        }

        return bestItem;
    }

    /// <summary>
    /// Pass-through to FindCurrentBestItem with an inclusive score floor; equipped items can be
    /// returned.
    /// </summary>
    public bool CanEquipBestItemOfGearScore(ItemSlot slot, ItemSubType subType, float minGearScore)
    {
        InventoryItem bestItem = FindCurrentBestItem(slot, subType, minGearScore);
        return (bestItem != null);
    }

    public InventoryItem EquipBestItemOfGearScore(ItemSlot slot, ItemSubType subType, float minGearScore)
    {
        InventoryItem bestItem = FindCurrentBestItem(slot, subType, minGearScore);
        if (bestItem != null)
        {
            EquipItem(bestItem);
        }

        return bestItem;
    }

    public InventoryItem FindBestReplacementItem(InventoryItem item, List<InventoryItem> itemsToExclude)
    {
        // Reads through the GameData inventory and leaves out equipped items and crates, ordered
        // highest score first.
        List<InventoryItem> availableItems =
            GameData.GetInstance().GetInventory().GetItemListForSlot(item.GetSlot(), false );

        if (itemsToExclude != null)
        {
            for (int ii = 0; ii < itemsToExclude.Count; ++ii)
            {
                availableItems.Remove(itemsToExclude[ii]);
            }
        }

        InventoryItem bestItem = null;
        // Starting at 0 with a strict ">" means an item scoring 0 is never chosen and, on ties,
        // the first in score order wins.
        int bestScore = 0;

        for (int jj = 0; jj < availableItems.Count; ++jj)
        {
            InventoryItem itemToTest = availableItems[jj];
            int currentScore = itemToTest.CalcGearScore();
            if (currentScore > bestScore)
            {
                bestItem = itemToTest;
                bestScore = currentScore;
            }
        }

        return bestItem;
    }

    // ----------------------------------------------------------------------
    // RANDOM CRATES

    public void AddGeneratedItemsAsCrates(List<InventoryItem> items, ItemCrateType type = ItemCrateType.Bonus)
    {
        // Each item goes through AddGeneratedItemAsCrate, so the crate type applies to all of
        // them.
        for (var ii = 0; ii < items.Count; ++ii)
        {
            AddGeneratedItemAsCrate(items[ii], type);
        }
    }

    public void AddGeneratedItemAsCrate(InventoryItem item, ItemCrateType type = ItemCrateType.Bonus)
    {
        // Appends straight to the list, skipping AddItem's duplicate check and auto-equip, so the
        // caller must not pass an item already held.
        item.SetAlreadyGenerated(true);
        item.SetAsCrate(type);
        m_ItemList.Add(item);
    }

    public void GivePlayerRandomCrates()
    {
        // UnityEngine.Random.Range with int arguments excludes the maximum, so this is always 3.
        int randCrateCount = UnityEngine.Random.Range(3, 4);
        for (int ii = 0; ii < randCrateCount; ++ii)
        {
            // Quality is drawn from the enum values 0 to 4 and the slot from 1 to 10, both by
            // cast.
            ItemQuality quality = (ItemQuality)UnityEngine.Random.Range(0, 5);
            ItemSlot slot = (ItemSlot)UnityEngine.Random.Range(1, 11);

            int crateLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
            // Crates may be up to two levels below the player, clamped to 1; at level 2 a draw of
            // 2 gives 0, raised to 1.
            crateLevel -= UnityEngine.Random.Range(0, 3);
            if (crateLevel < 1) crateLevel = 1;
            InventoryItem crate = new InventoryItem(slot, quality, crateLevel);
            crate.SetAsCrate(ItemCrateType.Bonus);
            m_ItemList.Add(crate);
        }
    }

    // Used for sorting the upgrade analyser
    public static int GetUpgradeSortOrder(ItemSubType subType)
    {
        // Melee first, then guns and cannons, then armor; UpgradingOrderComparer uses this as its
        // third key.
        switch (subType)
        {
            case ItemSubType.Chainsword: return 0;
            case ItemSubType.PowerFist: return 1;

            case ItemSubType.Stubber: return 2;
            case ItemSubType.Melta: return 3;
            case ItemSubType.BattleCannon: return 4;
            case ItemSubType.ThermalCannon: return 5;
            case ItemSubType.GatlingCannon: return 6;
            case ItemSubType.LightningCannon: return 7;
            case ItemSubType.RocketLauncher: return 8;
            case ItemSubType.MissileLauncher: return 9;
            case ItemSubType.AutoCannon: return 10;

            case ItemSubType.Helm: return 11;
            case ItemSubType.Shield: return 12;
            case ItemSubType.Carapace: return 13;
            case ItemSubType.Pauldrons: return 14;
            case ItemSubType.Chest: return 15;
            case ItemSubType.Legs: return 16;
        }

        // Any subtype not listed returns 0, so it sorts together with Chainsword.
        return 0;
    }

    // ----------------------------------------------------------------------
    public enum LimitStatus
    {
        // Represents number of items below the low inventory limit.
        // Identifies a player where we should be absolutely 
        // certain that no inventory limits should be applied.
        Below,


        // Represents an inventory with number of items where stocking 
        // should be subtly altered to decrease the odds of too many 
        // items mounting up in the player's warchest.
        Soft,


        // An inventory with >= mid number of items. Adjust loot value 
        // based on rarity, guild crests and items. Increasing in harshness
        // from when we are just within the mid threshold up to when we close
        // in on the hard number.  
        Severe,


        // Represents a hard -> superhard - 1 number of items.  
        // Identifies a player with a warchest so full that 
        // any player would feel pressured to pay money to get more 
        // space rather than end up in forced deletion.  
        Hard,


        // Represents a superhard -> ultra - 1 number of items.  
        // Identifies a player above the point where we should even spend the time 
        // remotely considering items, so there it is do as many practical 
        // steps towards not giving out items as possible and don't care too much about it
        SuperHard,


        // Represents a player at or over the ultra hard limit.  
        // Where the player can no longer store any items in their inventory.
        UltraHard,
    };
}

// ----------------------------------------------------------------------
// These are functors used to compare inventory items  when generating 
// useful sorted lists used for various purposes.
public class GearScoreItemComparer : IComparer<InventoryItem>
{
    public GearScoreItemComparer() { }

    /// <summary>
    /// Sorts highest gear score first; equal scores compare as 0.
    /// </summary>
    public int Compare(InventoryItem i1, InventoryItem i2)
    {
        float itemScore1 = i1.CalcGearScore();
        float itemScore2 = i2.CalcGearScore();
        if (itemScore1 < itemScore2)
        {
            return 1; // item 2 should come first
        }
        if (itemScore2 < itemScore1)
        {
            return -1; // item 1 should come first
        }
        return 0;
    }
}

public class CrateOpeningOrderComparer : IComparer<InventoryItem>
{
    public CrateOpeningOrderComparer()
    { }

    /// <summary>
    /// Sorts lowest quality first, then lowest level first; equal quality and level compare as 0.
    /// </summary>
    public int Compare(InventoryItem i1, InventoryItem i2)
    {
        if (i1.GetQuality() > i2.GetQuality())
        {
            return 1; // item 2 should come first
        }
        if (i1.GetQuality() < i2.GetQuality())
        {
            return -1; // item 1 should come first
        }

        if (i1.GetLevel() > i2.GetLevel())
        {
            return 1; // item 2 should come first
        }
        if (i1.GetLevel() < i2.GetLevel())
        {
            return -1; // item 1 should come first
        }

        return 0;
    }
}

public class InventoryItemComparerForSave : IComparer<InventoryItem>
{
    public InventoryItemComparerForSave() { }

    /// <summary>
    /// Keys in order: equipped before unequipped, non-crates before crates, higher level first,
    /// then higher quality first.
    /// </summary>
    public int Compare(InventoryItem i1, InventoryItem i2)
    {
        if (!i1.IsEquipped() && i2.IsEquipped())
        {
            return 1; // item 2 should come first
        }
        if (!i2.IsEquipped() && i1.IsEquipped())
        {
            return -1; // item 1 should come first
        }

        if (i1.IsCrate() && !i2.IsCrate())
        {
            return 1; // item 2 should come first
        }
        if (i2.IsCrate() && !i1.IsCrate())
        {
            return -1; // item 1 should come first
        }

        if (i1.GetLevel() < i2.GetLevel())
        {
            return 1;  // item 2 should come first
        }
        if (i1.GetLevel() > i2.GetLevel())
        {
            return -1; // item 1 should come first
        }

        if (i1.GetQuality() < i2.GetQuality())
        {
            return 1;  // item 2 should come first
        }
        if (i1.GetQuality() > i2.GetQuality())
        {
            return -1; // item 1 should come first
        }

        return 0;
    }
}

public class CraftingOrderComparer : IComparer<InventoryItem>
{
    public CraftingOrderComparer()
    { }

    /// <summary>
    /// Unequipped items come first, then ascending subtype enum value, then lowest gear score
    /// first, so the weakest spare items lead each subtype group.
    /// </summary>
    public int Compare(InventoryItem i1, InventoryItem i2)
    {
        if (i1.IsEquipped() && !i2.IsEquipped())
        {
            return 1; // item 2 should come first
        }
        if (i2.IsEquipped() && !i1.IsEquipped())
        {
            return -1; // item 1 should come first
        }

        ItemSubType slotType1 = i1.GetSubType();
        ItemSubType slotType2 = i2.GetSubType();
        if (slotType1 < slotType2)
        {
            return -1; // item 1 should come first
        }
        if (slotType2 < slotType1)
        {
            return 1; // item 2 should come first
        }

        float itemScore1 = i1.CalcGearScore();
        float itemScore2 = i2.CalcGearScore();
        if (itemScore1 < itemScore2)
        {
            return -1; // item 1 should come first
        }
        if (itemScore2 < itemScore1)
        {
            return 1; // item 2 should come first
        }
        return 0;
    }
}

public class UpgradingOrderComparer : IComparer<InventoryItem>
{
    /// <summary>
    /// When set, items that can be upgraded to meet entry conditions are moved ahead of everything
    /// else.
    /// </summary>
    bool m_missionRequirements;

    public UpgradingOrderComparer(bool missionRequirements)
    {
        m_missionRequirements = missionRequirements;
    }

    /// <summary>
    /// After the optional mission key: equipped first, then GetUpgradeSortOrder ascending, then
    /// highest gear score first.
    /// </summary>
    public int Compare(InventoryItem i1, InventoryItem i2)
    {
        if (m_missionRequirements)
        {
            if (i1.CanBeUpgradedToSatisfyEntryConditions() && !i2.CanBeUpgradedToSatisfyEntryConditions())
            {
                return -1; // item 1 should come first
            }
            if (i2.CanBeUpgradedToSatisfyEntryConditions() && !i1.CanBeUpgradedToSatisfyEntryConditions())
            {
                return 1; // item 2 should come first
            }
        }

        if (i1.IsEquipped() && !i2.IsEquipped())
        {
            return -1; // item 1 should come first
        }
        if (i2.IsEquipped() && !i1.IsEquipped())
        {
            return 1; // item 2 should come first
        }

        int sortOrder1 = Inventory.GetUpgradeSortOrder(i1.GetSubType());
        int sortOrder2 = Inventory.GetUpgradeSortOrder(i2.GetSubType());
        if (sortOrder1 < sortOrder2)
        {
            return -1; // item 1 should come first
        }
        if (sortOrder2 < sortOrder1)
        {
            return 1; // item 2 should come first
        }

        float itemScore1 = i1.CalcGearScore();
        float itemScore2 = i2.CalcGearScore();
        if (itemScore1 < itemScore2)
        {
            return 1; // item 2 should come first
        }
        if (itemScore2 < itemScore1)
        {
            return -1; // item 1 should come first
        }

        return 0;
    }
}

public class TargetGearScoreOrderComparer : IComparer<InventoryItem>
{
    int m_target;

    public TargetGearScoreOrderComparer(int target)
    {
        m_target = target;
    }

    /// <summary>
    /// Orders by absolute distance from the target; with target 100, a 90 (distance 10) comes
    /// before a 115 (distance 15), and 90 against 110 compares as 0.
    /// </summary>
    public int Compare(InventoryItem i1, InventoryItem i2)
    {
        int gearScoreDifference1 = Mathf.Abs(i1.CalcGearScore() - m_target);
        int gearScoreDifference2 = Mathf.Abs(i2.CalcGearScore() - m_target);

        if (gearScoreDifference1 < gearScoreDifference2)
        {
            return -1; // item 1 should come first
        }
        if (gearScoreDifference2 < gearScoreDifference1)
        {
            return 1; // item 2 should come first
        }
        return 0;
    }
}
