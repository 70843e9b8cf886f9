/*
 * Tests UI framework pieces one at a time: scale tweens stepped by a fixed frame time, text blocks
 * read from XML, grammar tags on adjectives, challenge rewards and replay costs built from
 * dictionaries, colour and currency strings, inventory list mode flags, currency spending through
 * UIActions and restyling on a language change. The tests share engine state: the static frame
 * time, the GameData singleton and its player, and the registered text blocks. StartGameData gives
 * GameData a fresh temp folder only if GameData is not yet initialised, so balances can carry over
 * between tests; each test reads a balance before acting on it. MakeChallengeData builds the
 * challenge data the replay and attempt tests start from.
 */
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

[Collection("Engine")]
public class UiFrameworkTests
{
	[Fact]
	public void TweenWaitsOutItsDelayThenScalesOverItsDuration()
	{
		// Each frame advances 0.25 s, so the two frames below use up the 0.5 s delay and leave the
		// scale at 1.
		EnginePlayer.FrameTime = 0.25f;
		GameObject go = new GameObject("tween", typeof(RectTransform));
		PTTweenScale tween = go.AddComponent<PTTweenScale>();
		tween.duration = 1f;
		tween.delay = 0.5f;
		tween.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		tween.RestartWithDelay(true);
		EnginePlayer.RunFrames(2);
		Assert.Equal(1f, go.transform.localScale.x, 3);
		Assert.True(tween.IsTweening());

		// Half the duration after the delay: half way from 1 to 1.5.
		EnginePlayer.RunFrames(2);
		Assert.Equal(1.25f, go.transform.localScale.x, 3);

		// Three frames are 0.75 s, more than the 0.5 s left, so the scale stops at 1.5 and the
		// tween switches itself off.
		EnginePlayer.RunFrames(3);
		Assert.Equal(1.5f, go.transform.localScale.x, 3);
		Assert.False(tween.IsTweening());
		Assert.False(tween.enabled);
		Object.DestroyImmediate(go);
	}

