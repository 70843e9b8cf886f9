using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class HostTests
{
	const int k_frames = 3000;

	// A returning player (name entered, saved): the boot from the Preloader ends on Home.
	[Fact]
	public void BootOfAReturningPlayerReachesHome()
	{
		string data = Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		EnginePlayer.PersistentDataPath = data;
		StringWriter log = new StringWriter();
		try
		{
			GameData.GetInstance().ResetToDefaults();
			GameData.GetInstance().GetPlayerData().SetDoneNameEntry();
			GameData.GetInstance().SaveGameNow();
			// As a new start does: the player's data comes from the save.
			GameData.GetInstance().LoadGame();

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
