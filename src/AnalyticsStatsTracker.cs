using UnityEngine;

//! @class		AnalyticsStatsTracker
//! @brief		Keeps track of stats used by the analytics throughout the game. The stats get
//!				wiped once a mission is over, therefore they must be pulled out of the tracker before
//!				they are reset. The tracker also generates mission and frontEnd ids for events which
//!				occur.
public class AnalyticsStatsTracker
{
	//! Enums.
	public enum ECount
	{
		ShieldUses,
		CannonUses,
		CannonUsesDualTouch,
		CannonUsesForceTouch,
		CarapaceUses,
	}

	//! Stats.
	private string m_generatedMissionID = string.Empty;
	private string m_generatedFrontEndID = string.Empty;
	private string m_patrolEnvironmentID = string.Empty;
	private string m_generatedTutorialID = string.Empty;
	private int m_shieldUses = 0;
	private int m_cannonUses = 0;
	private int m_carapaceUses = 0;
	private int m_overheatCount = 0;
	/// <summary>
	/// Per-mission counters; ResetStats clears them when a mission starts or ends, so read them
	/// before that happens.
	/// </summary>
	private int m_killCount = 0;
	private int m_destructibleCount = 0;
	private int m_checkpointID = 0;
	private int m_timeSinceLastOverheat = 0;
	private int m_stubberKillsWithoutRelease = 0;
	private int m_cannonUsesDualTouch = 0;
	private int m_cannonUsesForceTouch = 0;
	private System.DateTime m_lastOverheatTime = System.DateTime.MinValue;
	private int m_timeSinceAppStart = 0;
	private int m_timeSinceLastPause = 0;
	private System.DateTime m_lastPausedTime = System.DateTime.MinValue;
	private System.DateTime m_tutorialStartedTime = System.DateTime.MinValue;
	private System.DateTime m_tutorialCompletedTime = System.DateTime.MinValue;
	private System.DateTime m_videoAdStartedTime = System.DateTime.MinValue;
	private System.DateTime m_videoAdFinishedTime = System.DateTime.MinValue;
	private bool m_videoAdFinished = false;

	//! Vars for calculating actual framerate (to remove device boost)
	private float m_sumOfFramerateSamples = 0;
	private int m_numFramerateSamples = 0;
	private float m_maxFramerateSampled = 0;
	/// <summary>
	/// OnLevelStarted sets the minimum to float.MaxValue, so it reads as MaxValue until the first
	/// sample comes in.
	/// </summary>
	private float m_minFramerateSampled = 0;

	//! mission loading stats
	private bool m_isLoadingMission = false;
	private float m_missionLoadingTime = 0;
	private float m_missionLoadingStartTime = 0;

	//! @fn			OnAttackableKilled
	//! @param		attackInfo		AttackInfo for the attack that killed the object, can be null.
	//! @param		attackable		The object that has been killed.
	//! @brief		Updates the stat trackers based on the killed object.
	public void OnAttackableKilled(AttackInfo attackInfo, AttackableObject attackable)
	{
		// Object without attacker killed.
		if (attackInfo == null &&
			attackable.IsFriendly() == false &&
			attackable.Faction != FactionType.DestructibleObject)
		{
			// Deaths with no attack info count as kills only when the victim is neither friendly
			// nor a destructible object.
			m_killCount++;
		}
		else if (attackInfo != null && attackInfo.Source == AttackSource.Player)
		{
			// Get the type of the victim.
			if (attackable is AttackableSemiDestructibleScenery)
			{
				m_destructibleCount++;
			}
			else if (attackable is AttackableSceneryItem)
			{
				m_destructibleCount++;
			}
			else
			{
				m_killCount++;
			}
		}
	}

	//! @fn			OnEndBasicShooting
	//! @brief		Called when basic cannon shooting is ended.
	public void OnEndBasicShooting()
	{
		m_stubberKillsWithoutRelease = 0;
	}

	//! @fi			Count
	//! @brief		Mark one of the incremental counters to count.
	public void Count(ECount count)
	{
		switch (count)
		{
		case ECount.ShieldUses:			m_shieldUses++;
			break;

		case ECount.CannonUses:			m_cannonUses++;
			break;

		case ECount.CannonUsesDualTouch: m_cannonUsesDualTouch++;
			break;

		case ECount.CannonUsesForceTouch: m_cannonUsesForceTouch++;
			break;

		case ECount.CarapaceUses:		m_carapaceUses++;
			break;
		}
	}

