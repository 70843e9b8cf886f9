using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

// A mission played on the host, from Home through the map and the mission's details: the level, the
// player and the HUD; its end, results and what they grant; the pause menu's quit; a failed mission;
// a patrol.
[Collection("Engine")]
public class MissionTests
{
	// From Home, the steps given (the map's taps to a mission's details), Ready, and the loading
	// screen's continue, which starts the mission.
	static void Play(StringWriter log, Action toDetails, Action<StringWriter> steps)
	{
		HostRun.Act(log, "UIActions.GoToScreen CampaignMap");
		toDetails();
		HostRun.Act(log, "UIActions_Missions.EnterMission", "LoadingScreenContent.ContinueButtonPressed");
		steps(log);
	}

	// The map's popup (an intervention's, shown once) closed at a touch, if it is up.
	static void ClosePopup(StringWriter log)
	{
		if (PTUIDialogManager.GetActiveDialog() is UIDialog_StoryPopup)
		{
			HostRun.Act(log, "UIDialog_StoryPopup.TouchedScreen");
		}
	}

	// From Home the map opens, its first button RS01's details, and Ready enters it: its level loads,
	// the player is made, and the HUD is up over the level being played; the pause menu's quit, with a
	// crate collected, warns first, and the warning's Yes leaves it for Home.
	[Fact]
	public void AMissionEnteredLoadsItsLevelWithThePlayerAndHud()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played();
			Play(log, () =>
			{
				HostRun.Act(log, "UICampaignMissionButton.SelectThisMission");
				Assert.Equal("MissionDetails", Boot.Screen);
			}, l =>
			{
				Game game = Game.GetInstance();
				Assert.True(game != null && game.IsInActiveState(), log.ToString());
				Assert.Equal("RS01", GameData.GetInstance().GetSelectedLevel().GetID());
				Assert.Equal("[Player]", game.GetPlayer().name);
				Assert.True(game.GetHUD().gameObject.activeInHierarchy);

				HostRun.Act(log, "HUD.PauseButtonPressed");
				Assert.Equal("PauseMenu", Boot.Screen);
				// With a crate collected, the exit first warns it will be lost; the warning's Yes leaves.
				ScoreData.GetInstance().AddLootItem(GameData.GetInstance().GetItemGenerator().GenerateItem(ItemSlot.Helm, ItemQuality.Common, 1, ItemSubType.None, new PTRandom(5)));
				HostRun.Act(log, "UIScreen_PauseMenu.ExitButtonPressed");
				UIDialog_LootReviveNag nag = PTUIDialogManager.GetActiveDialog() as UIDialog_LootReviveNag;
				Assert.True(nag != null && nag.m_buttonA.activeSelf, log.ToString());
				HostRun.Act(log, "PTUIDefaultDialog.PushButtonA");
				Assert.Equal("Home", Boot.Screen);
			});
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// RS01 played to its end: its loot crate opens on the salvage screen, then the results screen, its
	// tally skipped at a touch, shows its score, stars, xp and loot; the save a new start loads keeps
	// them, and RS02 is open.
	[Fact]
	public void AMissionPlayedToItsEndShowsItsResultsAndUnlocksTheNext()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played();
			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			int xp = player.GetCurrentXP();
			int level = player.GetCurrentLevel();
			int items = GameData.GetInstance().GetInventory().GetNonCrates(false).Count;
			Assert.False(GameDataUnlocking.GetLevelUnlocked("RS02"));
			Play(log, () => HostRun.Act(log, "UICampaignMissionButton.SelectThisMission"), l =>
			{
				HostRun.Act(log, "frames 150");
				Assert.True(Boot.Screen == "OpenSalvage", log.ToString());
				HostRun.Act(log, "UIScreen_OpenSalvage.ContinueButtonPressed");

				Assert.True(Boot.Screen == "ResultsScreen", log.ToString());
				// A touch during the tally (the engine's mouse button, from the first touch) skips it to its end.
				HostRun.Act(log, "touch 640 360");
				ScoreDataResults results = ScoreData.GetInstance().GetResults();
				UIScreen_ResultsScreen screen = UnityEngine.Object.FindObjectOfType<UIScreen_ResultsScreen>();
				Assert.True(screen.m_continueButton.IsInteractable());
				Assert.True(results.m_stars >= 1 && results.m_xpEarned > 0 && results.m_bonusItemEarned);
				Assert.Equal(string.Format("{0:n0}", results.m_totalScore), screen.m_totalScoreTweener.m_ScoreValue.text);
				Assert.Equal(results.m_stars, Array.FindAll(screen.m_medalTweener.m_medals, m => m.m_skull.gameObject.activeSelf).Length);
				Assert.Equal(string.Format(GameText.Get("STR_XPVALUE"), results.m_xpFromMission), screen.m_missionXPTweener.m_ScoreValue.text);
				Assert.DoesNotContain(screen.GetComponentsInChildren<TMPro.TextMeshProUGUI>(), t => t.text.Contains(PTText.k_missingText));

				HostRun.Act(log, "UIScreen_ResultsScreen.ContinueButtonPressed");
				Assert.Equal("Home", Boot.Screen);
			});

