using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A periodic challenge (an event) as the player sees it: the server's data, the player's attempts
/// (the first of each event free, later ones paid in hard currency unless an advert was watched),
/// the leaderboard rank, and the knight that plays it. Attempt counts belong to the current event
/// and start again with the next one; what attempts cost starts again each day.
/// </summary>
public class GameDataPeriodicChallengeBase
{
	/// <summary>
	/// How many events back "recently entered" looks at most.
	/// </summary>
	private const int k_maxRecentEvents = 3;

	/// <summary>
	/// Levels below the maximum at which the player is warned the event will lock.
	/// </summary>
	private const int k_levelWarningRange = 1;

	private PeriodicChallengeData m_data = new PeriodicChallengeData();
	private bool m_advertAttemptPending = false;

	public int LastChallengeIndexAvailable;
	public int AttemptCount;
	public int HardCurrencyAttemptCount;
	public int AdvertAttemptCount;
	public DateTime NextTimeResetCosts = DateTime.MinValue;
	public List<string> RecentlyEnteredEvents = new List<string>();

	/// <summary>
	/// The player's place on the leaderboard, the tier it falls in (1 the best, 0 none yet) and how
	/// many are ranked, as last reported.
	/// </summary>
	public int m_playerRank;
	public int m_rankTier;
	public int m_totalRanked;

	/// <summary>
	/// Set once the score of the attempt just ended has reached the leaderboard.
	/// </summary>
	public bool ScorePosted;

	public void Init( PeriodicChallengeData data )
	{
		m_data = data;
		LastChallengeIndexAvailable = data.m_ChallengeState.ChallengeIndex;
	}

	/// <summary>
	/// Takes the server's newer data; a new event starts the attempts again.
	/// </summary>
	public void RefreshPeriodicChallengeData( PeriodicChallengeData data )
	{
		m_data = data;
		UpdateEventAndCosts();
	}

	public PeriodicChallengeData GetChallengeData()
	{
		return m_data;
	}

	public string GetChallengeID()
	{
		return m_data.m_challengeID;
	}

	public int Seed
	{
		get { return m_data.m_ChallengeState.Seed; }
	}

	public string LeaderboardID
	{
		get { return m_data.m_ChallengeState.LeaderboardID; }
	}

	/// <summary>
	/// The level the event's knight plays at.
	/// </summary>
	public int Level
	{
		get { return m_data.m_ChallengeKnight.Level; }
	}

	public ItemQuality ItemQuality
	{
		get { return m_data.m_ChallengeKnight.Quality; }
	}

	public string GetEnvironment()
	{
		return m_data.m_ChallengeState.Environment;
	}

	public PeriodicChallengeSpecialType GetSpecialType()
	{
		return m_data.m_ChallengeDef.SpecialType;
	}

	public ItemSubType[] GetWeaponLoadout()
	{
		return m_data.m_ChallengeDef.Loadout;
	}

	public string GetLiveryID()
	{
		return m_data.m_ChallengeDef.LiveryID;
	}

	// =========================================================================
	// Time

	/// <summary>
	/// Until the event ends, by the server's time when known; negative once it has ended.
	/// </summary>
	public TimeSpan TimeRemaining
	{
		get { return m_data.m_ChallengeState.EndTime - GetNow(); }
	}

	public string GetFormattedTimeRemaining()
	{
		TimeSpan remaining = TimeRemaining;
		if ( remaining < TimeSpan.Zero )
		{
			remaining = TimeSpan.Zero;
		}
		return string.Format( GameText.Get( "STR_DATETIME_HMS" ), (int)remaining.TotalHours, remaining.Minutes, remaining.Seconds );
	}

	private static DateTime GetNow()
	{
		BackEnd backEnd = BackEnd.GetInstance();
		if ( backEnd.IsSyncedTimeValid() )
		{
			return backEnd.GetCurrentSyncedUTCTime();
		}
		return DateTime.UtcNow;
	}

	// =========================================================================
	// Entering

	/// <summary>
	/// The event runs and has time left.
	/// </summary>
	public bool IsChallengeEnterable()
	{
		return m_data.m_ChallengeState.Active && TimeRemaining > TimeSpan.Zero;
	}

	/// <summary>
	/// The event's time is up but the server hasn't closed it yet: its rewards are being worked out.
	/// </summary>
	public bool isProcessingRewards()
	{
		return m_data.m_ChallengeState.Active && TimeRemaining <= TimeSpan.Zero;
	}

