using System;

public class GameDataTimer
{
  // The timer itself...
  private TimeSpan m_timeRemaining = TimeSpan.Zero;

  // To work out how much time has elapsed when the timer is updated, we need to record the time when the timer is updated...
  private DateTime m_lastUpdateTimestamp = new DateTime(2000, 1, 1);

  public GameDataTimer()
  {
  }


  public void Begin(TimeSpan ts)
  {
    m_timeRemaining = ts;
    m_lastUpdateTimestamp = PTAntiCheatTime.GetDeviceDateTimeUTC();
  }


  // Update the timer, and then return whether there is time remaining on it.
  public bool IsActive()
  {
    UpdateTimer();

    if (m_timeRemaining > TimeSpan.Zero)
      return true;
    return false;
  }


  // Update the timer, and then return the time remaining on it.
  public TimeSpan GetTimeRemaining()
  {
    UpdateTimer();

    return m_timeRemaining;
  }

  public DateTime GetCompletionTime()
  {
    UpdateTimer();
    return PTAntiCheatTime.GetDeviceDateTimeUTC() + m_timeRemaining;
  }

  // Finish the timer.
  public void Skip()
  {
    m_timeRemaining = TimeSpan.Zero;
    m_lastUpdateTimestamp = PTAntiCheatTime.GetDeviceDateTimeUTC();
  }

  public void Load(PTKeyValueStore kvs, string prefix)
  {
    int iSecondsRemaining = kvs.GetInt(prefix + ".m_secondsRemaining", 0);
    m_timeRemaining = new TimeSpan(0, 0, iSecondsRemaining);
    // If no timestamp was saved, the current field value is kept as the default.
    m_lastUpdateTimestamp = kvs.GetDateTime(prefix + ".m_lastUpdate", m_lastUpdateTimestamp);

    // Refresh the timer to stay up-to-date...
    UpdateTimer();
  }

  public void Save(PTKeyValueStore kvs, string prefix)
  {
    // Only whole seconds are saved, so 90.7 seconds remaining reloads as 90.
    kvs.SetInt(prefix + ".m_secondsRemaining", (int)m_timeRemaining.TotalSeconds);
    kvs.SetDateTime(prefix + ".m_lastUpdate", m_lastUpdateTimestamp);
  }

  // Private timer functions...
  private void UpdateTimer()
  {
    // Only update if there is time remaining...
    if (m_timeRemaining > TimeSpan.Zero)
    {
      DateTime t = PTAntiCheatTime.GetDeviceDateTimeUTC();
      TimeSpan elapsed = t - m_lastUpdateTimestamp;

      // Elapsed time is only taken once it reaches a whole second. Below that, the timestamp stays
      // put so shorter intervals add up until they reach a second.
      if (elapsed.TotalSeconds >= 1.0)
      {
        m_timeRemaining -= elapsed;
        m_lastUpdateTimestamp = t;

        if (m_timeRemaining < TimeSpan.Zero)
          m_timeRemaining = TimeSpan.Zero;
      }
      else if (elapsed.TotalSeconds < 0.0)
      {
        // Update latest time on time anomalies...
        m_lastUpdateTimestamp = t;
      }

    }
  }

  /// <summary>
  /// Unlike UpdateTimer, this applies every elapsed interval on each call, including intervals
  /// under a second.
  /// </summary>
  private void UpdateTimerContinuously()
  {
    if (m_timeRemaining > TimeSpan.Zero)
    {
      DateTime t = PTAntiCheatTime.GetDeviceDateTimeUTC();
      TimeSpan elapsed = t - m_lastUpdateTimestamp;
      m_timeRemaining -= elapsed;
      m_lastUpdateTimestamp = t;

      if (m_timeRemaining < TimeSpan.Zero)
        m_timeRemaining = TimeSpan.Zero;
    }
  }

  public TimeSpan GetContinuousTimeRemaining()
  {
    UpdateTimerContinuously();

    return m_timeRemaining;
  }
}
