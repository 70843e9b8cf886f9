/*
 * A lazily created singleton that maps in-game leaderboard names to service ids and forwards show
 * and submit calls to PTGPGServicesManager. Init must fill the map first. A call whose name is
 * missing, or made while not authenticated, does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardManager : MonoBehaviour
{
	public enum ETimeScope
	{
		Today,
		Week,
		AllTime
	}

	private static LeaderboardManager s_instance = null;

	/// <summary>
	/// The map is shared by all instances. Init uses Add, so a second Init call throws on the
	/// duplicate key.
	/// </summary>
	private static Dictionary<string, string> s_leaderboardMapping = new Dictionary<string, string>();

	/// <summary>
	/// The first call creates a GameObject that survives scene loads and hosts the component.
	/// </summary>
	public static LeaderboardManager GetInstance()
	{
		if (s_instance == null)
		{
			GameObject managerObject = new GameObject("[LeaderboardManager]");
			UnityEngine.Object.DontDestroyOnLoad(managerObject);
			s_instance = managerObject.AddComponent<LeaderboardManager>();
		}
		return s_instance;
	}

	public void Init()
	{
		s_leaderboardMapping.Add("Leaderboard_TotalKills", "YOUR_LEADERBOARD_ID");
	}

	public static void ShowLeaderboards()
	{
		PTGPGServicesManager.GetInstance().ShowLeaderboards();
	}

	public void ShowLeaderboard(string leaderboardName, ETimeScope timeScope)
	{
		string leaderboardId = string.Empty;
		if (PTGPGServicesManager.GetInstance().IsAuthenticated() && s_leaderboardMapping.TryGetValue(leaderboardName, out leaderboardId))
		{
			PTGPGServicesManager.GetInstance().ShowLeaderboard(leaderboardId);
		}
	}

	public void SubmitScore(string leaderboardName, long score)
	{
		string leaderboardId = string.Empty;
		if (PTGPGServicesManager.GetInstance().IsAuthenticated() && s_leaderboardMapping.TryGetValue(leaderboardName, out leaderboardId))
		{
			// The service takes an int. In the default unchecked context, scores beyond int range
			// keep only their low 32 bits.
			PTGPGServicesManager.GetInstance().SubmitScore(leaderboardId, (int)score);
		}
	}

	public void SubmitScore(string leaderboardName, int score)
	{
		string leaderboardId = string.Empty;
		if (PTGPGServicesManager.GetInstance().IsAuthenticated() && s_leaderboardMapping.TryGetValue(leaderboardName, out leaderboardId))
		{
			PTGPGServicesManager.GetInstance().SubmitScore(leaderboardId, score);
		}
	}

	public void SubmitScore(string leaderboardName, float score)
	{
		string leaderboardId = string.Empty;
		if (PTGPGServicesManager.GetInstance().IsAuthenticated() && s_leaderboardMapping.TryGetValue(leaderboardName, out leaderboardId))
		{
			// Float scores are sent in hundredths and truncated toward zero, so 12.345 is sent as
			// 1234.
			int scoreInHundredths = (int)(score * 100f);
			PTGPGServicesManager.GetInstance().SubmitScore(leaderboardId, scoreInHundredths);
		}
	}
}