	[Fact]
	public void TweenWithACurveAppliesTheCurvesValueOfItsProgress()
	{
		EnginePlayer.FrameTime = 0.25f;
		GameObject go = new GameObject("curvedTween", typeof(RectTransform));
		PTTweenScale tween = go.AddComponent<PTTweenScale>();
		tween.duration = 1f;
		// Flat at 1 from half way: half the duration already shows the end scale.
		tween.curve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 2f), new Keyframe(0.5f, 1f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f));

		// Two quarter-second frames reach progress 0.5, where the curve is already at 1, so the
		// end scale shows while the tween still runs.
		tween.Play(true);
		EnginePlayer.RunFrames(2);
		Assert.Equal(1.5f, go.transform.localScale.x, 3);
		Assert.True(tween.IsTweening());
		Object.DestroyImmediate(go);
	}

	[Fact]
	public void TextBlockGivesThePlatformsStringOverTheSharedOneAndMarksMissingOnes()
	{
		const string xml =
			"<PTXmlResourceContainer>" +
			"<PTTextBlock ResourceName=\"TextBlock_UiTest\" Type=\"PTTextBlock\">" +
			"<TextList Platform=\"all\"><String ID=\"STR_A\">Shared</String><String ID=\"STR_B\">Only shared</String></TextList>" +
			"<TextList Platform=\"android\"><String ID=\"STR_A\">Android</String></TextList>" +
			"</PTTextBlock>" +
			"</PTXmlResourceContainer>";
		// MoveToContent skips to the root element before ReadXml, which makes the block available
		// to PTText under its ResourceName.
		using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
		{
			reader.MoveToContent();
			new PTXmlResourceContainer().ReadXml(reader);
		}

		// STR_A is in both lists and the android one wins; STR_B is only in the shared list and
		// falls back to it; an unknown ID gives the marker rather than null.
		Assert.Equal("Android", PTText.Get("TextBlock_UiTest", "STR_A"));
		Assert.Equal("Only shared", PTText.Get("TextBlock_UiTest", "STR_B"));
		Assert.Equal("[MISSING!]", PTText.Get("TextBlock_UiTest", "STR_NONE"));

		// Once the block is unloaded, every lookup in it gives the marker, even for IDs it held.
		PTText.UnregisterBlockAndUnload("TextBlock_UiTest");
		Assert.Equal("[MISSING!]", PTText.Get("TextBlock_UiTest", "STR_A"));
	}

	[Fact]
	public void GrammarPicksTheAdjectivesFormAndPlaceFromItsTag()
	{
		// The [A] tag places the adjective after the noun; its forms are split on '|', and the
		// calls show plural masculine taking the third and singular feminine the second.
		const string adjective = "[A]superieur|superieure|superieurs|superieures";
		Assert.True(GrammarHelper.IsAfterNounFromAdjectiveString(GrammarHelper.GetGrammarTag(adjective)));
		Assert.Equal("superieurs", GrammarHelper.GetAdjective(adjective, true, EGrammaticalGender.Masculine, true));
		Assert.Equal("superieure", GrammarHelper.GetAdjective(adjective, false, EGrammaticalGender.Feminine, true));
		// A string without a tag is placed before the noun and comes back unchanged, the missing
		// marker included.
		Assert.False(GrammarHelper.IsAfterNounFromAdjectiveString(GrammarHelper.GetGrammarTag("Superior")));
		Assert.Equal("Superior", GrammarHelper.GetAdjective("Superior", true, EGrammaticalGender.Masculine, true));
		Assert.Equal("[MISSING!]", GrammarHelper.GetAdjective("[MISSING!]", false, EGrammaticalGender.Masculine, true));
	}

	[Fact]
	public void RewardTiersAndTheirRewardIdsAreReadFromTheServersData()
	{
		PeriodicChallengeRewards rewards = new PeriodicChallengeRewards();
		// Tiers arrive as a long and a double and both are read as floats; rewards are a list of
		// ID lists, one per tier.
		rewards.Init(new System.Collections.Generic.Dictionary<string, object>
		{
			{ "tiers", new System.Collections.Generic.List<object> { -10L, 25.5 } },
			{ "rewards", new System.Collections.Generic.List<object> { new System.Collections.Generic.List<object> { "R1", "R2" }, new System.Collections.Generic.List<object> { "R3" } } },
		});
		Assert.Equal(new float[] { -10f, 25.5f }, rewards.Tiers);
		Assert.Equal(2, rewards.Rewards[0].Count);
		Assert.Equal("R3", rewards.Rewards[1][0]);
		Assert.Equal(string.Empty, rewards.GetTopPlayersString(PeriodicChallengeRewards.StringType.TopX, 2));
	}

	[Fact]
	public void ReplaysCostByPaidAttemptsAfterTheFreeFirstAndStartAgainWithANewEvent()
	{
		GameDataPeriodicChallengeBase challenge = new GameDataPeriodicChallengeBase();
		challenge.Init(MakeChallengeData(5));
		// The first attempt of an event is free whatever the costs say.
		Assert.Equal(0, challenge.GetReplayCost());

		challenge.AttemptCount = 1;
		// With no paid attempts yet the cost is the first entry, 10; four paid attempts are past
		// the end of the two-entry list and take the last, 20.
		Assert.Equal(10, challenge.GetReplayCost());
		challenge.HardCurrencyAttemptCount = 4;
		Assert.Equal(20, challenge.GetReplayCost());

		// New data with another event index starts the attempts over, so the next attempt is free
		// again.
		challenge.RefreshPeriodicChallengeData(MakeChallengeData(6));
		Assert.Equal(0, challenge.AttemptCount);
		Assert.Equal(0, challenge.GetReplayCost());
	}

	[Fact]
	public void RecentlyEnteredEventsLookBackAndForgetOldOnes()
	{
		GameDataPeriodicChallengeBase challenge = new GameDataPeriodicChallengeBase();
		challenge.Init(MakeChallengeData(5));
		challenge.RecentlyEnteredEvents = new System.Collections.Generic.List<string> { "1", "3" };

		// With the current event at 5, looking back 1 reaches event 4, which is not listed;
		// looking back 2 reaches event 3, which is.
		Assert.False(challenge.WasRecentlyEntered(1));
		Assert.True(challenge.WasRecentlyEntered(2));

		challenge.RemoveOldEntriesFromRecentlyEnteredEvents();
		Assert.Equal(new[] { "3" }, challenge.RecentlyEnteredEvents.ToArray());
	}

	[Fact]
	public void ColourTagsTruncateEachChannelToTwoHexDigits()
	{
		// 0.5 × 255 = 127.5 is truncated to 127 (7F), not rounded; alpha is left out of the tag.
		Assert.Equal("<#7FFF00>", GameText.GetTMProColorTag(new Color(0.5f, 1f, 0f, 0.3f)));
	}

	[Fact]
	public void DualCurrencyShowsADashForNothingAndOnlyTheCurrenciesThereAre()
	{
		// The arguments are hard then soft: a zero amount is left out, both zero gives a dash, and
		// two amounts are joined by two spaces.
		Assert.Equal("-", GameText.GetDualCurrencyString(0, 0));
		Assert.Equal(GameText.GetCurrencyString(ECurrencyType.Soft, 40), GameText.GetDualCurrencyString(0, 40));
		Assert.Equal(GameText.GetCurrencyString(ECurrencyType.Hard, 3) + "  " + GameText.GetCurrencyString(ECurrencyType.Soft, 40), GameText.GetDualCurrencyString(3, 40));
	}

	[Fact]
	public void InventoryListsWarnOfRequirementsOnlyWhenDeployingAndScrapOnlyWhereAllowed()
	{
		// The mode flags combine: Deploy carries the requirements warning and Normal does not;
		// Normal allows scrapping and Rewards does not.
		Assert.True(InventoryItemListEntry.CheckModeFlag(InventoryItemListMode.Wargear_Deploy, InventoryItemListMode.RequirementsWarning));
		Assert.False(InventoryItemListEntry.CheckModeFlag(InventoryItemListMode.Wargear_Normal, InventoryItemListMode.RequirementsWarning));
		Assert.True(InventoryItemListEntry.CheckModeFlag(InventoryItemListMode.Wargear_Normal, InventoryItemListMode.ScrappingAllowed));
		Assert.False(InventoryItemListEntry.CheckModeFlag(InventoryItemListMode.Rewards, InventoryItemListMode.ScrappingAllowed));
	}

	[Fact]
	public void SpendingMoreThanThePlayerHasTakesNothingAndRunsNothing()
	{
		GameDataPlayer player = StartGameData();
		UIActions actions = new GameObject("actions").AddComponent<UIActions>();
		// The sounds a spend plays, as the boot scene's PTAudio does.
		actions.gameObject.AddComponent<PTAudio>();
		int hard = player.GetCurrency(ECurrencyType.Hard);
		bool ran = false;

		// One more than the balance: the spend is refused, the completed function is not run, and
		// the flag keeps the insufficient-currency dialog from opening.
		actions.SpendCurrency(null, false, ECurrencyType.Hard, hard + 1, () => ran = true, dontShowInsufficientCurrencyDialog: true);
		Assert.False(ran);
		Assert.Equal(hard, player.GetCurrency(ECurrencyType.Hard));
		Object.DestroyImmediate(actions.gameObject);
	}

	[Fact]
	public void SpendingTakesThePriceThenRunsTheCompletedAndAcknowledgedFunctions()
	{
		GameDataPlayer player = StartGameData();
		UIActions actions = new GameObject("actions").AddComponent<UIActions>();
		// The sounds a spend plays, as the boot scene's PTAudio does.
		actions.gameObject.AddComponent<PTAudio>();
		player.AddCurrency(30, ECurrencyType.Soft);
		int soft = player.GetCurrency(ECurrencyType.Soft);
		string order = string.Empty;
		UIActions.SpendCurrencyOptions options = new UIActions.SpendCurrencyOptions();
		options.purchaseAcknowledgedFunc = () => order += "acknowledged";

		// Currency type 0 is soft here, as the soft balance falls by 30; the completed function
		// runs before the acknowledged one.
		actions.SpendCurrency(null, false, 0, 30, () => order += "completed,", options);
		Assert.Equal("completed,acknowledged", order);
		Assert.Equal(soft - 30, player.GetCurrency(ECurrencyType.Soft));
		Object.DestroyImmediate(actions.gameObject);
	}

	[Fact]
	public void APaidAttemptIsChargedWhenItStartsUnlessAnAdvertPaidForIt()
	{
		GameDataPlayer player = StartGameData();
		player.AddCurrency(10, ECurrencyType.Hard);
		int hard = player.GetCurrency(ECurrencyType.Hard);
		GameDataPeriodicChallengeBase challenge = new GameDataPeriodicChallengeBase();
		challenge.Init(MakeChallengeData(5));
		challenge.GetReplayCost();
		challenge.AttemptCount = 1;

		// The advert pays for this attempt, so loading the level charges nothing.
		challenge.SetWatchedAdvertForAttempt();
		challenge.OnPeriodicChallengeLevelLoaded();
		Assert.Equal(hard, player.GetCurrency(ECurrencyType.Hard));

		// The next load has no advert and charges the first replay cost, 10; each load counted an
		// attempt, taking the count from 1 to 3, and only this one counts as paid.
		challenge.OnPeriodicChallengeLevelLoaded();
		Assert.Equal(hard - 10, player.GetCurrency(ECurrencyType.Hard));
		Assert.Equal(3, challenge.AttemptCount);
		Assert.Equal(1, challenge.HardCurrencyAttemptCount);
	}

	// The player changes language to Russian: text already shown on Home takes the Cyrillic font set's
	// size from its style (a style of the manager's; the manager here holds none, so the test gives it one).
	[Fact]
	public void ALanguageChangeRestylesTheTextAlreadyShown()
	{
		HostRun.FromHome(log =>
		{
			PTTextStyle style = ScriptableObject.CreateInstance<PTTextStyle>();
			JsonUtility.FromJsonOverwrite("{\"m_styleDefs\":[{\"m_fontSet\":" + (int)EPTFontSet.Latin + ",\"m_fontName\":\"Latin\",\"m_size\":30},{\"m_fontSet\":" + (int)EPTFontSet.Cyrillic + ",\"m_fontName\":\"Cyrillic\",\"m_size\":24}]}", style);
			PTTextStylesAndFontsManager fonts = Resources.Load("PTTextStylesAndFontsManager") as PTTextStylesAndFontsManager;
			// m_AllStyles is private, so reflection swaps in an array holding only the test style;
			// the finally block puts back the shipped array and the language.
			System.Reflection.FieldInfo styles = typeof(PTTextStylesAndFontsManager).GetField("m_AllStyles", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			object shipped = styles.GetValue(fonts);
			PTLanguage language = PTLanguages.GetCurrentLanguage();
			styles.SetValue(fonts, new[] { style });
			try
			{
				// The language as it is: the style takes its Latin def, which the label shows.
				GameText.SetLanguage(language);
				PTTextMeshPro label = Object.FindObjectOfType<UIScreen_Home>().GetComponentInChildren<PTTextMeshPro>();
				label.textStyle = style;
				Assert.Equal(30f, label.fontSize);

				// Russian uses the Cyrillic font set, whose def sets 24, and the label shown
				// before the change is restyled without being set again.
				GameText.SetLanguage(PTLanguage.ru_RU);
				Assert.Equal(24f, label.fontSize);
			}
			finally
			{
				styles.SetValue(fonts, shipped);
				GameText.SetLanguage(language);
			}
		});
	}

	/// <summary>
	/// The player data every spend test reads and changes; its balances depend on earlier tests.
	/// </summary>
	private static GameDataPlayer StartGameData()
	{
		if (!GameData.IsInitialised())
		{
			// A new GUID folder under the temp path keeps this first GameData from loading a save
			// from another run.
			EnginePlayer.PersistentDataPath = Path.Combine(Path.GetTempPath(), "UiFrameworkTests-" + System.Guid.NewGuid().ToString("N"));
		}
		return GameData.GetInstance().GetPlayerData();
	}

	private static PeriodicChallengeData MakeChallengeData(int eventIndex)
	{
		// Challenge PC_TEST with replay costs 10 then 20, active, at the given event index; the
		// cost, attempt and recent-event tests depend on these values.
		PeriodicChallengeData data = new PeriodicChallengeData();
		data.Init(new System.Collections.Generic.Dictionary<string, object>
		{
			{ "challengeID", "PC_TEST" },
			{ "def", new System.Collections.Generic.Dictionary<string, object> { { "replayCosts", new System.Collections.Generic.List<object> { 10L, 20L } } } },
			{ "state", new System.Collections.Generic.Dictionary<string, object> { { "index", (long)eventIndex }, { "active", true } } },
		});
		return data;
	}
}
