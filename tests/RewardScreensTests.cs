using Host;
using UnityEngine;
using Xunit;

// The reward screens and the shortfall dialogs, run from Home through the player's taps: salvage
// crates, supply drops, the supply run, VIP, repair, deals.
[Collection("Engine")]
public class RewardScreensTests
{
	// A supply drop bought with scrap on the supply drops screen, a swipe to the right (the start's swipe
	// line, in the screen's swipe area) having selected the crate before the last: paid for, its crates
	// open on the salvage screen (each opened row shows its item) into the inventory's items, which a
	// reload of the save keeps. Short of more scrap than the store's packs hold, the offer says so and
	// shows the shop's button.
	[Fact]
	public void ASupplyDropBoughtWithScrapOpensIntoTheInventory()
	{
		HostRun.FromHome(log =>
		{
			GameData data = GameData.GetInstance();
			// A player who has reached the supply drops (their crates unlock at RS02 and RS03).
			for (int level = 0; level <= data.GetLevelIndexByID("RS03"); level++)
			{
				data.GetLevel(level).UnlockChallenge(0);
			}
			HostRun.Act(log, "UIActions.GoToScreen SupplyDrops", "swipe 10 10 200 10", "UIScreen_SupplyDrop.BuyPackX3");
			Transform offer = PTUIDialogManager.GetActiveDialog().transform;
			Assert.Equal(GameText.Get("STRDLG_PURCHASE_WARNING"), offer.Find("m_warningText").GetComponent<PTTextMeshPro>().text);
			Assert.NotEqual(PTText.k_missingText, offer.Find("m_warningText").GetComponent<PTTextMeshPro>().text);
			Assert.True(offer.Find("m_shopButton").gameObject.activeSelf);
			HostRun.Act(log, "UIDialog_InsufficientCurrency.CloseWithoutMakingPurchase");

			data.GetPlayerData().AddCurrency(500, ECurrencyType.Soft);
			int soft = data.GetPlayerData().GetCurrency(ECurrencyType.Soft);
			int items = data.GetInventory().GetNonCrates(false).Count;

			HostRun.Act(log, "UIScreen_SupplyDrop.BuyPackX1", "frames 300");
			Assert.Equal("OpenSalvage", Boot.Screen);
			HostRun.Act(log, "LootItemListEntry#1.OnPressed", "LootItemListEntry#2.OnPressed", "UIScreen_OpenSalvage.ContinueButtonPressed", "UIActions.GoToPreviousScreen");

			Assert.Equal(Scenes.HomeScreen, Boot.Screen);
			Assert.Equal(soft - 500, data.GetPlayerData().GetCurrency(ECurrencyType.Soft));
			Assert.Empty(data.GetInventory().GetAllCrates());
			int opened = data.GetInventory().GetNonCrates(false).Count;
			Assert.True(opened > items, log.ToString());
			data.LoadGame();
			Assert.Equal(opened, data.GetInventory().GetNonCrates(false).Count);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// A mission's loot crate opens on the salvage screen while the level is paused: its row shows,
	// and the tap on it is answered.
	[Fact]
	public void AMissionsCrateOpensOnTheSalvageScreenInThePausedLevel()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played();
			HostRun.Act(log, "UIActions.GoToScreen CampaignMap", "UICampaignMissionButton.SelectThisMission", "UIActions_Missions.EnterMission",
				"LoadingScreenContent.ContinueButtonPressed", "frames 150");
			Assert.Equal("OpenSalvage", Boot.Screen);
			Assert.Equal(0f, Time.timeScale);

			HostRun.Act(log, "frames 100", "LootItemListEntry#1.OnPressed", "UIScreen_OpenSalvage.ContinueButtonPressed");
			Assert.Equal("ResultsScreen", Boot.Screen);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// The supply run's free run scans, drops at its site and hands its reward (the configured free
	// slot) to the salvage screen, which pays it; a paid run with too little gold offers gold instead
	// and runs nothing; with gold, two paid runs each ask first (a cancel takes nothing), then scan,
	// drop and have their crate paid.
	[Fact]
	public void TheFreeSupplyRunIsCollectedAndPaidOnesWithGold()
	{
		HostRun.FromHome(log =>
		{
			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			player.SubtractCurrency(player.GetCurrency(ECurrencyType.Hard), ECurrencyType.Hard);
			int soft = player.GetCurrency(ECurrencyType.Soft);

			HostRun.Act(log, "UIActions.GoToScreen SupplyRun", "UIScreen_SupplyRun.SendFreeSalvageTeam", "frames 300");
			Assert.Equal("OpenSalvage", Boot.Screen);
			HostRun.Act(log, "UIScreen_OpenSalvage.ContinueButtonPressed");

			Assert.Equal("SupplyRun", Boot.Screen);
			Assert.True(player.GetSupplyRunRewardCollected()[CoreValues.Get().SupplyRunFreeRewardIndex]);
			Assert.Equal(1, SupplyRun.GetNumberCollectedRewards());
			Assert.True(player.GetCurrency(ECurrencyType.Soft) > soft, log.ToString());
			// The next free team in 8 hours, counting down.
			Assert.Matches("^(08:00:00|07:59:[0-5][0-9])$", UnityEngine.Object.FindObjectOfType<UIScreen_SupplyRun>().transform.Find("m_timer/m_label").GetComponent<PTTextMeshPro>().text);

			// The offer: the store's first gold pack that covers the run's price.
			HostRun.Act(log, "UIScreen_SupplyRun.BuyAdditionalSalvage");
			Assert.Equal("UIDialog_InsufficientCurrency", PTUIDialogManager.GetActiveDialog().name);
			UIShopPanel offer = PTUIDialogManager.GetActiveDialog().transform.Find("m_panel01").GetComponent<UIShopPanel>();
			Assert.True(offer.gameObject.activeSelf);
			Assert.True(offer.GetIAPItem().HardCurrency >= CoreValues.Get().SupplyRunCosts[0]);
			HostRun.Act(log, "UIDialog_InsufficientCurrency.CloseWithoutMakingPurchase");
			Assert.Equal(1, SupplyRun.GetNumberCollectedRewards());

			player.AddCurrency(1000, ECurrencyType.Hard);
			for (int runs = 2; runs <= 3; runs++)
			{
				int hard = player.GetCurrency(ECurrencyType.Hard);
				int cost = CoreValues.Get().SupplyRunCosts[runs - 2];
				// The spend asks first, its sentence with the price in the confirmation; its cancel takes nothing.
				HostRun.Act(log, "UIScreen_SupplyRun.BuyAdditionalSalvage");
				string asked = ((PTUIDefaultDialog)PTUIDialogManager.GetActiveDialog()).m_message.TMProObject.text;
				Assert.Contains(GameText.GetCurrencyString(ECurrencyType.Hard, cost), asked);
				Assert.DoesNotContain("STR_SUPPLY_RUN_BUY_SALVAGE", asked);
				HostRun.Act(log, "PTUIDefaultDialog.PushButtonB");
				Assert.Equal(hard, player.GetCurrency(ECurrencyType.Hard));
				HostRun.Act(log, "UIScreen_SupplyRun.BuyAdditionalSalvage", "PTUIDefaultDialog.PushButtonA");
				Assert.Equal(hard - cost, player.GetCurrency(ECurrencyType.Hard));
				HostRun.Act(log, "frames 300");
				Assert.True(Boot.Screen == "OpenSalvage", log.ToString());
				HostRun.Act(log, "UIScreen_OpenSalvage.ContinueButtonPressed");
				Assert.Equal("SupplyRun", Boot.Screen);
				Assert.Equal(runs, SupplyRun.GetNumberCollectedRewards());
				Assert.Empty(GameData.GetInstance().GetInventory().GetAllCrates());
			}
			HostRun.Act(log, "UIActions.GoToPreviousScreen");
			Assert.Equal(Scenes.HomeScreen, Boot.Screen);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// The currency bar's integrity button opens the repair dialog, its texts shown: with too little gold the repair
	// offers gold (the insufficient-currency dialog) and leaves the knight as it was; its store pack,
	// bought and the dialog closed as the scene wires the buy, fails unpaid and the failure's OK shows;
	// with enough gold it pays and restores integrity.
	[Fact]
	public void RepairingFromTheCurrencyBarPaysOrOffersGold()
	{
		HostRun.FromHome(log =>
		{
			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			player.SetStructuralIntegrity(0.3f);
			int cost = player.GetStructuralIntegrityRepairCost();
			player.SubtractCurrency(player.GetCurrency(ECurrencyType.Hard), ECurrencyType.Hard);

			// The offer is queued behind the repair dialog, and shows once that is closed.
			HostRun.Act(log, "KnightRepairButton.RepairKnight");
			Assert.DoesNotContain(PTUIDialogManager.GetActiveDialog().GetComponentsInChildren<TMPro.TextMeshProUGUI>(), t => t.text.Contains(PTText.k_missingText));
			HostRun.Act(log, "UIDialog_RepairKnight.RepairNow", "UIDialog_RepairKnight.Close");
			Assert.Equal("UIDialog_InsufficientCurrency", PTUIDialogManager.GetActiveDialog().name);
			Assert.Equal(0.3f, player.GetStructuralIntegrity(), 3);
			UIShopPanel pack = PTUIDialogManager.GetActiveDialog().transform.Find("m_panel01").GetComponent<UIShopPanel>();
			HostRun.Act(log, "UIShopPanel#" + (System.Array.IndexOf(UnityEngine.Object.FindObjectsOfType<UIShopPanel>(), pack) + 1) + ".Purchase",
				"UIDialog_InsufficientCurrency.Close", "frames 90");
			PTUIDefaultDialog failed = (PTUIDefaultDialog)PTUIDialogManager.GetActiveDialog();
			Assert.Equal(GameText.Get("STRIAP_PURCHASE_FAILED") + " " + GameText.Get("STRIAP_STOREERROR"), failed.m_message.TMProObject.text);
			Assert.True(failed.m_buttonB.activeSelf);
			HostRun.Act(log, "PTUIDefaultDialog.PushButtonB");

			player.AddCurrency(cost + 5, ECurrencyType.Hard);
			HostRun.Act(log, "KnightRepairButton.RepairKnight", "UIDialog_RepairKnight.RepairNow", "UIDialog_RepairKnight.Close");
			Assert.Equal(1f, player.GetStructuralIntegrity());
			Assert.Equal(5, player.GetCurrency(ECurrencyType.Hard));
			Assert.Null(PTUIDialogManager.GetActiveDialog());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// The deal screen opens on the current deal (the starter deal the store lists), its details open
	// (their texts shown) and close, buying it fails at the store unpaid, and its exit goes back to Home.
	[Fact]
	public void TheDealScreenShowsItsDealAndLeavesUnpaid()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions.GoToScreen Deal", "UIScreen_Deal.ViewDetails");
			Assert.Equal("UIDialog_ShopPackDetails", PTUIDialogManager.GetActiveDialog().name);
			Assert.DoesNotContain(PTUIDialogManager.GetActiveDialog().GetComponentsInChildren<TMPro.TextMeshProUGUI>(), t => t.text.Contains(PTText.k_missingText));
			HostRun.Act(log, "UIDialog_ShopPackDetails.Close", "UIScreen_Deal.Purchase", "frames 90");

			PTUIDefaultDialog dialog = (PTUIDefaultDialog)PTUIDialogManager.GetActiveDialog();
			Assert.Equal("STRIAP_PURCHASE_FAILED", dialog.m_message.StringID);
			HostRun.Act(log, "PTUIDefaultDialog.PushButtonB", "UIScreen_Deal.ExitDealScreen");
			Assert.Equal(Scenes.HomeScreen, Boot.Screen);
			Assert.False(PTIAPs.GetInstance().APurchaseHasBeenMade());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// The VIP screen opens from Home on its table, a row for each level (the first's requirement shown),
	// a benefit's details open from it (their texts shown) and close, and the screen's back leaves it.
	[Fact]
	public void AVIPBenefitsDetailsOpenAndClose()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions.GoToScreen VIP", "VIPBenefitsList#1.ShowRequirement true", "UIScreen_VIP.ShowBenefitDetailsDialog 1");
			VIPBenefitsList[] rows = Object.FindObjectsOfType<VIPBenefitsList>();
			Assert.Equal(3, rows.Length);
			Assert.Equal(string.Format(GameText.Get("STR_X_VIP_TOKENS_TO_UNLOCK"), 5), rows[0].transform.Find("m_requires").GetComponent<PTTextMeshPro>().text);
			Assert.Equal("UIDialog_VIPBenefit", PTUIDialogManager.GetActiveDialog().name);
			Assert.DoesNotContain(PTUIDialogManager.GetActiveDialog().GetComponentsInChildren<TMPro.TextMeshProUGUI>(), t => t.text.Contains(PTText.k_missingText));
			HostRun.Act(log, "UIDialog_VIPBenefit.Close", "UIScreen_VIP.UI_PlayerHitsBackOrOK");
			Assert.Equal(Scenes.HomeScreen, Boot.Screen);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// The pre-mission screen's XP boost panel opens the insufficient-consumables dialog: the two packs
	// holding that boost, the smaller first, and the boost deal; the smaller, bought with gold, is
	// paid for and gives its boosts. The purchase dialog says it is purchasing, then its result, which OK
	// dismisses.
	[Fact]
	public void APreMissionBoostPanelSellsItsSmallerPackForGold()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played("RS01");
			GameData data = GameData.GetInstance();
			data.GetPlayerData().AddCurrency(100, ECurrencyType.Hard);
			int hard = data.GetPlayerData().GetCurrency(ECurrencyType.Hard);
			int boosts = data.GetConsumables().Get(EConsumable.BoostXP).GetCount();
			HostRun.Act(log, "UIActions.GoToScreen CampaignMap");
			if (PTUIDialogManager.GetActiveDialog() is UIDialog_StoryPopup)
			{
				HostRun.Act(log, "UIDialog_StoryPopup.TouchedScreen");
			}
			HostRun.Act(log, "UICampaignMissionButton.SelectThisMission", "UIActions_Missions.EnterMission", "UIConsumablePanel#1.IconTapped");

			UIDialog_InsufficientConsumables dialog = (UIDialog_InsufficientConsumables)PTUIDialogManager.GetActiveDialog();
			UIShopPanel smaller = dialog.transform.Find("m_panel01").GetComponent<UIShopPanel>();
			Assert.True(smaller.GetIAPItem().BoostXP < dialog.transform.Find("m_panel02").GetComponent<UIShopPanel>().GetIAPItem().BoostXP);
			Assert.Equal(FB_IAPItem.IAPType.BoostDeal, dialog.transform.Find("m_panel03").GetComponent<UIShopPanel>().GetIAPItem().Type);
			// The panel's buy button passes the panel; the purchase dialog shows once the dialog is
			// closed, and its result is dismissed.
			int panel = System.Array.IndexOf(UnityEngine.Object.FindObjectsOfType<UIShopPanel>(), smaller) + 1;
			HostRun.Act(log, "UIDialog_InsufficientConsumables.Purchase UIShopPanel#" + panel, "UIDialog_InsufficientConsumables.CloseWithoutMakingPurchase");
			PTUIDefaultDialog purchasing = (PTUIDefaultDialog)PTUIDialogManager.GetActiveDialog();
			Assert.Equal(GameText.Get("STRIAP_PURCHASING"), purchasing.m_message.TMProObject.text);
			HostRun.Act(log, "frames 120");
			Assert.Equal(GameText.Get("STRIAP_PURCHASE_SUCCEEDED") + " " + smaller.GetIAPItem().GetProductTitle(), purchasing.m_message.TMProObject.text);
			Assert.True(purchasing.m_buttonB.activeSelf);
			HostRun.Act(log, "PTUIDefaultDialog.PushButtonB");

			Assert.Equal("PreMission", Boot.Screen);
			Assert.Equal(hard - smaller.GetIAPItem().InGameCurrencyCost, data.GetPlayerData().GetCurrency(ECurrencyType.Hard));
			Assert.Equal(boosts + smaller.GetIAPItem().BoostXP, data.GetConsumables().Get(EConsumable.BoostXP).GetCount());
			// The screen's XP panel shows its name and the boosts bought.
			UIConsumablePanel xp = UnityEngine.Object.FindObjectsOfType<UIConsumablePanel>()[0];
			Assert.Equal(GameText.Get("STR_CONSUMABLE_NAME_BOOSTXP") + " " + (boosts + smaller.GetIAPItem().BoostXP), xp.m_nameLabel.text + " " + xp.m_counter.text);
			Assert.Null(PTUIDialogManager.GetActiveDialog());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// Packs bought from the same dialog while the first purchase runs are refused: another pack for
	// gold can't start, and the boost deal finds the store busy. Each says so after the first's result,
	// and OK dismisses it.
	[Fact]
	public void PacksBoughtWhileAPurchaseRunsAreRefused()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played("RS01");
			GameData.GetInstance().GetPlayerData().AddCurrency(100, ECurrencyType.Hard);
			HostRun.Act(log, "UIActions.GoToScreen CampaignMap");
			if (PTUIDialogManager.GetActiveDialog() is UIDialog_StoryPopup)
			{
				HostRun.Act(log, "UIDialog_StoryPopup.TouchedScreen");
			}
			HostRun.Act(log, "UICampaignMissionButton.SelectThisMission", "UIActions_Missions.EnterMission", "UIConsumablePanel#1.IconTapped");
			Transform dialog = PTUIDialogManager.GetActiveDialog().transform;
			UIShopPanel[] panels = UnityEngine.Object.FindObjectsOfType<UIShopPanel>();
			string smaller = "UIDialog_InsufficientConsumables.Purchase UIShopPanel#" + (System.Array.IndexOf(panels, dialog.Find("m_panel01").GetComponent<UIShopPanel>()) + 1);
			string deal = "UIDialog_InsufficientConsumables.Purchase UIShopPanel#" + (System.Array.IndexOf(panels, dialog.Find("m_panel03").GetComponent<UIShopPanel>()) + 1);
			HostRun.Act(log, smaller, smaller, deal, "UIDialog_InsufficientConsumables.CloseWithoutMakingPurchase", "frames 120", "PTUIDefaultDialog.PushButtonB");

			foreach (string refused in new[] { "STRIAP_COULDNTSTARTPURCHASE", "STRIAP_COULDNTCONNECTTOSTORE" })
			{
				PTUIDefaultDialog shown = (PTUIDefaultDialog)PTUIDialogManager.GetActiveDialog();
				Assert.Equal(GameText.Get(refused), shown.m_message.TMProObject.text);
				Assert.True(shown.m_buttonB.activeSelf);
				HostRun.Act(log, "PTUIDefaultDialog.PushButtonB");
			}
			Assert.Null(PTUIDialogManager.GetActiveDialog());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// A patrol still recharging on the map's patrols page offers a rescan: short of gold, the rescan
	// offers gold and the patrol stays recharging; with enough its confirmation asks to rescan for the
	// price, and, confirmed, it pays and the patrol is recharged.
	[Fact]
	public void ARechargingPatrolsRescanPaysOrOffersGold()
	{
		HostRun.FromHome(log =>
		{
			// A player past HB01, whose clearing opens the patrols, whose first patrol was just completed.
			GameDataUnlocking.ApplyFakeMissionResults(0, 0);
			GameDataUnlocking.UnlockChapter(1);
			GameDataUnlocking.UnlockChapter(2);
			foreach (string id in new[] { "RS01", "RS02", "RS03", "HB01" })
			{
				GameDataUnlocking.ApplyFakeMissionResults(GameData.GetInstance().GetLevelIndexByID(id), 0);
			}
			GameDataPatrol patrol = (GameDataPatrol)GameData.GetInstance().GetLevelByID("PL01").GetChallenge(0);
			patrol.UpdatePatrolResult(true);
			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			player.SubtractCurrency(player.GetCurrency(ECurrencyType.Hard), ECurrencyType.Hard);

			// The patrols' two first popups (the map's, the patrols page's) close with a tap; button 1 is PL01's.
			HostRun.Act(log, "UIActions.GoToScreen CampaignMap", "UIDialog_StoryPopup.TouchedScreen", "UIScreen_CampaignMap.TogglePatrols",
				"UIDialog_StoryPopup.TouchedScreen", "UICampaignMissionButton#1.SelectThisMission");
			Assert.Equal("UIDialog_PatrolRescan", PTUIDialogManager.GetActiveDialog().name);
			HostRun.Act(log, "UIDialog_PatrolRescan.OnPurchasePressed");
			Assert.Equal("UIDialog_InsufficientCurrency", PTUIDialogManager.GetActiveDialog().name);
			Assert.False(patrol.HasRecharged());

			player.AddCurrency(CoreValues.Get().Patrols.RechargeCost, ECurrencyType.Hard);
			HostRun.Act(log, "UIDialog_InsufficientCurrency.CloseWithoutMakingPurchase", "UICampaignMissionButton#1.SelectThisMission", "UIDialog_PatrolRescan.OnPurchasePressed");
			PTUIDefaultDialog confirm = (PTUIDefaultDialog)PTUIDialogManager.GetActiveDialog();
			Assert.EndsWith(string.Format(GameText.Get("STR_RESCAN_NOW_BTN"), GameText.GetCurrencyString(ECurrencyType.Hard, CoreValues.Get().Patrols.RechargeCost)), confirm.m_message.TMProObject.text);
			Assert.True(confirm.m_buttonA.activeSelf);
			HostRun.Act(log, "PTUIDefaultDialog.PushButtonA");
			Assert.True(patrol.HasRecharged());
			Assert.Equal(0, player.GetCurrency(ECurrencyType.Hard));
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}
}