			GameData.GetInstance().LoadGame();
			player = GameData.GetInstance().GetPlayerData();
			Assert.True(GameData.GetInstance().GetLevelByID("RS01").GetChallenge(0).GetBestStars() >= 1);
			Assert.True(player.GetCurrentLevel() > level || player.GetCurrentXP() > xp);
			Assert.Equal(items + 1, GameData.GetInstance().GetInventory().GetNonCrates(false).Count);
			Assert.True(GameDataUnlocking.GetLevelUnlocked("RS02"));
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// RS01 played to its end by a player its xp takes to the next level: after the salvage the
	// level-up screen shows the level's rewards, and its continue goes on to the results.
	[Fact]
	public void AMissionThatLevelsThePlayerUpShowsTheLevelUpScreenFirst()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played();
			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			player.AddXPAndCheckForLevelUp(player.GetXPInLevel(player.GetCurrentLevel()) - player.GetCurrentXP() - 1);
			int level = player.GetCurrentLevel();
			Play(log, () => HostRun.Act(log, "UICampaignMissionButton.SelectThisMission"), l =>
			{
				HostRun.Act(log, "frames 150", "UIScreen_OpenSalvage.ContinueButtonPressed");
				Assert.True(Boot.Screen == "LevelUp", log.ToString());
				Assert.Equal(level + 1, player.GetCurrentLevel());

				HostRun.Act(log, "frames 150", "UIScreen_LevelUp.ContinueButtonPressed");
				Assert.True(Boot.Screen == "ResultsScreen", log.ToString());
				HostRun.Act(log, "UIScreen_ResultsScreen.ContinueButtonPressed");
			});
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// RS01 lost (its player killed, as an enemy's shot would kill it: the plain level holds none) past a
	// checkpoint with a crate collected (as a checkpoint action records and a killed enemy drops), by a
	// player who has revived before (so restart and abort are open): the death camera takes over, the
	// failure screen shows why, the mission's salvage is paid; its restart and abort warn the crate will
	// be lost, the warning's No stays, and its Yes to abort leaves for Home without the crate.
	[Fact]
	public void AMissionLostShowsTheFailureScreenAndPaysItsSalvage()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played();
			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			player.UseARevive();
			int ore = player.GetCurrency(ECurrencyType.Soft);
			int items = GameData.GetInstance().GetInventory().GetNonCrates(false).Count;
			Play(log, () => HostRun.Act(log, "UICampaignMissionButton.SelectThisMission"), l =>
			{
				ScoreData.GetInstance().OnCheckpointReached("Main", 1);
				ScoreData.GetInstance().AddLootItem(GameData.GetInstance().GetItemGenerator().GenerateItem(ItemSlot.Helm, ItemQuality.Common, 1, ItemSubType.None, new PTRandom(5)));
				Game.GetInstance().GetPlayer().Kill(AttackType.PlayerStubber, AttackSource.Enemy);
				HostRun.Act(log, "frames 150");
				Assert.Equal("DeathCamera", Game.GetInstance().GetCameraManager().GetCurrentGameCamera().m_CameraName);

				Assert.True(Boot.Screen == "FailureScreen", log.ToString());
				int salvaged = ScoreData.GetInstance().GetResults().m_softCurrencySalvaged;
				Assert.True(salvaged > 0);
				Assert.Equal(ore + salvaged, player.GetCurrency(ECurrencyType.Soft));
				Assert.Equal(GameText.Get("STR_FAILURE_DEATH"), UnityEngine.Object.FindObjectOfType<UIScreen_FailureScreen>().m_reasonLabel.text);

				HostRun.Act(log, "UIScreen_FailureScreen.RestartButtonPressed");
				UIDialog_LootReviveNag nag = PTUIDialogManager.GetActiveDialog() as UIDialog_LootReviveNag;
				Assert.True(nag != null && nag.m_buttonA.activeSelf && nag.m_buttonB.activeSelf, log.ToString());
				HostRun.Act(log, "PTUIDefaultDialog.PushButtonB");
				Assert.True(Boot.Screen == "FailureScreen" && PTUIDialogManager.GetActiveDialog() == null, log.ToString());
				HostRun.Act(log, "UIScreen_FailureScreen.ContinueButtonPressed");
				Assert.True(PTUIDialogManager.GetActiveDialog() is UIDialog_LootReviveNag, log.ToString());
				HostRun.Act(log, "PTUIDefaultDialog.PushButtonA");
				Assert.Equal("Home", Boot.Screen);
			});
			Assert.Equal(items, GameData.GetInstance().GetInventory().GetNonCrates(false).Count);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// In RS01 a touch on the screen held (the start's touch line, which TouchKit reads) fires the stubber:
	// rounds used; the HUD's cannon button selects the battle cannon, and a tap fires a shell: a charge
	// used; the cannon hands back to the stubber.
	[Fact]
	public void ATouchFiresTheStubberAndOnceTheCannonIsSelectedAShell()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played();
			Play(log, () => HostRun.Act(log, "UICampaignMissionButton.SelectThisMission"), l =>
			{
				Player player = Game.GetInstance().GetPlayer();
				int rounds = player.GetGun().GetAmmo();
				HostRun.Act(log, "touch 640 360 20");
				Assert.True(player.GetGun().GetAmmo() < rounds, log.ToString());
				HostRun.Act(log, "Player.WeaponButtonPressed");
				Assert.True(player.IsPrimaryWeaponActive());
				int charges = player.GetPrimaryWeaponCooldown().GetNumCharges();
				HostRun.Act(log, "touch 640 360", "frames 20");
				Assert.Equal(charges - 1, player.GetPrimaryWeaponCooldown().GetNumCharges());
				Assert.True(player.IsStubberWeaponActive());
			});
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// RS01 lost with no revive in stock: the failure screen's revive offers the consumables' shop;
	// with one, it is used and the mission starts again, the player alive.
	[Fact]
	public void ReviveOffersTheShopWithNoneInStockAndUsesOneToPlayOn()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played();
			GameDataConsumable revive = GameData.GetInstance().GetConsumables().Get(EConsumable.Revive);
			Play(log, () => HostRun.Act(log, "UICampaignMissionButton.SelectThisMission"), l =>
			{
				Game.GetInstance().GetPlayer().Kill(AttackType.PlayerStubber, AttackSource.Enemy);
				HostRun.Act(log, "frames 150", "UIScreen_FailureScreen.ReviveButtonPressed");
				Assert.True(PTUIDialogManager.GetActiveDialog() is UIDialog_InsufficientConsumables, log.ToString());
				// Its packs (the store's boost deal among them) named and priced, and its text shown.
				Assert.DoesNotContain(PTUIDialogManager.GetActiveDialog().GetComponentsInChildren<TMPro.TextMeshProUGUI>(), t => t.text.Length == 0 || t.text == PTText.k_missingText);
				HostRun.Act(log, "UIDialog_InsufficientConsumables.CloseWithoutMakingPurchase");

				revive.IncrementCount(1);
				HostRun.Act(log, "UIScreen_FailureScreen.ReviveButtonPressed", "LoadingScreenContent.ContinueButtonPressed");
				Assert.Equal(0, revive.GetCount());
				Assert.Equal(1, ScoreData.GetInstance().GetResults().m_reviveCount);
				Assert.False(Game.GetInstance().GetPlayer().IsDead());
				Assert.True(Game.GetInstance().IsInActiveState(), log.ToString());
			});
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// A patrol (drawn on the map's patrols page, open once HB01 is cleared) entered from its details and
	// played to its end: it earns its patrol medal, and the results screen shows the patrol's rank. The
	// details' rescan button asks first, and both No and Yes close its confirmation.
	[Fact]
	public void APatrolPlayedToItsEndEarnsItsMedal()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played("RS01", "RS02", "RS03");
			GameDataUnlocking.UnlockChapter(2);
			HostRun.Played("HB01");
			int medals = GameData.GetInstance().GetPlayerData().GetNumPatrolMedals();
			// The map scrolls on to chapter 2, just open, then to the patrols page, whose first button
			// is PL01's.
			Play(log, () =>
			{
				ClosePopup(log);
				HostRun.Act(log, "frames 150", "UIScreen_CampaignMap.TogglePatrols");
				ClosePopup(log);
				HostRun.Act(log, "frames 150");
				Assert.True(UIScreen_CampaignMap.GetInstance().DisplayedChapterIsPatrols, log.ToString());
				HostRun.Act(log, "UICampaignMissionButton#1.SelectThisMission", "UIMissionDetails.OpenConfirmRescanPatrolDialog");
				PTUIDefaultDialog dialog = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
				Assert.Equal(GameText.Get("STRDLG_RESCAN_PATROL_CONFIRM"), dialog.m_message.TMProObject.text);
				HostRun.Act(log, "PTUIDefaultDialog.PushButtonB");
				Assert.Null(PTUIDialogManager.GetActiveDialog());
				HostRun.Act(log, "UIMissionDetails.OpenConfirmRescanPatrolDialog", "PTUIDefaultDialog.PushButtonA");
				Assert.Null(PTUIDialogManager.GetActiveDialog());
			}, l =>
			{
				Assert.True(GameData.GetInstance().GetSelectedChallenge().IsPatrol(), log.ToString());
				HostRun.Act(log, "frames 150");
				Assert.True(Boot.Screen == "ResultsScreen", log.ToString());
				Assert.Equal(medals + 1, GameData.GetInstance().GetPlayerData().GetNumPatrolMedals());
				Assert.True(UnityEngine.Object.FindObjectOfType<UIScreen_ResultsScreen>().m_patrolMedalPanel.activeSelf);

				HostRun.Act(log, "UIScreen_ResultsScreen.ContinueButtonPressed");
			});
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// A patrol played recharges: its map button then offers the rescan, which a player short of
	// gold cannot pay for; with enough it is confirmed and paid, and the patrol is drawn again and
	// entered.
	[Fact]
	public void APatrolPlayedIsRescannedForGoldAndEnteredAgain()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played("RS01", "RS02", "RS03");
			GameDataUnlocking.UnlockChapter(2);
			HostRun.Played("HB01");
			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			Action toPatrol = () =>
			{
				ClosePopup(log);
				HostRun.Act(log, "frames 150");
				if (!UIScreen_CampaignMap.GetInstance().DisplayedChapterIsPatrols)
				{
					HostRun.Act(log, "UIScreen_CampaignMap.TogglePatrols");
				}
				ClosePopup(log);
				HostRun.Act(log, "frames 150", "UICampaignMissionButton#1.SelectThisMission");
			};
			Play(log, toPatrol, l => HostRun.Act(log, "frames 150", "UIScreen_ResultsScreen.ContinueButtonPressed"));
			GameDataPatrol patrol = (GameDataPatrol)GameData.GetInstance().GetSelectedChallenge();
			Assert.False(patrol.HasRecharged());

