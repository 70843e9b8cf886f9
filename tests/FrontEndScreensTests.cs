using System.IO;
using UnityEngine;
using Xunit;

// The front end's other screens and dialogs, through the player's actions from Home: quests, the
// forge, wargear's auto-equip, events, achievements and friends, the knight photo, settings and the
// review dialog, the codex, the dev menus and the interventions.
[Collection("Engine")]
public class FrontEndScreensTests
{
	static GameData Data
	{
		get { return GameData.GetInstance(); }
	}

	// On the dev menu: the first missions unlocked in order, all but the last cleared; interventions
	// toggled off (their tutorial popups are not what these tests run); the actions given; then Home.
	static void UnlockMissions(StringWriter log, int missions, params string[] actions)
	{
		HostRun.Act(log, "UIActions.GoToScreen DevMenu");
		for (int i = 1; i < missions; i++)
		{
			HostRun.Act(log, "UIScreen_DevMenu.IncreaseUnlockMissionCount");
		}
		HostRun.Act(log, "UIScreen_DevMenu.UnlockXAmountMissions", "UIScreen_DevMenu.ToggleInterventions");
		HostRun.Act(log, actions);
		HostRun.Act(log, "UIScreen_DevMenu.RealFEButtonPressed");
	}

	static void NoException(StringWriter log)
	{
		Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
	}

