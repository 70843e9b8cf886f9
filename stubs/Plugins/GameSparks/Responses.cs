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
}