	/// <summary>
	/// With the player's own knight, the player must be within the event's maximum level and gear
	/// rating; an event's own knight has no requirements.
	/// </summary>
	public bool DoesPlayerMeetRequirements()
	{
		if ( !m_data.m_ChallengeKnight.UsePlayerKnight )
		{
			return true;
		}

		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		return player.GetCurrentLevel() <= m_data.m_ChallengeDef.MaxLevel
			&& GameData.GetInstance().GetMainKnightState().CalcTotalGearScore() <= m_data.m_ChallengeDef.MaxGearRating;
	}

	/// <summary>
	/// The player may still enter, but is close to the event's maximum level.
	/// </summary>
	public bool ShouldWarnPlayerAboutLevel()
	{
		if ( !m_data.m_ChallengeKnight.UsePlayerKnight || !DoesPlayerMeetRequirements() )
		{
			return false;
		}
		int level = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
		return level >= m_data.m_ChallengeDef.MaxLevel - k_levelWarningRange;
	}

	/// <summary>
	/// Hard currency the next attempt costs: the first attempt of an event, and one paid for by an
	/// advert, cost nothing.
	/// </summary>
	public int GetReplayCost()
	{
		UpdateEventAndCosts();
		if ( AttemptCount == 0 || m_advertAttemptPending )
		{
			return 0;
		}

		List<int> costs = m_data.m_ChallengeDef.ReplayCosts;
		if ( costs.Count == 0 )
		{
			return 0;
		}
		return costs[Mathf.Min( HardCurrencyAttemptCount, costs.Count - 1 )];
	}

	public bool IsAdvertAttemptAvailable()
	{
		UpdateEventAndCosts();
		return !m_advertAttemptPending && AdvertAttemptCount < m_data.m_ChallengeDef.MaxAdvertAttempts;
	}

