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
}
