// The start: `dotnet run --project host [-- --data <folder>] [--frames <n>]`. Runs the boot, then the
// player's actions from standard input; the exit code is 1 when a script threw, no screen came up or an
// action named nothing it could call, else 0.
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

			bool ok;
			try
			{
				ok = Boot.Run(data, frames, Console.In, Console.Out);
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
			if (!ok)
			{
				Console.Error.WriteLine(Boot.Screen == null ? "no screen was active after " + frames + " frames" : "an action named nothing it could call");
				return 1;
			}
			Console.WriteLine("the screen is " + Boot.Screen + "; the save is in " + data);
			return 0;
		}
	}
}
