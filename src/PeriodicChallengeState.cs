using System;
using System.Collections.Generic;

/// <summary>
/// Where a periodic challenge stands on the server: whether it runs, the current event (its index,
/// leaderboard, environment, seed and end), and the events before it, newest last, each as
/// "leaderboard.environment.challenge".
/// </summary>
public class PeriodicChallengeState
{
	public bool Active;
	public int ChallengeIndex;
	public string LeaderboardID = string.Empty;
	public string Environment = string.Empty;
	public int Seed;
	public DateTime EndTime = DateTime.MinValue;
	public List<string> History = new List<string>();

	/// <summary>
	/// endTime is seconds since 1970 (UTC).
	/// </summary>
	public void Init( Dictionary<string, object> json )
	{
		Active = PTJSONUtil.GetBool( json, "active", Active );
		ChallengeIndex = PTJSONUtil.GetInt( json, "index", ChallengeIndex );
		LeaderboardID = PTJSONUtil.GetString( json, "leaderboardID", LeaderboardID );
		Environment = PTJSONUtil.GetString( json, "environment", Environment );
		Seed = PTJSONUtil.GetInt( json, "seed", Seed );

		long endSeconds = PTJSONUtil.GetLong( json, "endTime", 0 );
		EndTime = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ).AddSeconds( endSeconds );

		History.Clear();
		foreach ( object entry in PeriodicChallengeData.ReadList( json, "history" ) )
		{
			History.Add( Convert.ToString( entry, System.Globalization.CultureInfo.InvariantCulture ) );
		}
	}
}
