using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DailyRewardsTests
{
	// A returning player's start fed the README's example (host/returning-player.txt): Home shows the
	// daily-rewards dialog, today's reward (a helm) claimed lands in the inventory through the salvage
	// screen, and on Wargear it is equipped; the save keeps the claim.
	[Fact]
	public void TheReturningPlayerExampleClaimsTodaysRewardAndEquipsIt()
	{
		string data = HostRun.NewDataFolder();
		StringWriter log = new StringWriter();
		try
		{
			GameData game = GameData.GetInstance();
			game.ResetToDefaults();
			game.GetPlayerData().SetDoneNameEntry();
			game.SaveGameNow();
			game.LoadGame();
			InventoryItem worn = game.GetInventory().GetEquippedItem(ItemSlot.Helm);
			int helms = game.GetInventory().GetItemListForSlot(ItemSlot.Helm).Count;
			string example = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "returning-player.txt"));

			bool ok = Boot.Run(data, HostRun.k_frames, new StringReader(example), log);

			Assert.True(ok, log.ToString());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
			Assert.Equal(helms + 1, game.GetInventory().GetItemListForSlot(ItemSlot.Helm).Count);
			Assert.True(!ReferenceEquals(worn, game.GetInventory().GetEquippedItem(ItemSlot.Helm)), log.ToString());
			game.LoadGame();
			Assert.Equal(1, game.GetPlayerData().DR_GetLastRewardIndex_Reg());
		}
		finally
		{
			HostRun.End(data);
		}
	}
}
