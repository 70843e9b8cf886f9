// Stand-in for GameSparks (the game's server SDK): the requests the game sends itself. Each is built for
// real; no server is there, so Send answers with an error response on a later frame.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
	{
		public LogEventRequest()
			: base("LogEventRequest")
		{
		}

		public LogEventRequest SetEventKey(string eventKey)
		{
			request.AddString("eventKey", eventKey);
			return this;
		}

		public LogEventRequest SetEventAttribute(string key, string value)
		{
			request.AddString(key, value);
			return this;
		}

		public LogEventRequest SetEventAttribute(string key, long value)
		{
			request.AddNumber(key, value);
			return this;
		}

		public LogEventRequest SetEventAttribute(string key, GSData value)
		{
			request.AddObject(key, value);
			return this;
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}
	}

	public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
	{
		public FacebookConnectRequest()
			: base("FacebookConnectRequest")
		{
		}

		public FacebookConnectRequest SetAccessToken(string accessToken)
		{
			request.AddString("accessToken", accessToken);
			return this;
		}

		/// <summary>
		/// For the same reason, the AuthenticationResponse from a Facebook connect here always has
		/// errors and a null UserId, so no player is ever signed in through it.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AuthenticationResponse(response);
		}
	}

	public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
	{
		public AuthenticationRequest()
			: base("AuthenticationRequest")
		{
		}

		public AuthenticationRequest SetUserName(string userName)
		{
			request.AddString("userName", userName);
			return this;
		}

		public AuthenticationRequest SetPassword(string password)
		{
			request.AddString("password", password);
			return this;
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AuthenticationResponse(response);
		}
	}

	public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
	{
		public RegistrationRequest()
			: base("RegistrationRequest")
		{
		}

		public RegistrationRequest SetUserName(string userName)
		{
			request.AddString("userName", userName);
			return this;
		}

		public RegistrationRequest SetPassword(string password)
		{
			request.AddString("password", password);
			return this;
		}

		public RegistrationRequest SetDisplayName(string displayName)
		{
			request.AddString("displayName", displayName);
			return this;
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new RegistrationResponse(response);
		}
	}

	public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
	{
		public ChangeUserDetailsRequest()
			: base("ChangeUserDetailsRequest")
		{
		}

		public ChangeUserDetailsRequest SetDisplayName(string displayName)
		{
			request.AddString("displayName", displayName);
			return this;
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new ChangeUserDetailsResponse(response);
		}
	}

	public class PushRegistrationRequest : GSTypedRequest<PushRegistrationRequest, PushRegistrationResponse>
	{
		public PushRegistrationRequest()
			: base("PushRegistrationRequest")
		{
		}

		public PushRegistrationRequest SetPushId(string pushId)
		{
			request.AddString("pushId", pushId);
			return this;
		}

		public PushRegistrationRequest SetDeviceOS(string deviceOS)
		{
			request.AddString("deviceOS", deviceOS);
			return this;
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new PushRegistrationResponse(response);
		}
	}

	public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
	{
		public LeaderboardDataRequest()
			: base("LeaderboardDataRequest")
		{
		}

		public LeaderboardDataRequest SetLeaderboardShortCode(string shortCode)
		{
			request.AddString("leaderboardShortCode", shortCode);
			return this;
		}

		public LeaderboardDataRequest SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}

		public LeaderboardDataRequest SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse(response);
		}
	}

	public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
	{
		public AroundMeLeaderboardRequest()
			: base("AroundMeLeaderboardRequest")
		{
		}

		public AroundMeLeaderboardRequest SetLeaderboardShortCode(string shortCode)
		{
			request.AddString("leaderboardShortCode", shortCode);
			return this;
		}

		public AroundMeLeaderboardRequest SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AroundMeLeaderboardResponse(response);
		}
	}

	public class EndSessionRequest : GSTypedRequest<EndSessionRequest, EndSessionResponse>
	{
		public EndSessionRequest()
			: base("EndSessionRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new EndSessionResponse(response);
		}
	}
}
