using System.IO;
using Host;
using UnityEngine;
using Xunit;

// A mission played on the host, from Home: the level, the player and the HUD; its end and results;
// the pause menu's quit; a patrol.
[Collection("Engine")]
public class MissionTests
{
	const int k_RS01 = 1;
	const int k_PL01 = 6;

	// The test process keeps GameData across the engine's resets, which destroy the kept object its
	// achievement manager lives on; a start makes both afresh (ends of missions count achievements).
	static void KeepAchievements()
	{
		if (AchievementManager.GetInstance().Achievements.Count == 0)
		{
			AchievementManager.GetInstance().Init();
		}
	}

	// The taps that enter a mission from Home (the mission details' Ready ends in them) and the
	// loading screen's continue that starts it.
	static void EnterMission(StringWriter log, int mission)
	{
		KeepAchievements();
		HostRun.Act(log, "UIActions_Missions.SetCurrentMission " + mission, "UIActions_Missions.SetSelectedChallengeIndex 0", "UIActions_Missions.EnterMission",
			"LoadingScreenContent.ContinueButtonPressed");
	}

	// RS01 entered from Home: its level loads, the player is made, and the HUD is up over the level
	// being played.
	[Fact]
	public void AMissionEnteredLoadsItsLevelWithThePlayerAndHud()
	{
		HostRun.FromHome(log =>
		{
			EnterMission(log, k_RS01);

			Game game = Game.GetInstance();
			Assert.True(game != null && game.IsInActiveState(), log.ToString());
			Assert.Equal("RS01", GameData.GetInstance().GetSelectedLevel().GetID());
			Assert.Equal("[Player]", game.GetPlayer().name);
			Assert.True(game.GetHUD().gameObject.activeInHierarchy);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// A patrol drawn and entered from Home, played to its end: it earns its patrol medal, and the
	// results screen shows the patrol's rank.
	[Fact]
	public void APatrolPlayedToItsEndEarnsItsMedal()
	{
		HostRun.FromHome(log =>
		{
			GameDataPatrol patrol = (GameDataPatrol)GameData.GetInstance().GetLevel(k_PL01).GetChallenge(0);
			patrol.Refresh();
			int medals = GameData.GetInstance().GetPlayerData().GetNumPatrolMedals();

			EnterMission(log, k_PL01);
			HostRun.Act(log, "frames 150");

			Assert.True(Boot.Screen == "ResultsScreen", log.ToString());
			Assert.Equal(medals + 1, GameData.GetInstance().GetPlayerData().GetNumPatrolMedals());
			Assert.True(Object.FindObjectOfType<UIScreen_ResultsScreen>().m_patrolMedalPanel.activeSelf);
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}
}
