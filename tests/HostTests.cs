using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class HostTests
{
	// A returning player (name entered, saved): the boot from the Preloader ends on Home.
	[Fact]
	public void BootOfAReturningPlayerReachesHome()
	{
		string data = HostRun.NewDataFolder();
		StringWriter log = new StringWriter();
		try
		{
			GameData.GetInstance().ResetToDefaults();
			HostRun.Returning();
			GameData.GetInstance().SaveGameNow();
			// As a new start does: the player's data comes from the save.
			GameData.GetInstance().LoadGame();

			bool ok = Boot.Run(data, HostRun.k_frames, new StringReader(""), log);

			Assert.True(ok, log.ToString());
			Assert.Equal(Scenes.HomeScreen, Boot.Screen);
			Assert.Equal(0, EnginePlayer.ExceptionCount);
		}
		finally
		{
			HostRun.End(data);
		}
	}

	// A new player's first start fed the README's example (host/new-player.txt), from an empty data
	// folder: the first-time popup closed, the name typed, the customise screen, then Home. The typed
	// name is the knight's, and the save the player left holds it.
	[Fact]
	public void TheNewPlayerExampleEndsOnHomeWithTheTypedName()
	{
		string data = HostRun.NewDataFolder();
		StringWriter log = new StringWriter();
		try
		{
			GameData.GetInstance().ResetToDefaults();
			HostRun.NewSession();
			string example = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "new-player.txt"));
			string name = Array.Find(example.Split('\n'), line => line.StartsWith("type ")).Substring(5).Trim();

			bool ok = Boot.Run(data, HostRun.k_frames, new StringReader(example), log);

			Assert.True(ok, log.ToString());
			Assert.Equal(Scenes.HomeScreen, Boot.Screen);
			Assert.Equal(name, GameData.GetInstance().GetPlayerData().GetKnightName());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
			GameData.GetInstance().LoadGame();
			Assert.Equal(name, GameData.GetInstance().GetPlayerData().GetKnightName());
			Assert.True(GameData.GetInstance().GetPlayerData().GetDoneNameEntry());
		}
		finally
		{
			HostRun.End(data);
		}
	}

	// A new player's first start (an empty data folder) plays the prologue (FD01) at the boot, with no
	// input, and lands on EnterName with it done; then the map's first chapter is open: its first
	// mission's details, with no dev menu.
	[Fact]
	public void TheFirstStartPlaysThePrologueAndOpensTheCampaign()
	{
		HostRun.NewSession();
		HostRun.FromBoot(false, "EnterName", log =>
		{
			Assert.Contains("scene FD - FD01_Story", log.ToString());
			Assert.True(GameData.GetInstance().IsPrologueDone());
			Assert.False(GameData.GetInstance().IsPrologueActive());

			HostRun.Act(log, "UIDialog_StoryPopup.TouchedScreen", "UIActions.GoToScreen Customise", "UIPaintColor#2.OnClicked", "UIScreen_Customisation.FinishedButtonPressed",
				"UIActions.GoToScreen CampaignMap", "UICampaignMissionButton.SelectThisMission");
			Assert.Equal("MissionDetails", Boot.Screen);
			Assert.Equal("RS01", GameData.GetInstance().GetLevel(UIActions_Missions.GetInstance().GetSelectedMissionIndex()).GetID());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// A name under three letters typed on name entry gives the default name, not the one typed before.
	[Fact]
	public void AShortNameTypedOnNameEntryKeepsTheDefault()
	{
		HostRun.NewSession();
		HostRun.FromBoot(false, "EnterName", log =>
		{
			HostRun.Act(log, "UIDialog_StoryPopup.TouchedScreen", "KnightNameInput.OpenTextEntry", "type Varro", "KnightNameInput.OpenTextEntry", "type Jo");

			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			Assert.Equal(player.GetDefaultKnightName(), player.GetKnightName());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// The knight renamed from ViewKnight takes the name typed; a rename cancelled keeps it.
	[Fact]
	public void AKnightRenamedLaterTakesTheNameAndACancelKeepsIt()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions.GoToScreen ViewKnight", "UIScreen_ViewKnight.RenameKnight", "KnightNameInput.OpenTextEntry", "type Galahad", "UIScreen_EnterName.AcceptRename");
			Assert.Equal("ViewKnight", Boot.Screen);
			Assert.Equal("Galahad", GameData.GetInstance().GetPlayerData().GetKnightName());

			HostRun.Act(log, "UIScreen_ViewKnight.RenameKnight", "KnightNameInput.OpenTextEntry", "type Tancred", "UIScreen_EnterName.CancelRename");
			Assert.Equal("Galahad", GameData.GetInstance().GetPlayerData().GetKnightName());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// A returning player goes from Home to a front-end screen and back: the screen's scene holds what
	// the screen reads, so it enters, runs and leaves with no exception.
	[Theory]
	[InlineData("Settings")]
	[InlineData("ViewKnight")]
	[InlineData("Profile")]
	[InlineData("Credits")]
	[InlineData("Quests")]
	[InlineData("VIP")]
	[InlineData("Shop")]
	[InlineData("Wargear")]
	[InlineData("SocialLogin")]
	[InlineData("Customise")]
	[InlineData("Crafting")]
	[InlineData("SupplyRun")]
	[InlineData("ShopPackDetails")]
	public void AScreenGoneToFromHomeRunsAndLeaves(string screen)
	{
		HostRun.FromHome(log =>
		{
			UIActions.GetInstance().GoToScreen(screen);
			Assert.True(HostRun.RunUntilActive(screen, 300), log.ToString());
			EnginePlayer.RunFrames(30);
			UIActions.GetInstance().GoToScreen(Scenes.HomeScreen);

			Assert.True(HostRun.RunUntilActive(Scenes.HomeScreen, 300), log.ToString());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// On the wargear screen a slot chosen opens its inventory list: the slot's items, each a row.
	[Fact]
	public void ASlotChosenOnWargearListsItsItems()
	{
		HostRun.FromHome(log =>
		{
			UIActions.GetInstance().GoToScreen("Wargear");
			HostRun.RunUntilActive("Wargear", 300);

			UIScreen_Wargear.GetInstance().OnSlotButtonPressed(ItemSlot.Helm);
			EnginePlayer.RunFrames(30);

			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
			int items = GameData.GetInstance().GetInventory().GetItemListForSlot(ItemSlot.Helm).Count;
			Assert.True(items > 0);
			Assert.Equal(items, UnityEngine.Object.FindObjectsOfType<InventoryItemListEntry>().Length - 1);
		});
	}

	// On the wargear screen an item scrapped from the slot's list (held to the end) goes, and pays; the
	// notification of what it paid shows. The last of its sub-type warns first, in words; its Continue and
	// the checker's call scrap it.
	[Fact]
	public void AnItemScrappedOnWargearGoesAndPays()
	{
		HostRun.FromHome(log =>
		{
			GameData data = GameData.GetInstance();
			InventoryItem helm = data.GetItemGenerator().GenerateItem(ItemSlot.Helm, ItemQuality.Common, 1, ItemSubType.None, new PTRandom(5));
			data.GetInventory().AddItem(helm);
			int soft = data.GetPlayerData().GetCurrency(ECurrencyType.Soft);
			UIActions.GetInstance().GoToScreen("Wargear");
			HostRun.RunUntilActive("Wargear", 300);
			UIScreen_Wargear.GetInstance().OnSlotButtonPressed(ItemSlot.Helm);
			EnginePlayer.RunFrames(30);
			foreach (InventoryItemListEntry row in UnityEngine.Object.FindObjectsOfType<InventoryItemListEntry>())
			{
				if (row.GetItem() == helm)
				{
					row.OnScrapStarted();
					row.OnScrap();
				}
			}
			EnginePlayer.RunFrames(30);

			Assert.DoesNotContain(helm, data.GetInventory().GetAllItems());
			Assert.True(data.GetPlayerData().GetCurrency(ECurrencyType.Soft) > soft);
			// Its notification comes after any shown before it (the boot's achievement).
			for (int i = 0; i < 900 && !(PTUINotificationManager.GetActiveNotification() is UIScrapCompleteNotification); i++)
			{
				EnginePlayer.RunFrame();
			}
			Assert.IsType<UIScrapCompleteNotification>(PTUINotificationManager.GetActiveNotification());

			InventoryItem melta = data.GetItemGenerator().GenerateItem(ItemSlot.Weapon_Gun, ItemQuality.Common, 1, ItemSubType.Melta, new PTRandom(5));
			data.GetInventory().AddItem(melta);
			HostRun.Act(log, "UIScreen_Wargear.OnSlotButtonPressed Weapon_Gun");
			string meltaRow = "InventoryItemListEntry#" + (Array.FindIndex(UnityEngine.Object.FindObjectsOfType<InventoryItemListEntry>(), r => r.GetItem() == melta) + 1);
			HostRun.Act(log, meltaRow + ".OnScrapStarted", meltaRow + ".OnScrap");
			PTUIDefaultDialog dialog = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
			Assert.EndsWith(string.Format(GameText.Get("STR_LAST_SUBTYPE_SCRAP"), InventoryItem.GetNameForWeaponSubtype(ItemSubType.Melta)), dialog.m_message.TMProObject.text);
			Assert.DoesNotContain(PTText.k_missingText, dialog.m_message.TMProObject.text);
			Assert.True(dialog.m_buttonA.activeSelf);
			HostRun.Act(log, "PTUIDefaultDialog.PushButtonA", "DestroyItemChecker.DoDestroyAction");
			Assert.Null(PTUIDialogManager.GetActiveDialog());
			Assert.DoesNotContain(melta, data.GetInventory().GetAllItems());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// At the inventory's cap the way to Wargear opens the cap's warning instead; its scrap choice
	// scraps the worst items for scrap, and the next try opens Wargear.
	[Fact]
	public void TheInventoryCapWarnsAndItsScrapMakesRoom()
	{
		HostRun.FromHome(log =>
		{
			GameData data = GameData.GetInstance();
			InventoryLimits limits = CoreValues.Get().InventoryLimits;
			while (data.GetInventory().GetAllItems().Count < limits.UltraHard)
			{
				data.GetInventory().AddItem(data.GetItemGenerator().GenerateItem(ItemSlot.Helm, ItemQuality.Common, 1, ItemSubType.None, new PTRandom(5)));
			}
			int soft = data.GetPlayerData().GetCurrency(ECurrencyType.Soft);

			HostRun.Act(log, "UIActions.GoToScreenWithInventoryLimitCheck Wargear");
			Assert.Equal(Scenes.HomeScreen, Boot.Screen);
			Assert.Equal("STRDLG_INVENTORY_FULL", ((PTUIDefaultDialog)PTUIDialogManager.GetActiveDialog()).m_message.StringID);

			HostRun.Act(log, "PTUIDefaultDialog.PushButtonA", "UIActions.GoToScreenWithInventoryLimitCheck Wargear");
			Assert.Equal(limits.UltraHard - limits.NumToScrap, data.GetInventory().GetAllItems().Count);
			Assert.True(data.GetPlayerData().GetCurrency(ECurrencyType.Soft) > soft);
			Assert.Equal("Wargear", Boot.Screen);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// On the wargear screen an item's row dragged and dropped on the knight equips it.
	[Fact]
	public void AnItemDraggedOntoTheKnightIsEquipped()
	{
		HostRun.FromHome(log =>
		{
			GameData data = GameData.GetInstance();
			InventoryItem helm = data.GetItemGenerator().GenerateItem(ItemSlot.Helm, ItemQuality.Common, 1, ItemSubType.None, new PTRandom(5));
			data.GetInventory().AddItem(helm);
			HostRun.Act(log, "UIActions.GoToScreen Wargear", "UIScreen_Wargear.OnSlotButtonPressed Helm");
			int row = Array.FindIndex(UnityEngine.Object.FindObjectsOfType<InventoryItemListEntry>(), r => r.GetItem() == helm) + 1;

			HostRun.Act(log, "InventoryItemListEntry#" + row + ".OnDragStart", "InventoryItemListEntry#" + row + ".OnDragEquip", "InventoryItemListEntry#" + row + ".OnDragEnd");

			Assert.True(helm.IsEquipped());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// On the customise screen a primary colour tapped in the list (its rows, in the palette's order)
	// and finished with is the knight's.
	[Fact]
	public void AColourChosenOnCustomiseIsKept()
	{
		HostRun.FromHome(log =>
		{
			GameData data = GameData.GetInstance();
			System.Collections.Generic.List<WargearColor> palette = WargearDatabase.GetInstance().GetSortedPalette(WargearColorUsage.Primary);
			WargearColor current = data.GetMainKnightState().GetCurrentPrimaryColor(ItemSlot.None);
			int chosen = palette.FindIndex(c => c != current && c.m_id != "none" && data.GetUnlockDefs().GetUnlockDef(c.m_unlockId).GetUnlockState() == UnlockState.Unlocked);

			HostRun.Act(log, "UIActions.GoToScreen Customise", "UIPaintColor#" + (chosen + 1) + ".OnClicked", "UIScreen_Customisation.FinishedButtonPressed");

			Assert.True(HostRun.RunUntilActive(Scenes.HomeScreen, 300), log.ToString());
			Assert.Same(palette[chosen], data.GetMainKnightState().GetCurrentPrimaryColor(ItemSlot.None));
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// On the forge in upgrade mode an item chosen from the list and upgraded gains a level, and the
	// upgrade is paid for.
	[Fact]
	public void AnItemUpgradedOnTheForgeGainsALevel()
	{
		HostRun.FromHome(log =>
		{
			GameData data = GameData.GetInstance();
			// A player past the forge's tutorial, which opens full crafting and its upgrades.
			((Intervention)PTInterventionSystem.GetInterventionData().GetIntervention("UJ03Crafting_05")).Done = true;
			InventoryItem helm = data.GetItemGenerator().GenerateItem(ItemSlot.Helm, ItemQuality.Superior, 1, ItemSubType.None, new PTRandom(5));
			data.GetInventory().AddItem(helm);
			data.GetPlayerData().AddCurrency(1000, ECurrencyType.Soft);
			UIActions.GetInstance().GoToScreen("Crafting");
			HostRun.RunUntilActive("Crafting", 300);
			UIScreen_Crafting.GetInstance().ToggleMode();
			EnginePlayer.RunFrames(30);
			foreach (InventoryItemListEntry row in UnityEngine.Object.FindObjectsOfType<InventoryItemListEntry>())
			{
				if (row.GetItem() == helm)
				{
					row.OnPressed();
				}
			}

			UnityEngine.Object.FindObjectOfType<Crafting_UpgradesArea>().UpgradeItem();
			EnginePlayer.RunFrames(200);

			Assert.Equal(1, helm.GetNumUpgrades());
			Assert.True(data.GetPlayerData().GetCurrency(ECurrencyType.Soft) < 1000);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// A default dialog opened on a screen shows its message: the forge's dialog for a locked
	// ingredient slot tells how many ingots open it.
	[Fact]
	public void TheForgesLockedSlotDialogSaysWhatOpensIt()
	{
		HostRun.FromHome(log =>
		{
			UIActions.GetInstance().GoToScreen("Crafting");
			HostRun.RunUntilActive("Crafting", 300);
			int slot = CoreValues.Get().CrSlots.FindIndex(s => !s.VIP);

			UIScreen_Crafting.GetInstance().ShowSlotUnlockDialog(slot);
			EnginePlayer.RunFrames(10);

			PTUIDefaultDialog dialog = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
			string ingots = string.Format(GameText.Get("STRDLG_CRAFTING_SLOT_AT_X"), CoreValues.Get().CrSlots[slot].FL);
			Assert.EndsWith(ingots, dialog.m_message.TMProObject.text);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// The device's back button: on Home it asks whether to exit, with Yes and No, and No closes it; in a
	// level being played it opens the pause menu.
	[Fact]
	public void BackOnHomeAsksToExitAndInALevelPauses()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "back");
			PTUIDefaultDialog dialog = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
			Assert.Equal("Exit the game?", dialog.m_message.TMProObject.text);
			Assert.Equal("Yes No", dialog.m_buttonAText.TMProObject.text + " " + dialog.m_buttonBText.TMProObject.text);
			HostRun.Act(log, "PTUIDefaultDialog.PushButtonB");
			Assert.Null(PTUIDialogManager.GetActiveDialog());

			HostRun.Played();
			HostRun.Act(log, "UIActions.GoToScreen CampaignMap", "UICampaignMissionButton.SelectThisMission", "UIActions_Missions.EnterMission", "LoadingScreenContent.ContinueButtonPressed", "back");
			Assert.Equal("PauseMenu", Boot.Screen);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}
}
