// Stand-in for Google Play Games: nobody is signed in, so every saved-game call is answered on a later
// frame with SavedGameRequestStatus.AuthenticationError and no game; nothing is read, written or deleted.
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

			public void Delete(ISavedGameMetadata metadata)
			{
			}
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadCacheOrNetwork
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
