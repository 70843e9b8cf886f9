/*
 * Holds a knight's equipped item and paint for each item slot, together with its name, level,
 * trim, livery, pattern and emblem. It derives combat stats, colour queries and a portable text
 * form from that data. Slots live in one array indexed by the integer value of ItemSlot, mirrored
 * by a list holding the same objects, and nearly every loop walks from Helm upward.
 * RefreshFromInventoryAndGameData fills the state from the live inventory, and the colour and
 * livery methods edit it. ApplyCustomisationToItems writes the result back onto the items. The two
 * Base64 methods carry the whole state elsewhere as base64-encoded UTF-8 XML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

public class KnightState
{
    // Overarching knight info
    protected KnightStateSlot[] m_slots;
    /// <summary>
    /// Contains the very same KnightStateSlot objects as m_slots, so a change made through GetSlots
    /// shows up in the array and the reverse.
    /// </summary>
    protected List<KnightStateSlot> m_slotsAsList;
    protected CustomisationPreviewStateInfo m_CustomisationPreviewState = null; // added for customisation preview state

    protected string m_knightName = string.Empty;
    protected int m_level = 1;

    // Customisation
    protected string m_currentTrimColor = string.Empty;
    protected string m_currentSpecialLivery = string.Empty;
    protected string m_currentPattern = string.Empty;
    protected string m_currentPatternLayout = string.Empty;
    protected string m_currentEmblem = string.Empty;

    /// <summary>
    /// Overwritten by every call to SerialiseAsBase64EncodedXML. The deserialiser does not read it.
    /// </summary>
    protected string m_knightStateAsBase64 = string.Empty;

    public KnightState()
    {
        // The array gets one entry per ItemSlot value so it can be indexed by (int)slot. That
        // needs every value from Helm up to be smaller than the count. Entries below Helm are
        // never created and stay null, which is why several lookups test for null.
        int iSlotValuesCount = System.Enum.GetValues(typeof(ItemSlot)).Length;
        m_slots = new KnightStateSlot[iSlotValuesCount];
        m_slotsAsList = new List<KnightStateSlot>();

        for (int iIdx = (int)ItemSlot.Helm; iIdx < iSlotValuesCount; ++iIdx)
        {
            m_slots[iIdx] = new KnightStateSlot();
            m_slotsAsList.Add(m_slots[iIdx]);
        }
    }

    private static TalroLor s_Log = TalroLor.Create("KnightState");

    // Stats Utility
    public void RecalcStats(PlayerStats stats)
    {
        // Zero out the item stats
        stats.m_iItemStrength = 0;
        stats.m_iItemToughness = 0;
        stats.m_iItemCritChance = 0;
        stats.m_iItemCritDamage = 0;
        List<InventoryItem> equippedItems = GetEquippedItems();

        // Loop through and accumulate stats from equipped items
        foreach (InventoryItem item in equippedItems)
        {
            ItemStats itemStats = item.GetStats();

            if (itemStats != null)
            {
                // Each item's float stat is cut to an int before it is added. Two items with
                // strength 2.7 therefore give 4, not 5.
                stats.m_iItemStrength += (int)itemStats.m_fStrength;
                stats.m_iItemToughness += (int)itemStats.m_fToughness;
                stats.m_iItemCritChance += (int)itemStats.m_fCritChance;
                stats.m_iItemCritDamage += (int)itemStats.m_fCritDamage;
            }
        }

        ItemEffects.GetInstance().RecalcStats(equippedItems);

        // Get scaling data based on player's level
        GameDataLevelling gameDataLevelling = GameData.GetInstance().GetLevellingData();
        // Scaling data is looked up by the current Level, so Level has to be up to date before
        // stats are recalculated.
        PlayerLevelScaling playerLevellingScaling = gameDataLevelling.GetPlayerScalingData(Level, true);

        // Calculate the resulting stat values and store them back in the player stats.
        stats.m_fHPScale = playerLevellingScaling.fBaseHPScale * (1f + (stats.m_iItemToughness * playerLevellingScaling.fToughnessToPercentage));
        // With base HP scale 1.5, toughness 10 and 0.02 per point, HP scale is 1.5 × 1.2 = 1.8.
        // Strength 10 at 0.02 per point gives a damage scale of 1.2.
        stats.m_fBaseDamageScale = 1f + (stats.m_iItemStrength * playerLevellingScaling.fStrengthToPercentage);
        stats.m_fToughnessAsPercentage = stats.m_iItemToughness * playerLevellingScaling.fToughnessToPercentage;

        // The boost multiplies the HP and damage scales already computed, so it stacks on item and
        // level bonuses. Toughness percentage and crit are not affected.
        if (GameData.GetInstance().GetConsumables().IsCurrentlyActive(EConsumable.BoostKnight))
        {
            stats.m_fHPScale *= CoreValues.Get().Consumables.HPMUL;
            stats.m_fBaseDamageScale *= CoreValues.Get().Consumables.DMGMUL;
		}

        // GetCritPercentage gives a percentage, and the 0.01 turns it into a fraction before the
        // level's base is added. For example, 5 percent on a base of 0.1 gives 0.15.
        stats.m_fCritChance = ItemStats.GetCritPercentage(stats.m_iItemCritChance) * 0.01f + playerLevellingScaling.fBaseCritChance;
        stats.m_fCritDamage = ItemStats.GetCritPercentage(stats.m_iItemCritDamage) * 0.01f + playerLevellingScaling.fBaseCritDamage;

        // obtain info for all the combat module weapons
        InventoryItem equippedItem;
        // Each weapon slot falls back to zero damage, and to -1 cast to ItemSubType, when nothing
        // is equipped there.
        equippedItem = GetEquippedItem(ItemSlot.Weapon_Gun);
        stats.m_fGunDamage = (equippedItem != null) ? equippedItem.GetStats().m_fWeaponDamage : 0f;
        stats.m_gunSubtype = (ItemSubType)((equippedItem != null) ? (int)equippedItem.GetSubType() : -1);

        equippedItem = GetEquippedItem(ItemSlot.Weapon_Cannon);
        stats.m_fCannonDamage = (equippedItem != null) ? equippedItem.GetStats().m_fWeaponDamage : 0f;
        // Blast radius and block percent are scaled by 0.01 in the same way, so a stored 150
        // becomes 1.5.
        stats.m_fCannonBlastRadius = (equippedItem != null) ? equippedItem.GetStats().m_fBlastRadius * 0.01f : 0f;
        stats.m_cannonSubtype = (ItemSubType)((equippedItem != null) ? (int)equippedItem.GetSubType() : -1);

        equippedItem = GetEquippedItem(ItemSlot.Weapon_Carapace);
        stats.m_fCarapaceDamage = (equippedItem != null) ? equippedItem.GetStats().m_fWeaponDamage : 0f;
        stats.m_fCarapaceBlastRadius = (equippedItem != null) ? equippedItem.GetStats().m_fBlastRadius * 0.01f : 0f;
        stats.m_carapaceSubtype = (ItemSubType)((equippedItem != null) ? (int)equippedItem.GetSubType() : -1);

        equippedItem = GetEquippedItem(ItemSlot.Weapon_Melee);
        stats.m_fMeleeDamage = (equippedItem != null) ? equippedItem.GetStats().m_fWeaponDamage : 0f;
        stats.m_meleeSubtype = (ItemSubType)((equippedItem != null) ? (int)equippedItem.GetSubType() : -1);

        equippedItem = GetEquippedItem(ItemSlot.Shield);
        stats.m_fShieldBlockValue = (equippedItem != null) ? equippedItem.GetStats().m_fBlockPercent * 0.01f : 0f;
        // An empty shield slot reports block level 1 rather than 0.
        stats.m_iShieldBlockLevel = (equippedItem != null) ? equippedItem.GetStats().m_iLevel : 1;
    }

    // Inventory & Slot Handling
    public InventoryItem GetEquippedItem(ItemSlot slot)
    {
        // Slots below Helm are null, so asking for one of them returns null instead of throwing.
        if (m_slots[(int)slot] != null)
        {
            return m_slots[(int)slot].Item;
        }

        return null;
    }

    public KnightStateSlot GetSlot(ItemSlot slot)
    {
        // Returns the live slot object, so edits to it change this state directly.
        return m_slots[(int)slot];
    }

    public List<InventoryItem> GetEquippedItems()
    {
        List<InventoryItem> result = new List<InventoryItem>();

        // Items come back in slot order from Helm up. Empty slots are skipped, so the list can be
        // shorter than the slot count.
        for (int idx = (int)ItemSlot.Helm; idx < m_slots.Length; idx++)
        {
            if (m_slots[idx].Item != null)
            {
                result.Add(m_slots[idx].Item);
            }
        }

        return result;
    }

    public List<KnightStateSlot> GetSlots()
    {
        return m_slotsAsList;
    }

    
    // Customisation
    public void ApplyAutomatedColoring()
    {
        // Weapon slots carry no paint of their own. The carapace weapon and gun follow the
        // carapace, and the cannon and melee follow the chest. Anything set directly on those four
        // slots is overwritten by each call.
        CopySlotCustomisation(ItemSlot.Carapace, ItemSlot.Weapon_Carapace);
        CopySlotCustomisation(ItemSlot.Carapace, ItemSlot.Weapon_Gun);
        CopySlotCustomisation(ItemSlot.Chest, ItemSlot.Weapon_Cannon);
        CopySlotCustomisation(ItemSlot.Chest, ItemSlot.Weapon_Melee);
    }

    public void CopySlotCustomisation(ItemSlot from, ItemSlot to)
    {
        KnightStateSlot fromSlot = m_slots[(int)from];
        KnightStateSlot toSlot = m_slots[(int)to];

        // Only primary colour, secondary colour and paint state move. The target keeps its item
        // and SetID.
        if (fromSlot != null && toSlot != null)
        {
            toSlot.CopyCustomisation(fromSlot);
        }
    }

    public void CopyCustomisationFrom(KnightState src)
    {
        // Takes the knight-wide customisation strings and each slot's colours and paint. Items,
        // SetIDs, name and level are left as they are.
        CurrentTrimColor = src.CurrentTrimColor;
        CurrentSpecialLivery = src.CurrentSpecialLivery;
        CurrentPattern = src.CurrentPattern;
        CurrentPatternLayout = src.CurrentPatternLayout;
        CurrentEmblem = src.CurrentEmblem;

        for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
        {
            m_slots[i].CopyCustomisation(src.GetSlot((ItemSlot)i));
        }
    }

    /// <summary>
    /// Copy a config from the source state (e.g. copy their setup to mine)
    /// </summary>
    public void CopyFrom(KnightState src)
    {
        // Unlike CopyCustomisationFrom, this also copies level, name, items and SetIDs.
        Level = src.Level;
        this.KnightName = src.KnightName;
        CurrentTrimColor = src.CurrentTrimColor;
        CurrentSpecialLivery = src.CurrentSpecialLivery;
        CurrentPattern = src.CurrentPattern;
        CurrentPatternLayout = src.CurrentPatternLayout;
        CurrentEmblem = src.CurrentEmblem;
        // The preview state object is shared with src, not duplicated.
        m_CustomisationPreviewState = src.CustomisationPreviewState; // added for customisation preview state

        for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
        {
            // Each slot takes src's InventoryItem reference, so both states end up pointing at the
            // same item objects.
            m_slots[i].CopyFrom(src.GetSlot((ItemSlot)i));
        }
    }

    /// <summary>
    /// Used to determine if we need to save our customisation
    /// </summary>
    public bool IsCustomisationEqualTo(KnightState other)
    {
        // The strings are compared by value, and a null field does not equal an empty one.
        if (m_currentTrimColor != other.m_currentTrimColor)
        {
            return false;
        }

        if (m_currentSpecialLivery != other.m_currentSpecialLivery)
        {
            return false;
        }

        if (m_currentPattern != other.m_currentPattern)
        {
            return false;
        }

        if (m_currentPatternLayout != other.m_currentPatternLayout)
        {
            return false;
        }

        if (m_currentEmblem != other.m_currentEmblem)
        {
            return false;
        }

        int iSlotValuesCount = System.Enum.GetValues(typeof(ItemSlot)).Length;

        for (int iIdx = (int)ItemSlot.Helm; iIdx < iSlotValuesCount; ++iIdx)
        {
            KnightStateSlot thisSlot = m_slots[iIdx];
            KnightStateSlot otherSlot = other.m_slots[iIdx];

            // Slots below Helm are null and are skipped by this check.
            if (thisSlot != null && otherSlot != null)
            {
                bool thisHasItem = (thisSlot.Item == null) ? false : true;
                bool otherHasItem = (otherSlot.Item == null) ? false : true;

                if (thisHasItem != otherHasItem)
                {
                    return false;
                }

                // Colours are compared only where both sides hold an item. Differing colours on
                // empty slots therefore never make the states unequal, and neither does which item
                // is held or the SetID.
                if (thisHasItem == true)
                {
                    if (thisSlot.PrimaryColor != otherSlot.PrimaryColor)
                    {
                        return false;
                    }

                    if (thisSlot.SecondaryColor != otherSlot.SecondaryColor)
                    {
                        return false;
                    }

                    if (thisSlot.PaintState != otherSlot.PaintState)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    public void ApplyCustomisationToItems()
    {
        // ApplyToItem skips slots without an item, so only equipped items receive the slot's
        // colours, SetID and paint state.
        for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
        {
            m_slots[(int)i].ApplyToItem();
        }
    }

    public void RefreshFromInventoryAndGameData()
    {
        // Every slot is cleared first so items no longer equipped disappear. Each equipped item
        // then fills the slot given by its own GetSlot.
        GameData gameData = GameData.GetInstance();
        Inventory inventory = gameData.GetInventory();

        // Get knight overall info
        m_level = gameData.GetPlayerData().GetCurrentLevel();
        m_knightName = gameData.GetPlayerData().GetKnightName();

        // Clear the slots
        for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
        {
            m_slots[i].Clear();
        }

        // Populate the slots with equipped items info
        List<InventoryItem> equippedItems = inventory.GetEquippedItems();

        foreach (InventoryItem item in equippedItems)
        {
            // If two equipped items report the same slot, the later one in the list wins. The
            // reported slot must be Helm or above, since lower entries are null.
            int i = (int)item.GetSlot();

            m_slots[i].PopulateFromItem(item);
        }
    }

    /// <summary>
    /// Note: this doesn't apply to the carapace or pict recorded
    /// </summary>
    public void ApplySpecialLivery(string liveryID)
    {
        // The ID is stored even when empty. An empty ID then leaves trim, emblem, pattern and
        // every slot unchanged.
        m_currentSpecialLivery = liveryID;

        if (m_currentSpecialLivery != string.Empty)
        {
            WargearLiveryData livery = WargearDatabase.GetInstance().GetLivery(liveryID);
            if (livery == null)
            {
                // Fall back on the Cadian livery if there's no valid livery
                livery = WargearDatabase.GetInstance().GetLivery("LP1");
            }

            // Reset other settings
            m_currentTrimColor = livery.m_trimCol;
            m_currentEmblem = string.Empty;
            m_currentPattern = string.Empty;
            m_currentPatternLayout = string.Empty;

            // Every slot, equipped or not, is switched to SpecialLivery.
            for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
            {
                ItemSlot slot = (ItemSlot)i;
                KnightStateSlot slotInfo = m_slots[i];

                // These five armour slots take both livery colours. Every other slot, such as the
                // helm and the weapons, takes only the primary colour, with the secondary set to
                // "none".
                if (slot == ItemSlot.Carapace || slot == ItemSlot.Pauldrons || slot == ItemSlot.Chest || slot == ItemSlot.Legs || slot == ItemSlot.Shield)
                {
                    slotInfo.PaintState = ItemPaintState.SpecialLivery;
                    slotInfo.PrimaryColor = livery.m_primaryCol;
                    slotInfo.SecondaryColor = livery.m_secondaryCol;
                }
                else
                {
                    slotInfo.PaintState = ItemPaintState.SpecialLivery;
                    slotInfo.PrimaryColor = livery.m_primaryCol;
                    slotInfo.SecondaryColor = "none";
                }
            }
        }
    }

    /// <summary>
    /// Helper function that can be used to switch from a special livery back to default colors
    /// </summary>
    /// <param name="paintStateOnly"></param>
    public void ClearSpecialLivery(bool paintStateOnly = false)
    {
        WargearDatabase wargearDatabase = WargearDatabase.GetInstance();

        // With paintStateOnly true, the livery ID, trim, emblem and all colours stay, and only
        // paint states change. Pattern and pattern layout are not reset in either mode.
        if (!paintStateOnly)
        {
            CurrentSpecialLivery = string.Empty;
            CurrentTrimColor = wargearDatabase.GetDefaultColor(WargearColorUsage.Trim);
            CurrentEmblem = string.Empty;
        }

        for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
        {
            KnightStateSlot slotInfo = m_slots[i];

            // Slots that are Painted or Unpainted keep their colours. Only liveried slots are
            // moved back to Unpainted, and to default colours unless paintStateOnly is set.
            if (slotInfo.PaintState == ItemPaintState.SpecialLivery)
            {
                if (!paintStateOnly)
                {
                    slotInfo.PrimaryColor = wargearDatabase.GetDefaultColor(WargearColorUsage.Primary);
                    slotInfo.SecondaryColor = wargearDatabase.GetDefaultColor(WargearColorUsage.Secondary);
                }

                slotInfo.PaintState = ItemPaintState.Unpainted;
            }
        }

        // Re-syncs the four weapon slots from carapace and chest after the paint change.
        ApplyAutomatedColoring();
    }

    public bool HasSpecialLiveryEquipped()
    {
        for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
        {
            KnightStateSlot slotInfo = m_slots[i];

            // Empty slots are ignored, so a livery applied while nothing is equipped does not
            // count.
            if (slotInfo.Item != null && slotInfo.PaintState == ItemPaintState.SpecialLivery)
            {
                return true;
            }
        }

        return false;
    }

    public WargearLiveryData GetEquippedSpecialLivery()
    {
        for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
        {
            KnightStateSlot slotInfo = m_slots[i];

            if (slotInfo.Item != null && slotInfo.PaintState == ItemPaintState.SpecialLivery)
            {
                // The livery comes from the knight-wide ID, not from the slot. The first equipped
                // liveried slot only confirms that a livery is in use.
                return WargearDatabase.GetInstance().GetLivery(CurrentSpecialLivery);
            }
        }

        return null;
    }

    public bool IsFullyLiveried()
    {
        for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
        {
            KnightStateSlot slotInfo = m_slots[i];

            // Slots without an item are skipped, so a knight with nothing equipped counts as fully
            // liveried.
            if (slotInfo.Item != null && slotInfo.PaintState != ItemPaintState.SpecialLivery)
            {
                return false;
            }
        }

        return true;
    }

    public bool IsFullyPainted()
    {
        for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
        {
            KnightStateSlot slotInfo = m_slots[i];

            // A liveried or unpainted equipped slot makes this false. With no items at all, it is
            // true.
            if (slotInfo.Item != null && slotInfo.PaintState != ItemPaintState.Painted)
            {
                return false;
            }
        }

        return true;
    }

    public void MarkAsPainted(ItemSlot slot)
    {
        for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
        {
            KnightStateSlot slotInfo = m_slots[i];
            ItemSlot curSlot = (ItemSlot)i;

            if (slotInfo.Item != null)
            {
                // ItemSlot.None acts as a wildcard for every slot. Only equipped Unpainted slots
                // move to Painted, and liveried ones are left as they are.
                if (curSlot == slot || slot == ItemSlot.None)
                {
                    if (slotInfo.PaintState == ItemPaintState.Unpainted)
                    {
                        slotInfo.PaintState = ItemPaintState.Painted;
                    }
                }
            }
        }
    }

    public void SetPrimaryColor(ItemSlot slot, WargearColor col)
    {
        for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
        {
            KnightStateSlot slotInfo = m_slots[i];
            ItemSlot curSlot = (ItemSlot)i;

            // Unlike SetSecondaryColor, this does not require an item, so empty slots get the
            // colour too. A null col stores an empty string, and a SpecialLivery slot keeps that
            // state.
            if (curSlot == slot || slot == ItemSlot.None)
            {
                slotInfo.PrimaryColor = (col != null) ? col.m_id : string.Empty;

                // If it's marked unpainted, it has now become painted
                if (slotInfo.PaintState == ItemPaintState.Unpainted)
                {
                    slotInfo.PaintState = ItemPaintState.Painted;
                }
            }
        }
    }

    public WargearColor GetCurrentPrimaryColor(ItemSlot slot)
    {
        string colorID = null;
        bool colorDifferent = false;

        for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
        {
            KnightStateSlot slotInfo = m_slots[i];
            ItemSlot curSlot = (ItemSlot)i;

            if (slotInfo.Item != null)
            {
                if (curSlot == slot || slot == ItemSlot.None)
                {
                    // The first matching equipped slot sets colorID, and any later mismatch marks
                    // the colours as mixed. For example, helm "a" and chest "b" queried with None
                    // give null, while both "a" give the colour for "a".
                    if (colorID == null)
                    {
                        colorID = slotInfo.PrimaryColor;
                    }
                    else if (colorID != slotInfo.PrimaryColor)
                    {
                        colorDifferent = true;
                    }
                }
            }
        }

        // When no equipped slot matches, colorID stays null and is handed to the lookup as is.
        if (colorDifferent == true || colorID == string.Empty)
        {
            return null;
        }

        WargearColor col = WargearDatabase.GetInstance().GetWargearColor(WargearColorUsage.Primary, colorID);
        return col;
    }

    public void SetSecondaryColor(ItemSlot slot, WargearColor col)
    {
        for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
        {
            KnightStateSlot slotInfo = m_slots[i];
            ItemSlot curSlot = (ItemSlot)i;

            if (slotInfo.Item != null)
            {
                if (curSlot == slot || slot == ItemSlot.None)
                {
                    // A null col stores an empty string, and SpecialLivery slots keep that state.
                    slotInfo.SecondaryColor = (col != null) ? col.m_id : string.Empty;

                    // If it's marked unpainted, it has now become painted
                    if (slotInfo.PaintState == ItemPaintState.Unpainted)
                    {
                        slotInfo.PaintState = ItemPaintState.Painted;
                    }
                }
            }
        }
    }

    public WargearColor GetCurrentSecondaryColor(ItemSlot slot)
    {
        string colorID = null;
        bool colorDifferent = false;

        for (int i = (int)ItemSlot.Helm; i < m_slots.Length; ++i)
        {
            KnightStateSlot slotInfo = m_slots[i];
            ItemSlot curSlot = (ItemSlot)i;

            if (slotInfo.Item != null)
            {
                if (curSlot == slot || slot == ItemSlot.None)
                {
                    if (colorID == null)
                    {
                        colorID = slotInfo.SecondaryColor;
                    }
                    else if (colorID != slotInfo.SecondaryColor)
                    {
                        colorDifferent = true;
                    }
                }
            }
        }

        if (colorDifferent == true || colorID == string.Empty)
        {
            return null;
        }

        WargearColor col = WargearDatabase.GetInstance().GetWargearColor(WargearColorUsage.Secondary, colorID);
        return col;
    }

    public bool IsSecondaryColorAssigned()
    {
        for (int iSlot = (int)ItemSlot.Helm; iSlot < m_slots.Length; ++iSlot)
        {
            KnightStateSlot slotInfo = m_slots[iSlot];
            ItemSlot slotEnumValue = (ItemSlot)iSlot;

            if (slotInfo.Item != null)
            {
                // The helm and the four weapon slots are excluded. A secondary colour counts only
                // on an equipped, Painted slot whose value is neither empty nor "none".
                if (this.IsCustomisableSlot(slotEnumValue))
                {
                    if (slotInfo.SecondaryColor != string.Empty && slotInfo.SecondaryColor != "none" && slotInfo.PaintState == ItemPaintState.Painted)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    private bool IsCustomisableSlot(ItemSlot slot)
    {
        return slot != ItemSlot.Helm && slot != ItemSlot.Weapon_Cannon && slot != ItemSlot.Weapon_Carapace && slot != ItemSlot.Weapon_Gun && slot != ItemSlot.Weapon_Melee;
    }

    public WargearColor GetCurrentTrimColor()
    {
        List<WargearColor> palette = WargearDatabase.GetInstance().GetPalette(WargearColorUsage.Trim);

        // Linear search by ID. An unknown or empty trim ID falls back to the first entry, so the
        // palette must not be empty.
        for (int i = 0; i < palette.Count; ++i)
        {
            if (palette[i].m_id == CurrentTrimColor)
            {
                return palette[i];
            }
        }

        // Fall back on first in the palette
        return palette[0];
    }

    // Serialisation
    /// <summary>
    /// Converts internal state into a chunk of base64 encoded XML that can be reassembled into a similar object
    /// instance elsewhere.
    /// </summary>
    /// <returns></returns>
    public string SerialiseAsBase64EncodedXML()
    {
        // Ensure everything that we can auto-color has been
        ApplyAutomatedColoring();

        // Create document
        XmlDocument doc = new XmlDocument();

        // Create & chain elements
        XmlElement rootElement = doc.CreateElement("KnightState");

        doc.AppendChild(rootElement);

        // Knight
        XmlElement knightElement = doc.CreateElement("Knight");
        rootElement.AppendChild(knightElement);

        knightElement.SetAttribute("displayName", m_knightName);
        XmlUtil.SetInt(knightElement, "level", m_level);

        // Customisation
        XmlElement customisationElement = doc.CreateElement("Customisation");
        rootElement.AppendChild(customisationElement);
        customisationElement.SetAttribute("currentTrimColor", m_currentTrimColor);
        customisationElement.SetAttribute("currentSpecialLivery", m_currentSpecialLivery);
        customisationElement.SetAttribute("currentPattern", m_currentPattern);
        customisationElement.SetAttribute("currentPatternLayout", m_currentPatternLayout);
        customisationElement.SetAttribute("currentEmblem", m_currentEmblem);

        // Slots
        int iSlotValuesCount = System.Enum.GetValues(typeof(ItemSlot)).Length;

        // Every slot from Helm up gets a Slot element, even when empty. Slot elements sit beside
        // Knight and Customisation directly under the root, which is where the reader looks for
        // them.
        for (int iIdx = (int)ItemSlot.Helm; iIdx < iSlotValuesCount; ++iIdx)
        {
            KnightStateSlot slot = m_slots[iIdx];

            XmlElement slotElement = doc.CreateElement("Slot");

            slotElement.SetAttribute("id", ((ItemSlot)iIdx).ToString());
            rootElement.AppendChild(slotElement);

            // The Item child is written only when the slot has an item. The reader rejects a
            // missing Item for every slot except Weapon_Carapace.
            if (slot.Item != null)
            {
                XmlElement itemElement = doc.CreateElement("Item");

                slotElement.AppendChild(itemElement);
                slot.Item.SaveToXml(doc, itemElement);
            }

            slotElement.SetAttribute("primaryColor", slot.PrimaryColor);
            slotElement.SetAttribute("secondaryColor", slot.SecondaryColor);
            slotElement.SetAttribute("setID", slot.SetID);
            slotElement.SetAttribute("paintState", slot.PaintState.ToString());
        }

        // Chunk into the final buffer and output
        byte[] resultAsByteArray = UTF8Encoding.UTF8.GetBytes(doc.OuterXml);
        // The string is cached as well as returned. Because ApplyAutomatedColoring runs first,
        // serialising also changes the four weapon slots' colours.
        m_knightStateAsBase64 = System.Convert.ToBase64String(resultAsByteArray);

        return m_knightStateAsBase64;
    }

    /// <summary>
    /// Applies internal state based on that recorded in the given knight profile buffer (that has
    /// previously been serialized).
    /// </summary>
    /// <returns></returns>
    public bool DeserialiseFromBase64EncodedXML(string knightProfileAsBase64EncodedXML)
    {
        // Pull chunk out and convert back to XML
        string strBuffer = string.Empty;

        try
        {
            // Input that is not valid base64 returns false before any field is changed.
            byte[] binaryData = System.Convert.FromBase64String(knightProfileAsBase64EncodedXML);
            strBuffer = System.Text.Encoding.UTF8.GetString(binaryData);
        }
        catch (Exception)
        {
            return false;
        }

        // Set UI state from XML
        XmlDocument doc = new XmlDocument();
        // With no resolver set, the parser does not fetch external resources such as DTDs
        // referenced in the text.
        doc.XmlResolver = null;

        try
        {
            doc.LoadXml(strBuffer);
        }
        catch (Exception)
        {
            return false;
        }

        XmlNode knightStateNode = doc.SelectSingleNode("KnightState");

        if (knightStateNode == null)
        {
            return false;
        }

        int iSlotValuesCount = System.Enum.GetValues(typeof(ItemSlot)).Length;

        // Fetch sub sections and check them
        XmlElement knightElement = knightStateNode.SelectSingleNode("Knight") as XmlElement;
        XmlElement customisationElement = knightStateNode.SelectSingleNode("Customisation") as XmlElement;

        // Both sections are required. Up to this point a failure leaves the object exactly as it
        // was.
        if (knightElement == null || customisationElement == null)
        {
            return false;
        }

        // Knight Info
        m_knightName = XmlUtil.GetString(knightElement, "displayName", GameData.GetInstance().GetPlayerData().GetDefaultKnightName());
        // Missing attributes fall back to defaults: the name to the player's default knight name,
        // the level to 1, and the customisation strings to empty.
        m_level = XmlUtil.GetInt(knightElement, "level", 1);

        // Customisation
        m_currentTrimColor = XmlUtil.GetString(customisationElement, "currentTrimColor", string.Empty);
        m_currentSpecialLivery = XmlUtil.GetString(customisationElement, "currentSpecialLivery", string.Empty);
        m_currentPattern = XmlUtil.GetString(customisationElement, "currentPattern", string.Empty);
        m_currentPatternLayout = XmlUtil.GetString(customisationElement, "currentPatternLayout", string.Empty);
        m_currentEmblem = XmlUtil.GetString(customisationElement, "currentEmblem", string.Empty);

        // Fields are already overwritten from here on, so any later false leaves a partly loaded
        // state behind.
        XmlNodeList childElements = knightStateNode.SelectNodes("Slot");

        if (childElements == null || childElements.Count == 0)
        {
            return false;
        }

        foreach (XmlNode attachNode in childElements)
        {
            // Fetch attribute info
            XmlElement slotElement = attachNode as XmlElement;

            ItemSlot curSlot = XmlUtil.GetEnum<ItemSlot>(slotElement, "id", ItemSlot.None);

            // A Slot whose id comes back as None fails the whole load.
            if (curSlot == ItemSlot.None)
            {
                return false;
            }

            KnightStateSlot slot = m_slots[(int)curSlot];
            slot.Item = null;  // We'll try load more cleverly next

            // Identify content, item first
            XmlElement itemElement = attachNode.SelectSingleNode("Item") as XmlElement;
            bool hasItem = (itemElement != null);

            if (hasItem)
            {
                InventoryItem invItem = new InventoryItem();

                try
                {
                    // A false result and an exception from LoadFromXml both fail the load, and the
                    // slot is left empty.
                    if (invItem.LoadFromXml(itemElement) == false)
                    {
                        return false;
                    }
                    else
                    {
                        slot.Item = invItem;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                if (curSlot != ItemSlot.Weapon_Carapace)
                {
                    // All non-melee attachments should have an item
                    return false;
                }
            }

            // Colours, SetID and paint state are read even for an empty Weapon_Carapace slot.
            // Paint state defaults to Unpainted.
            slot.PrimaryColor = XmlUtil.GetString(slotElement, "primaryColor", string.Empty);
            slot.SecondaryColor = XmlUtil.GetString(slotElement, "secondaryColor", string.Empty);
            slot.SetID = XmlUtil.GetString(slotElement, "setID", string.Empty);
            slot.PaintState = XmlUtil.GetEnum<ItemPaintState>(slotElement, "paintState", ItemPaintState.Unpainted);
        }

        // Range checks
        for (int iIdx = (int)ItemSlot.Helm; iIdx < iSlotValuesCount; ++iIdx)
        {
            // This catches slots that had no Slot element. They keep whatever item they held
            // before the call, so they fail here only if they were already empty.
            if (m_slots[iIdx].Item == null)
            {
                // Exception - no attachment item on melee (attachment) as that's allowed in PVP
                if (iIdx != (int)ItemSlot.Weapon_Carapace)
                {
                    return false;
                }
            }
        }

        return true;
    }

    public int CalcTotalGearScore()
    {
        int iTotalGearScore = 0;

        foreach (KnightStateSlot knightStateSlot in m_slots)
        {
            // foreach also visits the null entries below Helm, hence the null check. Empty slots
            // add nothing.
            if (knightStateSlot != null && knightStateSlot.m_item != null)
            {
                iTotalGearScore += knightStateSlot.m_item.CalcGearScore();
            }
        }

        return iTotalGearScore;
    }

    public string KnightName
    {
        get {
            return m_knightName;
        }

        set {
            m_knightName = value;
        }
    }

    public int Level
    {
        get {
            return m_level;
        }

        set {
            m_level = value;
        }
    }

    public string CurrentTrimColor
    {
        get {
            return m_currentTrimColor;
        }

        set {
            m_currentTrimColor = value;
        }
    }

    public string CurrentSpecialLivery
    {
        get {
            return m_currentSpecialLivery;
        }

        set {
            m_currentSpecialLivery = value;
        }
    }

    public string CurrentPattern
    {
        get {
            return m_currentPattern;
        }

        set {
            m_currentPattern = value;
        }
    }

    public string CurrentPatternLayout
    {
        get {
            return m_currentPatternLayout;
        }

        set {
            m_currentPatternLayout = value;
        }
    }

    public string CurrentEmblem
    {
        get {
            return m_currentEmblem;
        }

        set {
            m_currentEmblem = value;
        }
    }

    public CustomisationPreviewStateInfo CustomisationPreviewState // added for customisation preview state
    {
        get {
            return m_CustomisationPreviewState;
        }

        set {
            m_CustomisationPreviewState = value;
        }
    }
}

/// <summary>
/// One slot's equipped item plus its two colour IDs, set ID and paint state. The colour and paint
/// fields keep their values even when no item is held.
/// </summary>
public class KnightStateSlot
{
    public InventoryItem m_item = null;
    private ItemPaintState m_ePaintState = ItemPaintState.Unpainted;

    private string m_colA = string.Empty;
    private string m_colB = string.Empty;
    private string m_strSetID = string.Empty;

    public KnightStateSlot()
    {
    }

    public void Clear()
    {
        // Puts the slot back to the same values a new slot starts with.
        m_item = null;
        m_colA = string.Empty;
        m_colB = string.Empty;
        m_strSetID = string.Empty;
        m_ePaintState = ItemPaintState.Unpainted;
    }

    public void PopulateFromItem(InventoryItem itm)
    {
        // itm must not be null. The slot takes the item's own colours, set and paint state, which
        // is the reverse of ApplyToItem.
        Item = itm;

        PrimaryColor = itm.GetMainColor();
        SecondaryColor = itm.GetSecondaryColor();
        SetID = itm.GetSetID();

        PaintState = itm.GetPaintState();
    }

    public void ApplyToItem()
    {
        if (m_item != null)
        {
            // Assign
            m_item.SetMainColor(PrimaryColor);
            m_item.SetSecondaryColor(SecondaryColor);
            m_item.SetSetID(SetID);
            m_item.SetPaintState(PaintState);
        }
    }

    public void CopyCustomisation(KnightStateSlot src)
    {
        // Item and SetID stay untouched, which lets paint be mirrored between slots and between
        // states.
        PrimaryColor = src.PrimaryColor;
        SecondaryColor = src.SecondaryColor;
        PaintState = src.PaintState;
    }

    public void CopyFrom(KnightStateSlot src)
    {
        // Item becomes the same object as in src, not a duplicate of it.
        Item = src.Item;
        PrimaryColor = src.PrimaryColor;
        SecondaryColor = src.SecondaryColor;
        PaintState = src.PaintState;
        SetID = src.SetID;
    }

    /// <summary>
    /// Accessors
    /// </summary>
    public InventoryItem Item
    {
        get {
            return m_item;
        }

        set {
            m_item = value;
        }
    }

    public string PrimaryColor
    {
        get {
            return m_colA;
        }

        set {
            m_colA = value;
        }
    }

    public string SecondaryColor
    {
        get {
            return m_colB;
        }

        set {
            m_colB = value;
        }
    }

    public string SetID
    {
        get {
            return m_strSetID;
        }

        set {
            m_strSetID = value;
        }
    }

    public ItemPaintState PaintState
    {
        get {
            return m_ePaintState;
        }

        set {
            m_ePaintState = value;
        }
    }
}
