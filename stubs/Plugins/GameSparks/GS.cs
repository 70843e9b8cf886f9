// Stand-in for GameSparks (the game's server SDK): GS, the connection. No server is there: never available,
// never authenticated; requests are answered with an error on a later frame and no message ever arrives.
using System.Collections.Generic;

namespace GameSparks.Core
{
	public static class GS
	{
		public static bool Available
		{
			get { return false; }
		}

		public static bool Authenticated
		{
			get { return false; }
		}

		/// <summary>Called when the connection comes up or goes down; it never changes here.</summary>
		public static System.Action<bool> GameSparksAvailable;

		/// <summary>There is no server to connect to.</summary>
		public static void Reconnect()
		{
		}

		/// <summary>There is no connection to close.</summary>
		public static void Disconnect()
		{
		}

		/// <summary>The reply every request gets: errors saying the server is unavailable.</summary>
		internal static GSObject UnavailableReply(string responseType)
		{
			Dictionary<string, object> error = new Dictionary<string, object>();
			error["server"] = "unavailable";
			GSObject reply = new GSObject(responseType);
			reply.BaseData["error"] = error;
			return reply;
		}
	}
}