			HostRun.Act(log, "UIActions.GoToScreen CampaignMap");
			toPatrol();
			Assert.True(PTUIDialogManager.GetActiveDialog() is UIDialog_PatrolRescan, log.ToString());
			HostRun.Act(log, "UIDialog_PatrolRescan.OnPurchasePressed");
			Assert.Equal("UIDialog_InsufficientCurrency", PTUIDialogManager.GetActiveDialog().GetType().Name);
			HostRun.Act(log, "UIDialog_InsufficientCurrency.CloseWithoutMakingPurchase");
			Assert.False(patrol.HasRecharged());

			player.AddCurrency(CoreValues.Get().Patrols.RechargeCost, ECurrencyType.Hard);
			int gold = player.GetCurrency(ECurrencyType.Hard);
			HostRun.Act(log, "UICampaignMissionButton#1.SelectThisMission", "UIDialog_PatrolRescan.OnPurchasePressed", "PTUIDefaultDialog.PushButtonA");
			Assert.True(patrol.HasRecharged());
			Assert.Equal(gold - CoreValues.Get().Patrols.RechargeCost, player.GetCurrency(ECurrencyType.Hard));
			HostRun.Act(log, "UICampaignMissionButton#1.SelectThisMission");
			Assert.Equal("MissionDetails", Boot.Screen);
			HostRun.Act(log, "UIActions_Missions.EnterMission", "LoadingScreenContent.ContinueButtonPressed");
			Assert.True(Game.GetInstance().IsInActiveState(), log.ToString());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}
}
