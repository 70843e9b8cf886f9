/*
 * Tracks one consumable's owned count and on/off toggle, saved under keys prefixed
 * "Consumable.<enum name>.", plus a per-mission active flag that is not saved. Only revive-type
 * consumables respond to toggling and to mission start. OnMissionStart spends one toggled-on
 * revive and marks it active for that mission, while Consume and ToggleOnOff turn the toggle off
 * once none remain.
 */
using UnityEngine;

public class GameDataConsumable
{
    public GameDataConsumable( EConsumable consumable, EConsumableType type, int initialQty, string name, string desc )
    {
        m_consumable    = consumable;
        m_type          = type;
        m_initialQty    = initialQty;
        m_nameStringId  = name;
        m_descStringId  = desc;
        m_count         = 0;
        m_toggledOn     = false;
        m_currentlyActive= false;

        m_savePrefix    = string.Format( "Consumable.{0}.", consumable );
    }

    public void Load( PTKeyValueStore kvs )
    {
        // A fresh save starts at the initial quantity given to the constructor.
        m_count     = kvs.GetInt( m_savePrefix + "count", m_initialQty );
        m_toggledOn = kvs.GetBool( m_savePrefix + "toggledOn", false );
    }

    public void Save( PTKeyValueStore kvs )
    {
        kvs.SetInt ( m_savePrefix + "count", m_count );
        kvs.SetBool( m_savePrefix + "toggledOn", m_toggledOn );
    }

    public void IncrementCount( int count )
    {
        m_count += count;

        // Gaining revives switches them on automatically.
        if( m_type == EConsumableType.Revive )
        {
            m_toggledOn = true;
        }
    }

    public void ToggleOnOff()
    {
        if( m_type == EConsumableType.Revive )
        {
            m_toggledOn = !m_toggledOn;

            // Switching on with none owned is undone straight away.
            if( m_count <= 0 )
            {
                m_toggledOn = false;
            }
        }
    }

    public void OnMissionStart()
    {
        // During a periodic challenge neither the count nor the active flag is touched.
        if( (m_type == EConsumableType.Revive) && GameData.GetInstance().IsPeriodicChallengeActive() == false )
        {
            // Cleared first so a revive from an earlier mission does not carry over.
            m_currentlyActive = false;

            if( (m_count > 0) && m_toggledOn )
            {
                m_currentlyActive = true;
                m_count--;
            }
        }
    }

    public void Disable()
    {
        m_currentlyActive = false;
    }

    public void Consume( int count )
    {
        // Clamped at 0: a count of 1 consuming 3 leaves 0 and switches the toggle off.
        m_count = Mathf.Max( 0, m_count - count );

        if( m_count == 0 )
        {
            m_toggledOn = false;
        }
    }

    public bool IsToggledOn()
    {
        return m_toggledOn;
    }

    public bool IsCurrentlyActive()
    {
        return m_currentlyActive;
    }

    public string GetNameStringId()
    {
        return m_nameStringId;
    }
    
    public string GetDescStringId()
    {
        return m_descStringId;
    }

    public int GetCount()
    {
        return m_count;
    }

    protected EConsumable  m_consumable;
    protected EConsumableType m_type;
    protected int          m_initialQty;
    protected string       m_nameStringId;
    protected string       m_descStringId;

    protected int          m_count;
    protected bool         m_toggledOn;
    protected bool         m_currentlyActive;

    protected string       m_savePrefix;
}
