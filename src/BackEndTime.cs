using System;
using System.Globalization;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

/// <summary>
/// Keeps a millisecond offset between the device clock and the server's UTC time.
/// </summary>
public class BackEndTime
{
	/* time sync */
	bool m_bTimeCheckValid = false;
	bool m_bTimeCheckNeeded = true;
	double m_dLocalClockOffsetMS = 0.0;

	/// <summary>
	/// Checks the time.
	/// </summary>
	public void CheckTime()
	{
		// Forces a new server request on the next Update and treats times as unsynced until it
		// answers.
		m_bTimeCheckValid = false;
		m_bTimeCheckNeeded = true;
	}

	/// <summary>
	/// Invalidates the time check.
	/// </summary>
	public void InvalidateTimeCheck()
	{
		m_bTimeCheckValid = false;
	}

	/// <summary>
	/// Determines whether this instance is synced time valid.
	/// </summary>
	/// <returns><c>true</c> if this instance is synced time valid; otherwise, <c>false</c>.</returns>
	public bool IsSyncedTimeValid()
	{
		return m_bTimeCheckValid;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		// The request is sent once per CheckTime and only while logged in; a failed reply leaves
		// the time unsynced.
		if (m_bTimeCheckNeeded && BackEnd.GetInstance().IsGameSparksLoggedIn)
		{
			m_bTimeCheckNeeded = false;
			new LogEventRequest().SetEventKey("GetTime").Send((response) => {
				OnGetTime(response);
			});
		}
	}

	/// <summary>
	/// Raises the get time event.
	/// </summary>
	/// <param name="response">Response.</param>
	void OnGetTime(LogEventResponse response)
	{
		if (response.ScriptData != null && response.ScriptData.ContainsKey("utc"))
		{
			string strUTC = response.ScriptData.GetString("utc");
			DateTime gsTime;
			// Expects UTC like 2000-01-02T03:04:05 with no fraction or zone; other formats are
			// ignored.
			if (DateTime.TryParseExact(strUTC, "yyyy-MM-dd\\THH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out gsTime))
			{
				// Offset is server UTC minus local time, e.g. server 12:00 and device 13:00 local
				// gives -3,600,000 ms.
				m_dLocalClockOffsetMS = (gsTime - DateTime.Now).TotalMilliseconds;
				m_bTimeCheckValid = true;
			}
		}
	}

	/// <summary>
	/// Gets the current synced local time.
	/// </summary>
	/// <returns>The current synced local time.</returns>
	public DateTime GetCurrentSyncedLocalTime()
	{
		if (m_bTimeCheckValid)
		{
			DateTime now = DateTime.Now;
			now = now.AddMilliseconds(m_dLocalClockOffsetMS);

			// Adds the PTTimeZone offset to the synced server UTC to get local time.
			TimeSpan offset = PTTimeZone.GetUtcOffset(now);
			now += offset;

			return now;
		}
		else
		{
			// Unsynced falls back to the device clock.
			return DateTime.Now;
		}
	}

	/// <summary>
	/// Gets the current synced UTC time.
	/// </summary>
	/// <returns>The current synced UTC time.</returns>
	public DateTime GetCurrentSyncedUTCTime()
	{
		if (m_bTimeCheckValid)
		{
			DateTime now = DateTime.Now;
			// Local now plus the offset gives server UTC; e.g. 13:00 local with -3,600,000 ms
			// gives 12:00.
			now = now.AddMilliseconds(m_dLocalClockOffsetMS);
			return now;
		}
		else
		{
			return DateTime.UtcNow;
		}
	}
}
