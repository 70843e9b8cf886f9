using Host;
using UnityEngine;
using Xunit;

// The campaign from Home: a mission's details and their challenges; a chapter's skip; Wargear's
// deploy mode from a mission's details (entering a mission from its details is in MissionTests).
[Collection("Engine")]
public class CampaignTests
{
	// A played mission's details open on its first challenge without stars (RS01's second); the
	// first row chosen makes the first the mission's challenge.
	[Fact]
	public void AChallengeRowChosenIsTheMissionsChallenge()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played("RS01");
			HostRun.Act(log, "UIActions.GoToScreen CampaignMap", "UICampaignMissionButton.SelectThisMission");
			Assert.Equal(1, UIActions_Missions.GetInstance().GetSelectedChallengeIndex());

			HostRun.Act(log, "UIMissionChallenge#1.Select");

			Assert.Equal(0, UIActions_Missions.GetInstance().GetSelectedChallengeIndex());
			Assert.Equal(0, GameData.GetInstance().GetLevelByID("RS01").GetSelectedChallenge());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// With chapter 1's missions played but too few stars for chapter 2, the map scrolls on to chapter
	// 2 as it opens; its skip asks to unlock the chapter for its price, and, confirmed, pays it in
	// ingots and unlocks it, and its unlock animation plays.
	[Fact]
	public void AChapterSkippedIsPaidForAndUnlocked()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played("RS01", "RS02", "RS03");
			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			player.AddCurrency(1000, ECurrencyType.Hard);
			int ingots = player.GetCurrency(ECurrencyType.Hard);
			int price = GameDataUnlocking.GetCurrencyRequiredForChapter(2);
			bool animate = false;
			Assert.False(GameDataUnlocking.GetChapterUnlocked(2, ref animate));

			HostRun.Act(log, "UIActions.GoToScreen CampaignMap", "frames 60", "UICampaignChapterPanel.OnPressedSkipButton");
			PTUIDefaultDialog confirm = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
			Assert.EndsWith(string.Format(GameText.Get("STR_UNLOCKITEMFORCURRENCY"), GameText.Get("STR_CHAPTER_2"), GameText.GetCurrencyString(ECurrencyType.Hard, price)), confirm.m_message.TMProObject.text);
			Assert.True(confirm.m_buttonA.activeSelf);
			HostRun.Act(log, "PTUIDefaultDialog.PushButtonA", "frames 300");

			Assert.True(GameDataUnlocking.GetChapterUnlocked(2, ref animate));
			Assert.Equal(ingots - price, player.GetCurrency(ECurrencyType.Hard));
			Assert.False(GameData.GetInstance().GetChapter(2).GetNeedToPlayUnlockAnim());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// Wargear, after a mission's deployment was looked at and left, is in normal mode from a quest's
	// go-to button: its gun slot lists the items, and its mission button goes to the map. A
	// mission's deployment button takes the player to Wargear in deploy mode, where a slot short of
	// the mission's requirement shows it, and deploy with such a loadout warns instead (with no item
	// that meets them, then, back on the details and deployed again with one, pointing to auto-equip;
	// OK closes either); auto-equip equips the best items for the mission chosen, and deploy enters it.
	[Fact]
	public void WargearIsInDeployModeOnlyFromTheDeploymentButton()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played("RS01", "RS02");
			GameData data = GameData.GetInstance();
			data.GetPlayerData().SetCurrentLevel(5);
			HostRun.Act(log, "UIActions.GoToScreen CampaignMap", "UICampaignMissionButton#3.SelectThisMission", "UIActions.GoToScreen Wargear", "UIScreen_Wargear.BackButtonPressed", "UIActions.GoBackToScreen CampaignMap", "UIActions.GoToScreen Home");
			// At level 5 the daily quest's slot is open; today's quest: kills with the stubber, whose go-to
			// button goes to Wargear.
			QuestSlot daily = data.GetQuestSystem().GetQuestSlots()[1];
			while (daily.GetQuest().GetQuestDefID() != "Q_KILL_WITH_STUBBER")
			{
				daily.CreateQuest();
			}
			// Home, RS01 played, shows the shield intervention's popup; a tap closes it.
			HostRun.Act(log, "UIDialog_StoryPopup.TouchedScreen", "UIActions.GoToScreen Quests", "UIQuestPanel#2.GoToScreen");
			Assert.Equal(WargearScreenMode.Normal, UIActions.GetInstance().GetWargearScreenMode());
			HostRun.Act(log, "UIScreen_Wargear.OnSlotButtonPressed Weapon_Gun", "UIScreen_Wargear.DeployButtonPressed");
			Assert.Equal("CampaignMap", Boot.Screen);

			HostRun.Act(log, "UICampaignMissionButton#3.SelectThisMission", "UIActions.GoToScreen Wargear");
			Assert.Equal("Wargear", Boot.Screen);
			Assert.Equal(WargearScreenMode.Deploy, UIActions.GetInstance().GetWargearScreenMode());
			Assert.NotNull(GameObject.Find("m_autoEquipButton"));
			// The gun slot: the requirements panel shows the gear score RS03 asks of a stubber.
			HostRun.Act(log, "UIScreen_Wargear.OnSlotButtonPressed Weapon_Gun");
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
			Assert.Contains(Object.FindObjectOfType<WargearRequirements>().GetComponentsInChildren<PTTextMeshPro>(), text => text.text == "<sprite=8>5");

			// RS03 asks for a stubber of gear score 5; the starting one has 3.
			HostRun.Act(log, "UIScreen_Wargear.DeployButtonPressed");
			AssertWarning(log, "STRDLG_MISSION_WARNING_LOADOUT");
			InventoryItem stubber = data.GetItemGenerator().GenerateItem(ItemSlot.Weapon_Gun, ItemQuality.Superior, 10, ItemSubType.Stubber, new PTRandom(5));
			data.GetInventory().AddItem(stubber);
			HostRun.Act(log, "UIScreen_Wargear.BackButtonPressed", "UIActions.GoToScreen Wargear", "UIScreen_Wargear.DeployButtonPressed");
			AssertWarning(log, "STRDLG_MISSION_WARNING_LOADOUT_AUTO_EQUIP");

			HostRun.Act(log, "UIScreen_Wargear.AutoEquipButtonPressed");

			Assert.True(stubber.IsEquipped());
			Assert.Equal("RS03", data.GetLevel(UIActions_Missions.GetInstance().GetSelectedMissionIndex()).GetID());
			HostRun.Act(log, "UIScreen_Wargear.DeployButtonPressed", "LoadingScreenContent.ContinueButtonPressed");
			Assert.True(Game.GetInstance().IsInActiveState());
			Assert.Equal("RS03", data.GetSelectedLevel().GetID());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	// The warning shown reads its text and shows its OK, which closes it on Wargear.
	static void AssertWarning(System.IO.StringWriter log, string text)
	{
		PTUIDefaultDialog dialog = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
		Assert.EndsWith(GameText.Get(text), dialog.m_message.TMProObject.text);
		Assert.True(dialog.m_buttonA.activeSelf);
		HostRun.Act(log, "PTUIDefaultDialog.PushButtonA");
		Assert.Null(PTUIDialogManager.GetActiveDialog());
		Assert.Equal("Wargear", Boot.Screen);
	}
}