	// The dev menu's currency buttons pay, its displays (the back end's overlay too) and patrol seed dialog run; its missions screen
	// lists a row for each enabled level, its equipment button goes to the loot screen, which lists a
	// row for each item of the database and gives the item a row is pressed for; both lead back.
	[Fact]
	public void TheDevMenusPayListMissionsAndLoot()
	{
		HostRun.FromHome(log =>
		{
			int soft = Data.GetPlayerData().GetCurrency(ECurrencyType.Soft);
			int hard = Data.GetPlayerData().GetCurrency(ECurrencyType.Hard);
			HostRun.Act(log, "UIActions.GoToScreen DevMenu", "UIScreen_DevMenu.AddSoftCurrency 500", "UIScreen_DevMenu.AddHardCurrency 50", "UIScreen_DevMenu.ToggleShowFPS", "UIScreen_DevMenu.ShowTouchesToggle", "UIScreen_DevMenu.ToggleDevText");
			Assert.True(Data.ShowFPS == GameObject.Find("[Global]").transform.Find("Debug_PerformanceCanvas").gameObject.activeSelf);
			Assert.Contains("Versions:", GameObject.Find("BackEndDebug").GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
			HostRun.Act(log, "UIScreen_DevMenu.OpenPatrolSeedTestDialogBtnPressed", "UIDialog_DEVSeededPatrolTest.SwitchPatrolEnv", "PTUIDialogManager.CloseCurrentDialog", "UIScreen_DevMenu.DevFEButtonPressed");
			Assert.Equal(soft + 500, Data.GetPlayerData().GetCurrency(ECurrencyType.Soft));
			Assert.Equal(hard + 50, Data.GetPlayerData().GetCurrency(ECurrencyType.Hard));
			Assert.Equal("DevMissions", Host.Boot.Screen);
			int levels = 0;
			for (int i = 0; i < Data.GetNumLevels(); i++)
			{
				levels += Data.GetLevel(i).GetEnabled() ? 1 : 0;
			}
			Assert.Equal(levels, Object.FindObjectsOfType<LevelListEntry>().Length);

			HostRun.Act(log, "LevelListEntry#1.CycleChallenges", "UIScreen_DevMissions.EquipmentButtonPressed");
			Assert.Equal("DevLoot", Host.Boot.Screen);
			Assert.Equal(Data.GetItemGenerator().GetItemDatabase().GetItems().Count, Object.FindObjectsOfType<DevLootItemListEntry>().Length);
			int items = Data.GetInventory().GetNonCrates(false).Count;

			HostRun.Act(log, "DevLootItemListEntry#1.Pressed", "UIScreen_OpenSalvage.ContinueButtonPressed");
			Assert.Equal("DevLoot", Host.Boot.Screen);
			Assert.Equal(items + 1, Data.GetInventory().GetNonCrates(false).Count);
			HostRun.Act(log, "UIScreen_DevLoot.DevMenuButtonPressed", "UIScreen_DevMenu.RealFEButtonPressed");
			Assert.Equal(Host.Scenes.HomeScreen, Host.Boot.Screen);
			NoException(log);
		});
	}

	// The dev menu's seeded patrol, a seed typed, starts PL01 in the RS patrol scene the dialog names,
	// where the patrol manager strings its sections.
	[Fact]
	public void ASeededPatrolFromTheDevMenuLoadsItsPatrolScene()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions.GoToScreen DevMenu", "UIScreen_DevMenu.OpenPatrolSeedTestDialogBtnPressed",
				"UIDialog_DEVSeededPatrolTest.OpenTextEntry seed", "type 123", "UIDialog_DEVSeededPatrolTest.StartSeededPatrolBtnPressed");
			Assert.Equal("PreMission", Host.Boot.Screen);
			Assert.Equal(123, ((GameDataPatrol)Data.GetSelectedChallenge()).GetSeed());
			Assert.NotNull(PatrolManager.GetInstance());
			NoException(log);
		});
	}

	// A patrol's row on the dev missions screen, the patrol not drawn, plays it in its level's patrol
	// scene, whose patrol manager gives the splines a patrol's level takes.
	[Fact]
	public void APatrolRowOnTheDevMissionsScreenPlaysInAPatrolScene()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions.GoToScreen DevMenu", "UIScreen_DevMenu.DevFEButtonPressed", "LevelListEntry#7.Pressed");
			Assert.Equal("PL01", Data.GetSelectedLevel().GetID());
			Assert.NotNull(PatrolManager.GetInstance());
			HostRun.Act(log, "LoadingScreenContent.ContinueButtonPressed", "frames 300");
			Assert.Equal("ResultsScreen", Host.Boot.Screen);
			NoException(log);
		});
	}

	// A quest given once FD01 is cleared shows on its panel with its reward; done and collected, the
	// reward opens on the salvage screen into the player's hands (an item or gold, as the reward set
	// drew). The next progress quest sends the player to the codex, where it is done, and the codex's
	// rows open and show their entries.
	[Fact]
	public void AQuestGivenAfterFD01IsCollectedAndTheNextOpensTheCodex()
	{
		HostRun.FromHome(log =>
		{
			UnlockMissions(log, 2);
			HostRun.Act(log, "UIActions.GoToScreen Quests");
			QuestSlot progress = Data.GetQuestSystem().GetQuestSlots()[0];
			Assert.Equal("Q_PROG_RS01", progress.GetQuest().GetQuestDefID());
			bool item = progress.GetReward().GetInstanceData() is RewardInstanceDataItem;
			UIRewardView shown = Object.FindObjectOfType<UIQuestPanel>().GetComponentInChildren<UIRewardView>();
			Assert.True(item ? shown.m_itemGroup.activeSelf : shown.m_currencyGroup.activeSelf);
			int items = Data.GetInventory().GetNonCrates(false).Count;
			int soft = Data.GetPlayerData().GetCurrency(ECurrencyType.Soft);

			HostRun.Act(log, "UIQuestPanel.CheatSkip", "UIQuestPanel.CollectReward");
			Assert.Equal("OpenSalvage", Host.Boot.Screen);
			HostRun.Act(log, "UIScreen_OpenSalvage.ContinueButtonPressed");
			Assert.Equal("Quests", Host.Boot.Screen);
			Assert.Empty(Data.GetInventory().GetAllCrates());
			Assert.Equal(items + (item ? 1 : 0), Data.GetInventory().GetNonCrates(false).Count);
			Assert.Equal(item, Data.GetPlayerData().GetCurrency(ECurrencyType.Soft) == soft);

			Assert.Equal("Q_LEARN_CODEX", progress.GetQuest().GetQuestDefID());
			// RS01 played opens the codex's second entry.
			HostRun.Played("RS01");
			HostRun.Act(log, "UIQuestPanel.GoToScreen");
			Assert.Equal("Codex", Host.Boot.Screen);
			Assert.True(progress.IsCompleted());
			// A row's tap opens its entries; an entry's tap shows its text.
			HostRun.Act(log, "UIScreen_Codex.EntryPressed UICodexEntry", "UIScreen_Codex.EntryPressed UICodexEntry#2");
			Assert.Equal(PTText.Get("TextBlock_Codex", "STR_CODEX_KNIGHT_WEAPONS_TEXT"), GameObject.Find("m_contentText").GetComponent<PTTextMeshPro>().text);
			HostRun.Act(log, "UIActions.GoToScreen Home");
			NoException(log);
		});
	}

	// Before RS01 is played, the codex's first row has only a locked entry under it: opening the
	// row shows no other row.
	[Fact]
	public void ACodexRowWhoseEntryIsLockedOpensNoRow()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions.GoToScreen Codex", "UIScreen_Codex.EntryPressed UICodexEntry");
			Assert.Equal("Codex", Host.Boot.Screen);
			Assert.Single(Object.FindObjectsOfType<UICodexEntry>());
			NoException(log);
		});
	}

	// RS01 played counts its quest done; done but not collected, it is still done at the next start,
	// whose quests load before the levels' unlocks do.
	[Fact]
	public void AMissionQuestDoneByPlayingItIsStillDoneAtTheNextStart()
	{
		HostRun.FromHome(log =>
		{
			UnlockMissions(log, 2);
			HostRun.Act(log, "UIActions_Missions.SetCurrentMission 1", "UIActions_Missions.SetSelectedChallengeIndex 0", "UIActions_Missions.EnterMission", "LoadingScreenContent.ContinueButtonPressed", "frames 150");
			HostRun.Act(log, "UIScreen_OpenSalvage.ContinueButtonPressed", "frames 150", "UIScreen_ResultsScreen.ContinueButtonPressed");
			Assert.True(Data.GetQuestSystem().GetQuestSlots()[0].IsCompleted(), log.ToString());
			NoException(log);
			Data.SaveGameNow();

			// The next start: the data as the files give it, then the save loaded.
			Data.ResetToDefaults();
			Data.LoadGame();
			QuestSlot next = Data.GetQuestSystem().GetQuestSlots()[0];
			Assert.Equal("Q_PROG_RS01", next.GetQuest().GetQuestDefID());
			Assert.True(next.IsCompleted());
		});
	}

	// The forge's second line chosen and unlocked (too little gold offers gold; enough pays its
	// price); on it an item forged from two ingredients dragged into its slots, hurried, collected
	// and opened on the salvage screen into the inventory; then an item upgraded, to its upgraded view.
	[Fact]
	public void AnItemForgedFromTwoIngredientsOnTheSecondLineIsHurriedCollectedAndOpened()
	{
		HostRun.FromHome(log =>
		{
			Inventory inventory = Data.GetInventory();
			for (uint seed = 1; seed <= 2; seed++)
			{
				inventory.AddItem(Data.GetItemGenerator().GenerateItem(ItemSlot.Helm, ItemQuality.Common, 1, ItemSubType.None, new PTRandom(seed)));
			}
			GameDataPlayer player = Data.GetPlayerData();
			player.SubtractCurrency(player.GetCurrency(ECurrencyType.Hard), ECurrencyType.Hard);
			UnlockMissions(log, 4, "UIScreen_DevMenu.AddSoftCurrency 50000");
			HostRun.Act(log, "UIActions.GoToScreen ViewKnight", "UIScreen_ViewKnight.GoToCrafting", "Crafting_PipelineButton#2.Select");
			GameDataCrafting crafting = Data.GetCraftingData();
			int pipeline = crafting.GetCurrentlySelectedPipelineIndex();
			Assert.Equal(1, pipeline);
			HostRun.Act(log, "Crafting_LockedPipeline.UnlockPipeline");
			Assert.Equal("UIDialog_InsufficientCurrency", PTUIDialogManager.GetActiveDialog().name);
			Assert.False(crafting.IsPipelineUnlocked(pipeline));
			player.AddCurrency(5000, ECurrencyType.Hard);
			HostRun.Act(log, "UIDialog_InsufficientCurrency.CloseWithoutMakingPurchase", "Crafting_LockedPipeline.UnlockPipeline");
			Assert.True(crafting.IsPipelineUnlocked(pipeline));
			Assert.Equal(5000 - CoreValues.Get().PUC[pipeline], player.GetCurrency(ECurrencyType.Hard));

			HostRun.Act(log, "CraftingTemplate#2.OnPressed");
			// The helm worn, dragged in, warns in words first; Cancel and the checker's call leave it out.
			InventoryItem worn = inventory.GetEquippedItem(ItemSlot.Helm);
			string row = "InventoryItemListEntry#" + (System.Array.FindIndex(Object.FindObjectsOfType<InventoryItemListEntry>(), r => r.GetItem() == worn) + 1);
			HostRun.Act(log, row + ".OnDragStart", row + ".OnDragEquip", row + ".OnDragEnd");
			PTUIDefaultDialog dialog = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
			Assert.EndsWith(GameText.Get("STR_NOT_LAST_BUT_EQUIPPED_CRAFT"), dialog.m_message.TMProObject.text);
			Assert.DoesNotContain(PTText.k_missingText, dialog.m_message.TMProObject.text);
			Assert.True(dialog.m_buttonB.activeSelf);
			HostRun.Act(log, "PTUIDefaultDialog.PushButtonB", "DestroyItemChecker.EndDestroyAction");
			Assert.Null(PTUIDialogManager.GetActiveDialog());
			Assert.Equal(0, crafting.GetNumFilledCraftingSlots(pipeline));
			// The first row is the list's row prefab; the spare helms come first in the list.
			HostRun.Act(log, "InventoryItemListEntry#2.OnDragStart", "InventoryItemListEntry#2.OnDragEquip", "InventoryItemListEntry#2.OnDragEnd");
			HostRun.Act(log, "InventoryItemListEntry#2.OnDragStart", "InventoryItemListEntry#2.OnDragEquip", "InventoryItemListEntry#2.OnDragEnd");
			Assert.Equal(2, crafting.GetNumFilledCraftingSlots(pipeline));

			int items = inventory.GetAllItems().Count;

			// The forging time, then the time left and the hurry's price (under an hour, free), in words.
			Transform line = Object.FindObjectOfType<Crafting_UnlockedPipeline>().transform;
			Assert.DoesNotContain(PTText.k_missingText, line.Find("m_pipelineSubHeadingText").GetComponent<PTTextMeshPro>().text);
			HostRun.Act(log, "Crafting_UnlockedPipeline.BeginCrafting false");
			Assert.DoesNotContain(PTText.k_missingText, line.Find("m_pipelineSubHeadingText").GetComponent<PTTextMeshPro>().text);
			Assert.Equal(GameText.Get("STR_NO_COST"), line.Find("m_skipCraftingCurrencyButtonText").GetComponent<PTTextMeshPro>().text);
			HostRun.Act(log, "Crafting_UnlockedPipeline.SkipSelectedCrafting");
			InventoryItem forged = crafting.GetPipelineItem(pipeline);
			Assert.True(crafting.GetPipelineCompleted(pipeline));
			Assert.Equal(items - 2, inventory.GetAllItems().Count);

			HostRun.Act(log, "Crafting_UnlockedPipeline.CollectItem false");
			Assert.Equal("OpenSalvage", Host.Boot.Screen);
			HostRun.Act(log, "UIScreen_OpenSalvage.ContinueButtonPressed");
			Assert.Equal("Crafting", Host.Boot.Screen);
			Assert.Contains(forged, inventory.GetNonCrates(false));

			// Upgrades (common items have none): a rare helm's row picked and upgraded for gold.
			inventory.AddItem(Data.GetItemGenerator().GenerateItem(ItemSlot.Helm, ItemQuality.Rare, 1, ItemSubType.None, new PTRandom(3)));
			HostRun.Act(log, "UIScreen_Crafting.ToggleMode", "InventoryItemListEntry#2.OnPressed");
			// The upgrades view (titles, the item's stats before and after, the button) is in words.
			Assert.DoesNotContain(Object.FindObjectOfType<UIScreen_Crafting>().GetComponentsInChildren<TMPro.TextMeshProUGUI>(), t => t.text.Contains(PTText.k_missingText));
			InventoryItem picked = Object.FindObjectsOfType<InventoryItemListEntry>()[1].GetItem();
			int upgrades = picked.GetNumUpgrades();
			int soft = Data.GetPlayerData().GetCurrency(ECurrencyType.Soft);
			HostRun.Act(log, "Crafting_UpgradesArea.UpgradeItem");
			Assert.True(picked.GetNumUpgrades() > upgrades);
			Assert.True(Data.GetPlayerData().GetCurrency(ECurrencyType.Soft) < soft);
			// Its progress bar fills, and the upgraded item's view shows.
			HostRun.Act(log, "frames 30");
			Assert.True(Object.FindObjectOfType<Crafting_UpgradesArea>().transform.Find("m_postUpgradeElements").gameObject.activeSelf);
			NoException(log);
		});
	}

	// At level 15 the daily and weekly quests are given: the daily runs out at the next midnight (UTC),
	// the weekly at the next Monday's, so on a Sunday (the game's clock set to one) both that night;
	// their panels show the time left.
	[Fact]
	public void TheDailyQuestRunsOutAtMidnightAndTheWeeklyOnMonday()
	{
		System.Reflection.FieldInfo offset = typeof(PTAntiCheatTime).GetField("s_dLocalClockOffsetMS", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		object kept = offset.GetValue(null);
		System.DateTime now = System.DateTime.UtcNow;
		System.DateTime sunday = now.Date.AddDays(7 - (int)now.DayOfWeek).AddHours(12);
		try
		{
			HostRun.FromHome(log =>
			{
				offset.SetValue(null, (sunday - System.DateTime.UtcNow).TotalMilliseconds);
				Data.GetPlayerData().SetCurrentLevel(15);
				HostRun.Act(log, "UIActions.GoToScreen Quests");
				System.DateTime end = sunday.Date.AddDays(1);
				for (int i = 0; i < 2; i++)
				{
					string before = ScoreData.FormatTimeSpan(end - PTAntiCheatTime.GetDeviceDateTimeUTC());
					string shown = Data.GetQuestSystem().GetQuestSlots()[i + 1].GetTimerString();
					Assert.Contains(shown, new[] { before, ScoreData.FormatTimeSpan(end - PTAntiCheatTime.GetDeviceDateTimeUTC()) });
				}
				foreach (UIQuestPanel panel in Object.FindObjectsOfType<UIQuestPanel>())
				{
					Assert.DoesNotContain(PTText.k_missingText, panel.transform.Find("m_questTimer").GetComponent<PTTextMeshPro>().text);
				}
				NoException(log);
			});
		}
		finally
		{
			offset.SetValue(null, kept);
		}
	}

	// Auto-equip on wargear with the best already worn says so in its warning dialog, in words, whose button
	// closes it.
	[Fact]
	public void AutoEquipWithTheBestWornWarns()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions_Missions.SetCurrentMission 1", "UIActions_Missions.SetSelectedChallengeIndex 0", "UIActions.GoToScreen Wargear", "UIScreen_Wargear.AutoEquipButtonPressed");
			PTUIDefaultDialog dialog = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
			Assert.EndsWith(GameText.Get("STRDLG_MISSION_WARNING_BEST_EQUIPPED"), dialog.m_message.TMProObject.text);
			Assert.DoesNotContain(PTText.k_missingText, dialog.m_message.TMProObject.text);
			Assert.True(dialog.m_buttonA.activeSelf);

			HostRun.Act(log, "PTUIDefaultDialog.PushButtonA");
			Assert.Null(PTUIDialogManager.GetActiveDialog());
			NoException(log);
		});
	}

	// Achievements, leaderboards and friends with nobody signed in: the services' buttons ask Google
	// Play Games to sign in, which fails and shows nothing; the prologue done, the next screen
	// unlocks its achievement, shown in the game's own notification; ViewKnight's friends list has
	// no friend's row; back to the knight.
	[Fact]
	public void AchievementsLeaderboardsAndFriendsOffline()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played();
			HostRun.Act(log, "UIActions_GameServices.EnterAchievements", "UIActions_GameServices.EnterLeaderboards");
			Assert.False(PTGPGServicesManager.GetInstance().IsAuthenticated());
			Assert.Null(PTUIDialogManager.GetActiveDialog());

			HostRun.Act(log, "UIActions.GoToScreen ViewKnight");
			Assert.IsType<UIAchievementNotification>(PTUINotificationManager.GetActiveNotification());
			Assert.Equal("Achievement_CompletePrologue", AchievementManager.GetInstance().GetDisplayedAchievementUnlock().GameID);
			// Its name and description, and the currency bar's level and medals, have their texts.
			Assert.DoesNotContain(Object.FindObjectsOfType<TMPro.TextMeshProUGUI>(), t => t.text.Contains(PTText.k_missingText));
			HostRun.Act(log, "UIScreen_ViewKnight.ShowYourFriendsPressed", "frames 40");
			Assert.Empty(Object.FindObjectsOfType<FriendsListEntry>());

			HostRun.Act(log, "UIScreen_ViewKnight.ShowYourKnightPressed", "UIActions.GoToScreen Home");
			NoException(log);
		});
	}

	// Events offline: nobody is signed in to GameSparks, so no challenge is listed and the events
	// screen goes back to Home; the dev menu's request for pending server rewards gets the server's
	// error, and no reward is queued.
	[Fact]
	public void EventsOfflineListNoneAndNoServerRewardIsPending()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions.GoToScreen EventsOverview");
			Assert.Equal("EventsOverview", PTUIScreenManager.GetInstance().GetPreviousScreenName());
			Assert.Equal("Home", Host.Boot.Screen);

			HostRun.Act(log, "UIActions.GoToScreen DevMenu", "UIScreen_DevMenu.RequestGSForPendingRewards", "frames 30", "UIScreen_DevMenu.RealFEButtonPressed");
			Assert.Equal(0, ServerRewardManager.GetInstance().GetPendingRewardDataCount());
			Assert.Null(PTUIDialogManager.GetActiveDialog());
			NoException(log);
		});
	}

	// A photo of the knight, posed and taken, shows on the sharing panel and is saved; the player
	// goes back to posing, then leaves.
	[Fact]
	public void AKnightPhotoIsTakenAndSaved()
	{
		HostRun.FromHome(log =>
		{
			string photo = PTPhotoCapture.ScreenShotName();
			HostRun.Act(log, "UIActions.GoToScreen KnightPhoto", "UIScreen_KnightPhoto.IncPose", "UIScreen_KnightPhoto.DecPose", "UIScreen_KnightPhoto.TakePhoto", "frames 30");
			UIScreen_KnightPhoto screen = Object.FindObjectOfType<UIScreen_KnightPhoto>();
			Assert.NotNull(screen.GetCapture().GetCapturedTexture());
			Assert.Same(screen.GetCapture().GetCapturedTexture(), screen.m_captureDisplay.texture);

			HostRun.Act(log, "UIScreen_KnightPhoto.SavePhoto", "UIScreen_KnightPhoto.NotNowButton", "UIActions.GoToScreen Home");
			Assert.True(File.Exists(photo));
			Assert.Equal(1f, Time.timeScale);
			NoException(log);
		});
	}

	// A second photo, taken after going back to posing, replaces the first, whose texture is destroyed;
	// leaving the screen destroys the second's.
	[Fact]
	public void EachPhotoTakenAndLeavingThePhotoScreenDestroyTheTextureLetGo()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions.GoToScreen KnightPhoto", "UIScreen_KnightPhoto.TakePhoto", "frames 30");
			PTPhotoCapture capture = Object.FindObjectOfType<UIScreen_KnightPhoto>().GetCapture();
			Texture2D first = capture.GetCapturedTexture();
			HostRun.Act(log, "UIScreen_KnightPhoto.NotNowButton", "UIScreen_KnightPhoto.TakePhoto", "frames 30");
			Texture2D second = capture.GetCapturedTexture();
			Assert.True(second != null && first == null);

			HostRun.Act(log, "UIScreen_KnightPhoto.NotNowButton", "UIActions.GoToScreen Home");
			Assert.True(second == null);
			NoException(log);
		});
	}

	// A photo taken and posted to Facebook, confirmed: the login asked for is never answered, so the
	// sharing panel waits until the screen's 15 s time-out puts it back.
	[Fact]
	public void APhotoPostedToFacebookWaitsOutItsTimeOut()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions.GoToScreen KnightPhoto", "UIScreen_KnightPhoto.TakePhoto", "frames 30", "UIScreen_KnightPhoto.PostPhoto_Facebook");
			PTUIDefaultDialog dialog = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
			Assert.Equal(GameText.Get("STRDLG_PHOTO_POST_TO_FACEBOOK"), dialog.m_message.TMProObject.text);
			HostRun.Act(log, "PTUIDefaultDialog.PushButtonA", "UIScreen_KnightPhoto.PostPhoto_Facebook_Confirm", "frames 400");
			UIScreen_KnightPhoto screen = Object.FindObjectOfType<UIScreen_KnightPhoto>();
			Assert.True(screen.m_sharingPanelPleaseWait.activeSelf);

			HostRun.Act(log, "frames 60");
			Assert.False(screen.m_sharingPanelPleaseWait.activeSelf);
			Assert.True(screen.m_sharingPanelNormal.activeSelf);
			HostRun.Act(log, "UIScreen_KnightPhoto.NotNowButton", "UIActions.GoToScreen Home");
			NoException(log);
		});
	}

	// Settings: the review-not-available dialog shows its message and a button that closes it; back
	// from the help page (the app left and come back to) the satisfaction dialog asks, and an answer
	// closes it; the restore of purchases says it is complete, and OK closes it.
	[Fact]
	public void SettingsDialogsShowTheirTextAndClose()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions.GoToScreen Settings", "UIScreen_Settings.ShowReviewSystemNotAvailableDialog");
			PTUIDefaultDialog dialog = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
			Assert.Equal(GameText.Get("STRDLG_REVIEW_NOT_AVAILABLE"), dialog.m_message.TMProObject.text);
			Assert.True(dialog.m_buttonA.activeSelf);
			HostRun.Act(log, "PTUIDefaultDialog.PushButtonA");
			Assert.Null(PTUIDialogManager.GetActiveDialog());

			HostRun.Act(log, "UIScreen_Settings.OpenFaqPageAndSetupSatisfactionDialog", "pause", "resume");
			Assert.True(PTUIDialogManager.GetActiveDialog() is PTUIDefaultDialog);
			HostRun.Act(log, "UIScreen_Settings.OnHelpSatisfactionYes", "PTUIDefaultDialog.PushButtonA", "UIPurchaseHelper.StartRestorePurchases");
			Assert.Equal(GameText.Get("STRIAP_CONTACTINGSTORECOMPLETED"), dialog.m_message.TMProObject.text);
			Assert.True(dialog.m_buttonB.activeSelf);
			HostRun.Act(log, "PTUIDefaultDialog.PushButtonB", "UIActions.GoToScreen Home");
			Assert.Null(PTUIDialogManager.GetActiveDialog());
			NoException(log);
		});
	}

	// A new player's first visit to customise, finished unchanged, is told to change something.
	[Fact]
	public void CustomiseFinishedUnchangedSaysToChangeSomething()
	{
		HostRun.NewSession();
		HostRun.FromBoot(false, "EnterName", log =>
		{
			HostRun.Act(log, "UIDialog_StoryPopup.TouchedScreen", "UIActions.GoToScreen Customise", "UIScreen_Customisation.FinishedButtonPressed");
			PTUIDefaultDialog dialog = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
			Assert.Equal(GameText.Get("STRDLG_YOU_MUST_CHANGE_SOMETHING"), dialog.m_message.TMProObject.text);

			HostRun.Act(log, "PTUIDefaultDialog.PushButtonA");
			Assert.Equal("Customise", Host.Boot.Screen);
			Assert.Null(PTUIDialogManager.GetActiveDialog());
			NoException(log);
		});
	}

	// A locked choice on customise, finished with: the pattern priced in scrap asks to unlock it for its
	// price, and Yes buys it; the level-locked layout says the level it unlocks at, and OK closes it.
	// (The host's tabs show no pages, so the layout list's rows come after the pattern list's.)
	[Fact]
	public void CustomiseLockedChoicesSayTheirPriceOrLevel()
	{
		HostRun.FromHome(log =>
		{
			GameData.GetInstance().GetPlayerData().AddCurrency(500, ECurrencyType.Soft);
			HostRun.Act(log, "UIActions.GoToScreen Customise", "UIScreen_Customisation.OnTabSelected 4", "UICustomisationTexture#2.OnClicked", "UIScreen_Customisation.FinishedButtonPressed");
			PTUIDefaultDialog dialog = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
			Assert.Equal(" " + string.Format(GameText.Get("STR_UNLOCKITEMFORCURRENCY"), GameText.Get("STR_PATTERN_CHECKS"), GameText.GetDualCurrencyString(0, 500)), dialog.m_message.TMProObject.text);
			Assert.True(dialog.m_buttonA.activeSelf);

			HostRun.Act(log, "PTUIDefaultDialog.PushButtonA");
			Assert.Equal(UnlockState.Unlocked, GameData.GetInstance().GetUnlockDefs().GetUnlockDef("UL_COL_BLUE").GetUnlockState());

			HostRun.Act(log, "UIScreen_Customisation.OnTabSelected 5", "UICustomisationTexture#4.OnClicked", "UIScreen_Customisation.FinishedButtonPressed");
			dialog = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
			Assert.Equal(" " + string.Format(GameText.Get("STR_REQUIRESLEVELLONG"), GameText.Get("STR_LAYOUT_QUARTER"), 10), dialog.m_message.TMProObject.text);
			Assert.True(dialog.m_buttonA.activeSelf);

			HostRun.Act(log, "PTUIDefaultDialog.PushButtonA");
			Assert.Null(PTUIDialogManager.GetActiveDialog());
			NoException(log);
		});
	}

	// A mission of the map (its chapter, its button there) played to its results (its crate opened,
	// a level-up passed), the tally run. The map opens on the chapter it was left on: taps to the
	// first, then on, each a scroll of 0.4 s.
	static void PlayToResults(StringWriter log, int chapter, int mission)
	{
		HostRun.Act(log, "UIActions.GoToScreen CampaignMap", "UIScreen_CampaignMap.GoToPrevChapter", "UIScreen_CampaignMap.GoToPrevChapter");
		for (int i = 1; i < chapter; i++)
		{
			HostRun.Act(log, "UIScreen_CampaignMap.GoToNextChapter");
		}
		HostRun.Act(log, "frames 15", "UICampaignMissionButton#" + mission + ".SelectThisMission", "UIActions_Missions.EnterMission", "LoadingScreenContent.ContinueButtonPressed",
			"frames 150", "UIScreen_OpenSalvage.ContinueButtonPressed");
		if (Host.Boot.Screen == "LevelUp")
		{
			HostRun.Act(log, "UIScreen_LevelUp.ContinueButtonPressed");
		}
		HostRun.Act(log, "frames 150");
		Assert.True(Host.Boot.Screen == "ResultsScreen", log.ToString());
	}

	// The rating prompt comes as CoreValues asks: after five missions (RS01 to HB02), the fifth
	// looting a Superior item, its results bring the review dialog; the four before bring none.
	[Fact]
	public void TheReviewDialogComesAfterFiveMissionsOneLootingASuperiorItem()
	{
		HostRun.FromHome(log =>
		{
			UnlockMissions(log, 6);
			foreach (int[] mission in new[] { new[] { 1, 1 }, new[] { 1, 2 }, new[] { 1, 3 }, new[] { 2, 1 } })
			{
				PlayToResults(log, mission[0], mission[1]);
				Assert.Null(PTUIDialogManager.GetActiveDialog());
				HostRun.Act(log, "UIScreen_ResultsScreen.ContinueButtonPressed");
			}

			PlayToResults(log, 2, 2);
			Assert.Equal(ItemQuality.Superior, ScoreData.GetInstance().GetResults().m_bonusItemQuality);
			Assert.IsType<UIDialog_ReviewGame>(PTUIDialogManager.GetActiveDialog());
			NoException(log);
		});
	}

	// The review dialog's answers, to a player who has declined twice (so Never shows) and played
	// four missions since: HB02 played brings it; No declines again (the mission count starts over),
	// Never stops it for good, Yes marks the game rated; the results then go on to Home.
	[Theory]
	[InlineData("OnPressedNo")]
	[InlineData("OnPressedNever")]
	[InlineData("OnPressedYes")]
	public void TheReviewDialogsAnswersEachRunToTheirEnd(string answer)
	{
		HostRun.FromHome(log =>
		{
			UnlockMissions(log, 6);
			GameDataSettings settings = Data.GetSettings();
			settings.PlayerDeclinedToRateGameCount = CoreValues.Get().ReviewGame.MaxShowCountWithoutNeverOption;
			settings.MissionCompletedCountSinceLastReviewGameDialogPrompted = CoreValues.Get().ReviewGame.AskToReviewMinMissionCountSinceLast - 1;
			PlayToResults(log, 2, 2);
			Assert.True(PTUIDialogManager.GetActiveDialog().transform.Find("m_rateNeverButton").gameObject.activeSelf);

			HostRun.Act(log, "UIDialog_ReviewGame." + answer);
			Assert.Null(PTUIDialogManager.GetActiveDialog());
			Assert.Equal(answer == "OnPressedNo", settings.MissionCompletedCountSinceLastReviewGameDialogPrompted == 0);
			Assert.Equal(answer == "OnPressedNever", settings.PlayerDeclinedToRateGameForever);
			Assert.Equal(answer == "OnPressedYes", settings.PlayerHasRatedGameBefore);
			HostRun.Act(log, "UIScreen_ResultsScreen.ContinueButtonPressed");
			Assert.Equal(Host.Scenes.HomeScreen, Host.Boot.Screen);
			NoException(log);
		});
	}

	// Interventions as the player meets them: with RS01 played, entering Home opens the equip-shield
	// popup, which a touch closes and entering Wargear completes; with RS03 played too, the next
	// entry of Home jumps to the map, which completes the jump: the next start lands on Home.
	[Fact]
	public void InterventionsPopUpCompleteAndJumpOnce()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Act(log, "UIActions.GoToScreen Settings");
			HostRun.Played("RS01", "RS02", "RS03");
			HostRun.Act(log, "UIActions.GoToScreen Home");
			Assert.IsType<UIDialog_StoryPopup>(PTUIDialogManager.GetActiveDialog());

			HostRun.Act(log, "UIDialog_StoryPopup.TouchedScreen", "UIActions.GoToScreen Wargear");
			Assert.True(((Intervention)PTInterventionSystem.GetInterventionData().GetIntervention("UJ02EquipShield_06")).Done);
			HostRun.Act(log, "UIActions.GoToScreen Home");
			Assert.Equal("CampaignMap", Host.Boot.Screen);
			HostRun.Act(log, "UIActions.GoToScreen Home");
			Assert.Equal("Home", Host.Boot.Screen);
			NoException(log);

			HostRun.NextStart(log);
			Assert.Equal("Home", Host.Boot.Screen);
			Assert.True(((Intervention)PTInterventionSystem.GetInterventionData().GetIntervention("CampaignMap")).Done);
		});
	}
}
