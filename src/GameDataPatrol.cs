using UnityEngine;
using System;
using System.Xml;

/// <summary>
/// A patrol slot: a challenge whose content (seed, environment, enemy level) is drawn anew each
/// time it has recharged. Completing it starts the recharge (CoreValues Patrols.RechargeTime, in
/// minutes); once recharged it needs a Refresh, which draws the next patrol. The first
/// Patrols.AmountOfInitialPatrols patrols drawn are initial patrols, at a fixed enemy level.
/// </summary>
public class GameDataPatrol : GameDataChallenge
{
	public enum EPatrolLockedReason
	{
		None,
		CampaignProgression_1,
		CampaignProgression_2,
		VIPLevel2,
		VIPLevel3
	}

	public GameDataPatrol(GameDataLevel level, XmlElement xml) : base(level, xml)
	{
	}

	public override void Load(PTKeyValueStore kvs, string challengeId)
	{
		base.Load(kvs, challengeId);

		// A load replaces the patrol drawn before, so the environment it held is free again.
		GameDataPatrolEnvironment heldEnv = GetPatrolEnvironment();
		if (heldEnv != null)
		{
			heldEnv.SetUsed(false);
		}

		m_seed = kvs.GetInt(challengeId + ".patrolSeed", 0);
		m_environmentIndex = kvs.GetInt(challengeId + ".patrolEnv", -1);
		m_threatBand = kvs.GetInt(challengeId + ".patrolThreat", 0);
		m_patrolEnemyLevel = kvs.GetInt(challengeId + ".patrolEnemyLevel", m_enemyLevel);
		m_rechargedAt = kvs.GetDateTime(challengeId + ".patrolRechargedAt", DateTime.MinValue);
		m_needsRefresh = kvs.GetBool(challengeId + ".patrolNeedsRefresh", true);
		m_attemptCount = kvs.GetInt(challengeId + ".patrolAttempts", 0);
		m_isInitialPatrol = kvs.GetBool(challengeId + ".patrolInitial", false);

		GameDataPatrolEnvironment env = GetPatrolEnvironment();
		if (env != null)
		{
			env.SetUsed(true);
			GetLevel().OverrideEnvironment(env.GetEnvScene());
		}
		SetAppropriateEnemyLevel();
	}

	public override void Save(PTKeyValueStore kvs, string challengeId)
	{
		base.Save(kvs, challengeId);

		kvs.SetInt(challengeId + ".patrolSeed", m_seed);
		kvs.SetInt(challengeId + ".patrolEnv", m_environmentIndex);
		kvs.SetInt(challengeId + ".patrolThreat", m_threatBand);
		kvs.SetInt(challengeId + ".patrolEnemyLevel", m_patrolEnemyLevel);
		kvs.SetDateTime(challengeId + ".patrolRechargedAt", m_rechargedAt);
		kvs.SetBool(challengeId + ".patrolNeedsRefresh", m_needsRefresh);
		kvs.SetInt(challengeId + ".patrolAttempts", m_attemptCount);
		kvs.SetBool(challengeId + ".patrolInitial", m_isInitialPatrol);
	}

	// Recharging ----------------------------------------------------------------------------------

	public bool HasRecharged()
	{
		return GetRechargeTimeRemaining() <= TimeSpan.Zero;
	}

	/// <summary>
	/// Zero once recharged.
	/// </summary>
	public TimeSpan GetRechargeTimeRemaining()
	{
		TimeSpan remaining = m_rechargedAt - PTAntiCheatTime.GetDeviceDateTimeUTC();
		return (remaining > TimeSpan.Zero) ? remaining : TimeSpan.Zero;
	}

