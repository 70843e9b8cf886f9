/*
 * Public methods that open the achievement display, add 25 to the counter achievement
 * Achievement_KillOrk1, and reset all achievements.
 */
using UnityEngine;

public class AchievementsTest : MonoBehaviour 
{
	public void ShowAchievements()
	{
		AchievementManager.ShowAchievements();
	}

	public void UnlockAchievement()
	{
		(AchievementManager.GetInstance().GetAchievement("Achievement_KillOrk1") as Achievement_Counter).Increment(25);
	}

	public void ResetAchievement()
	{
		AchievementManager.GetInstance().ResetAchievements();
	}
}