	//! @fn			OnOverheat
	//! @brief		Called when the cannon has overheated.
	public void OnOverheat()
	{
		m_overheatCount++;

		// Update time since last overheat.
		System.DateTime currentTime = PTAntiCheatTime.GetDeviceDateTimeUTC();

		// Update the time since the last overheat occured.
		if (m_lastOverheatTime != System.DateTime.MinValue)
		{
			System.TimeSpan deltaTime = currentTime - m_lastOverheatTime;
			// The gap is only set from the second overheat on; after the first overheat of a
			// mission it stays 0.
			m_timeSinceLastOverheat = (int)deltaTime.TotalSeconds;
		}

		// Reset stubber kills for 'stubberKillsWithoutRelease'
		m_stubberKillsWithoutRelease = 0;

		// Update the last overheat time.
		m_lastOverheatTime = currentTime;
	}

	public void OnLevelStarted()
	{
		// Stats are cleared first, so anything left over from an unfinished mission is dropped.
		ResetStats();

		// Mission id.
		if (string.IsNullOrEmpty(m_generatedMissionID) == true)
		{
			// An existing mission id is kept, so a restart carries the same id until OnLevelEnded
			// or ResetGeneratedMissionID clears it.
			m_generatedMissionID = Analytics.GenerateID();
		}

		// Environment id.
		GameData gameData = GameData.GetInstance();
		GameDataLevel level = gameData.GetSelectedLevel();

		// Patrol.
		GameDataPatrol patrol = level.GetChallenge(0) as GameDataPatrol;

		// Period challenge.
		GameDataPeriodicChallengeBase periodChallenge = gameData.GetActivePeriodicChallenge();

		// Patrol data wins over a periodic challenge; if neither applies, the environment id stays
		// empty from the reset.
		if (patrol != null)
		{
			// Get Patrol ID.
			GameDataPatrolEnvironment patrolEnv = patrol.GetPatrolEnvironment();

			if (patrolEnv != null)
			{
				m_patrolEnvironmentID = patrolEnv.GetEnvID();
			}
		}
		else if (periodChallenge != null &&
			periodChallenge.IsChallengeEnterable() == true)
		{
			// Challenge data.
			m_patrolEnvironmentID = periodChallenge.GetEnvironment();
		}

		// Framerate tracking
		m_sumOfFramerateSamples = 0;
		m_numFramerateSamples = 0;
		m_maxFramerateSampled = 0;
		m_minFramerateSampled = float.MaxValue;
	}

	//! @fn			OnLevelEnded
	//! @brief		Called when a mission is ended by the player.
	public void OnLevelEnded()
	{
		ResetStats();
		m_generatedMissionID = string.Empty;
	}

	public void OnFrontEndEntered()
	{
		m_generatedFrontEndID = Analytics.GenerateID();
	}

	//! @fn			OnApplicationPause
	//! @brief		Called when the application pauses.
	public void OnApplicationPause()
	{
		UpdateSystemTime(true);
	}

	//! @fn			OnApplicationResume
	//! @brief		Called when the application resumes.
	public void OnApplicationResume()
	{
		UpdateSystemTime(false);
	}

	//! @fn			OnApplicationQuit
	//! @brief		Called when the application ends.
	public void OnApplicationQuit()
	{
		UpdateSystemTime(true);
	}

	//! @fn			OnTutorialStarted
	//! @brief		Called when the tutorial starts.
	public void OnTutorialStarted()
	{
		m_tutorialStartedTime = PTAntiCheatTime.GetDeviceDateTimeUTC();
		m_generatedTutorialID = Analytics.GenerateID();
	}

	//! @fn			OnTutorialCompleted
	//! @brief		Called when the tutorial has completed.
	public void OnTutorialCompleted()
	{
		m_tutorialCompletedTime = PTAntiCheatTime.GetDeviceDateTimeUTC();
	}

	//! @fn			OnVideoAdvertStarted
	//! @brief		Called when the video add starts.
	public void OnVideoAdvertStarted()
	{
		m_videoAdStartedTime = PTAntiCheatTime.GetDeviceDateTimeUTC();
		m_videoAdFinished = false;
	}

