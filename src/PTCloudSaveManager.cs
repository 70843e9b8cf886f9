using System;
using UnityEngine;

/// <summary>
/// Reads the cloud save (Google Play Games saved game) into PTCloudFile, lets the save store check
/// it against the local save, and has the player resolve a conflict through the save conflict
/// dialog, taking one side or the other.
/// </summary>
public class PTCloudSaveManager
{
	private const string k_cloudFileName = "savedata.dat";
	private const string k_conflictDialogName = "UIDialog_SaveConflict";

	/// <summary>
	/// What a save shows the player when choosing between two.
	/// </summary>
	public class SaveInfo
	{
		public string knightName = string.Empty;
		public int level;
		public int xpWithinLevel;
		public DateTime timeStamp;
		public string device = string.Empty;
		public int hardCurr;
		public int softCurr;
		public bool prologueDone;
	}

	private static PTCloudSaveManager s_instance;
	private static DateTime s_lastCloudRetrieval = DateTime.MinValue;
	private static bool s_resolveInProgress = false;

	public static PTCloudSaveManager GetInstance()
	{
		if ( s_instance == null )
		{
			s_instance = new PTCloudSaveManager();
		}
		return s_instance;
	}

	/// <summary>
	/// When the retrieval was last asked for, in UTC; MinValue before the first.
	/// </summary>
	public static DateTime GetLastCloudRetrieval()
	{
		return s_lastCloudRetrieval;
	}

	/// <summary>
	/// Asks the platform for the cloud save; once read, the save store checks it against the local
	/// save.
	/// </summary>
	public void RequestCloudSaveRead()
	{
		s_lastCloudRetrieval = DateTime.UtcNow;

		GameData.GetInstance().GetSaveData().SetCloudSaveStatusUnknown();

		GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution( k_cloudFileName, GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, PTCloudFile.c_conflictResolutionStrategy, CloudSaveOpenedForRead );
	}

	private static void CloudSaveOpenedForRead( GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game )
	{
		if ( status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success )
		{
			GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.ReadBinaryData( game, CloudSaveRead );
		}
	}

	private static void CloudSaveRead( GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, byte[] data )
	{
		if ( status != GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success )
		{
			return;
		}

		PTCloudFile.SetRetrievedCloudSave( data );

		PTCloudSaveKeyValueStore saveData = GameData.GetInstance().GetSaveData();
		saveData.SetCloudSaveStatusKnown();
		saveData.SetCloudSaveNeedsChecking();
	}

	/// <summary>
	/// True when the cloud save conflicts with the local one and the player hasn't been asked yet.
	/// A cloud save read and not yet checked is checked first.
	/// </summary>
	public static bool NeedsResolve()
	{
		PTCloudSaveKeyValueStore saveData = GameData.GetInstance().GetSaveData();
		saveData.CheckCloudSaveIfNeedsChecking();
		return saveData.IsConflicted() && !s_resolveInProgress;
	}

	public static bool NeedsResolveOrResolveInProgress()
	{
		return NeedsResolve() || s_resolveInProgress;
	}

	/// <summary>
	/// Asks the player to choose, through the save conflict dialog, when the saves conflict.
	/// </summary>
	public static void CheckConflicts()
	{
		if ( !NeedsResolve() )
		{
			return;
		}

		PTUIDialogBase dialog = PTUIDialogManager.GetListedDialog( k_conflictDialogName );
		s_resolveInProgress = true;
		PTUIDialogManager.QueueDialog( dialog, PTUIDialogManager.BackgroundMode.Blur );
	}

	/// <summary>
	/// Settles the conflict: true takes the cloud save over the local one, false keeps the local save
	/// (and overwrites the cloud's).
	/// </summary>
	public static void TakeCloudSave( bool useCloudSave )
	{
		GameData.GetInstance().OnSetUseCloudData( useCloudSave );
		s_resolveInProgress = false;
	}

	public static SaveInfo GetLocalSaveInfo()
	{
		SaveInfo info = MakeSaveInfo( GameData.GetInstance().GetSaveData() );
		info.prologueDone = GameData.GetInstance().IsPrologueDone();
		return info;
	}

	public static SaveInfo GetCloudSaveInfo()
	{
		return MakeSaveInfo( GameData.GetInstance().GetSaveData().GetCloudData() );
	}

	private static SaveInfo MakeSaveInfo( PTKeyValueStore kvs )
	{
		SaveInfo info = new SaveInfo();
		info.knightName = kvs.GetString( "Player.KnightName", GameData.GetInstance().GetPlayerData().GetDefaultKnightName() );
		info.level = kvs.GetInt( "Player.Level", 1 );
		info.xpWithinLevel = kvs.GetInt( "Player.XP", 0 );
		info.hardCurr = kvs.GetInt( "Player.m_HardCurrency", 0 );
		info.softCurr = kvs.GetInt( "Player.m_SoftCurrency", 0 );
		info.timeStamp = kvs.GetSaveTimeStamp().ToLocalTime();

		string timeStampText = string.Empty;
		string device = string.Empty;
		kvs.GetSaveInfo( ref timeStampText, ref device, false );
		info.device = device;
		return info;
	}
}
