/*
 * Saves and loads the knight's customisation to a PTKeyValueStore as flat string keys, on top of
 * KnightState. The constructor gives the six armour slots and the trim colour fixed starting
 * values. Save writes the five knight-wide strings and each armour slot's two colours and paint
 * state. Load reads every key with the current value as its fallback, so missing keys keep those
 * starting values, then rebuilds the weapon slots from carapace and chest. Items, name, level and
 * set IDs are not stored.
 */
using System.Text;

// Specialised KnightState that supports efficient saving and loading of customisation to a PTKeyValueStore
// Useful when we only need to examine this subset of the data, it's quicker than converting to UUD and
// re-parsing as XML.
public class KnightStateWithSaveableCustomisation : KnightState
{
    public KnightStateWithSaveableCustomisation()
    {
        SetDefaultColors(ItemSlot.Carapace);
        SetDefaultColors(ItemSlot.Chest);
        SetDefaultColors(ItemSlot.Helm);
        SetDefaultColors(ItemSlot.Legs);
        SetDefaultColors(ItemSlot.Pauldrons);
        SetDefaultColors(ItemSlot.Shield);
        m_currentTrimColor = "runefang_steel";
    }

    private void SetDefaultColors(ItemSlot slot)
    {
        // Only the colours and paint state are set here, and the slot's item is left untouched.
        // This relies on the base constructor having created a slot for each of these six slots.
        KnightStateSlot stateSlot = m_slots[(int)slot];

        stateSlot.PaintState = ItemPaintState.Unpainted;
        stateSlot.PrimaryColor = "administratum_grey";
        stateSlot.SecondaryColor = "none";
    }

    public void Save(PTKeyValueStore kvs, string prefix)
    {
        kvs.SetString(prefix + ".currentTrimColor", CurrentTrimColor);
        kvs.SetString(prefix + ".currentSpecialLivery", CurrentSpecialLivery);
        kvs.SetString(prefix + ".currentPattern", CurrentPattern);
        kvs.SetString(prefix + ".currentPatternLayout", CurrentPatternLayout);
        kvs.SetString(prefix + ".currentEmblem", CurrentEmblem);

        // Only the six armour slots are written. The four weapon slots are left out because Load
        // rebuilds them from carapace and chest.
        SaveSlot(kvs, prefix, ItemSlot.Helm);
        SaveSlot(kvs, prefix, ItemSlot.Carapace);
        SaveSlot(kvs, prefix, ItemSlot.Pauldrons);
        SaveSlot(kvs, prefix, ItemSlot.Chest);
        SaveSlot(kvs, prefix, ItemSlot.Shield);
        SaveSlot(kvs, prefix, ItemSlot.Legs);
    }

    public void Load(PTKeyValueStore kvs, string prefix)
    {
        CurrentTrimColor = kvs.GetString(prefix + ".currentTrimColor", CurrentTrimColor);
        CurrentSpecialLivery = kvs.GetString(prefix + ".currentSpecialLivery", CurrentSpecialLivery);
        CurrentPattern = kvs.GetString(prefix + ".currentPattern", CurrentPattern);
        CurrentPatternLayout = kvs.GetString(prefix + ".currentPatternLayout", CurrentPatternLayout);
        CurrentEmblem = kvs.GetString(prefix + ".currentEmblem", CurrentEmblem);

        LoadSlot(kvs, prefix, ItemSlot.Helm);
        LoadSlot(kvs, prefix, ItemSlot.Carapace);
        LoadSlot(kvs, prefix, ItemSlot.Pauldrons);
        LoadSlot(kvs, prefix, ItemSlot.Chest);
        LoadSlot(kvs, prefix, ItemSlot.Shield);
        LoadSlot(kvs, prefix, ItemSlot.Legs);

        // This must run after carapace and chest are loaded, so the weapon slots copy the loaded
        // colours and not the earlier ones.
        ApplyAutomatedColoring();
    }

    public void SaveSlot(PTKeyValueStore kvs, string prefix, ItemSlot slot)
    {
        // Keys take the form prefix.SlotName.field. With prefix "k0", the chest secondary colour
        // goes under "k0.Chest.colB". Save and Load must build identical keys, so renaming an
        // ItemSlot value leaves earlier stored entries unread.
        string slotPrefix = prefix + "." + slot.ToString();
        KnightStateSlot stateSlot = m_slots[(int)slot];

        kvs.SetString(slotPrefix + ".colA", stateSlot.PrimaryColor);
        kvs.SetString(slotPrefix + ".colB", stateSlot.SecondaryColor);
        kvs.SetEnum<ItemPaintState>(slotPrefix + ".paint", stateSlot.PaintState);
    }

    public void LoadSlot(PTKeyValueStore kvs, string prefix, ItemSlot slot)
    {
        string slotPrefix = prefix + "." + slot.ToString();
        KnightStateSlot stateSlot = m_slots[(int)slot];

        // The slot's current value is the fallback, so an absent key keeps what the constructor or
        // an earlier load put there.
        stateSlot.PrimaryColor = kvs.GetString(slotPrefix + ".colA", stateSlot.PrimaryColor);
        stateSlot.SecondaryColor = kvs.GetString(slotPrefix + ".colB", stateSlot.SecondaryColor);
        stateSlot.PaintState = kvs.GetEnum<ItemPaintState>(slotPrefix + ".paint", stateSlot.PaintState);
    }
}