	//! @fn			OnVideoAdvertFinished
	//! @brief		Called when the video ad is finished.
	public void OnVideoAdvertFinished()
	{
		m_videoAdFinishedTime = PTAntiCheatTime.GetDeviceDateTimeUTC();
		m_videoAdFinished = true;
	}
	public void OnVideoAdvertClosed()
	{
		if (m_videoAdFinished == false)
		{
			// An ad closed before it finished gets its end time set now, so the watched time only
			// covers what was actually shown.
			m_videoAdFinishedTime = PTAntiCheatTime.GetDeviceDateTimeUTC();
		}
	}

	//! @fn			UpdateSystemTime
	//! @param		gamePaused	Is the game being paused or resumed?
	//! @brief		Updates the time since the application started and since the last pause.
	private void UpdateSystemTime(bool gamePaused)
	{
		// Update system time.
		System.DateTime currentTime = PTAntiCheatTime.GetDeviceDateTimeUTC();

		// Updates timespans.
		if (m_lastPausedTime != System.DateTime.MinValue)
		{
			System.TimeSpan deltaTime = currentTime - m_lastPausedTime;

			if (gamePaused)
			{
				// Time since app start only grows when a pause arrives, so time spent paused
				// before a resume is not added to it.
				m_timeSinceAppStart += (int)deltaTime.TotalSeconds;
			}
			m_timeSinceLastPause = (int)deltaTime.TotalSeconds;

			// If users set time on the device back, delta time can be negative.
			m_timeSinceLastPause = System.Math.Max(0, m_timeSinceLastPause);
		}
		else
		{
			// On the first call there is no earlier pause time, so the engine's realtime since
			// startup is used as the base.
			m_timeSinceAppStart = (int)Time.realtimeSinceStartup;
		}

		m_lastPausedTime = currentTime;
	}

	//! @fn			ResetStats
	//! @brief		Resets the stats for a new mission.
	private void ResetStats()
	{
		// Counters.
		m_shieldUses = 0;
		m_cannonUses = 0;
		m_cannonUsesForceTouch = 0;
		m_cannonUsesDualTouch = 0;
		m_carapaceUses = 0;
		m_overheatCount = 0;
		m_killCount = 0;
		m_destructibleCount = 0;
		m_checkpointID = 0;
		m_timeSinceLastOverheat = 0;

		// Times.
		m_lastOverheatTime = System.DateTime.MinValue;
		m_patrolEnvironmentID = string.Empty;
	}

	//! @fn			OnCheckpointReached
	//! @brief		Called when a checkpoint is reached.
	public void OnCheckpointReached()
	{
		m_checkpointID++;
	}

	//! @fn			GetTutorialTimeInSeconds
	//! @brief		Returns the time taken to complete the tutorial.
	public int GetTutorialTimeInSeconds()
	{
		// Get the timespan it took to complete the tutorial.
		System.TimeSpan deltaTime = m_tutorialCompletedTime - m_tutorialStartedTime;
	
		// A negative span, such as from changing the device clock, is reported as 0 seconds.
		return (int)(System.Math.Max(0.0, deltaTime.TotalSeconds));
	}

	//! @fn			GetVideoAdvertWatchedTimeInSeconds
	//! @brief		Returns the time having the video advert has been watched.
	public int GetVideoAdvertWatchedTimeInSeconds()
	{
		// Get the timespan it took to watch the video ad.
		System.TimeSpan deltaTime = m_videoAdFinishedTime - m_videoAdStartedTime;
	
		return (int)(System.Math.Max(0.0, deltaTime.TotalSeconds));
	}

	//! @fn			GetGeneratedMissionID
	//! @brief		Returns the id used to identify the mission since entering the game.
	public string GetGeneratedMissionID()
	{
		return m_generatedMissionID;
	}

	//! @fn			ResetGeneratedMissionID
	//! @brief		Wipes the generated mission id so new one can be created.
	public void ResetGeneratedMissionID()
	{
		m_generatedMissionID = string.Empty;
	}

	//! @fn			GetGeneratedFrontEndID
	//! @brief		Returns the id used to identify the front end since entering it.
	public string GetGeneratedFrontEndID()
	{
		return m_generatedFrontEndID;
	}

