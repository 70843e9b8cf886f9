using System;
using System.IO;
using System.Linq;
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
			HostRun.Returning();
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

[Collection("Engine")]
public class DailyRewardsLaterDaysTests
{
	// A day after today's reward was claimed (the game's own clock shift), Home shows the next day's
	// reward, which is claimed.
	[Fact]
	public void TheNextDaysRewardIsClaimedOnceTheDayChanges()
	{
		HostRun.FromBoot(true, Scenes.HomeScreen, log =>
		{
			HostRun.Act(log, "UIDialog_DailyRewards.UI_ClaimRewardPressed", "frames 200", "UIScreen_OpenSalvage.ContinueButtonPressed");
			GameData game = GameData.GetInstance();
			int helms = game.GetInventory().GetItemListForSlot(ItemSlot.Helm).Count;

			DailyRewards.GetInstance().DEV_AdditionalHours = 24;
			HostRun.Act(log, "UIActions.GoToScreen Settings", "UIActions.GoToScreen Home", "UIDialog_DailyRewards.UI_ClaimRewardPressed", "frames 200", "UIScreen_OpenSalvage.ContinueButtonPressed");

			Assert.Equal(2, game.GetPlayerData().DR_GetLastRewardIndex_Reg());
			Assert.Equal(helms + 1, game.GetInventory().GetItemListForSlot(ItemSlot.Helm).Count);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// Today's reward claimed, the player leaves the app: the daily reward's reminder is scheduled.
	[Fact]
	public void LeavingAfterTodaysClaimSchedulesTheDailyRewardReminder()
	{
		HostRun.FromBoot(true, Scenes.HomeScreen, log =>
		{
			foreach (UTNotifications.ScheduledNotification left in UTNotifications.Manager.Instance.ScheduledNotifications.ToList())
			{
				UTNotifications.Manager.Instance.CancelNotification(left.id);
			}
			HostRun.Act(log, "UIDialog_DailyRewards.UI_ClaimRewardPressed", "frames 200", "UIScreen_OpenSalvage.ContinueButtonPressed", "pause", "resume");

			Assert.Contains(UTNotifications.Manager.Instance.ScheduledNotifications, n => n.notificationProfile == "dailyreward");
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// A player who becomes VIP after claiming today's reward is shown today's VIP reward back from the
	// VIP screen (whose rows highlight the player's level), and claims it. The dialog, both times, and
	// the VIP screen show all their texts.
	[Fact]
	public void APlayerWhoBecomesVIPClaimsTodaysVIPRewardBackFromTheVIPScreen()
	{
		HostRun.FromBoot(true, Scenes.HomeScreen, log =>
		{
			NoMissingText(PTUIDialogManager.GetActiveDialog());
			HostRun.Act(log, "UIDialog_DailyRewards.UI_ClaimRewardPressed", "frames 200", "UIScreen_OpenSalvage.ContinueButtonPressed");
			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			player.AddVIPTokens(5);
			int ingots = player.GetCurrency(ECurrencyType.Hard);

			HostRun.Act(log, "UIActions.GoToScreen VIP");
			NoMissingText(UnityEngine.Object.FindObjectOfType<UIScreen_VIP>());
			HostRun.Act(log, "UIScreen_VIP.UI_PlayerHitsBackOrOK");
			NoMissingText(PTUIDialogManager.GetActiveDialog());
			HostRun.Act(log, "UIDialog_DailyRewards.UI_ClaimRewardPressed", "frames 200", "UIScreen_OpenSalvage.ContinueButtonPressed");

			Assert.Equal(1, player.DR_GetLastRewardIndex_VIP());
			Assert.Equal(ingots + 5, player.GetCurrency(ECurrencyType.Hard));
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	static void NoMissingText(Component shown)
	{
		Assert.DoesNotContain(shown.GetComponentsInChildren<TMPro.TextMeshProUGUI>(), t => t.text.Contains(PTText.k_missingText));
	}

	// Once the starter week is claimed, a player not signed in is asked to connect (the server
	// settings enable daily rewards): Connect goes to the sign-in screen and asks again a day later,
	// as Not now does; Never asks no more.
	[Fact]
	public void AfterTheStarterWeekTheRewardAsksToConnect()
	{
		HostRun.FromHome(log =>
		{
			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			player.DR_SetLastRewardIndex_Reg(7);
			player.DR_SetNextQueryTimeInSeconds(0);
			DailyRewards.GetInstance().OnLoadNewSaveGame();
			HostRun.Act(log, "UIActions.GoToScreen Settings", "UIActions.GoToScreen Home", "UIDialog_DailyRewards.UI_ConnectPressed");
			Assert.Equal("SocialLogin", Boot.Screen);

			HostRun.Act(log, "UIActions.GoToScreen Home");
			Assert.Null(PTUIDialogManager.GetActiveDialog());
			DailyRewards.GetInstance().DEV_AdditionalHours = 25;
			HostRun.Act(log, "UIActions.GoToScreen Settings", "UIActions.GoToScreen Home", "UIDialog_DailyRewards.UI_NotNowPressed");
			DailyRewards.GetInstance().DEV_AdditionalHours = 50;
			HostRun.Act(log, "UIActions.GoToScreen Settings", "UIActions.GoToScreen Home", "UIDialog_DailyRewards.UI_NeverPressed");
			Assert.Equal(int.MaxValue, player.DR_GetNextConnectReminderTime());
			Assert.Equal(7, player.DR_GetLastRewardIndex_Reg());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}
}