	/// <summary>
	/// The player watched an advert for the next attempt: it is counted now, so quitting before the
	/// attempt doesn't give the advert back.
	/// </summary>
	public void SetWatchedAdvertForAttempt()
	{
		AdvertAttemptCount++;
		m_advertAttemptPending = true;
		GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// The attempt starts: it is paid for (unless free or paid by an advert) and counted, and the
	/// event is marked entered.
	/// </summary>
	public void OnPeriodicChallengeLevelLoaded()
	{
		int cost = GetReplayCost();
		if ( m_advertAttemptPending )
		{
			m_advertAttemptPending = false;
		}
		else if ( cost > 0 )
		{
			GameData.GetInstance().GetPlayerData().SubtractCurrency( cost, ECurrencyType.Hard );
			HardCurrencyAttemptCount++;
		}

		AttemptCount++;
		ScorePosted = false;

		string eventIndex = m_data.m_ChallengeState.ChallengeIndex.ToString();
		if ( !RecentlyEnteredEvents.Contains( eventIndex ) )
		{
			RecentlyEnteredEvents.Add( eventIndex );
		}
		GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// Posts the attempt's score; the rank comes back with it.
	/// </summary>
	public void OnChallengeEnded( bool won )
	{
		ScorePosted = false;
		BackEnd.GetInstance().RequestPeriodicChallengeRankAndTierAndParticipantCountAndOptionallyPostScore( GetChallengeID(), m_data.m_ChallengeState.ChallengeIndex, OnScorePosted, ScoreData.GetInstance().GetScore() );
	}

	/// <summary>
	/// Entered in the current event or the given number of events before it.
	/// </summary>
	public bool WasRecentlyEntered( int eventsBack )
	{
		int current = m_data.m_ChallengeState.ChallengeIndex;
		for ( int i = 0; i < RecentlyEnteredEvents.Count; ++i )
		{
			int index;
			if ( int.TryParse( RecentlyEnteredEvents[i], out index ) && index <= current && index >= current - eventsBack )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Forgets events entered too long ago (and starts a new event's attempts, if one began).
	/// </summary>
	public void RemoveOldEntriesFromRecentlyEnteredEvents()
	{
		int current = m_data.m_ChallengeState.ChallengeIndex;
		RecentlyEnteredEvents.RemoveAll( entry =>
		{
			int index;
			return !int.TryParse( entry, out index ) || index < current - k_maxRecentEvents || index > current;
		} );
		UpdateEventAndCosts();
	}

	private void UpdateEventAndCosts()
	{
		int current = m_data.m_ChallengeState.ChallengeIndex;
		if ( current != LastChallengeIndexAvailable )
		{
			LastChallengeIndexAvailable = current;
			AttemptCount = 0;
			HardCurrencyAttemptCount = 0;
			AdvertAttemptCount = 0;
			m_advertAttemptPending = false;
			m_rankTier = 0;
			m_playerRank = 0;
			m_totalRanked = 0;
		}

		DateTime now = GetNow();
		if ( now >= NextTimeResetCosts )
		{
			HardCurrencyAttemptCount = 0;
			AdvertAttemptCount = 0;
			NextTimeResetCosts = now.Date.AddDays( 1 );
		}
	}

	// =========================================================================
	// Rank

	public void RequestRankRefresh()
	{
		BackEnd.GetInstance().RequestPeriodicChallengeRankAndTierAndParticipantCountAndOptionallyPostScore( GetChallengeID(), m_data.m_ChallengeState.ChallengeIndex, OnRankReceived );
	}

	public int GetLBRankTier()
	{
		return m_rankTier;
	}

	public void ResetRanksOnAccountChange()
	{
		m_rankTier = 0;
		m_playerRank = 0;
		m_totalRanked = 0;
	}

	private void OnRankReceived( int playerRank, int rankTier, int totalRanked, int score )
	{
		m_playerRank = playerRank;
		m_rankTier = rankTier;
		m_totalRanked = totalRanked;
	}

	private void OnScorePosted( int playerRank, int rankTier, int totalRanked, int score )
	{
		OnRankReceived( playerRank, rankTier, totalRanked, score );
		ScorePosted = true;
	}

	// =========================================================================
	// Knight and texts

	/// <summary>
	/// A copy of the player's knight, or the event's own knight: its level, its armour and weapons
	/// made from the event's seed and loadout, and its livery.
	/// </summary>
	public KnightState GetKnightState()
	{
		KnightState state = new KnightState();
		if ( m_data.m_ChallengeKnight.UsePlayerKnight )
		{
			state.CopyFrom( GameData.GetInstance().GetMainKnightState() );
			return state;
		}

		state.KnightName = GetFormattedEventName();
		state.Level = Level;
		GameData.GetInstance().GetInventory().GeneratePeriodicChallengeSpecialKnightInventory( m_data.m_ChallengeKnight, Seed, GetWeaponLoadout(), state );
		if ( !string.IsNullOrEmpty( GetLiveryID() ) )
		{
			state.ApplySpecialLivery( GetLiveryID() );
		}
		return state;
	}

	public string GetFormattedEventName()
	{
		return GameText.Get( m_data.m_ChallengeDef.NameID );
	}

	/// <summary>
	/// The description; a "{0}" in it takes the event knight's level.
	/// </summary>
	public string GetFormattedEventDescription()
	{
		return string.Format( GameText.Get( m_data.m_ChallengeDef.DescriptionID ), Level );
	}

	public string GetFormattedEventInfo()
	{
		return GameText.Get( m_data.m_ChallengeDef.InfoID );
	}

	/// <summary>
	/// Names an event by its leaderboard (a leaderboard ID, or a history entry starting with one):
	/// by date when the leaderboard ends in one (yyyyMMdd), else by its number. current names the
	/// event running now.
	/// </summary>
	public string GetFormattedChallengeNumberOrDateString( string leaderboardOrHistory, bool current = false )
	{
		string leaderboard = leaderboardOrHistory ?? string.Empty;
		int dot = leaderboard.IndexOf( '.' );
		if ( dot >= 0 )
		{
			leaderboard = leaderboard.Substring( 0, dot );
		}

		int digitsStart = leaderboard.Length;
		while ( digitsStart > 0 && char.IsDigit( leaderboard[digitsStart - 1] ) )
		{
			digitsStart--;
		}
		string digits = leaderboard.Substring( digitsStart );

		string value;
		DateTime date;
		if ( digits.Length == 8 && DateTime.TryParseExact( digits, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date ) )
		{
			value = date.ToString( "d", System.Globalization.CultureInfo.CurrentCulture );
			return string.Format( GameText.Get( current ? "STR_EVENT_CURRENT_DATE" : "STR_EVENT_DATE" ), value );
		}

		value = ( digits.Length > 0 ) ? digits : leaderboard;
		return string.Format( GameText.Get( current ? "STR_EVENT_CURRENT_NUMBER" : "STR_EVENT_NUMBER" ), value );
	}
}
