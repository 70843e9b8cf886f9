// Stand-in for GameSparks (the game's server SDK): the responses, read from their data.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class AuthenticationResponse : GSTypedResponse
	{
		public AuthenticationResponse(GSData data)
			: base(data)
		{
		}

		public string UserId
		{
			get { return response.GetString("userId"); }
		}

		public string DisplayName
		{
			get { return response.GetString("displayName"); }
		}
	}

	public class LogEventResponse : GSTypedResponse
	{
		public LogEventResponse(GSData data)
			: base(data)
		{
		}
	}

	public class RegistrationResponse : GSTypedResponse
	{
		public RegistrationResponse(GSData data)
			: base(data)
		{
		}

		public string UserId
		{
			get { return response.GetString("userId"); }
		}

		public string DisplayName
		{
			get { return response.GetString("displayName"); }
		}
	}

	public class ChangeUserDetailsResponse : GSTypedResponse
	{
		public ChangeUserDetailsResponse(GSData data)
			: base(data)
		{
		}
	}

	public class PushRegistrationResponse : GSTypedResponse
	{
		public PushRegistrationResponse(GSData data)
			: base(data)
		{
		}
	}

	public class EndSessionResponse : GSTypedResponse
	{
		public EndSessionResponse(GSData data)
			: base(data)
		{
		}
	}

	/// <summary>One row of a leaderboard.</summary>
	public class LeaderboardData
	{
		private readonly GSData m_data;

		public LeaderboardData(GSData data)
		{
			m_data = data ?? new GSData();
		}

		public string UserId
		{
			get { return m_data.GetString("userId"); }
		}

		public string UserName
		{
			get { return m_data.GetString("userName"); }
		}

		public long? Rank
		{
			get { return m_data.GetLong("rank"); }
		}

		public long? GetNumberValue(string name)
		{
			return m_data.GetLong(name);
		}
	}

	public class LeaderboardDataResponse : GSTypedResponse
	{
		public LeaderboardDataResponse(GSData data)
			: base(data)
		{
		}

		/// <summary>The rows in "data"; none when the reply holds none.</summary>
		public System.Collections.Generic.IEnumerable<LeaderboardData> Data
		{
			get
			{
				System.Collections.Generic.List<GSData> rows = response.GetGSDataList("data") ?? new System.Collections.Generic.List<GSData>();
				foreach (GSData row in rows)
				{
					yield return new LeaderboardData(row);
				}
			}
		}
	}

	public class AroundMeLeaderboardResponse : LeaderboardDataResponse
	{
		public AroundMeLeaderboardResponse(GSData data)
			: base(data)
		{
		}
	}
}
