/*
 * Saves and loads the main knight's customisation fields through the save-game key-value store and
 * keeps a cached customisable livery, with no special livery, that can be applied back to the
 * active knight. The constructor registers Load and Save with GameData, and both use the same
 * "Wargear." keys, so a key renamed in one must be renamed in the other. The cache is refreshed
 * only while no special livery is equipped, and it is applied back when a special livery is
 * removed. The other methods copy customisation between the active knight, snapshots and equipped
 * items, and pick the livery or emblem stat bonus.
 */
using UnityEngine;


/// <summary>
/// Extends the game data to manage the interface for accessing and changing the knight model from the menu and the in-game flow.
/// </summary>
public class GameDataWargear
{
    /// <summary>
    /// Cached customisable livery, saved under the "Wargear.CL0" prefix. Its special livery field
    /// is kept empty by UpdateStoredCustomisableLivery.
    /// </summary>
    KnightStateWithSaveableCustomisation m_savedCustomisableLivery;

    public GameDataWargear()
    {
        GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
        m_savedCustomisableLivery = new KnightStateWithSaveableCustomisation();
    }

    #region Serialization

    /// <summary>
    /// Absent keys fall back to the given defaults. The knight is refreshed from inventory and game
    /// data only after all fields are assigned, so the refresh sees the loaded values.
    /// </summary>
    public void Load(PTKeyValueStore kvs)
    {
        KnightState savedState = GameData.GetInstance().GetMainKnightState();
        
        savedState.CurrentTrimColor         = kvs.GetString("Wargear.CurrentTrimColor", "runefang_steel");

        savedState.CurrentSpecialLivery     = kvs.GetString("Wargear.CurrentSpecialLivery", string.Empty);
        savedState.CurrentPattern           = kvs.GetString("Wargear.CurrentPattern", string.Empty);
        savedState.CurrentPatternLayout     = kvs.GetString("Wargear.CurrentPatternLayout", string.Empty);
        savedState.CurrentEmblem            = kvs.GetString("Wargear.CurrentEmblem", string.Empty);
        
        GameData.GetInstance().GetMainKnightState().RefreshFromInventoryAndGameData();

        m_savedCustomisableLivery.Load(kvs, "Wargear.CL0");
    }

    public void Save(PTKeyValueStore kvs)
    {
        KnightState savedState = GameData.GetInstance().GetMainKnightState();

        kvs.SetString("Wargear.CurrentTrimColor", savedState.CurrentTrimColor);

        kvs.SetString("Wargear.CurrentSpecialLivery", savedState.CurrentSpecialLivery);
        kvs.SetString("Wargear.CurrentPattern", savedState.CurrentPattern);
        kvs.SetString("Wargear.CurrentPatternLayout", savedState.CurrentPatternLayout);
        kvs.SetString("Wargear.CurrentEmblem", savedState.CurrentEmblem);

        m_savedCustomisableLivery.Save(kvs, "Wargear.CL0");
    }
    #endregion

    #region Customisation Loadout Methods
    public void ApplyAutomatedColoring()
    {
        var knight = GameData.GetInstance().GetActiveKnightState();
        knight.ApplyAutomatedColoring();
    }

    /// <summary>
    /// While a special livery is equipped the cache is left untouched, so it keeps the last custom
    /// look. Otherwise it copies the active knight and blanks the special livery, so applying it
    /// later never brings a special livery back.
    /// </summary>
    public void UpdateStoredCustomisableLivery()
    {
        if (GameData.GetInstance().GetActiveKnightState().HasSpecialLiveryEquipped()) //Also Emblem
        {
            // don't cache a special livery
            // don't cache a pattern if a special livery is being equipped
        }
        else
        {
            m_savedCustomisableLivery.CopyCustomisationFrom(GameData.GetInstance().GetActiveKnightState());
            m_savedCustomisableLivery.CurrentSpecialLivery = string.Empty;
        }
    }

    public void ApplyStoredCustomisableLivery()
    {
        GameData.GetInstance().GetActiveKnightState().CopyCustomisationFrom(m_savedCustomisableLivery);
    }

