using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ItemsTests
{
	static readonly object s_lock = new object();

	// GameData is one for the whole test program, built from the data files in Resources; the tests
	// below leave the equipped items as they are.
	static GameData Data()
	{
		lock (s_lock)
		{
			if (!GameData.IsInitialised())
			{
				string folder = Path.Combine(Path.GetTempPath(), "ItemsTests-" + System.Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(folder);
				EnginePlayer.PersistentDataPath = folder;
			}
			return GameData.GetInstance();
		}
	}

	[Fact]
	public void WeightedPickNeverPicksAZeroWeight()
	{
		UnityEngine.Random.InitState(7);
		for (int i = 0; i < 50; ++i)
		{
			Assert.Equal(2, PTProbability.Random(new float[] { 0f, 0f, 3f }));
		}
	}

	[Fact]
	public void PastDailyRewardsWrapAroundTheList()
	{
		PTDailyRewardsList list = new PTDailyRewardsList(MakeRewards("A", "B", "C"));

		// Day 2, the three days before it: days -1, 0 and 1, which wrap round to B, C and A.
		List<PTDailyRewardsList.DailyRewardInfo> past = list.GetPastRewards(3, 2);
		Assert.Equal(new[] { "B", "C", "A" }, past.ConvertAll(r => r.RewardID).ToArray());
		Assert.Equal("B", list.GetTodaysReward(5).RewardID);
		Assert.Null(list.GetTodaysReward(0));
	}

	[Fact]
	public void RewardScalingInterpolatesBetweenPointsAndRoundsNicely()
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml("<RewardScalingTable><RewardScalingPoint Level=\"1\" Multiplier=\"1\"/><RewardScalingPoint Level=\"11\" Multiplier=\"2\"/></RewardScalingTable>");
		RewardScalingTable table = new RewardScalingTable(doc.DocumentElement);

		// Level 6 is half way: 100 * 1.5 = 150; past the last point the multiplier stays at 2.
		Assert.Equal(150, table.ScaleValue(100, 6));
		Assert.Equal(200, table.ScaleValue(100, 40));
	}

	[Fact]
	public void WargearItemNamesComeFromTheSubTypeKeptAsWrittenForWeaponsOnly()
	{
		WargearItemDef cannon = new WargearItemDef("LightningCannon", ItemSlot.Weapon_Cannon, ItemSubType.LightningCannon, true, false, "WT1", new UnityEngine.Rect(0f, 0f, 1f, 1f));
		WargearItemDef legs = new WargearItemDef("Legs", ItemSlot.Legs, ItemSubType.Legs, false, true, "LC1", new UnityEngine.Rect(0f, 0f, 390f, 414f));

		Assert.Equal("STRI_WEAPONSUBTYPE_LightningCannon", cannon.GetStringID());
		Assert.Equal("STR_ITEMSLOTNAME_LEGS", legs.GetStringID());
	}

	[Fact]
	public void GearScoreIsLevelTimesFiveTimesTheQualitysModifier()
	{
		// Superior is the middle quality (1.0), Artifact the top (1.4).
		Assert.Equal(50, InventoryItem.CalcGearScore(10, ItemQuality.Superior));
		Assert.Equal(70, InventoryItem.CalcGearScore(10, ItemQuality.Artifact));
	}

	[Fact]
	public void NamedItemQualitiesAreReadAsDigits()
	{
		Assert.True(ItemGenerator.QualityInString(ItemQuality.Superior, "234"));
		Assert.False(ItemGenerator.QualityInString(ItemQuality.Common, "234"));
	}

	[Fact]
	public void ItemEffectsAreFoundByTypeAndByStatLetter()
	{
		ItemEffects effects = new ItemEffects();
		Assert.Equal(EItemEffectTrigger.OnBlock, effects.GetEffect(EItemEffectType.DamageReduction).GetTrigger());
		Assert.Equal(EItemEffectType.HealthGainOnKill, effects.GetEffectFromStatID('H'));
		Assert.Equal(EItemEffectType.None, effects.GetEffectFromStatID('Z'));
		Assert.Null(effects.GetEffect(EItemEffectType.None));
	}

	[Fact]
	public void PatrolsAreDrawnInFreeEnvironmentsAndRechargeOnceCompleted()
	{
		GameData data = Data();
		GameDataPatrol first = (GameDataPatrol)data.GetLevelByID("PL01").GetChallenge(0);
		GameDataPatrol second = (GameDataPatrol)data.GetLevelByID("PL02").GetChallenge(0);
		Assert.True(first.NeedsRefresh());
		first.Refresh();
		second.Refresh();

		// Both are initial patrols (two are set in CoreValues): each in its own place, at the
		// initial enemy level whatever the level's own.
		Assert.NotEqual(first.GetPatrolEnvironment().GetEnvID(), second.GetPatrolEnvironment().GetEnvID());
		Assert.True(second.IsInitialPatrol());
		Assert.Equal(2, second.GetEnemyLevel());
		Assert.False(first.NeedsRefresh());

		first.UpdatePatrolResult(true);
		Assert.False(first.HasRecharged());
		Assert.InRange(first.GetRechargeTimeRemaining().TotalMinutes, 59.9, 60);
		first.RechargeInstantly();
		Assert.True(first.NeedsRefresh());
	}

	[Fact]
	public void ArmedReviveIsSpentWhenTheMissionStarts()
	{
		GameDataConsumables consumables = Data().GetConsumables();
		GameDataConsumable revive = consumables.Get(EConsumable.Revive);
		int before = revive.GetCount();

		// Gaining a revive arms it.
		revive.IncrementCount(1);
		consumables.OnMissionStart();
		Assert.True(consumables.IsCurrentlyActive(EConsumable.Revive));
		Assert.Equal(before, revive.GetCount());
		consumables.DisableAllConsumables();
	}

	[Fact]
	public void CurrencyRewardsScaleWithTheLevel()
	{
		RewardSystem rewards = Data().GetRewardSystem();

		// 200 soft currency, scaled 1x at level 1 up to 3x at level 25: level 13 is half way, 2x.
		RewardInstanceDataCurrency soft = (RewardInstanceDataCurrency)rewards.GetRewardInstance("Quest_Progress", "Progress_Small", 13, 0, 0).GetInstanceData();
		Assert.Equal(ECurrencyType.Soft, soft.m_curType);
		Assert.Equal(400, soft.m_count);
	}

	[Fact]
	public void CrateOpensIntoAnItemOfItsSlotQualityAndLevelTheSameForTheSameSeed()
	{
		ItemGenerator generator = Data().GetItemGenerator();
		InventoryItem crate = new InventoryItem(ItemSlot.Shield, ItemQuality.Masterwork, 7);
		crate.SetAsCrate(ItemCrateType.Bonus);
		InventoryItem again = new InventoryItem(ItemSlot.Shield, ItemQuality.Masterwork, 7);
		again.SetAsCrate(ItemCrateType.Bonus);

		InventoryItem item = generator.GenerateItemFromCrate(crate, new PTRandom(99));
		Assert.Equal(ItemSlot.Shield, item.GetSlot());
		Assert.Equal(ItemQuality.Masterwork, item.GetQuality());
		Assert.Equal(7, item.GetLevel());
		Assert.False(item.IsCrate());
		Assert.True(item.IsNew());
		Assert.NotEmpty(item.GetFullStrNameById());
		Assert.Equal(item.GetFullStrNameById(), generator.GenerateItemFromCrate(again, new PTRandom(99)).GetFullStrNameById());
	}

	[Fact]
	public void UnlocksWaitForLevelThenPrice()
	{
		UnlockDefs unlocks = Data().GetUnlockDefs();

		// A new player is below level 10; blue costs soft currency; red is free; an unknown unlock
		// is never locked.
		Assert.Equal(UnlockState.ProgressLocked, unlocks.GetUnlockDef("UL_COL_GOLD").GetUnlockState());
		Assert.Equal(UnlockState.CurrencyLocked, unlocks.GetUnlockDef("UL_COL_BLUE").GetUnlockState());
		Assert.Equal(UnlockState.Unlocked, unlocks.GetUnlockDef("UL_COL_RED").GetUnlockState());
		Assert.Equal(UnlockState.Unlocked, unlocks.GetUnlockDef("UL_NOT_THERE").GetUnlockState());
	}

	[Fact]
	public void ScrappingAnItemPaysItsGearScoreAtTheScrapRateAndRemovesIt()
	{
		GameData data = Data();
		InventoryItem legs = data.GetItemGenerator().GenerateItem(ItemSlot.Legs, ItemQuality.Superior, 10, ItemSubType.None, new PTRandom(5));
		data.GetInventory().AddItem(legs);
		int softBefore = data.GetPlayerData().GetCurrency(ECurrencyType.Soft);
		int hardBefore = data.GetPlayerData().GetCurrency(ECurrencyType.Hard);

		ECurrencyType paidIn = ECurrencyType.Soft;
		int paid = data.ScrapItemForCurrency(legs, ref paidIn);

		// Gear score 50: a quarter of it in soft currency, or a twentieth in hard.
		Assert.Equal(paidIn == ECurrencyType.Hard ? 2 : 12, paid);
		Assert.Equal(paidIn == ECurrencyType.Hard ? hardBefore + paid : hardBefore, data.GetPlayerData().GetCurrency(ECurrencyType.Hard));
		Assert.Equal(paidIn == ECurrencyType.Soft ? softBefore + paid : softBefore, data.GetPlayerData().GetCurrency(ECurrencyType.Soft));
		Assert.DoesNotContain(legs, data.GetInventory().GetAllItems());
	}

	[Fact]
	public void StarXPPaysOnlyTheStarsNewlyReached()
	{
		GameData data = Data();
		GameDataChallenge previous = data.GetSelectedChallenge();
		data.SetSelectedChallenge(data.GetLevelByID("RS01").GetChallenge("Story"));
		try
		{
			ScoreDefs scoreDefs = data.GetScoreDefs();
			// Story pays 100 XP at level 1: going from one star to three pays the second and third
			// stars' weights (0.35 + 0.4); stars held already pay nothing.
			Assert.Equal(75, scoreDefs.CalculateMissionStarXP(EChallengeType.Story, 2, 3, 1));
			Assert.Equal(0, scoreDefs.CalculateMissionStarXP(EChallengeType.Story, 0, 3, 1));
		}
		finally
		{
			data.SetSelectedChallenge(previous);
		}
	}

	[Fact]
	public void UpgradeCostGrowsWithLevelUpgradesAndQuality()
	{
		Data();
		// Level 3 base 100, times 1.5 for Superior, times 1.2 for the third upgrade.
		Assert.Equal(180, InventoryItem.CalcUpgradeCost(3, 2, ItemQuality.Superior));
	}

	[Fact]
	public void CraftingPicksTheRecipeTheIngredientsMatchBest()
	{
		ItemGenerator generator = Data().GetItemGenerator();
		List<InventoryItem> stubbers = new List<InventoryItem>();
		stubbers.Add(generator.GenerateItem(ItemSlot.Weapon_Gun, ItemQuality.Common, 5, ItemSubType.Stubber, new PTRandom(1), '\0', false));
		stubbers.Add(generator.GenerateItem(ItemSlot.Weapon_Gun, ItemQuality.Common, 5, ItemSubType.Stubber, new PTRandom(2), '\0', false));
		List<InventoryItem> superiorLegs = new List<InventoryItem>();
		superiorLegs.Add(generator.GenerateItem(ItemSlot.Legs, ItemQuality.Superior, 5, ItemSubType.None, new PTRandom(3), '\0', false));
		superiorLegs.Add(generator.GenerateItem(ItemSlot.Legs, ItemQuality.Superior, 5, ItemSubType.None, new PTRandom(4), '\0', false));

		Assert.Equal(ItemSubType.Stubber, CraftingRecipe.FindBest(stubbers).SubTypes[0].SubType);
		Assert.Equal(ItemQuality.Superior, CraftingRecipe.FindBest(superiorLegs).Qualities[0].Quality);
		// One stubber is short of the two its recipe asks for, so the named helm's recipe is met.
		List<InventoryItem> helmAndStubber = new List<InventoryItem>();
		helmAndStubber.Add(generator.GenerateNamedItem("ITM_HELM_ANCIENT", 5));
		helmAndStubber.Add(stubbers[0]);
		Assert.Equal("STR_ITEM_ANCIENT_HELM", CraftingRecipe.FindBest(helmAndStubber).NamedItems[0].ItemNameStrID);
	}

	[Fact]
	public void SavedKnightPaintLoadsBackAndWeaponsTakeTheirArmoursPaint()
	{
		WargearColor red = new WargearColor();
		red.m_id = "RED";
		KnightStateWithSaveableCustomisation saved = new KnightStateWithSaveableCustomisation();
		saved.SetPrimaryColor(ItemSlot.Carapace, red);
		PTKeyValueStore kvs = new PTKeyValueStore("knight");
		saved.Save(kvs, "Friend");

		KnightStateWithSaveableCustomisation loaded = new KnightStateWithSaveableCustomisation();
		loaded.Load(kvs, "Friend");
		Assert.Equal("RED", loaded.GetSlot(ItemSlot.Carapace).PrimaryColor);
		Assert.Equal(ItemPaintState.Painted, loaded.GetSlot(ItemSlot.Carapace).PaintState);
		Assert.Equal(ItemPaintState.Unpainted, loaded.GetSlot(ItemSlot.Legs).PaintState);
		// The gun is coloured as the carapace it hangs from.
		Assert.Equal("RED", loaded.GetSlot(ItemSlot.Weapon_Gun).PrimaryColor);
	}

	[Fact]
	public void InventoryLimitStatusFollowsTheItemCount()
	{
		Inventory inventory = Data().GetInventory();
		List<InventoryItem> added = new List<InventoryItem>();
		try
		{
			// The low limit is 40 items.
			while (inventory.GetAllItems().Count < 40)
			{
				InventoryItem legs = new InventoryItem(ItemSlot.Legs, ItemQuality.Common, 1);
				inventory.AddItem(legs);
				added.Add(legs);
			}
			Assert.False(inventory.UpdateAndCheckLimitStatus(Inventory.LimitStatus.Soft));
			Assert.Equal(Inventory.LimitStatus.Soft, inventory.GetLimitStatus());
		}
		finally
		{
			foreach (InventoryItem legs in added)
			{
				inventory.RemoveItem(legs);
			}
		}
		Assert.True(inventory.UpdateAndCheckLimitStatus(Inventory.LimitStatus.Soft));
	}

	[Fact]
	public void ExpiredDealStaysExpiredAndReleasesItsFullPricePack()
	{
		StorePackFinder finder = new StorePackFinder(Data());
		PTIAPItem fullPrice = finder.Find("deal_starter_full");
		Assert.True(fullPrice.IsLocked());

		// A deal open from first play for no hours has run out as soon as it is checked.
		FB_IAPItem deal = new FB_IAPItem();
		deal.Items = new List<FB_IAPItem.IAPInventoryItem>();
		deal.StoreConnectID = "deal_test";
		deal.Expires = true;
		deal.UnlockedAtFirstPlay = true;
		deal.ExpiryDuration = 0;
		deal.StoreConnectIDExpired = fullPrice.StoreConnectID;
		deal.InitExpiryTime();
		deal.CheckHasExpired();

		Assert.True(deal.HasExpired());
		Assert.False(deal.IsAvailable());
		Assert.True(deal.HasJustExpired());
		Assert.False(deal.HasJustExpired());
		Assert.False(fullPrice.IsLocked());
	}

	[Fact]
	public void DealOpenFromFirstPlayRunsItsWholeTimeOnANewGame()
	{
		// The starter deal is open for 48 hours from the first play.
		FB_IAPItem deal = (FB_IAPItem)new StorePackFinder(Data()).Find("deal_starter");
		deal.CheckHasExpired();

		Assert.False(deal.HasExpired());
		Assert.InRange(deal.GetLeftExpiryTime().TotalHours, 47.9, 48);
	}

	[Fact]
	public void TriggeredEffectLastsItsDurationThenCoolsDown()
	{
		// Certain to fire, 2 s on, 5 s before it can fire again; a 20% bonus from customisation.
		UnityEngine.Random.InitState(3);
		ItemEffect effect = new ItemEffect(EItemEffectType.DamageIncrease, 'D', EItemEffectTrigger.OnKill, 1f, 2f, 5f, 1f, 1f, "STR_TEST");
		effect.RecalcStats(new List<InventoryItem>(), EItemEffectType.DamageIncrease, 20f);
		Assert.Equal(0f, effect.GetActivePercentage());

		Assert.True(effect.OnTriggerEvent());
		Assert.Equal(0.2f, effect.GetActivePercentage(), 4);
		effect.Process(2.5f);
		Assert.Equal(0f, effect.GetActivePercentage());
		Assert.False(effect.OnTriggerEvent());
		effect.Process(3f);
		Assert.True(effect.OnTriggerEvent());
	}

	private class StorePackFinder
	{
		private readonly GameData m_data;

		public StorePackFinder(GameData data)
		{
			m_data = data;
		}

		// Store IDs carry the store's prefix, so a pack is found by the end of its ID.
		public PTIAPItem Find(string idEnd)
		{
			for (int i = 0; i < m_data.IAPCollection.GetNumItems(); ++i)
			{
				PTIAPItem item = m_data.IAPCollection.GetPTIAPItem(i);
				if (item.StoreConnectID.EndsWith(idEnd))
				{
					return item;
				}
			}
			return null;
		}
	}

	private static List<PTDailyRewardsList.DailyRewardInfo> MakeRewards(params string[] ids)
	{
		List<PTDailyRewardsList.DailyRewardInfo> rewards = new List<PTDailyRewardsList.DailyRewardInfo>();
		foreach (string id in ids)
		{
			PTDailyRewardsList.DailyRewardInfo info = new PTDailyRewardsList.DailyRewardInfo();
			info.RewardID = id;
			rewards.Add(info);
		}
		return rewards;
	}
}
