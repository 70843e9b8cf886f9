using System.Collections.Generic;

/// <summary>
/// A periodic challenge's reward tiers, best first. A tier's bound is a leaderboard place when
/// negative (-500: the top 500 players) and a percentage of the players otherwise (10: the top
/// 10%). Rewards holds the reward IDs each tier gives, in the same order.
/// </summary>
public class PeriodicChallengeRewards
{
	/// <summary>
	/// The texts GetTopPlayersString makes: a tier's bound ("Top 10%"), the same said of players
	/// ("Top 10% of players"), and who wins anything at all (the last tier's players).
	/// </summary>
	public enum StringType
	{
		TopX,
		TopXPlayers,
		TopNPlayersWin,
	}

	public List<float> Tiers = new List<float>();
	public List<List<string>> Rewards = new List<List<string>>();

	/// <summary>
	/// Reads "tiers" (numbers) and "rewards" (a list of lists of reward IDs).
	/// </summary>
	public void Init( Dictionary<string, object> json )
	{
		Tiers.Clear();
		Rewards.Clear();
		if ( json == null )
		{
			return;
		}

		foreach ( object tier in PeriodicChallengeData.ReadList( json, "tiers" ) )
		{
			Tiers.Add( System.Convert.ToSingle( tier, System.Globalization.CultureInfo.InvariantCulture ) );
		}

		foreach ( object tierRewards in PeriodicChallengeData.ReadList( json, "rewards" ) )
		{
			List<string> ids = new List<string>();
			List<object> list = tierRewards as List<object>;
			if ( list != null )
			{
				foreach ( object id in list )
				{
					ids.Add( System.Convert.ToString( id, System.Globalization.CultureInfo.InvariantCulture ) );
				}
			}
			Rewards.Add( ids );
		}
	}

	/// <summary>
	/// The text of the type for the tier (TopNPlayersWin always speaks of the last tier). Empty for
	/// a tier that isn't there.
	/// </summary>
	public string GetTopPlayersString( StringType type, int tierIdx = 0 )
	{
		if ( type == StringType.TopNPlayersWin )
		{
			tierIdx = Tiers.Count - 1;
		}
		if ( tierIdx < 0 || tierIdx >= Tiers.Count )
		{
			return string.Empty;
		}

		float bound = Tiers[tierIdx];
		bool places = bound < 0;
		string value = places ? ( (int)( -bound ) ).ToString() : bound.ToString( "0.##" );

		switch ( type )
		{
			case StringType.TopX:
				return string.Format( GameText.Get( places ? "STR_DAILY_TOP_X" : "STR_DAILY_TOP_X_PERCENT" ), value );
			case StringType.TopXPlayers:
				return string.Format( GameText.Get( places ? "STR_DAILY_TOP_X_PLAYERS" : "STR_DAILY_TOP_X_PERCENT_PLAYERS" ), value );
			default:
				return string.Format( GameText.Get( places ? "STR_DAILY_TOP_N_PLAYERS_WIN" : "STR_DAILY_TOP_N_PERCENT_PLAYERS_WIN" ), value );
		}
	}
}
