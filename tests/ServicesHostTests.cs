using System;
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using UnityEngine;
using UTNotifications;
using Xunit;

// The game's services run from the start: the back end and its server settings, analytics, sign-in,
// the reminders, store purchases and ads, each through the player's actions from Home.
[Collection("Engine")]
public class ServicesHostTests
{
	// The boot scene's back end inits its services and reads the server settings from the settings
	// server's files; they turn GameSparks on, so it makes its GameSparks. A friend tapped on the knight
	// screen asks it for the profile, which nobody signed in to GameSparks gets none of.
	[Fact]
	public void TheBackEndReadsTheServerSettingsAndMakesItsGameSparks()
	{
		GSManager.ActivationStatus = GameSparksActivationStatus.Unset;
		HostRun.FromHome(log =>
		{
			Assert.Equal(GameSparksActivationStatus.Active, GSManager.ActivationStatus);
			Assert.True(GSManager.IsInstantiated());
			Assert.True(PTGPGServicesManager.GetInstance().IsInitialized() && FB.IsInitialized);

			HostRun.Act(log, "UIActions.GoToScreen ViewKnight", "FriendsListPanel.OnEntryTapped player-2");

			Assert.Equal(KnightProfileState.Idle, BackEnd.GetInstance().GetDownloadedKnightProfileState());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// The server's settings name a newer version than the build: Home, idle, tells the player, and OK
	// closes the dialog. The settings file beside the program is put back as it was.
	[Fact]
	public void HomeTellsOfANewerVersionTheServerNames()
	{
		string file = System.IO.Path.Combine(AppContext.BaseDirectory, "S3/settings/ServerSettings.json");
		string shipped = System.IO.File.ReadAllText(file);
		System.IO.File.WriteAllText(file, shipped.Replace("{\n", "{\n \"LatestVersion\": { \"d\": \"2.0.0.0\" },\n"));
		try
		{
			HostRun.FromHome(log =>
			{
				HostRun.Act(log, "frames 60");
				PTUIDefaultDialog dialog = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
				Assert.Equal(GameText.Get("STRDLG_NEW_VERSION_AVAILABLE"), dialog.m_message.TMProObject.text);
				HostRun.Act(log, "PTUIDefaultDialog.PushButtonA");
				Assert.Null(PTUIDialogManager.GetActiveDialog());
				Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
			});
		}
		finally
		{
			System.IO.File.WriteAllText(file, shipped);
		}
	}

	// The analytics the back end starts keep a session's events: its start in the front end, an item
	// scrapped on the wargear screen, and the pause when the player leaves the game.
	[Fact]
	public void ASessionsAnalyticsEventsAreKept()
	{
		DDNA.Instance.StopSDK();
		int before = DDNA.Instance.RecordedEvents.Count;
		HostRun.FromHome(log =>
		{
			GameData data = GameData.GetInstance();
			InventoryItem helm = data.GetItemGenerator().GenerateItem(ItemSlot.Helm, ItemQuality.Common, 1, ItemSubType.None, new PTRandom(5));
			data.GetInventory().AddItem(helm);
			HostRun.Act(log, "UIActions.GoToScreen Wargear", "UIScreen_Wargear.OnSlotButtonPressed Helm",
				"InventoryItemListEntry#3.OnScrapStarted", "InventoryItemListEntry#3.OnScrap");
			EnginePlayer.SendApplicationPause(true);

			List<KeyValuePair<string, Dictionary<string, object>>> events = DDNA.Instance.RecordedEvents.Skip(before).ToList();
			Assert.DoesNotContain(helm, data.GetInventory().GetAllItems());
			Assert.Contains(events, e => e.Key == "frontEnd");
			Assert.Contains(events, e => e.Key == "transaction" && (string)e.Value["transactionName"] == "Scrap");
			Assert.Equal("gamePaused", events.Last().Key);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// A Facebook connect on the social login screen reaches Facebook, where nobody answers: the
	// screen shows the connect in progress, and after its 5 s with GameSparks not signed in, its
	// failure dialog.
	[Fact]
	public void AFacebookConnectOnSocialLoginEndsInTheFailureDialog()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions.GoToScreen SocialLogin", "UIScreen_SocialLogin.FBConnectPressed");
			Assert.True(PTFacebookInterface.GetInstance().LoggingInNow);

			HostRun.Act(log, "frames 160");

			PTUIDefaultDialog dialog = PTUIDialogManager.GetActiveDialog() as PTUIDefaultDialog;
			Assert.Equal("STRDLG_SOCIAL_CONNECT_FAILED", dialog.m_message.StringID);
			Assert.False(BackEnd.GetInstance().IsGameSparksLoggedIn);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// A supply run sent and the knight's integrity fallen below the repair notice's level (its full
	// repair 70 minutes away), the player leaves the app and comes back: each time the 48-hour and
	// one-week reminders are cancelled and scheduled again from then; the run's and the repair's own
	// notifications stay. The device's clock is nine hours ahead of UTC (Tokyo's), which moves none.
	[Fact]
	public void LeavingAndComingBackSchedulesTheRemindersAgain()
	{
		string zone = Environment.GetEnvironmentVariable("TZ");
		Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
		TimeZoneInfo.ClearCachedData();
		try
		{
			HostRun.FromHome(log =>
			{
				foreach (ScheduledNotification left in Manager.Instance.ScheduledNotifications.ToList())
				{
					Manager.Instance.CancelNotification(left.id);
				}
				GameData.GetInstance().GetPlayerData().SetStructuralIntegrity(0.3f);
				HostRun.Act(log, "UIActions.GoToScreen SupplyRun", "UIScreen_SupplyRun.SendFreeSalvageTeam", "pause");
				DateTime paused = Manager.Instance.ScheduledNotifications.First(n => n.notificationProfile == "hour48").fireTimeUtc;
				DateTime now = DateTime.UtcNow;

				HostRun.Act(log, "resume");

				List<ScheduledNotification> scheduled = Manager.Instance.ScheduledNotifications.OrderBy(n => n.fireTimeUtc).ToList();
				Assert.Equal(new[] { "repair", "supplyrun", "hour48", "oneweek" }, scheduled.Select(n => n.notificationProfile).ToArray());
				Assert.InRange((scheduled[0].fireTimeUtc - now).TotalMinutes, 69, 71);
				Assert.InRange((scheduled[1].fireTimeUtc - now).TotalHours, 7.9, 8.1);
				Assert.True(scheduled[2].fireTimeUtc > paused);
				Assert.InRange((scheduled[2].fireTimeUtc - now).TotalHours, 47.9, 48.1);
				Assert.InRange((scheduled[3].fireTimeUtc - now).TotalDays, 6.99, 7.01);
				Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
			});
		}
		finally
		{
			Environment.SetEnvironmentVariable("TZ", zone);
			TimeZoneInfo.ClearCachedData();
		}
	}

	// No ad is available. Home's offer panel shows the offerwall's button (the wall counts as always
	// there), not the video's; its tap counts a visit and the wall fails to show, paying nothing. The
	// repair dialog's video button stays hidden. (Home entered again once the connection check ran.)
	[Fact]
	public void WithNoAdsTheOfferwallFailsToShowAndVideoButtonsStayHidden()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions.GoToScreen Settings", "UIActions.GoToScreen Home");
			Transform panel = UnityEngine.Object.FindObjectOfType<UISpecialOfferPanel>().transform;
			Assert.True(panel.Find("m_offerwallAdButton").gameObject.activeSelf);
			Assert.False(panel.Find("m_videoAdButton").gameObject.activeSelf);
			GameDataAdvertising ads = GameData.GetInstance().GetAdvertisingData();
			int visits = ads.GetOfferwallVisitsCount();
			int gold = GameData.GetInstance().GetPlayerData().GetCurrency(ECurrencyType.Hard);

			HostRun.Act(log, "UISpecialOfferPanel.DisplayOfferwall", "frames 30");
			Assert.Equal(visits + 1, ads.GetOfferwallVisitsCount());
			Assert.Null(PTUIDialogManager.GetActiveDialog());
			Assert.Equal(gold, GameData.GetInstance().GetPlayerData().GetCurrency(ECurrencyType.Hard));

			HostRun.Act(log, "KnightRepairButton.RepairKnight");
			Assert.False(PTUIDialogManager.GetActiveDialog().transform.Find("m_videoAdButton").gameObject.activeSelf);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// The shop's gold packs are listed with the store's details; buying one fails at the store, unpaid:
	// the purchase dialog says so, and the player has no more gold than before.
	[Fact]
	public void TheShopListsItsStorePacksAndABuyFailsUnpaid()
	{
		HostRun.FromHome(log =>
		{
			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			int gold = player.GetCurrency(ECurrencyType.Hard);
			HostRun.Act(log, "UIActions.GoToScreen Shop", "UIScreen_Shop.GoToShopPackDetails", "UIScreen_ShopPackDetails.SetFilter_HardCurrency",
				"UIActions.ReEnterScreen");

			string[] listed = UnityEngine.Object.FindObjectsOfType<UIShopCurrencyPanel>().Where(p => p.GetIAPItem() != null).Select(p => p.GetIAPItem().GetProductTitle()).ToArray();
			Assert.Equal(new[] { "Small Gold Pack", "Large Gold Pack" }, listed);

			HostRun.Act(log, "UIShopCurrencyPanel#2.Purchase", "frames 90");

			PTUIDefaultDialog dialog = PTUIDialogManager.GetActiveDialog() as PTUIDefaultDialog;
			Assert.NotNull(dialog);
			Assert.Equal("STRIAP_PURCHASE_FAILED", dialog.m_message.StringID);
			Assert.EndsWith(GameText.Get("STRIAP_STOREERROR"), dialog.m_message.TMProObject.text);
			Assert.Equal(gold, player.GetCurrency(ECurrencyType.Hard));
			Assert.False(PTIAPs.GetInstance().APurchaseHasBeenMade());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// The currency bar's shop button opens the shop from Wargear, and the shop's back goes back there.
	[Fact]
	public void TheCurrencyBarsShopButtonOpensTheShopAndBackReturns()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions.GoToScreen Wargear", "UIActions_Loyalty.GoToShop");
			Assert.Equal("Shop", Host.Boot.Screen);
			HostRun.Act(log, "UIActions.GoToPreviousScreen");
			Assert.Equal("Wargear", Host.Boot.Screen);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}
}
