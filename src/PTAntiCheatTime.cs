using System;
using UnityEngine;

/// <summary>
/// Keeps an offset between the device clock and a trusted time, advanced with device uptime so
/// changing the system clock does not move game time.
/// </summary>
public class PTAntiCheatTime : MonoBehaviour
{
	private static TalroLor s_Log = TalroLor.Create("PTAntiCheatTime");

	/// Instance of the script itself...
	private static PTAntiCheatTime s_Instance = null;

	public static DateTime	s_LastValidTime			= DateTime.Parse("1900-01-01");
	public static double	s_LastValidUptime		= 0;
	private static bool		s_bTimeCheckValid		= false;
	private static bool		s_bNeedsUpdate			= true;
	private static double   s_dLocalClockOffsetMS	= 0;
	private static PTIBackEnd s_backEnd = null;

	/// <summary>
	/// GetDeviceUptime returns this value on platforms without an uptime source, and Update then
	/// does nothing.
	/// </summary>
	private const double c_DeviceUptimeNotSupportedOnThisPlatform = -2;

	// -------------------------------------------------
	// Create one behaviour that will keep an eye on any change

	static public void Init()
	{
		if (s_Instance == null)
		{	
			GameObject go = new GameObject("[PTServerTime]");
			s_Instance = go.AddComponent<PTAntiCheatTime>();
			s_bTimeCheckValid = false;
			s_bNeedsUpdate	  = true;
		}
	}

	static public void SetBackEnd(PTIBackEnd backEnd)
	{
		s_backEnd = backEnd;
	}

	// -------------------------------------------------
	// One time init

    void Start()
    {
		// Persists over scenes
		GameObject.DontDestroyOnLoad(this);
    }

	void OnApplicationPause(bool bPaused)
	{
		// App resumes...
		if (!bPaused)
		{
			s_bTimeCheckValid = false;
			s_bNeedsUpdate	  = true;

			// Runs before Update so time read straight after resume already accounts for the time
			// in the background.
			UpdateLocalClockOffset( GetDeviceUptime() );
		}
	}

	void Update()
    {

		if(s_backEnd != null && s_backEnd.IsSyncedTimeValid())
		{
			if (s_bTimeCheckValid == false)
			{
				s_bTimeCheckValid = true;
				
				s_LastValidTime 	= s_backEnd.GetCurrentSyncedUTCTime();
				s_LastValidUptime 	= GetDeviceUptime();
				
				// Server time minus local UTC; every getter adds this to the device clock.
				s_dLocalClockOffsetMS = (s_LastValidTime - DateTime.UtcNow).TotalMilliseconds;
				
				SaveTimeAndUptime();

			}

		}
		else {

			double dUptime = GetDeviceUptime();
			if (dUptime == c_DeviceUptimeNotSupportedOnThisPlatform)
				return;
			
			// We have an uptime, but there is no saved data for this on!!!!
			if (s_LastValidUptime == 0)
			{
				// See if we have any stored data on file...
				if (LoadTimeAndUptime() == false)
				{
					// No data found
					SaveTimeAndUptime();
				}
				
				UpdateLocalClockOffset( dUptime );
			}
			
			// There has been a reset!!!! Store the new validated time and allow it to tick away...
			if (dUptime < s_LastValidUptime)
			{
				// Falls back to the device clock here, since nothing else is known after a reboot.
				s_LastValidTime 	= DateTime.UtcNow ;
				s_LastValidUptime 	= GetDeviceUptime();
				
				// Store the new validated times
				SaveTimeAndUptime();
				UpdateLocalClockOffset( dUptime );
			}
			
			// If it has been more than 10 seconds since the last update then we cant be sure the user hasn't 
			// put the app in the background for a bit...
			
			if (dUptime > s_LastValidUptime + 10)
			{
				s_LastValidTime 	= s_LastValidTime.AddSeconds(dUptime - s_LastValidUptime);
				
				s_LastValidUptime 	= GetDeviceUptime();
				
				// Save the new times
				SaveTimeAndUptime();
				UpdateLocalClockOffset( dUptime );
			}
		}
    }

	private static void UpdateLocalClockOffset(double upTime)
	{
		// Trusted time is the anchor plus the uptime elapsed since it; for example, an anchor at
		// 12:00 with 30 s of uptime since gives 12:00:30.
		DateTime clientTime = s_LastValidTime.AddSeconds(upTime - s_LastValidUptime);
		s_dLocalClockOffsetMS = (clientTime - DateTime.UtcNow).TotalMilliseconds;
	}

	// -------------------------------------------------
	// Reset the time offset back to the current client time

	public static void Reset()
	{
		double dUptime = GetDeviceUptime();

		s_LastValidTime 	= DateTime.UtcNow;
		s_LastValidUptime 	= GetDeviceUptime();

		SaveTimeAndUptime();
		UpdateLocalClockOffset( dUptime );
	}

	private static void SaveTimeAndUptime()
	{
		PTKeyValueStore valueStore = GameData.GetInstance().GetSaveData();
		
		if (valueStore != null)
		{
			valueStore.SetDateTime("PTAntiCheatTime.LastValidTime", s_LastValidTime);
			// Truncated to whole seconds before saving, so a restored anchor can be up to a second
			// early.
			valueStore.SetFloat("PTAntiCheatTime.UptimeAtCheck", (int)s_LastValidUptime);
		}
	}
	

	private static bool LoadTimeAndUptime()
	{
		PTKeyValueStore valueStore = GameData.GetInstance().GetSaveData();
		
		if (valueStore != null)
		{
			s_LastValidTime 	= valueStore.GetDateTime("PTAntiCheatTime.LastValidTime", DateTime.UtcNow);
			s_LastValidUptime 	= valueStore.GetFloat("PTAntiCheatTime.UptimeAtCheck", 0);
			
			// A stored 0 is read as no saved data.
			if (s_LastValidUptime == 0)
			{
				s_LastValidUptime 	= GetDeviceUptime();
			}
			else
			{
				// We have read a value back from the savegame...
				return true;
			}
		}
		else
		{
			s_LastValidTime 	= DateTime.UtcNow;
			s_LastValidUptime 	= GetDeviceUptime();
		}
		
		return false;
	}
	
	public static DateTime GetDeviceDateTime()
	{
		if(s_Instance == null)
		{
			Init();
		}

		if(s_bNeedsUpdate)
		{
			s_bNeedsUpdate = false;
			// Brings the offset up to date at once on the first call or after a resume, without
			// waiting for the next frame.
			s_Instance.Update();
		}

		// Uses local time while the offset was measured against UTC; the difference cancels
		// because the offset is a duration.
		DateTime time = DateTime.Now;
		time = time.AddMilliseconds(s_dLocalClockOffsetMS);
				
		return(time);
	}

	public static DateTime GetDeviceDateTimeUTC()
	{
		if(s_Instance == null)
		{
			Init();
		}
		
		if(s_bNeedsUpdate)
		{
			s_bNeedsUpdate = false;
			s_Instance.Update();
		}
		
		DateTime time = DateTime.UtcNow;
		time = time.AddMilliseconds(s_dLocalClockOffsetMS);
		
		return(time);
	}

	public static double GetDeviceUptime()
	{
		// We used to store the uptime in seconds, but performace tests will generally run 
		// longer than 24 hours now and there was a precision bug..
		double dUptime = MachBinding.Uptime()/1000.0;  

		return dUptime;
	}
}
