/*
 * Button handlers that submit a score of 100 through the int overload and open the leaderboard
 * list.
 */
using UnityEngine;

public class LeaderboardsTest : MonoBehaviour
{
	private void Start()
	{
	}

	public void SubmitTestScore()
	{
		LeaderboardManager.GetInstance().SubmitScore("Leaderboard_TotalKills", 100);
	}

	public void ShowLeaderboards()
	{
		LeaderboardManager.ShowLeaderboards();
	}
}
