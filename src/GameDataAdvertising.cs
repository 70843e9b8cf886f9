/*
 * Tracks the player's advert-driven rewards and limits: a free salvage flag, integrity repairs
 * capped per timed period, free patrols capped per UTC day, free revives capped per timed window,
 * a soft-currency cooldown, and offerwall visit and success tallies. The constructor registers
 * Load and Save with the GameData singleton, which persist every field under "Advertising." keys,
 * with each GameDataTimer saving itself under its own key. The integrity, patrol and revive
 * availability checks also reset their use counters when a period has rolled over, so they need to
 * run before the matching increment method. The debug flag forces the salvage, integrity and
 * patrol checks to true and shortens the soft-currency cooldown.
 */
using UnityEngine;
using System.Text;
using System;

/// <summary>
/// The constructor for this class registers its Load and Save methods as Save Game Handlers
/// </summary>
public class GameDataAdvertising
{
    public GameDataAdvertising()
    {
        GameData gd = GameData.GetInstance();

        gd.RegisterSaveGameHandlers(Load, Save); // register new Load and Save method for this object's serialised data
    }

    /// <summary>
    /// Most keys fall back to the field's current value when absent, but the integrity-repair uses
    /// and both offerwall counts fall back to 0.
    /// </summary>
    public void    Load(PTKeyValueStore kvs)
    {
        m_isFreeSalvageAvailable = kvs.GetBool("Advertising.IsFreeSalvageAvailable", m_isFreeSalvageAvailable);
        m_isDebug                = kvs.GetBool("Advertising.IsDebug"               , m_isDebug);
        m_debugAdProvider        = kvs.GetString("Advertising.DebugAdProvider"     , m_debugAdProvider);
        m_lastTimePatrolUsed     = kvs.GetDateTime("Advertising.LastTimePatrolUsed", m_lastTimePatrolUsed);

        m_AdBasedIntegrityRepairUsesTimer.Load(kvs, "Advertising.AdBasedIntegrityRepairUsesTimer");

        m_freeReviveTimer.Load      (kvs, "Advertising.FreeReviveTimer");
        m_freeSoftCurrencyTimer.Load(kvs, "Advertising.FreeSoftCurrencyTimer");
        m_freePatrolsUsed                     = kvs.GetInt ("Advertising.PatrolsUsed"                    , m_freePatrolsUsed);
        m_freeRevivesUsed                     = kvs.GetInt ("Advertising.RevivesUsed"                    , m_freeRevivesUsed);
        m_adBasedIntegrityRepairUsesConsumed  = kvs.GetInt ("Advertising.AdBasedIntegrityRepairUsesUsed" , 0);
        m_offerwallVisitsCount                = kvs.GetInt ("Advertising.OfferwallVisitsCount", 0);
        m_offerwallSuccessCount               = kvs.GetInt ("Advertising.OfferwallSuccessCount", 0);
    }

    public void    Save(PTKeyValueStore kvs)
    {
        kvs.SetBool    ("Advertising.IsFreeSalvageAvailable", m_isFreeSalvageAvailable);
        kvs.SetBool    ("Advertising.IsDebug"               , m_isDebug               );
        kvs.SetString  ("Advertising.DebugAdProvider"       , m_debugAdProvider       );
        kvs.SetDateTime("Advertising.LastTimePatrolUsed"    , m_lastTimePatrolUsed    );
        
        m_AdBasedIntegrityRepairUsesTimer.Save(kvs, "Advertising.AdBasedIntegrityRepairUsesTimer");

        m_freeReviveTimer.Save      (kvs, "Advertising.FreeReviveTimer");
        m_freeSoftCurrencyTimer.Save(kvs, "Advertising.FreeSoftCurrencyTimer");
        kvs.SetInt("Advertising.PatrolsUsed"                    , m_freePatrolsUsed);
        kvs.SetInt("Advertising.RevivesUsed"                    , m_freeRevivesUsed);
        kvs.SetInt("Advertising.AdBasedIntegrityRepairUsesUsed" , m_adBasedIntegrityRepairUsesConsumed);
        kvs.SetInt("Advertising.OfferwallVisitsCount"           , m_offerwallVisitsCount);
        kvs.SetInt("Advertising.OfferwallSuccessCount"          , m_offerwallSuccessCount);
    }

