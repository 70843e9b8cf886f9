using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

// Runs the start as the host does, for the tests that go on from its first screen: the boot, the
// player's actions, then the player leaves.
public static class HostRun
{
	public const int k_frames = 3000;

	// The boot to Home of a returning player who has claimed today's daily reward, then the test's steps.
	public static void FromHome(Action<StringWriter> steps)
	{
		FromBoot(true, Scenes.HomeScreen, steps, true);
	}

	// The boot of a returning player (name entered, saved) or a new one, until the screen is active and
	// settled; the test's steps; then the player leaves (paused, quit).
	public static void FromBoot(bool returning, string screen, Action<StringWriter> steps, bool claimedToday = false)
	{
		string data = NewDataFolder();
		StringWriter log = new StringWriter();
		try
		{
			GameData.GetInstance().ResetToDefaults();
			// The reset drops the interventions' save, which only GameData's making registers (once a
			// process); registered again, as a start has it.
			InterventionData interventions = (InterventionData)PTInterventionSystem.GetInterventionData();
			GameData.GetInstance().RegisterSaveGameHandlers(interventions.Load, interventions.Save);
			if (returning)
			{
				Returning();
				if (claimedToday)
				{
					GameData.GetInstance().GetPlayerData().DR_SetLastRewardIndex_Reg(1);
					GameData.GetInstance().GetPlayerData().DR_SetNextQueryTimeInSeconds(int.MaxValue);
				}
				GameData.GetInstance().SaveGameNow();
				GameData.GetInstance().LoadGame();
			}
			Assert.True(Boot.Start(data, k_frames, log), log.ToString());
			// The test's GameData came before the player's reset, which took its achievement manager's
			// object; the game's own, made during a boot, has its achievements.
			if (AchievementManager.GetInstance().GetAchievement("Achievement_Crafting2") == null)
			{
				AchievementManager.GetInstance().Init();
			}
			Assert.True(screen == Boot.Screen, log.ToString());
			steps(log);
		}
		finally
		{
			// The player leaves even after a failed step, so the next test's boot starts clean.
			Boot.Leave();
			End(data);
		}
	}

	// A returning player, as the first start left one: the name entered and the prologue played.
	public static void Returning()
	{
		GameData.GetInstance().GetPlayerData().SetDoneNameEntry();
		Played();
	}

	// A player past the prologue (as the loading screen's skip leaves it) who has played the missions
	// given.
	public static void Played(params string[] missions)
	{
		GameDataUnlocking.ApplyFakeMissionResults(0, 0);
		GameDataUnlocking.UnlockChapter(1);
		foreach (string id in missions)
		{
			GameDataUnlocking.ApplyFakeMissionResults(GameData.GetInstance().GetLevelIndexByID(id), 0);
		}
	}

	// The player leaves (the game saves), and starts again on the same data as a new process would:
	// the save loaded, a new session, the boot until a screen is settled.
	public static void NextStart(StringWriter log)
	{
		string data = EnginePlayer.PersistentDataPath;
		Boot.Leave();
		PTUIScreenManager.UnloadScreenGroups(0);
		Global.SetNextScene(Global.SCENE_FRONT_END);
		GameData.GetInstance().LoadGame();
		NewSession();
		Assert.True(Boot.Start(data, k_frames, log), log.ToString());
	}

	// A start is a new session: what the process the tests share showed in an earlier one (the first-time
	// popup, once a session) is not yet shown in it.
	public static void NewSession()
	{
		GameData.GetInstance();
		PTUIIInterventionData interventions = PTInterventionSystem.GetInterventionData();
		for (int i = 0; i < interventions.GetInterventionCount(); i++)
		{
			((Intervention)interventions.GetIntervention(i)).PreviouslyShownThisSession = false;
		}
	}

	// The player's actions, as the start reads them; each must name something it can call.
	public static void Act(StringWriter log, params string[] actions)
	{
		foreach (string action in actions)
		{
			Assert.True(Boot.Act(action), log.ToString());
		}
	}

	public static bool RunUntilActive(string screen, int frameLimit)
	{
		for (int frame = 0; frame < frameLimit; frame++)
		{
			EnginePlayer.RunFrame();
			PTUIScreen current = PTUIScreenManager.GetInstance().GetCurrentScreen();
			if (current != null && current.GetName() == screen && current.GetState() == PTUIScreenState.Active)
			{
				return true;
			}
		}
		return false;
	}

	// The screen manager keeps its groups and screens for the process, and Global the scene it loads
	// next; a boot after this one starts with none, as the game leaves them when it unloads every group.
	public static void End(string data)
	{
		PTUIScreenManager.UnloadScreenGroups(0);
		// The next boot in this process starts as a new process's does: Global's next scene the front end,
		// and no tutorial flag up (a start left on EnterName kept the first-time popup's, which then
		// completed the next new player's popup unshown).
		Global.SetNextScene(Global.SCENE_FRONT_END);
		((System.Collections.Generic.HashSet<string>)typeof(WargearTutorialsChecker).GetField("s_activeFlags", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
		EnginePlayer.Reset();
		Directory.Delete(data, true);
	}

	public static string NewDataFolder()
	{
		string data = Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		EnginePlayer.PersistentDataPath = data;
		return data;
	}
}
