// Stand-in for Google Play Games: nobody is signed in, so a sign-in ends failed on a later frame, every
// saved-game call is answered on a later frame with SavedGameRequestStatus.AuthenticationError and no game,
// and achievements and scores are not sent (their callbacks get false); nothing is read, written or deleted,
// and the UIs show nothing.
using System;
using GooglePlayGames.BasicApi.SavedGame;
using PluginStandIns;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static readonly PlayGamesPlatform s_instance = new PlayGamesPlatform();
		private readonly ISavedGameClient m_savedGame = new SignedOutSavedGameClient();

		public static PlayGamesPlatform Instance
		{
			get { return s_instance; }
		}

		public ISavedGameClient SavedGame
		{
			get { return m_savedGame; }
		}

		private readonly PlayGamesLocalUser m_localUser = new PlayGamesLocalUser();

		public PlayGamesLocalUser localUser
		{
			get { return m_localUser; }
		}

		/// <summary>
		/// The configuration is ignored in this stub, so a Builder with EnableSavedGames changes
		/// nothing and saved-game calls still fail as signed out.
		/// </summary>
		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
		{
		}

		public static PlayGamesPlatform Activate()
		{
			return s_instance;
		}

		private static void AnswerFailed(Action<bool> callback)
		{
			PluginsRunner.Post(() =>
			{
				if (callback != null)
				{
					callback(false);
				}
			});
		}

		/// <summary>
		/// The silent flag is ignored here: a silent sign-in and one that would show a dialog fail
		/// alike.
		/// </summary>
		public void Authenticate(Action<bool> callback, bool silent)
		{
			AnswerFailed(callback);
		}

		public bool IsAuthenticated()
		{
			return false;
		}

		public void SignOut()
		{
		}

		public string GetUserId()
		{
			return string.Empty;
		}

		public string GetUserDisplayName()
		{
			return string.Empty;
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			AnswerFailed(callback);
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			AnswerFailed(callback);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			AnswerFailed(callback);
		}

		public void ShowAchievementsUI()
		{
		}

		public void ShowLeaderboardUI()
		{
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
		}

		private sealed class SignedOutSavedGameClient : ISavedGameClient
		{
			private static void AnswerSignedOut(Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
			{
				PluginsRunner.Post(() =>
				{
					if (callback != null)
					{
						callback(SavedGameRequestStatus.AuthenticationError, null);
					}
				});
			}

			public void OpenWithAutomaticConflictResolution(string filename, BasicApi.DataSource source,
				ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
			{
				AnswerSignedOut(callback);
			}

			public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
				Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
			{
				AnswerSignedOut(callback);
			}

			public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
			{
				PluginsRunner.Post(() =>
				{
					if (completedCallback != null)
					{
						completedCallback(SavedGameRequestStatus.AuthenticationError, null);
					}
				});
			}

			public void Delete(ISavedGameMetadata metadata)
			{
			}
		}
	}
}

namespace GooglePlayGames
{
	/// <summary>The signed-in player: nobody, so no picture.</summary>
	public class PlayGamesLocalUser
	{
		public UnityEngine.Texture2D image
		{
			get { return null; }
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadCacheOrNetwork
	}

	/// <summary>The platform's set-up, made with its Builder.</summary>
	public class PlayGamesClientConfiguration
	{
		private readonly bool m_enableSavedGames;

		private PlayGamesClientConfiguration(bool enableSavedGames)
		{
			m_enableSavedGames = enableSavedGames;
		}

		public class Builder
		{
			private bool m_enableSavedGames;

			public Builder EnableSavedGames()
			{
				m_enableSavedGames = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration(m_enableSavedGames);
			}
		}
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum ConflictResolutionStrategy
	{
		UseUnmerged
	}

	public enum SavedGameRequestStatus
	{
		Success,
		AuthenticationError
	}

	public interface ISavedGameMetadata
	{
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

		void Delete(ISavedGameMetadata metadata);
	}

	/// <summary>The changes to a saved game's metadata, made with its Builder.</summary>
	public struct SavedGameMetadataUpdate
	{
		private readonly string m_description;

		private SavedGameMetadataUpdate(string description)
		{
			m_description = description;
		}

		public struct Builder
		{
			private string m_description;

			public Builder WithUpdatedDescription(string description)
			{
				m_description = description;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate(m_description);
			}
		}
	}
}