    public bool		IsFreeSalvageAvailable()
    {
        if( m_isDebug ) return true;

        return m_isFreeSalvageAvailable;
    }

    public void	SetFreeSalvageAvailable( bool isAvailable )
    {
        m_isFreeSalvageAvailable = isAvailable;
    }

    /// <summary>
    /// Rolls the period over before testing the cap: once the timer has no time left, it restarts
    /// for the server-set period (12 hours by default) and clears the consumed count. With the
    /// default cap of 6, the sixth FinishedWatchingIntegrityRepairAdvert call within one period
    /// makes this return false until the timer runs out.
    /// </summary>
    public bool IsAdBasedIntegrityRepairAvailable()
    {
        if( m_isDebug ) return true;

        if( m_AdBasedIntegrityRepairUsesTimer.GetTimeRemaining() <= TimeSpan.Zero )
        {
            int hours = ServerSettingsInterface.GetInstance().GetInt( "Gameplay.IntegrityAdLimitPeriodInHours", 12 );
            m_AdBasedIntegrityRepairUsesTimer.Begin( new TimeSpan( hours, 0, 0 ) );
            m_adBasedIntegrityRepairUsesConsumed = 0;
        }

        int maxUses = ServerSettingsInterface.GetInstance().GetInt( "Gameplay.IntegrityAdUsesPerPeriod", 6 );

        return m_adBasedIntegrityRepairUsesConsumed < maxUses;
    }

    /// <summary>
    /// Only counts the use; the period timer is started by IsAdBasedIntegrityRepairAvailable.
    /// </summary>
    public void FinishedWatchingIntegrityRepairAdvert()
    {
        m_adBasedIntegrityRepairUsesConsumed++;
    }

    public bool IsFreePatrolAvailable()
    {
        if( m_isDebug ) return true;

        // Compares calendar dates of the UTC device time, so any later day resets the count, while
        // a date earlier than the last use does not.
        if( PTAntiCheatTime.GetDeviceDateTimeUTC().Date > m_lastTimePatrolUsed.Date )
        {
            m_freePatrolsUsed = 0;
            return true;
        }

        // On the same day, patrols are allowed while uses stay below PatrolsPerDay; with 3 per
        // day, the third IncrementUsedFreePatrolsCounter call makes this false.
        if( m_freePatrolsUsed < AdvertisingData.Get().PatrolsPerDay )
        {
            return true;
        }

        return false;
    }

    public void IncrementUsedFreePatrolsCounter()
    {
        ++m_freePatrolsUsed;

        // Stamping the time here is what lets IsFreePatrolAvailable and GetFreePatrolsLeftTime
        // find the day of the last use.
        m_lastTimePatrolUsed = PTAntiCheatTime.GetDeviceDateTimeUTC();
    }

    public TimeSpan GetFreePatrolsLeftTime()
    {
        DateTime dtNow      = PTAntiCheatTime.GetDeviceDateTimeUTC();
        
        // This countdown runs to the UTC midnight after the last use, matching when availability
        // resets on the UTC date change.
        DateTime dtEnd      = m_lastTimePatrolUsed.Date.AddDays( 1.0 );

        // Clamps to zero once that midnight has passed, which includes the case where no patrol
        // has ever been used.
        if( dtNow >= dtEnd )
        {
            return TimeSpan.Zero;
        }

        TimeSpan ts =  dtEnd - dtNow;

        return ts;
    }

    public bool IsFreeReviveAvailable()
    {
        // An inactive timer means the revive window has ended or never started, so the count is
        // cleared and a revive is offered.
        if( !m_freeReviveTimer.IsActive() )
        {
            m_freeRevivesUsed = 0;
            return true;
        }

        // Inside the window, revives are allowed while fewer than ReviveAmount have been used.
        if( m_freeRevivesUsed < AdvertisingData.Get().ReviveAmount )
        {
            return true;
        }

        return false;
    }

