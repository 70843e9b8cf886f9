// The start: `dotnet run --project host [-- --data <folder>] [--frames <n>]`. Runs the boot; the exit
// code is 0 when Home came up with no exception, 1 otherwise.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		const int k_defaultFrameLimit = 3000;

		public static int Main(string[] args)
		{
			string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-host");
			int frames = k_defaultFrameLimit;
			for (int i = 0; i < args.Length; i += 2)
			{
				if (args[i] == "--data" && i + 1 < args.Length)
				{
					data = args[i + 1];
				}
				else if (args[i] == "--frames" && i + 1 < args.Length && int.TryParse(args[i + 1], out frames))
				{
				}
				else
				{
					Console.Error.WriteLine("usage: host [--data <folder>] [--frames <n>]");
					return 2;
				}
			}

			bool home;
			try
			{
				home = Boot.Run(data, frames, Console.Out);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("the boot threw: " + e);
				return 1;
			}
			if (EnginePlayer.ExceptionCount > 0)
			{
				Console.Error.WriteLine(EnginePlayer.ExceptionCount + " exception(s) in the game's scripts (logged above)");
				return 1;
			}
			if (!home)
			{
				Console.Error.WriteLine("Home was not active after " + frames + " frames; the active screen is " + (Boot.Screen ?? "none") + " (the save is in " + data + ")");
				return 1;
			}
			Console.WriteLine("Home is active; the save is in " + data);
			return 0;
		}
	}
}
