using System;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// The game's wrapper over Google Play Games services: sign-in, achievements, leaderboards and the
/// local player's details. The owner passed to Initialise hears every sign-in result.
/// </summary>
public class PTGPGServicesManager
{
	private static PTGPGServicesManager s_instance = null;

	private bool m_bInitialised = false;
	private Action<bool> m_onAuthentication = null;

	public static PTGPGServicesManager GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new PTGPGServicesManager();
		}
		return s_instance;
	}

	/// <summary>
	/// Sets up the platform once (with saved games, which the cloud save uses) and tries a silent
	/// sign-in.
	/// </summary>
	public void Initialise(Action<bool> onAuthentication)
	{
		m_onAuthentication = onAuthentication;
		if (!m_bInitialised)
		{
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
			PlayGamesPlatform.InitializeInstance(config);
			PlayGamesPlatform.Activate();
			m_bInitialised = true;
		}
		Authenticate(false);
	}

	public bool IsInitialized()
	{
		return m_bInitialised;
	}

	/// <summary>
	/// bUserInitiated shows the sign-in dialog; otherwise the attempt is silent.
	/// </summary>
	public void Authenticate(bool bUserInitiated)
	{
		if (!m_bInitialised)
		{
			return;
		}
		PlayGamesPlatform.Instance.Authenticate(OnAuthenticated, !bUserInitiated);
	}

	private void OnAuthenticated(bool bSuccess)
	{
		if (m_onAuthentication != null)
		{
			m_onAuthentication(bSuccess);
		}
	}

	public bool IsAuthenticated()
	{
		return m_bInitialised && PlayGamesPlatform.Instance.IsAuthenticated();
	}

	public void SignOut()
	{
		if (IsAuthenticated())
		{
			PlayGamesPlatform.Instance.SignOut();
		}
	}

	public string GetLocalPlayerID()
	{
		return PlayGamesPlatform.Instance.GetUserId();
	}

	public string GetLocalPlayerName()
	{
		return PlayGamesPlatform.Instance.GetUserDisplayName();
	}

	public Texture2D GetLocalPlayerImage()
	{
		return PlayGamesPlatform.Instance.localUser.image;
	}

	public void UnlockAchievement(string strAchievementID)
	{
		PlayGamesPlatform.Instance.ReportProgress(strAchievementID, 100.0, OnReported);
	}

	public void IncrementAchievement(string strAchievementID, int iSteps)
	{
		PlayGamesPlatform.Instance.IncrementAchievement(strAchievementID, iSteps, OnReported);
	}

	public void SubmitScore(string strLeaderboardID, int iScore)
	{
		PlayGamesPlatform.Instance.ReportScore(iScore, strLeaderboardID, OnReported);
	}

	public void ShowAchievements()
	{
		PlayGamesPlatform.Instance.ShowAchievementsUI();
	}

	public void ShowLeaderboards()
	{
		PlayGamesPlatform.Instance.ShowLeaderboardUI();
	}

	public void ShowLeaderboard(string strLeaderboardID)
	{
		PlayGamesPlatform.Instance.ShowLeaderboardUI(strLeaderboardID);
	}

	private void OnReported(bool bSuccess)
	{
	}
}