	//! @fn			GetGeneratedTutorialID
	//! @brief		Returns the id used to identify the tutorial since entering the game.
	public string GetGeneratedTutorialID()
	{
		return m_generatedTutorialID;
	}

	//! @fn			GetShieldUses
	//! @brief		Returns the number of times the shields were used.
	public int GetShieldUses()
	{
		return m_shieldUses;
	}

	//! @fn			GetCannonUses
	//! @brief		Returns the number of times the cannon was used.
	public int GetCannonUses()
	{
		return m_cannonUses;
	}

	//! @fn			GetCarapaceUses
	//! @brief		Returns the number of times the carapace was used.
	public int GetCarapaceUses()
	{
		return m_carapaceUses;
	}

	//! @fn			GetCannonUsesDualTouch
	//! @brief		Returns the number of times the cannon was used by dual touch.
	public int GetCannonUsesDualTouch()
	{
		return m_cannonUsesDualTouch;
	}

	//! @fn			GetCannonUsesForceTouch
	//! @brief		Returns the number of times the cannon was used by force touch. 
	public int GetCannonUsesForceTouch()
	{
		return m_cannonUsesForceTouch;
	}

	//! @fn			GetKills
	//! @brief		Returns the number of kills.
	public int GetKills()
	{
		return m_killCount;
	}

	//! @fn			GetOverheats
	//! @brief		Returns the number of overheats.
	public int GetOverheats()
	{
		return m_overheatCount;
	}

	//! @fn			GetDestructibles
	//! @brief		Returns the number of destructibles destroyed.
	public int GetDestructibles()
	{
		return m_destructibleCount;
	}

	//! @fn			GetCheckpointID
	//! @brief		Returns the current checkpoint id.
	public int GetCheckpointID()
	{
		return m_checkpointID;
	}

	//! @fn			GetTimeSinceLastOverheat
	//! @brief		Returns the time between the last two overheats.
	public int GetTimeSinceLastOverheat()
	{
		return m_timeSinceLastOverheat;
	}

	//! @fn			GetTimeSinceAppStart
	//! @brief		Returns the time since the application last started.
	public int GetTimeSinceAppStart()
	{
		return m_timeSinceAppStart;
	}
		
	//! @fn			GetTimeSinceLastPause
	//! @brief		Returns the time since the application was last paused.
	public int GetTimeSinceLastPause()
	{
		return m_timeSinceLastPause;
	}

	//! @fn			GetStubberKillsWithoutRelease
	//! @brief		Returns the number of kills with stubber since the last trigger release.
	public int GetStubberKillsWithoutRelease()
	{
		return m_stubberKillsWithoutRelease;
	}

	//! @fn			GetPatrolEnvironmentID
	//! @brief		Returns the current environment id.
	public string GetPatrolEnvironmentID()
	{
		return m_patrolEnvironmentID;
	}

	public bool IsVideoAdvertFinished()
	{
		return m_videoAdFinished;
	}

	//! @fn			AddFramerateSample
	//! @brief		Add a framerate sample to compare to device report value.
	public void AddFramerateSample(float fps)
	{
		m_sumOfFramerateSamples += (float)fps;
		m_numFramerateSamples += 1;
		m_maxFramerateSampled = Mathf.Max(m_maxFramerateSampled, fps);
		m_minFramerateSampled = Mathf.Min(m_minFramerateSampled, fps);
	}

	public float GetAvgFramerateDuringMission()
	{
		// With no samples this divides 0 by 0 and returns NaN.
		float avgFramerate = m_sumOfFramerateSamples / (float)m_numFramerateSamples;
		return avgFramerate;
	}

	public float GetMinFramerateDuringMission()
	{
		return m_minFramerateSampled;
	}

	public float GetMaxFramerateDuringMission()
	{
		return m_maxFramerateSampled;
	}

	public void OnMissionLoadingStart()
	{
		m_isLoadingMission = true;
		m_missionLoadingStartTime = RealTime.time;
	}

	public void OnMissionLoadingComplete()
	{
		if (m_isLoadingMission)
		{
			m_isLoadingMission = false;
			// A loading time is only recorded after a matching start, so duplicate completes do
			// not overwrite it.
			m_missionLoadingTime = RealTime.time - m_missionLoadingStartTime;
		}
	}

	public float GetMissionLoadingTime()
	{
		return m_missionLoadingTime;
	}
}
