// Stand-in for GameSparks (the game's server SDK): messages pushed by the server. No server is there, so
// no message ever arrives and the handlers set here are never called.
using System;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
	public class GSMessage : GSTypedResponse
	{
		public GSMessage(GSData data)
			: base(data)
		{
		}
	}

	public static class GSMessageHandler
	{
		public static Action<GSMessage> _AllMessages;
	}
}
