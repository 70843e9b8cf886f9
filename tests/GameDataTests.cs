using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// GameData is a singleton built once from the data files in Resources beside the test program,
// with its save file in a folder of its own.
[Collection("Engine")]
public class GameDataTests
{
	static readonly object s_lock = new object();

	static GameData Data()
	{
		lock (s_lock)
		{
			if (!GameData.IsInitialised())
			{
				string folder = Path.Combine(Path.GetTempPath(), "GameDataTests-" + System.Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(folder);
				EnginePlayer.PersistentDataPath = folder;
			}
			return GameData.GetInstance();
		}
	}

	[Fact]
	public void BuildsChaptersLevelsItemsAndQuestsFromTheDataFiles()
	{
		GameData data = Data();

		// Story chapters in file order; the patrol chapter is kept apart.
		Assert.Equal(3, data.GetNumChapters());
		GameDataChapter chapter = data.GetChapter(1);
		Assert.Equal("CH1", chapter.GetID());
		Assert.Equal(3, chapter.GetNumLevels());
		Assert.Equal("RS02", data.GetLevel(chapter.GetLevelIndex(1)).GetID());
		Assert.True(data.GetPatrols().IsPatrolChapter());
		Assert.Equal(2, data.GetPatrols().GetNumLevels());

		GameDataLevel level = data.GetLevelByID("RS01");
		Assert.Equal(new[] { "Story", "Kill" }, level.GetChallenges().Select(c => c.GetID()).ToArray());
		Assert.Equal(EChallengeType.Story, level.GetChallenge("Story").GetChallengeType());
		Assert.Equal(EChallengeType.Challenge, level.GetChallenge("Kill").GetChallengeType());
		Assert.Equal(6000, level.GetChallenge("Kill").GetTwoStarScore());

		// A weapon's slot comes from its template, not from the item's own attributes.
		ItemDatabaseItem relic = data.GetItemGenerator().GetNamedItemTemplate("ITM_MELTA_RELIC");
		Assert.Equal(ItemSlot.Weapon_Gun, relic.m_slot);
		InventoryItem melta = data.GetItemGenerator().GenerateNamedItem("ITM_MELTA_RELIC", 10);
		Assert.Equal(ItemSubType.Melta, melta.GetSubType());
		Assert.Equal(ItemQuality.Artifact, melta.GetQuality());

		// A fresh save takes the default inventory, one equipped item for each slot.
		Assert.Equal(10, data.GetInventory().GetEquippedItems().Count);
		Assert.Equal(ItemSubType.Stubber, data.GetInventory().GetEquippedItem(ItemSlot.Weapon_Gun).GetSubType());

		QuestTypeKill kill = QuestsData.Get().QuestDefs.OfType<QuestTypeKill>().Single();
		Assert.Equal("Q_KILL_SMALL", kill.GetQuestDefID());
		Assert.Equal(QuestTypeKill.EType.SmallHumanoid, kill.Type);
		Assert.True(kill.IsQuestValidForSlot(EQuestSlot.Weekly));
		Assert.False(kill.IsQuestValidForSlot(EQuestSlot.Progress));
	}

	// A kill scored under a unit's score def is kept under that def's stat, which the knight
	// profile and the kill achievements count by faction.
	[Fact]
	public void AScoredOrkKillCountsAsAnOrkKill()
	{
		GameDataStatTracker stats = Data().GetStatTracker();
		double orks = stats.GetTotalCountContaining("Ork", "Kill");
		ScoreData.GetInstance().OnLevelStarted();

		ScoreData.GetInstance().ScoreEvent(EScoreEvent.Kill, "OrkBoy");

		Assert.Equal(orks + 1, stats.GetTotalCountContaining("Ork", "Kill"));
	}

	[Fact]
	public void RewardPickedBySourceMapsBackToItsPlaceInTheSet()
	{
		RewardSystem rewards = Data().GetRewardSystem();
		// The second Progress_Large reward is the fourth of the set.
		RewardDef fourth = rewards.GetRewardSet("Quest_Progress").GetRewardDef(3);
		Assert.Same(fourth, rewards.GetRewardInstance("Quest_Progress", "Progress_Large", 1, 0, 1).GetRewardDef());
		Assert.Null(rewards.GetRewardInstance("Quest_Progress", "Progress_Large", 1, 0, 2));
	}

	[Fact]
	public void RandomWeaponsComeOnlyFromTemplatesThatAllowTheQuality()
	{
		// The power fist template allows Superior and up only, so a Common melee weapon is always
		// a chainsword.
		ItemGenerator generator = Data().GetItemGenerator();
		PTRandom rng = new PTRandom(7u, false);
		for (int i = 0; i < 20; i++)
		{
			InventoryItem melee = generator.GenerateItem(ItemSlot.Weapon_Melee, ItemQuality.Common, 5, ItemSubType.None, rng);
			Assert.Equal(ItemSubType.Chainsword, melee.GetSubType());
		}
	}

	[Fact]
	public void NamedWeaponModifiersAddMultiplyOrReplace()
	{
		Assert.Equal(15f, new ItemDatabaseStatModifier("+5").Modify(10f));
		Assert.Equal(8f, new ItemDatabaseStatModifier("-2").Modify(10f));
		Assert.Equal(12f, new ItemDatabaseStatModifier("x1.2").Modify(10f), 4);
		Assert.Equal(15f, new ItemDatabaseStatModifier("*1.5").Modify(10f), 4);
		Assert.Equal(7f, new ItemDatabaseStatModifier("7").Modify(10f));
	}

	static readonly System.Reflection.BindingFlags s_hidden = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

	// The objects of the game that the screens and results reach for: the currency bar, the input,
	// the achievements and the server settings (none here). Undone by ClearObjects.
	static void MakeObjects()
	{
		typeof(UICurrencyBar).GetField("s_Instance", s_hidden).SetValue(null, Wired<UICurrencyBar>());
		new GameObject("input").AddComponent<ForceTouchProcessor>();
		// GameData's achievements, should another test's reset have taken their holder.
		if (AchievementManager.GetInstance().GetAchievement("Achievement_Patrol1") == null)
		{
			AchievementManager.GetInstance().Init();
		}
		System.Type settings = typeof(GameData).Assembly.GetType("ServerSettingsInterface");
		if (settings.GetMethod("GetInstance").Invoke(null, null) == null)
		{
			settings.GetMethod("Init").Invoke(null, new object[] { false, null });
		}
	}

	static void ClearObjects()
	{
		typeof(Game).GetField("s_Instance", s_hidden).SetValue(null, null);
		typeof(UICurrencyBar).GetField("s_Instance", s_hidden).SetValue(null, null);
	}

	// Ends the challenge as the level does, with a game and its knight.
	static ScoreDataResults EndMission(GameDataChallenge challenge, bool completed)
	{
		GameData data = Data();
		GameDataChallenge previous = data.GetSelectedChallenge();
		Game game = Wired<Game>();
		typeof(Game).GetField("m_Player", s_hidden).SetValue(game, Wired<Player>());
		typeof(Game).GetField("s_Instance", s_hidden).SetValue(null, game);
		MakeObjects();
		data.SetSelectedChallenge(challenge);
		try
		{
			ScoreData.GetInstance().OnLevelStarted();
			ScoreData.GetInstance().OnLevelEnded(completed);
			return ScoreData.GetInstance().GetResults();
		}
		finally
		{
			data.SetSelectedChallenge(previous);
			ClearObjects();
		}
	}

	// A completed patrol pays the soft currency of the patrol reward set.
	[Fact]
	public void ACompletedPatrolPaysSoftCurrency()
	{
		ScoreDataResults results = EndMission(Data().GetLevelByID("PL01").GetChallenge(0), true);

		Assert.True(results.m_softCurrencyReward > 0);
	}

	// A screen as its prefab would hold it, under a parent that is never active (so nothing
	// wakes): each empty serialized field of an object or component of the game's or the UI's is
	// filled with a new one, filled in turn.
	static T Wired<T>() where T : Component
	{
		GameObject root = new GameObject("prefab");
		root.SetActive(false);
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.SetParent(root.transform);
		T made = go.AddComponent<T>();
		Wire(made, root.transform, 3);
		return made;
	}

	static void Wire(Component component, Transform root, int depth)
	{
		for (System.Type type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
		{
			foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
			{
				if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
				{
					continue;
				}
				System.Type fieldType = field.FieldType;
				if (fieldType.IsAbstract && typeof(Component).IsAssignableFrom(fieldType))
				{
					// A part declared by its base: the first of the game's that can be made.
					fieldType = System.Array.Find(typeof(GameData).Assembly.GetTypes(), t => fieldType.IsAssignableFrom(t) && !t.IsAbstract) ?? fieldType;
				}
				if (field.GetValue(component) as Object != null || fieldType.IsAbstract || typeof(Transform).IsAssignableFrom(fieldType))
				{
					continue;
				}
				GameObject child = new GameObject(field.Name);
				child.transform.SetParent(root);
				if (fieldType == typeof(GameObject))
				{
					// With the animation the older engine's shortcut reaches for.
					child.AddComponent<Animation>();
					field.SetValue(component, child);
				}
				else if (typeof(Component).IsAssignableFrom(fieldType) && fieldType.Assembly != typeof(Component).Assembly)
				{
					Component part = child.AddComponent(fieldType);
					field.SetValue(component, part);
					if (depth > 0)
					{
						Wire(part, root, depth - 1);
					}
				}
			}
		}
	}

	// Every level reached pays the gold of the level-up table, its Default row where the level has none.
	[Fact]
	public void LevelUpShowsTheGoldItPays()
	{
		Data();
		UIScreen_LevelUp screen = Wired<UIScreen_LevelUp>();
		typeof(ScoreData).GetField("m_results", s_hidden).SetValue(ScoreData.GetInstance(), new ScoreDataResults());
		MakeObjects();
		try
		{
			screen.Enter();

			Assert.True(screen.m_rewardItemGold.gameObject.activeSelf);
		}
		finally
		{
			ClearObjects();
		}
	}

	// The customise screen's pattern tab lists the patterns of the armour's livery, the knight's own
	// one selected (the first when it has none).
	[Fact]
	public void CustomisationPatternTabListsTheArmoursPatterns()
	{
		Data();
		UIScreen_Customisation screen = Wired<UIScreen_Customisation>();
		typeof(UIScreen_Customisation).GetField("m_wgdb", s_hidden).SetValue(screen, WargearDatabase.GetInstance());
		typeof(UIScreen_Customisation).GetField("m_customisationKnightState", s_hidden).SetValue(screen, new KnightState());
		screen.m_detailPatternList.m_scrollRectFocus.gameObject.AddComponent<UnityEngine.UI.ScrollRect>();
		UICustomisationTexture row = Wired<UICustomisationTexture>();
		row.m_thumbSource = UICustomisationTexture.ThumbnailSource.Patterns;
		screen.m_detailPatternList.m_template = row;

		typeof(UIScreen_Customisation).GetMethod("DetailPatternTab_Begin", s_hidden).Invoke(screen, null);

		Assert.Equal("PAT_STRIPES", screen.m_detailPatternList.GetSelection().m_id);
	}

	// Each crate on sale, picked on the supply drop screen, is the one the scene brings forward
	// (its quality's colour), showing the prices of its single crate and of its three.
	[Fact]
	public void EachCrateOnSaleIsBroughtForwardWhenPicked()
	{
		Data();
		FrontEnd frontEnd = Wired<FrontEnd>();
		FrontEnd.s_Instance = frontEnd;
		SupplyDrop drop = frontEnd.GetSupplyDrops();
		SupplyDropCrate[] crates = { Wired<SupplyDropCrate>(), Wired<SupplyDropCrate>(), Wired<SupplyDropCrate>(), Wired<SupplyDropCrate>() };
		typeof(SupplyDrop).GetField("m_crates", s_hidden).SetValue(drop, crates);
		UIScreen_SupplyDrop screen = Wired<UIScreen_SupplyDrop>();
		List<PremiumCrate> onSale = SupplyDropsData.Get().PremiumCrates.FindAll(c => !c.IsFree);
		typeof(UIScreen_SupplyDrop).GetField("m_availableCrates", s_hidden).SetValue(screen, onSale);
		typeof(UIScreen_SupplyDrop).GetField("m_supplyDrop", s_hidden).SetValue(screen, drop);
		PTUIIndexBasedSpriteToggler dots = screen.gameObject.AddComponent<PTUIIndexBasedSpriteToggler>();
		dots.SetTogglesManually(new GameObject[0]);
		typeof(UIScreen_SupplyDrop).GetField("m_spriteToggler", s_hidden).SetValue(screen, dots);
		try
		{
			for (int i = 0; i < onSale.Count; i++)
			{
				screen.SelectCrate(i);

				Assert.Same(crates[(int)onSale[i].ItemQuality - 1], typeof(SupplyDrop).GetField("m_currentCrate", s_hidden).GetValue(drop));
			}
		}
		finally
		{
			FrontEnd.s_Instance = null;
		}
	}

	// The first story chapter played through with every star opens the next, as patrols (which
	// open with that chapter) cannot be played before it.
	[Fact]
	public void AChapterPlayedThroughOpensTheNext()
	{
		GameData data = Data();
		data.LoadGame(true);
		for (int c = 0; c < 2; c++)
		{
			GameDataChapter chapter = data.GetChapter(c);
			for (int l = 0; l < chapter.GetNumLevels(); l++)
			{
				foreach (GameDataChallenge challenge in data.GetLevel(chapter.GetLevelIndex(l)).GetChallenges())
				{
					challenge.UpdateHighScore(20000, 3);
				}
				GameDataUnlocking.UpdateChapterAndLevelUnlocking();
			}
		}

		GameDataUnlocking.UpdateChapterAndLevelUnlocking();

		Assert.True(GameDataUnlocking.GetLevelUnlocked("HB01"));
	}

	// A supply crate bought opens into its guaranteed item, chosen among the subtypes by the
	// player's gear, and the rewards its tiers draw.
	[Fact]
	public void ABoughtSupplyCrateOpensIntoItsRewards()
	{
		GameData data = Data();
		PremiumCrate crate = SupplyDropsData.Get().PremiumCrates.Find(c => c.ID == 1 && !c.IsFree);
		int items = data.GetInventory().GetAllItems().Count;
		MakeObjects();
		try
		{
			new GameObject("drop").AddComponent<SupplyDrop>().AwardRewards(crate, 0);
		}
		finally
		{
			ClearObjects();
		}

		Assert.Equal(items + crate.NumberRewards, data.GetInventory().GetAllItems().Count);
	}

	// Every subtype the forge offers is forged: each has a template to make it from, as have all
	// the weapons the loot drops.
	[Fact]
	public void EverySubtypeTheForgeOffersCanBeForged()
	{
		GameData data = Data();
		List<InventoryItem> ingredients = data.GetInventory().GetEquippedItems().GetRange(0, 2);
		CraftingRecipe recipe = CraftingRecipe.FindBest(ingredients);
		recipe.ParseIngredients(ingredients);

		foreach (ItemSubType subType in WargearDatabase.GetInstance().GetUnlockedForCraftingItemSubTypes())
		{
			Assert.Equal(subType, CraftingRecipe.CreateItem(recipe.CalculateParams(subType, 0f)).GetSubType());
		}
	}

	// The chance and rarity labels (the supply run's rewards, a mission's bonus item) band a
	// percentage by the supply run thresholds: the last reward left, a sure thing, is the least rare.
	[Fact]
	public void ASureRewardIsLabelledTheLeastRare()
	{
		Data();

		Assert.Equal(GameText.Get("STR_RARITY_VERY_LOW"), GameText.GetRarityString(100f));
		Assert.Equal(GameText.Get("STR_RARITY_VERY_HIGH"), GameText.GetRarityString(1f));
	}

	// The loot pity timer, drawn when a level starts and counted down in seconds of play, owes a
	// free Masterwork drop only after a long dry spell, not a minute in.
	[Fact]
	public void AMinuteOfPlayOwesNoFreeMasterworkDrop()
	{
		GameData data = Data();
		GameDataPlayer player = data.GetPlayerData();
		player.SetLootDropPityTimer(-1f);
		LootDrops.GetInstance().OnLevelStart(data.GetLevelByID("RS01").GetChallenge("Story"));

		player.Process(60f);

		Assert.True(player.GetLootDropPityTimer() > 0f);
	}

	// A forge order far short of the gear score asked of it falls in a cost band past the one the
	// forge warns beyond (the threshold is a band, as the forge screen compares it).
	[Fact]
	public void AForgeOrderFarShortOfItsGearScoreIsWarnedOfAsCostly()
	{
		GameData data = Data();
		List<InventoryItem> ingredients = data.GetInventory().GetEquippedItems().GetRange(0, 2);
		CraftingRecipe recipe = CraftingRecipe.FindBest(ingredients);
		recipe.ParseIngredients(ingredients);

		CraftingRecipe.Parameters order = recipe.CalculateParams(ItemSubType.Helm, 4000f);

		Assert.True(order.m_costRampBand > CoreValues.Get().CrBase.CBT);
	}

	// A loot roll sure to make its quality drops an item: the VIP loot bonus multiplies the
	// chance, one (no bonus) for a player with no VIP level.
	[Fact]
	public void ALootRollSureToMakeItsQualityDropsAnItem()
	{
		GameData data = Data();
		GameDataChallenge previous = data.GetSelectedChallenge();
		GameDataChallenge story = data.GetLevelByID("RS01").GetChallenge("Story");
		data.SetSelectedChallenge(story);
		data.GetPlayerData().SetLootDropPityTimer(1000f);
		LootDrops.GetInstance().OnLevelStart(story);
		ScoreData.GetInstance().OnLevelStarted();
		ScoreData.GetInstance().OnCheckpointReached("route", 1);
		LootDef sure = ScriptableObject.CreateInstance<LootDef>();
		sure.ItemQualityDropRates = new[] { 1000f, 0f, 0f, 0f, 0f };
		sure.ItemQualityCurves = new AnimationCurve[5];
		for (int i = 0; i < 5; i++)
		{
			sure.ItemQualityCurves[i] = AnimationCurve.Linear(0f, 1f, 100f, 1f);
		}

		try
		{
			Assert.NotNull(LootDrops.GetInstance().DoLootRoll(sure, 5));
		}
		finally
		{
			data.SetSelectedChallenge(previous);
		}
	}

	// A new supply run period starts its bought runs at the first price of the list the supply run
	// screen charges by; the period's free run is a separate one, so a bought run is never free.
	[Fact]
	public void TheFirstBoughtSupplyRunOfAPeriodIsPaidFor()
	{
		GameData data = Data();
		FrontEnd frontEnd = Wired<FrontEnd>();

		frontEnd.GetSupplyRun().Reset();

		Assert.True(CoreValues.Get().SupplyRunCosts[data.GetPlayerData().GetSalvageSpinCostIndex()] > 0);
	}

	// Each of the forge's six ingredient slots is locked or open by the forge tier (or VIP level)
	// it opens at, and a recipe's two ingredients fit from the start.
	[Fact]
	public void TheForgeTakesARecipesTwoIngredientsFromTheStart()
	{
		GameDataCrafting crafting = Data().GetCraftingData();

		Assert.True(crafting.GetNumAvailableCraftingSlots(0) >= 2);
	}

	// Hurrying a forge order just set to wait costs about what forging it at once would: the
	// rest of its time at the rate its price makes.
	[Fact]
	public void HurryingAForgeOrderJustStartedCostsAboutItsPrice()
	{
		GameData data = Data();
		GameDataCrafting crafting = data.GetCraftingData();
		InventoryItem helm = data.GetItemGenerator().GenerateNamedItem("ITM_HELM_01", 5);
		MakeObjects();
		try
		{
			crafting.StartPipeline(3, helm, 120, 7200);

			Assert.InRange(crafting.GetHurryCost(3), 100, 120);
		}
		finally
		{
			crafting.ClearPipeline(3);
			ClearObjects();
		}
	}
}
