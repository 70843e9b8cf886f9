/*
 * Fills a challenge from one server JSON object. The ID is read directly, and def, state, rewards
 * and knight each come from their own sub-object. The static readers give an empty dictionary or
 * list for a missing or wrongly typed value, so each part's reader gets a non-null input.
 */
using System.Collections.Generic;

/// <summary>
/// One periodic challenge as the server sends it (JSON read into dictionaries): "challengeID",
/// and the parts "def", "knight" ({usePlayerKnight, level, quality}), "state" and "rewards".
/// </summary>
public class PeriodicChallengeData
{
	public string m_challengeID = string.Empty;
	public PeriodicChallengeDef m_ChallengeDef = new PeriodicChallengeDef();
	public PeriodicChallengeKnight m_ChallengeKnight = new PeriodicChallengeKnight();
	public PeriodicChallengeState m_ChallengeState = new PeriodicChallengeState();
	public PeriodicChallengeRewards m_ChallengeRewards = new PeriodicChallengeRewards();

	public void Init( Dictionary<string, object> json )
	{
		m_challengeID = PTJSONUtil.GetString( json, "challengeID", m_challengeID );
		m_ChallengeDef.Init( ReadDictionary( json, "def" ) );
		m_ChallengeState.Init( ReadDictionary( json, "state" ) );
		m_ChallengeRewards.Init( ReadDictionary( json, "rewards" ) );

		Dictionary<string, object> knight = ReadDictionary( json, "knight" );
		// Unlike level and quality, a missing usePlayerKnight resets to true instead of keeping
		// the current value.
		m_ChallengeKnight.UsePlayerKnight = PTJSONUtil.GetBool( knight, "usePlayerKnight", true );
		m_ChallengeKnight.Level = PTJSONUtil.GetInt( knight, "level", m_ChallengeKnight.Level );
		m_ChallengeKnight.Quality = ReadEnum( knight, "quality", m_ChallengeKnight.Quality );
	}

	// Reading the server's JSON: a missing or unreadable value gives the default.

	public static Dictionary<string, object> ReadDictionary( Dictionary<string, object> json, string key )
	{
		object value;
		// Returns the dictionary held in json itself, so changes to it show in json.
		if ( json != null && json.TryGetValue( key, out value ) )
		{
			Dictionary<string, object> dictionary = value as Dictionary<string, object>;
			if ( dictionary != null )
			{
				return dictionary;
			}
		}
		// A fresh empty dictionary when json is null or the key is missing or not an object.
		return new Dictionary<string, object>();
	}

	public static List<object> ReadList( Dictionary<string, object> json, string key )
	{
		object value;
		if ( json != null && json.TryGetValue( key, out value ) )
		{
			List<object> list = value as List<object>;
			if ( list != null )
			{
				return list;
			}
		}
		return new List<object>();
	}

	public static T ReadEnum<T>( Dictionary<string, object> json, string key, T defaultValue ) where T : struct
	{
		T result;
		string text = PTJSONUtil.GetString( json, key, null );
		// Enum.TryParse is case-sensitive here and also takes numeric text, which can give a value
		// no member names.
		if ( text != null && System.Enum.TryParse( text, out result ) )
		{
			return result;
		}
		return defaultValue;
	}
}
