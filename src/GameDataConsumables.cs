/*
 * Owns the fixed set of five consumables in an array indexed by casting EConsumable to int. It
 * builds each one with its type, starting quantity and string ids, and registers Load and Save
 * with GameData so that each entry saves its own keys. The bulk methods loop over every entry, and
 * mission start is forwarded to each consumable.
 */
using UnityEngine;

public class GameDataConsumables
{
    public GameDataConsumables()
    {
        // Only the revive starts with one owned; the boosts start at 0. Every slot is filled here,
        // so the loops below need no null checks.
        m_consumables[ (int)EConsumable.Revive      ] = new GameDataConsumable( EConsumable.Revive      , EConsumableType.Revive        , 1, "STR_CONSUMABLE_NAME_REVIVE"     , "STR_CONSUMABLE_DESC_REVIVE"      );
        m_consumables[ (int)EConsumable.BoostXP     ] = new GameDataConsumable( EConsumable.BoostXP     , EConsumableType.MissionPassive, 0, "STR_CONSUMABLE_NAME_BOOSTXP"    , "STR_CONSUMABLE_DESC_BOOSTXP"     );
        m_consumables[ (int)EConsumable.BoostLoot   ] = new GameDataConsumable( EConsumable.BoostLoot   , EConsumableType.MissionPassive, 0, "STR_CONSUMABLE_NAME_BOOSTLOOT"  , "STR_CONSUMABLE_DESC_BOOSTLOOT"   );
        m_consumables[ (int)EConsumable.BoostCurrency ] = new GameDataConsumable( EConsumable.BoostCurrency , EConsumableType.MissionPassive, 0, "STR_CONSUMABLE_NAME_BOOSTCURRENCY", "STR_CONSUMABLE_DESC_BOOSTCURRENCY" );
        m_consumables[ (int)EConsumable.BoostKnight ] = new GameDataConsumable( EConsumable.BoostKnight , EConsumableType.MissionPassive, 0, "STR_CONSUMABLE_NAME_BOOSTKNIGHT", "STR_CONSUMABLE_DESC_BOOSTKNIGHT" );

        GameData gd = GameData.GetInstance();
        gd.RegisterSaveGameHandlers( Load, Save );
    }

    public void Load( PTKeyValueStore kvs )
    {
        for( int i=0; i<m_consumables.Length; i++ )
        {
            m_consumables[i].Load( kvs );
        }
    }

    public void Save( PTKeyValueStore kvs )
    {
        for( int i=0; i<m_consumables.Length; i++ )
        {
            m_consumables[i].Save( kvs );
        }
    }

    public GameDataConsumable Get( EConsumable con )
    {
        // Indexes directly, so an EConsumable value outside 0–4 throws IndexOutOfRangeException.
        return m_consumables[ (int)con ];
    }

    public void AddConsumables( EConsumable con, int count )
    {
        GameDataConsumable gdc = Get( con );

        if( gdc != null )
        {
            gdc.IncrementCount( count );
        }
    }

    public bool IsCurrentlyActive( EConsumable con )
    {
        GameDataConsumable gdc = Get( con );

        return (gdc != null) && gdc.IsCurrentlyActive();
    }

    public void OnMissionStart()
    {
        for( int i=0; i<m_consumables.Length; i++ )
        {
            m_consumables[i].OnMissionStart();
        }
    }

    public void DisableAllConsumables()
    {
        for( int i=0; i<m_consumables.Length; i++ )
        {
            m_consumables[i].Disable();
        }
    }

    /// <summary>
    /// ToggleOnOff acts only on revive-type entries, so in practice this method and
    /// ToggleOnAllConsumables affect only the revive.
    /// </summary>
    public void ToggleOffAllConsumables()
    {
        for(int i=0; i<m_consumables.Length; i++)
        {
            if( m_consumables[i].IsToggledOn() )
            {
                m_consumables[i].ToggleOnOff();
            }
        }
    }

    /// <summary>
    /// A revive with a count of 0 or less stays off, because ToggleOnOff undoes the switch.
    /// </summary>
    public void ToggleOnAllConsumables()
    {
        for(int i=0; i<m_consumables.Length; i++)
        {
            if( m_consumables[i].IsToggledOn() == false )
            {
                m_consumables[i].ToggleOnOff();
            }
        }
    }

    /// <summary>
    /// The length has to cover every EConsumable value used as an index in the constructor.
    /// </summary>
    private GameDataConsumable[] m_consumables = new GameDataConsumable[ 5 ];
}
