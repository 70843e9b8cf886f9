/*
 * Tests the game's services against an empty save folder made for each test. The key-value save
 * store must round-trip every kind of value, keep it out of plain text, and fall back to the
 * earlier copy when the newest file is cut short. The server wrapper, with no server behind it,
 * must fail sign-in, daily rewards, score posts and reward removal through its callbacks. Quests,
 * interventions, patrols, layout text, analytics and the back end are checked against their game
 * data. The constructor resets the engine and points the persistent data path at a new temp
 * folder; Dispose restores the path, resets again and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// The services: saving, settings and the server's wrapper.
[Collection("Engine")]
public class ServicesTests : IDisposable
{
	/// <summary>
	/// Kept so Dispose can put the engine's path back for the tests that follow.
	/// </summary>
	private readonly string m_oldPersistentDataPath;
	private readonly string m_tempFolder;

	public ServicesTests()
	{
		UnityEngine.EnginePlayer.Reset();
		m_oldPersistentDataPath = UnityEngine.EnginePlayer.PersistentDataPath;
		// xUnit makes a new instance for each test, so the GUID gives each test its own empty
		// folder.
		m_tempFolder = Path.Combine(Path.GetTempPath(), "services-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(m_tempFolder);
		// Store files such as "test.dat" are written here, as the path read in
		// SaveFileIsNotPlainText shows.
		UnityEngine.EnginePlayer.PersistentDataPath = m_tempFolder;
	}

	public void Dispose()
	{
		UnityEngine.EnginePlayer.PersistentDataPath = m_oldPersistentDataPath;
		UnityEngine.EnginePlayer.Reset();
		// Recursive, so it removes every file the stores wrote, earlier copies included.
		Directory.Delete(m_tempFolder, true);
	}

	// --- Saving ---------------------------------------------------------------------------------

	[Fact]
	public void SaveFileKeepsEveryKindOfValue()
	{
		PTKeyValueStore store = new PTKeyValueStore("test.dat");
		store.SetString("Name", "Brother Arcturus");
		store.SetInt("Level", 42);
		store.SetFloat("Volume", 0.75f);
		store.SetDouble("Ratio", 1.0 / 3.0);
		store.SetBool("Tutorial", true);
		store.SetDateTime("Last", new DateTime(2026, 12, 13, 11, 30, 5));
		store.SetEnum("Language", PTLanguage.de_DE);
		store.SetBitFlag("Seen", 40, true);
		store.SetStringList("Friends", new List<string> { "12", "34" });
		store.Save();

		// A new store on the same file name, so the values come from disk only after Load.
		PTKeyValueStore loaded = new PTKeyValueStore("test.dat");
		Assert.True(loaded.Load());
		Assert.Equal("Brother Arcturus", loaded.GetString("Name", null));
		Assert.Equal(42, loaded.GetInt("Level", 0));
		Assert.Equal(0.75f, loaded.GetFloat("Volume", 0f));
		Assert.Equal(1.0 / 3.0, loaded.GetDouble("Ratio", 0.0));
		Assert.True(loaded.GetBool("Tutorial", false));
		Assert.Equal(new DateTime(2026, 12, 13, 11, 30, 5), loaded.GetDateTime("Last", DateTime.MinValue));
		Assert.Equal(PTLanguage.de_DE, loaded.GetEnum("Language", PTLanguage.en_GB));
		Assert.True(loaded.GetBitFlag("Seen", 40));
		// Only flag 40 was set, so flag 8 in the same key reads false: each flag is kept on its
		// own.
		Assert.False(loaded.GetBitFlag("Seen", 8));
		Assert.Equal(new[] { "12", "34" }, loaded.GetStringList("Friends").ToArray());
	}

	[Fact]
	public void SaveFileIsNotPlainText()
	{
		PTKeyValueStore store = new PTKeyValueStore("test.dat");
		store.SetString("Name", "Brother Arcturus");
		store.Save();

		// The file is read back as text; the name must not appear in it.
		string onDisk = File.ReadAllText(Path.Combine(m_tempFolder, "test.dat"));
		Assert.DoesNotContain("Arcturus", onDisk);
	}

	[Fact]
	public void GameProgressSavedIsWhatTheNextLoadReads()
	{
		GameData gameData = GameData.GetInstance();
		gameData.LoadGame(true);
		GameDataPlayer player = gameData.GetPlayerData();
		int before = player.GetCurrency(ECurrencyType.Hard);
		player.AddCurrency(250, ECurrencyType.Hard);
		// The save holds before + 250. With 100 gold at the start, the file keeps 350.
		gameData.SaveGameNow();

		// Spent after the save, then the game is loaded again from the file.
		player.AddCurrency(1000, ECurrencyType.Hard);
		// The 1000 added after the save lived only in memory, so the reload gives 350, not 1350.
		gameData.LoadGame();

		Assert.Equal(before + 250, gameData.GetPlayerData().GetCurrency(ECurrencyType.Hard));
	}

	[Fact]
	public void DamagedSaveFileFallsBackToTheCopyBeforeIt()
	{
		PTKeyValueStore store = new PTKeyValueStore("test.dat");
		store.SetInt("Level", 1);
		store.Save();
		store.SetInt("Level", 2);
		// The second save leaves the first one's value behind as the copy to fall back on.
		store.Save();

		// The newest file is cut short, as by a crash while writing.
		string path = Path.Combine(m_tempFolder, "test.dat");
		byte[] bytes = File.ReadAllBytes(path);
		// The last 5 bytes are dropped.
		File.WriteAllBytes(path, new ArraySegment<byte>(bytes, 0, bytes.Length - 5).ToArray());

		PTKeyValueStore loaded = new PTKeyValueStore("test.dat");
		// Load still succeeds, reading the earlier copy, so Level is 1, not 2.
		Assert.True(loaded.Load());
		Assert.Equal(1, loaded.GetInt("Level", 0));
	}

	[Fact]
	public void NothingSavedLoadsNothing()
	{
		PTKeyValueStore loaded = new PTKeyValueStore("missing.dat");
		Assert.False(loaded.Load());
		// With nothing loaded, each getter returns the default it is given, here 7.
		Assert.Equal(7, loaded.GetInt("Level", 7));
	}

	[Fact]
	public void EmptyStringListLoadsEmpty()
	{
		// The invited friends already rewarded start as an empty list; one phantom entry would
		// take one rewarded invite off the player.
		PTKeyValueStore store = new PTKeyValueStore("test.dat");
		store.SetStringList("Settings.RewardedInvitedFBFriendID", new List<string>());
		store.Save();

		PTKeyValueStore loaded = new PTKeyValueStore("test.dat");
		Assert.True(loaded.Load());
		// An empty list must read back with no entries, not with one empty string.
		Assert.Empty(loaded.GetStringList("Settings.RewardedInvitedFBFriendID"));
	}

	[Fact]
	public void StringListDropsOnlyTheEntriesItCannotHold()
	{
		PTKeyValueStore store = new PTKeyValueStore("test.dat");
		store.SetStringList("List", new List<string> { "a", "b", "bad*entry" });

		// Read from memory without a save. "bad*entry" is dropped and "a" and "b" stay in order.
		Assert.Equal(new[] { "a", "b" }, store.GetStringList("List").ToArray());
	}

	// --- The server's wrapper, with no server ---------------------------------------------------

	private static string s_timedOutPost;
	/// <summary>
	/// Static so the callbacks given to Init can write them. InitServer resets both, so a value
	/// left by an earlier test is not counted.
	/// </summary>
	private static int s_postsSucceeded;

	private static GSManager InitServer()
	{
		s_timedOutPost = null;
		s_postsSucceeded = 0;
		// The third callback gets the post type of a post that timed out. The fourth is called
		// once for each score post that succeeded.
		GSManager.Init(null, null, postType => s_timedOutPost = postType, score => ++s_postsSucceeded, null);
		return GSManager.GetInstance();
	}

	[Fact]
	public void SignInWithNoServerFailsAndLeavesNobodySignedIn()
	{
		GSManager server = InitServer();
		bool succeeded = false;
		bool failed = false;
		server.FacebookConnectionRequest("token", response => succeeded = true, response => failed = true);
		// Two frames let the failed request call back.
		UnityEngine.EnginePlayer.RunFrames(2);

		Assert.True(failed);
		Assert.False(succeeded);
		Assert.False(server.IsLoggedIn());
		Assert.False(server.IsAvailable());
		// UserID is the empty string, not null, when nobody is signed in.
		Assert.Equal(string.Empty, server.UserID);
	}

	[Fact]
	public void DailyRewardsWithNoServerAreNeitherOfferedNorClaimed()
	{
		GSManager server = InitServer();
		bool answered = false;
		DailyRewardResponse rewards = new DailyRewardResponse();
		// Null until the claim answers, so the False check below proves the callback ran and gave
		// false.
		bool? claimed = null;
		server.CheckDailyRewards(response => { answered = true; rewards = response; }, 3, 0);
		server.ClaimDailyRewardFromServer(result => claimed = result, true, false);
		UnityEngine.EnginePlayer.RunFrames(2);

		Assert.True(answered);
		// rewards started as a new object, so this Null proves the callback set it to null.
		Assert.Null(rewards);
		Assert.False(claimed);
	}

	[Fact]
	public void ScorePostThatReachesNoServerIsReportedAsTimedOutForARetry()
	{
		GSManager server = InitServer();
		bool friendBeaten = false;
		server.PostScore(1200, "FD01_Story", 5, new List<BackEndFriend>(), (friend, challenge) => friendBeaten = true);
		UnityEngine.EnginePlayer.RunFrames(2);

		// The campaign score post is reported as "Campaign" to the timeout callback for a retry.
		Assert.Equal("Campaign", s_timedOutPost);
		Assert.Equal(0, s_postsSucceeded);
		Assert.False(friendBeaten);
	}

	[Fact]
	public void PendingRewardIsNotGivenUnlessTheServerRemovedIt()
	{
		GSManager server = InitServer();
		GSRewardsData reward = new GSRewardsData();
		reward.ServerRewardUID = "reward-1";
		string removed = null;
		string failure = null;
		server.TryRemovingPendingRewards(reward, uid => removed = uid, message => failure = message);
		UnityEngine.EnginePlayer.RunFrames(2);

		// The reward is given only through the success callback, so with no server removed stays
		// null and the failure callback gets a message.
		Assert.Null(removed);
		Assert.NotNull(failure);
	}

	[Fact]
	public void FriendBeatenOnACampaignMissionNamesItsLevelAndChallenge()
	{
		GameData.GetInstance();
		string level;
		string challenge;

		// The ID is split at the underscore: "FD01_Story" gives level "FD01" and challenge
		// "Story".
		GSManager.ParseLevelAndChallengeStringIDFromFriendBeaten("FD01_Story", out level, out challenge);
		Assert.Equal("FD01", level);
		Assert.Equal("Story", challenge);

		// A periodic challenge's ID has no level, whatever underscores it holds.
		GSManager.ParseLevelAndChallengeStringIDFromFriendBeaten("STR_PC_WEEKLY", out level, out challenge);
		Assert.Null(level);
		Assert.Equal("STR_PC_WEEKLY", challenge);
	}

	// --- Facebook, with nobody to log in ----------------------------------------------------------

	// A login nobody answers stays in progress until the game is resumed (the player back from
	// Facebook's login screen); then it is reported failed, once.
	[Fact]
	public void AnUnansweredFacebookLoginIsReportedFailedOnceOnResume()
	{
		// Adding the component and running two frames sets up the interface that GetInstance
		// returns.
		PTFacebook facebookObject = new UnityEngine.GameObject("Facebook").AddComponent<PTFacebook>();
		UnityEngine.EnginePlayer.RunFrames(2);
		PTFacebookInterface facebook = PTFacebookInterface.GetInstance();
		// The game's own callback is put back in the finally block, so later code keeps it.
		PTFacebookInterface.LoggedInDelegate oldCallback = facebook.LoginCallback;
		List<bool> reports = new List<bool>();
		facebook.LoginCallback = (success, isFirstLogin) => reports.Add(success);
		try
		{
			facebook.Login();
			UnityEngine.EnginePlayer.RunFrames(2);
			Assert.True(facebook.LoggingInNow);
			Assert.Empty(reports);

			// OnApplicationPause(false) is the resume.
			facebookObject.OnApplicationPause(false);
			UnityEngine.EnginePlayer.RunFrames(2);
			// A second resume must add no report, so reports holds a single false.
			facebookObject.OnApplicationPause(false);
			UnityEngine.EnginePlayer.RunFrames(2);

			Assert.Equal(new[] { false }, reports.ToArray());
			Assert.False(facebook.LoggingInNow);
		}
		finally
		{
			facebook.LoginCallback = oldCallback;
			UnityEngine.Object.Destroy(facebookObject.gameObject);
		}
	}

	// --- Analytics ------------------------------------------------------------------------------

	[Fact]
	public void AnalyticsEventCarriesThePlayersStateAndIsKeptNotSent()
	{
		// The scene object the game's analytics read the touch input from.
		new UnityEngine.GameObject("ForceTouch").AddComponent<ForceTouchProcessor>();
		GameData gameData = GameData.GetInstance();
		gameData.LoadGame(true);
		gameData.GetPlayerData().AddCurrency(30, ECurrencyType.Hard);
		Analytics analytics = Analytics.GetCastedInstance();
		// Init runs before recording, so the event is kept in DDNA's recorded list.
		analytics.Init();

		analytics.RecordEvent_GameSparksConnect("Facebook", "player-1");

		// The newest recorded event.
		KeyValuePair<string, Dictionary<string, object>> recorded = DeltaDNA.DDNA.Instance.RecordedEvents[DeltaDNA.DDNA.Instance.RecordedEvents.Count - 1];
		Assert.Equal("gamesparks", recorded.Key);
		Assert.Equal("player-1", recorded.Value["gamesparksID"]);
		// The balance recorded includes the 30 just added.
		Assert.Equal(gameData.GetPlayerData().GetCurrency(ECurrencyType.Hard), Convert.ToInt32(recorded.Value["hardCurrencyBalance"]));
	}

	// --- Quests ---------------------------------------------------------------------------------

	[Fact]
	public void CounterQuestCompletesOnItsOwnEventAtItsTargetAndKeepsItThroughASave()
	{
		GameData gameData = GameData.GetInstance();
		gameData.LoadGame(true);
		QuestTypeBase quest = gameData.GetQuestSystem().GetQuestDef("Q_OPEN_CRATES").Instantiate(EQuestSlot.Weekly);
		int target = quest.GetTargetCount();
		Assert.True(target >= 1);

		// An invite is not this quest's event and must not count.
		quest.HandleQuestEvent(EQuestEvent.FacebookInvite, null, null);
		// This opens one crate short of the target: with a target of 5, four opens leave the quest
		// incomplete.
		for (int i = 0; i < target - 1; ++i)
		{
			quest.HandleQuestEvent(EQuestEvent.OpenCrate, null, null);
		}
		Assert.False(quest.IsCompleted());

		// The store is not saved to disk; the quest round-trips through memory only.
		PTKeyValueStore store = new PTKeyValueStore("quests.dat");
		quest.Save(store, "Quest");
		QuestTypeBase reloaded = gameData.GetQuestSystem().GetQuestDef("Q_OPEN_CRATES").Instantiate(EQuestSlot.Weekly);
		reloaded.Load(store, "Quest");
		Assert.Equal(target, reloaded.GetTargetCount());

		reloaded.HandleQuestEvent(EQuestEvent.OpenCrate, null, null);
		// The fifth open completes the reloaded quest, so the count of four survived Save and
		// Load.
		Assert.True(reloaded.IsCompleted());
	}

	// --- Interventions -------------------------------------------------------------------------

	// The crafting popup is done once the player leaves for another screen after it was shown
	// (its flag raised on display), and not before it was shown.
	[Fact]
	public void CraftingPopupCompletesOnTheNextScreenOnlyOnceShown()
	{
		GameData.GetInstance().LoadGame(true);
		Intervention crafting = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention(1);
		// Intervention 1 is picked out by its ActionData.
		Assert.Equal("UJ03Crafting_05", crafting.ActionData);

		PTInterventionSystem.CheckCompletion("Home", PTUIInterventionTriggerPoint.ScreenActivation, "Crafting");
		// The display flag is not yet raised, so leaving Home does not complete the intervention.
		Assert.False(crafting.IsCompleted());

		// Raises the flag as displaying the popup would.
		WargearTutorialsChecker.SetTutorialFlag(crafting.SetFlagOnDisplay);
		PTInterventionSystem.CheckCompletion("Home", PTUIInterventionTriggerPoint.ScreenActivation, "Crafting");
		Assert.True(crafting.IsCompleted());
		// Completion also clears the flag.
		Assert.False(WargearTutorialsChecker.IsTutorialFlagActive(crafting.SetFlagOnDisplay));
	}

	// --- Patrols -------------------------------------------------------------------------------------

	[Fact]
	public void ACompletedPatrolEarnsAMedalTowardsTheChapterGatesAndAFailedOneDoesNot()
	{
		GameData gameData = GameData.GetInstance();
		gameData.LoadGame(true);
		GameDataChapter patrols = gameData.GetPatrols();
		GameDataPatrol patrol = (GameDataPatrol)gameData.GetLevel(patrols.GetLevelIndex(0)).GetChallenge(0);
		int medals = GameDataUnlocking.GetPatrolMedalCount();

		// A failed patrol leaves the medal count as it was; a completed one adds one.
		patrol.UpdatePatrolResult(false);
		Assert.Equal(medals, GameDataUnlocking.GetPatrolMedalCount());

		patrol.UpdatePatrolResult(true);
		Assert.Equal(medals + 1, GameDataUnlocking.GetPatrolMedalCount());
	}

	[Fact]
	public void PatrolsLoadedAgainFromTheSaveCanStillBeDrawn()
	{
		GameData gameData = GameData.GetInstance();
		gameData.LoadGame(true);
		GameDataChapter patrols = gameData.GetPatrols();
		GameDataPatrol first = (GameDataPatrol)gameData.GetLevel(patrols.GetLevelIndex(0)).GetChallenge(0);
		GameDataPatrol second = (GameDataPatrol)gameData.GetLevel(patrols.GetLevelIndex(1)).GetChallenge(0);
		// Each Refresh draws an environment for its patrol.
		first.Refresh();
		second.Refresh();

		// Loading the save again (as taking the cloud copy does): there the patrols were never
		// drawn, so they hold no environment and each must be drawable again.
		gameData.LoadGame(true);
		// The same patrol objects are read after the load, so the load cleared their environments
		// in place.
		Assert.Null(first.GetPatrolEnvironment());
		first.Refresh();
		second.Refresh();
		// Two patrols drawn again must get different environments.
		Assert.NotEqual(first.GetPatrolEnvironment().GetEnvID(), second.GetPatrolEnvironment().GetEnvID());
		gameData.LoadGame(true);
	}

	// --- Text ---------------------------------------------------------------------------------------

	[Fact]
	public void CustomLayoutTextNamesThePlayersKnightWhereItsTokenStands()
	{
		GameData gameData = GameData.GetInstance();
		gameData.LoadGame(true);
		// A text block with one string. Its $p$ token is where the knight's name goes.
		const string xml =
			"<PTXmlResourceContainer>" +
			"<PTTextBlock ResourceName=\"TextBlock_ServicesTest\" Type=\"PTTextBlock\">" +
			"<TextList Platform=\"all\"><String ID=\"STR_WELL_FOUGHT\">Well fought, $p$.</String></TextList>" +
			"</PTTextBlock>" +
			"</PTXmlResourceContainer>";
		using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new StringReader(xml)))
		{
			reader.MoveToContent();
			// Reading the container registers the block under its ResourceName. It is unregistered
			// at the end of the test.
			new PTXmlResourceContainer().ReadXml(reader);
		}
		PTUICustomLayout layout = new UnityEngine.GameObject("layout").AddComponent<PTUICustomLayout>();
		TMPro.TextMeshProUGUI text = new UnityEngine.GameObject("text").AddComponent<TMPro.TextMeshProUGUI>();
		// The layout's private fields are set by reflection: no images, one text to fill.
		System.Reflection.BindingFlags serialized = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
		typeof(PTUICustomLayout).GetField("m_images", serialized).SetValue(layout, new UnityEngine.UI.RawImage[0]);
		typeof(PTUICustomLayout).GetField("m_texts", serialized).SetValue(layout, new[] { text });
		PTUICustomLayoutScene scene = new PTUICustomLayoutScene();
		scene.Images = new string[0];
		scene.StringsBlock = "TextBlock_ServicesTest";
		scene.Strings = new[] { "STR_WELL_FOUGHT" };

		// Open fills the texts from scene.Strings in order, taken from the named block.
		layout.Open(scene);

		Assert.Equal("Well fought, " + gameData.GetPlayerData().GetKnightName() + ".", text.text);
		PTText.UnregisterBlockAndUnload("TextBlock_ServicesTest");
	}

	// --- The back end ---------------------------------------------------------------------------

	[Fact]
	public void BackEndOnCachedServerSettingsStaysLockedOut()
	{
		BackEnd backEnd = BackEnd.GetInstance();

		// The arguments are passed as they stand. The result is the cached-settings block, not a
		// sign-in.
		backEnd.UpdateBackEndSupported(true, true);

		Assert.Equal(GameSparksActivationStatus.Blocked_FromUsingCachedServerSettings, GSManager.ActivationStatus);
		Assert.True(backEnd.IsGameSparksLockedOut());
		Assert.False(backEnd.IsGameSparksLoggedIn);
		// ActivationStatus is static and outlives the test, so it is set back to Unset.
		GSManager.ActivationStatus = GameSparksActivationStatus.Unset;
	}
}