    public void IncrementUsedFreeReviveCounter()
    {
        // The window opens on the first revive after a reset, so it runs ReviveHours from that
        // first use rather than from each later one.
        if( m_freeRevivesUsed == 0 )
        {
            m_freeReviveTimer.Begin( new TimeSpan( AdvertisingData.Get().ReviveHours, 0, 0 ) );
        }

        ++m_freeRevivesUsed;
    }

    public TimeSpan GetFreeRevivesLeftTime()
    {
        DateTime dtNow = PTAntiCheatTime.GetDeviceDateTimeUTC();
        DateTime dtEnd = m_freeReviveTimer.GetCompletionTime();

        // Clamped so callers never see a negative countdown.
        if( dtNow >= dtEnd )
        {
            return TimeSpan.Zero;
        }

        TimeSpan ts =  dtEnd - dtNow;
        return ts;
    }

    public bool IsFreeSoftCurrencyAvailable()
    {
        // A fresh claim is offered whenever the cooldown started by SetFreeSoftCurrencyTime is not
        // running.
        return !m_freeSoftCurrencyTimer.IsActive();
    }

    public void SetFreeSoftCurrencyTime()
    {
        // In debug mode FreeSoftCurrencyHours is passed as seconds, so a 4-hour cooldown lasts 4
        // seconds.
        if( m_isDebug )
        {
            m_freeSoftCurrencyTimer.Begin( new TimeSpan( 0, 0, AdvertisingData.Get().FreeSoftCurrencyHours ) );
        }
        else
        {
            m_freeSoftCurrencyTimer.Begin( new TimeSpan( AdvertisingData.Get().FreeSoftCurrencyHours, 0, 0 ) );
        }
    }

    public TimeSpan GetFreeSoftCurrencyLeftTime()
    {
        DateTime dtNow = PTAntiCheatTime.GetDeviceDateTimeUTC();
        DateTime dtEnd = m_freeSoftCurrencyTimer.GetCompletionTime();

        if( dtNow >= dtEnd )
        {
            return TimeSpan.Zero;
        }

        TimeSpan ts =  dtEnd - dtNow;
        return ts;
    }

    public void SetIsDebug( bool isDebug )
    {
        m_isDebug = isDebug;
    }

    public bool IsDebug()
    {
        return m_isDebug;
    }

    public void	SetDebugAdProvider( string debugAdProvider )
    {
        m_debugAdProvider = debugAdProvider;
    }

    public string GetDebugAdProvider()
    {
        return m_debugAdProvider;
    }

    public void IncrementOfferwallVisitsCount()
    {
        ++m_offerwallVisitsCount;
    }
    
    public int	GetOfferwallVisitsCount()
    {
        return m_offerwallVisitsCount;
    }

    public void IncrementOfferwallSuccessCount()
    {
        ++m_offerwallSuccessCount;
    }

    public int	GetOfferwallSuccessCount()
    {
        return m_offerwallSuccessCount;
    }

    private bool m_isDebug;
    private bool m_isFreeSalvageAvailable;
    private string m_debugAdProvider = string.Empty;

    private int m_freePatrolsUsed;
    private int m_freeRevivesUsed;
    private int m_adBasedIntegrityRepairUsesConsumed;
    private int m_offerwallVisitsCount;
    private int m_offerwallSuccessCount;
    /// <summary>
    /// Starting at DateTime.MinValue makes any real device date later, so the first patrol check
    /// resets the count and offers a patrol.
    /// </summary>
    private DateTime m_lastTimePatrolUsed  = DateTime.MinValue;
    /// <summary>
    /// Marks the current integrity-repair period; only IsAdBasedIntegrityRepairAvailable restarts
    /// it.
    /// </summary>
    private GameDataTimer m_AdBasedIntegrityRepairUsesTimer = new GameDataTimer();
    private GameDataTimer m_freeReviveTimer= new GameDataTimer();
    private GameDataTimer m_freeSoftCurrencyTimer= new GameDataTimer();
}