    /// <summary>
    /// Returns the cached object itself, so changes made by the caller change the cache.
    /// </summary>
    public KnightState GetStoredCustomisableLivery()
    {
        return m_savedCustomisableLivery;
    }

    public void ApplyCustomisationState(KnightState ks, bool refreshKnight = false)
    {
        GameData.GetInstance().GetActiveKnightState().CopyCustomisationFrom( ks );
        if (refreshKnight)
        {
            WargearManager.GetInstance().RefreshKnight();
        }
    }

    /// <summary>
    /// Returns a separate KnightState filled from the active knight, which can later be passed to
    /// ApplyCustomisationState to restore that look.
    /// </summary>
    public KnightState CreateCustomizationSnapshot()
    {
        KnightState ks = new KnightState();
        ks.CopyCustomisationFrom(GameData.GetInstance().GetActiveKnightState());
        return ks;
    }

    /// <summary>
    /// With no special livery the cached custom livery is restored; otherwise the equipped special
    /// livery is applied again. Either way the result is then pushed onto the items.
    /// </summary>
    public void ReapplyCurrentCustomisation()
    {
        KnightState state = GameData.GetInstance().GetActiveKnightState();
        if (state.CurrentSpecialLivery == string.Empty)
        {
            state.CopyCustomisationFrom(m_savedCustomisableLivery);
        }
        else
        {
            state.ApplySpecialLivery(state.CurrentSpecialLivery);
        }

        state.ApplyCustomisationToItems();
    }

    //To be called from mission equipment screen and inventory screen
    public void OnItemEquipped(InventoryItem itm)
    {
        // Only items in the special livery paint state change. If the knight has no special livery
        // equipped, the item takes the default primary and secondary colors and becomes unpainted;
        // otherwise it takes the livery's colors.
        if(itm.GetPaintState() == ItemPaintState.SpecialLivery )
        {
            KnightState state = GameData.GetInstance().GetActiveKnightState();

            WargearLiveryData livery = state.GetEquippedSpecialLivery();
            if (livery == null)
            {
                WargearDatabase wargearDb = WargearDatabase.GetInstance();
                itm.SetMainColor( wargearDb.GetDefaultColor(WargearColorUsage.Primary) );
                itm.SetSecondaryColor( wargearDb.GetDefaultColor(WargearColorUsage.Secondary) );
                itm.SetPaintState(ItemPaintState.Unpainted);
            }
            else
            {
                itm.SetMainColor(livery.m_primaryCol);
                itm.SetSecondaryColor(livery.m_secondaryCol);
            }
        }
    }

    /// <summary>
    /// The outputs are set to defaults first, so a false return leaves no bonus. A full special
    /// livery takes precedence over emblem paint, and the result is true only when a livery or
    /// emblem entry supplied an effect other than None.
    /// </summary>
    public bool GetCustomisationBonus(out EItemEffectType effect, out float percent, out string bonusType)
    {
        effect      = EItemEffectType.None;
        percent     = 0f;
        bonusType   = "[NO BONUS]";

        KnightState state = GameData.GetInstance().GetActiveKnightState();

        bool isFullyLiveried    = state.IsFullyLiveried();
        bool isFullyPainted     = state.IsFullyPainted();

        if (isFullyLiveried)
        {
            WargearLiveryData liveryData = WargearDatabase.GetInstance().GetLivery( state.CurrentSpecialLivery );

            if (liveryData != null)
            {
                effect      = liveryData.m_bonusStatType;
                percent     = liveryData.m_bonusStatPercentage;
                bonusType   = GameText.Get("STR_LIVERYBONUS");
            }
        }
        else if (isFullyPainted)
        {
            WargearTextureListEntry emblemData  = WargearDatabase.GetInstance().GetEmblem( state.CurrentEmblem );

            if (emblemData != null)
            {
                effect      = emblemData.m_bonusStatType;
                percent     = emblemData.m_bonusStatPercentage;
                bonusType   = GameText.Get("STR_EMBLEMBONUS");
            }
        }
        
        return effect != EItemEffectType.None;
    }

    #endregion
}
