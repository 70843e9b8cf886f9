using Xunit;

[Collection("Engine")]
public class DailyRewardsTests
{
	// A returning player's first day: Home shows the daily-rewards dialog, and claiming today's reward
	// pays it into the save.
	[Fact]
	public void TodaysRewardShownAtHomeIsPaidWhenClaimed()
	{
		HostRun.FromBoot(true, Host.Scenes.HomeScreen, log =>
		{
			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			int soft = player.GetCurrency(ECurrencyType.Soft);
			Assert.IsType<UIDialog_DailyRewards>(PTUIDialogManager.GetActiveDialog());

			HostRun.Act(log, "UIDialog_DailyRewards.UI_ClaimRewardPressed");

			Assert.Equal(1, player.DR_GetLastRewardIndex_Reg());
			Assert.True(player.GetCurrency(ECurrencyType.Soft) > soft, log.ToString());
			Assert.True(UnityEngine.EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}
}
