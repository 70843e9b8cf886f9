using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class HostTests
{
	const int k_frames = 3000;

	[Fact(Skip = "The boot chain (Preloader, Global, LoadingScreen, FrontEnd, GameData, PTUIScreenManager, UIScreen_Home) is still in src-pending.txt")]
	public void BootFromThePreloaderReachesHome()
	{
		string data = Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));
		StringWriter log = new StringWriter();
		try
		{
			bool home = Boot.Run(data, k_frames, log);

			Assert.True(home, log.ToString());
			Assert.Equal(0, EnginePlayer.ExceptionCount);
		}
		finally
		{
			EnginePlayer.Reset();
			Directory.Delete(data, true);
		}
	}
}
