/*
 * Runs the boot-time check that fetches server settings and downloads locally cached server files
 * whose versions have moved on. AsyncFetchServerSettings starts the settings download from the
 * Initial state, and its callback fills a queue of file updates before moving to
 * ServerSettingsFetched. The caller then checks LocalFilesRequireUpdating and calls
 * AsyncBeginUpdatingRequiredLocalFilesFromServer. After that, Update downloads the queued files
 * one at a time, and each download callback saves its file and drops it from the queue. The
 * checker ends at Done when the queue empties, or at Failed when a download returns no data.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;


public class AtBootServerUpdateChecker : MonoBehaviour
{
	public static AtBootServerUpdateChecker Create( GameObject cParentObject )
	{
		// Builds a GameObject named after this type in square brackets, parents it under the given
		// object and returns the added component.
		GameObject				cAtBootServerUpdateChecker = new GameObject( "[" + typeof(AtBootServerUpdateChecker).Name + "]" );
		cAtBootServerUpdateChecker.transform.parent			= cParentObject.transform;
		AtBootServerUpdateChecker	cAtBootServerUpdateChecker_Component	= cAtBootServerUpdateChecker.AddComponent<AtBootServerUpdateChecker>();
		return cAtBootServerUpdateChecker_Component;
	}

	public bool HasFetchedServerSettings()
	{
		// Done is also reached when the settings download yields no parser, so this can be true
		// without any settings having been read.
		return ( (CurrentStateIs( EState.ServerSettingsFetched ))
			||	 (CurrentStateIs( EState.FetchingFileUpdates ))
			||	 (CurrentStateIs( EState.Done ))
			   );
	}

	public bool AsyncFetchServerSettings()
	{
		// Only the first call starts the download; later calls return false and leave the state
		// alone.
		if( CurrentStateIs( EState.Initial ) == true )
		{
			SetState( EState.FetchServerSettings );
			// Read before the download so the callback can compare cached file versions with the
			// server's.
			m_cCachedSettings	= ServerSettingsInterface.GetInstance().LoadCachedServerSettings();
			return ( ServerSettingsInterface.GetInstance().AtBoot_DownloadSettingsAndCallback( cbOnServerSettingsFetched ) );
		}

		return false;
	}

	public bool LocalFilesRequireUpdating()
	{
		return ( m_lstRequiredFileUpdates.Count > 0 );
	}

	public bool AsyncBeginUpdatingRequiredLocalFilesFromServer()
	{
		// With nothing queued the state stays unchanged, so the caller should not wait on
		// IsStillUpdatingRequiredLocalFilesFromServer.
		if( LocalFilesRequireUpdating() == false )
		{
			return false;
		}
		SetState( EState.FetchingFileUpdates );
		return true;
	}
	public bool IsStillUpdatingRequiredLocalFilesFromServer()
	{
		return CurrentStateIs( EState.FetchingFileUpdates );
	}

	public bool HasSuccessfullyUpdatedRequiredLocalFilesFromServer()
	{
		return CurrentStateIs( EState.Done );
	}
	
	void SetState( EState eNewState )
	{
		m_eStateLast	= m_eState;
		m_eState		= eNewState;
	}

	bool CurrentStateIs( EState eArgState )
	{
		return ( eArgState == m_eState );
	}

	bool IsFirstFrameOfCurrentState()
	{
		return ( m_eStateLast != m_eState );
	}

	bool IsInitialised()
	{
		return ( null != m_cServerInterface );
	}

	RequiredFileUpdate PopRequiredFileUpdate()
	{
		RequiredFileUpdate	cUpdate		= null;
		if( m_lstRequiredFileUpdates.Count > 0 )
		{
			cUpdate		= m_lstRequiredFileUpdates[0];
			m_lstRequiredFileUpdates.Remove( cUpdate );
		}
		return cUpdate;
	}

	void Update()
	{
		switch( m_eState )
		{
		case EState.Initial:
			break;
		case EState.FetchServerSettings:
			break;
		case EState.ServerSettingsFetched:
			break;
		case EState.FetchingFileUpdates:
			switch( m_eFileFetchState )
			{
			case EFileFetchState.Idle:
				{
					// The head of the queue is requested but left in place. The download callback
					// reads it back as the file being saved and removes it only on success, so a
					// single download is in flight at a time.
					if( m_lstRequiredFileUpdates.Count > 0 )
					{
						RequiredFileUpdate	cUpdate						= m_lstRequiredFileUpdates[0];
						ServerSettingsInterface.GetInstance().AtBoot_DownloadServerFileAndCallback( cUpdate.m_strServerPath, cbOnServerFileDownloaded );
						m_eFileFetchState	= EFileFetchState.Fetching;
					}
					else
					{
						SetState( EState.Done );
					}
				}
				break;
			case EFileFetchState.Fetching:
				break;
			}
			break;
		
		case EState.Done:
			break;
		}
	}

	void cbOnServerSettingsFetched( PTServerSettingsParser cServerSettingsParser )
	{
		// Without a parser nothing can be compared, so the checker finishes with nothing queued.
		if( cServerSettingsParser == null )
		{
			SetState( EState.Done );
			return;
		}

		// With no cached settings there are no local versions to compare, so every file id that
		// may be in the local cache is queued with its server path.
		if( m_cCachedSettings == null )
		{
			string[]	strServerFileIdsInLocalCache	= ServerFileLocalCacheManager.P_cInstance.GetServerFileIdsOfFilesPotentiallyInLocalCache();
			foreach( string strServerFileId in strServerFileIdsInLocalCache )
			{
				string							strFilePath	= ServerFileLocalCacheManager.FileIdGetServerSettingsId_Path( strServerFileId );
				string							strFilePathOnlineNew	= cServerSettingsParser.GetString( strFilePath, string.Empty, ServerSettingsInterface.CurrentPlatform );
				m_lstRequiredFileUpdates.Add( new RequiredFileUpdate( strServerFileId, strFilePathOnlineNew ) );
			}
		}
		else
		{
			PTVersionNumber					cVersionNumber_FallBack			= ServerSettingsInterface.P_cInvalidVersionNumber;
			// If the cached settings are in sync, nothing is queued. Otherwise a file is queued
			// only when its cached version is lower than the server's, and both sides fall back to
			// the invalid version number for a missing key.
			if( ServerSettingsInterface.GetInstance().LocalSettingsAreInSyncWithServer() == false )
			{
				Debug.Log( "<color=#FF0000>" + GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "</color>: server settings cached:" + ServerSettingsInterface.GetInstance().GetServerSettingsVersionLocal() + "  on server:" + ServerSettingsInterface.GetInstance().GetServerSettingsVersionServer() );
				string[]	strServerFileIdsInLocalCache	= ServerFileLocalCacheManager.P_cInstance.GetServerFileIdsOfFilesPotentiallyInLocalCache();
				foreach( string strServerFileId in strServerFileIdsInLocalCache )
				{
					string							strFileVersion		= ServerFileLocalCacheManager.FileIdGetServerSettingsId_Version( strServerFileId );
					string							strFilePath			= ServerFileLocalCacheManager.FileIdGetServerSettingsId_Path   ( strServerFileId );
					PTVersionNumber					cVersionNumberLocal	= m_cCachedSettings    .GetVersionNumber( strFileVersion, cVersionNumber_FallBack, ServerSettingsInterface.CurrentPlatform );
					PTVersionNumber					cVersionNumberOnline= cServerSettingsParser.GetVersionNumber( strFileVersion, cVersionNumber_FallBack, ServerSettingsInterface.CurrentPlatform );
					string							strFilePathOnlineNew	= cServerSettingsParser.GetString( strFilePath, string.Empty, ServerSettingsInterface.CurrentPlatform );
					if( cVersionNumberLocal < cVersionNumberOnline )
					{
						m_lstRequiredFileUpdates.Add( new RequiredFileUpdate( strServerFileId, strFilePathOnlineNew ) );
					}
				}
			}
		}
		SetState( EState.ServerSettingsFetched );
	}
	void cbOnServerFileDownloaded( WWW cServerData )
	{
		RequiredFileUpdate	cUpdate						= m_lstRequiredFileUpdates[0];
		// A null or empty response moves to Failed with the file still at the head of the queue,
		// and Update then does nothing more.
		if( ( cServerData != null ) && ( cServerData.bytes.Length > 0 ) )
		{
			MemoryStream		cOutputStream	= new MemoryStream( cServerData.bytes );
			
			ServerFileLocalCacheManager.P_cInstance.SaveFileToLocalCache( cUpdate.m_strServerFileId, cOutputStream );
			
			m_lstRequiredFileUpdates.Remove( cUpdate );
			m_eFileFetchState	= EFileFetchState.Idle;
		}
		else
		{
			SetState( EState.Failed );
		}
	}
	
	private enum EState
	{
		Initial,
		FetchServerSettings,
		ServerSettingsFetched,
		FetchingFileUpdates,
		Done,
		Failed
	}
	private enum EFileFetchState
	{
		Idle,
		Fetching
	}
	
	private class RequiredFileUpdate
	{
		public RequiredFileUpdate( string strServerFileId, string strServerPath )
		{
			m_strServerFileId	= strServerFileId;
			m_strServerPath		= strServerPath;
		}
		public string	m_strServerFileId;
		public string	m_strServerPath;
	}
	private EState									m_eState;
	private EState									m_eStateLast;
	private EFileFetchState							m_eFileFetchState;
	private ServerSettingsInterface					m_cServerInterface;
	private List< RequiredFileUpdate >				m_lstRequiredFileUpdates	= new List< RequiredFileUpdate >();
	private PTServerSettingsParser					m_cCachedSettings;
}