	public void RechargeInstantly()
	{
		m_rechargedAt = PTAntiCheatTime.GetDeviceDateTimeUTC();
		GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// A completed patrol earns a patrol medal, recharges and is drawn anew; a failed one stays as
	/// it is, to be tried again.
	/// </summary>
	public void UpdatePatrolResult(bool completed)
	{
		if (!completed)
		{
			return;
		}
		GameData.GetInstance().GetPlayerData().IncPatrolMedals();
		m_rechargedAt = PTAntiCheatTime.GetDeviceDateTimeUTC().AddMinutes(CoreValues.Get().Patrols.RechargeTime);
		m_needsRefresh = true;
		m_isDebugPatrol = false;
		GameData.GetInstance().RequestSaveGame();
	}

	public bool NeedsRefresh()
	{
		return m_needsRefresh && HasRecharged();
	}

	/// <summary>
	/// Draws the next patrol: a new seed, an environment no other patrol holds, its threat and
	/// enemy level.
	/// </summary>
	public void Refresh()
	{
		GameData gameData = GameData.GetInstance();
		Patrols patrolValues = CoreValues.Get().Patrols;

		GameDataPatrolEnvironment oldEnv = GetPatrolEnvironment();
		if (oldEnv != null)
		{
			oldEnv.SetUsed(false);
		}

		m_isInitialPatrol = gameData.GetAmountOfInitialPatrolsSetup() < patrolValues.AmountOfInitialPatrols;
		if (m_isInitialPatrol)
		{
			gameData.IncreaseAmountOfInitialPatrolsSetup();
		}

		// Seed 0 would keep the patrol's random generator at zero.
		m_seed = UnityEngine.Random.Range(1, int.MaxValue);
		m_environmentIndex = gameData.GetRandomUnusedPatrolEnvironment(!m_isInitialPatrol);
		GameDataPatrolEnvironment env = GetPatrolEnvironment();
		env.SetUsed(true);
		GetLevel().OverrideEnvironment(env.GetEnvScene());

		m_threatBand = m_isInitialPatrol ? 0 : UnityEngine.Random.Range(0, patrolValues.EnemyLevel.Length);
		m_patrolEnemyLevel = m_isInitialPatrol ? patrolValues.InitialPatrolEnemyLevel : CalcEnemyLevel(patrolValues);

		m_attemptCount = 0;
		m_needsRefresh = false;
		SetAppropriateEnemyLevel();
		gameData.RequestSaveGame();
	}

	/// <summary>
	/// The player's level moved by the threat band's offset (Patrols.EnemyLevel), at least 1.
	/// </summary>
	private int CalcEnemyLevel(Patrols patrolValues)
	{
		int level = GameData.GetInstance().GetPlayerData().GetCurrentLevel() + patrolValues.EnemyLevel[m_threatBand];
		return Mathf.Max(1, level);
	}

	public void SetAppropriateEnemyLevel()
	{
		if (m_patrolEnemyLevel > 0)
		{
			m_enemyLevel = m_patrolEnemyLevel;
		}
	}

	// What the patrol is ---------------------------------------------------------------------------

	public GameDataPatrolEnvironment GetPatrolEnvironment()
	{
		if (m_environmentIndex < 0)
		{
			return null;
		}
		return GameData.GetInstance().GetPatrolEnvironment(m_environmentIndex);
	}

	public int GetSeed()
	{
		return m_seed;
	}

	public bool IsInitialPatrol()
	{
		return m_isInitialPatrol;
	}

	/// <summary>
	/// The sector's name: the environment's ID and a number from the seed, e.g. "RS-4817".
	/// </summary>
	public string GetObfuscatedName()
	{
		GameDataPatrolEnvironment env = GetPatrolEnvironment();
		if (env == null)
		{
			return GameText.Get(GetLevel().GetName());
		}
		return string.Format("{0}-{1:D4}", env.GetEnvID(), m_seed % 10000);
	}

	/// <summary>
	/// The text ID of the threat band, numbered from 1; bDescription asks for its longer form.
	/// </summary>
	public string GetThreatString(bool bDescription)
	{
		return string.Format("STR_PATROL_THREAT_{0}{1}", m_threatBand + 1, bDescription ? "_DESC" : string.Empty);
	}

	public int GetAttemptCount()
	{
		return m_attemptCount;
	}

	public void IncreaseAttemptCount()
	{
		m_attemptCount++;
	}

	public EPatrolLockedReason GetLockedReason()
	{
		return m_lockedReason;
	}

	public void SetLockedReason(EPatrolLockedReason reason)
	{
		m_lockedReason = reason;
	}

	public void SetMissionId(string missionId)
	{
		m_missionId = missionId;
	}

	// Debug patrols ---------------------------------------------------------------------------------

	/// <summary>
	/// Plays a chosen seed in a chosen environment, with the campaign progress taken as reaching
	/// progressionMaxLevel, until the patrol is next completed.
	/// </summary>
	public void SetDebugPatrolValues(int seed, string envID, string progressionMaxLevel)
	{
		m_isDebugPatrol = true;
		m_seed = seed;
		m_environmentIndex = GameData.GetInstance().GetPatrolEnvironmentFromEnvID(envID);
		m_debugProgressionMaxLevel = progressionMaxLevel;
	}

	public bool GetIsDebugPatrol()
	{
		return m_isDebugPatrol;
	}

	public string GetDebugProgressionMaxLevel()
	{
		return m_debugProgressionMaxLevel;
	}

	private int m_seed;
	private int m_environmentIndex = -1;
	private int m_threatBand;
	private int m_patrolEnemyLevel;
	private DateTime m_rechargedAt = DateTime.MinValue;
	private bool m_needsRefresh = true;
	private int m_attemptCount;
	private bool m_isInitialPatrol;
	private EPatrolLockedReason m_lockedReason = EPatrolLockedReason.None;
	private string m_missionId = string.Empty;
	private bool m_isDebugPatrol;
	private string m_debugProgressionMaxLevel = string.Empty;
}
