using System.IO;
using UnityEngine;

/// <summary>
/// Always writes the local file. Writes the cloud copy only when not conflicted and the cloud save
/// has already been checked.
/// </summary>
public class PTCloudSaveKeyValueStore : PTKeyValueStore
{
    protected const string CLOUD_TIME_STAMP_ID = "DateTimeStampCloud";

	bool m_IsConflicted;
	bool m_CloudFileNeedsChecking;
	bool m_CloudFileStatusUnknown;
	System.DateTime m_lastSuccessfulCloudSave = System.DateTime.MinValue;
	PTKeyValueStore m_cloudData;

	public PTCloudSaveKeyValueStore( string strFileName )
		: base( strFileName )
	{
		m_IsConflicted = false;
	}

	// cloud save VS local save checking
	public override bool Load( MemoryStream ms )
	{
		if( base.Load( ms ) )
		{
			m_lastSuccessfulCloudSave = GetDateTime( CLOUD_TIME_STAMP_ID, System.DateTime.MinValue );
			return true;
		}
		return false;
	}

	public override bool Load()
	{
		if( base.Load() )
		{
			m_lastSuccessfulCloudSave = GetDateTime( CLOUD_TIME_STAMP_ID, System.DateTime.MinValue );
			return true;
		}
		return false;
	}

    public void Save( bool saveToCloud )
    {
        // Nothing is written, locally or to the cloud, unless something is dirty.
        if (m_iDirtyCount <= 0)
            return;

        bool saveToRemote = saveToCloud && !m_IsConflicted && !m_CloudFileNeedsChecking;

        if (saveToRemote)
        {
            // Set before serialising, so both files record which save was last synced to the
            // cloud.
            SetLastSuccessfulSave();
            SetDateTime(CLOUD_TIME_STAMP_ID, m_lastSuccessfulCloudSave);
        }

        MemoryStream localSaveDataStream = ConvertToMemoryStream();

        // Always save local file
        PTFile.Save(m_strFileName, localSaveDataStream);
		
        // Only save remote if we're not conflicted. We don't want to go in there..
        if (saveToRemote)
        {
            PTCloudFile.Save(m_strFileName, localSaveDataStream);
        }
    }
	
	public void RemoveCloudData()
	{
		PTCloudFile.Delete( m_strFileName );
		m_cloudData = null;
		m_IsConflicted = false;
		m_lastSuccessfulCloudSave = System.DateTime.MinValue;
	}
	
	public void SetCloudSaveNeedsChecking()
	{
		m_CloudFileNeedsChecking = true;
	}
	
	public void SetCloudSaveStatusKnown()
	{
		m_CloudFileStatusUnknown = false;
	}
	
	public void SetCloudSaveStatusUnknown()
	{
		m_CloudFileStatusUnknown = true;
	}
	
	public void CheckCloudSaveIfNeedsChecking()
	{
		// we've recieved the local save data
		// we've successfully authenticated
		// need to request the cloud save status
		if( m_CloudFileNeedsChecking && !m_CloudFileStatusUnknown )
		{
			m_CloudFileNeedsChecking = false;

			MemoryStream cloudSaveDataStream = PTCloudFile.LoadToMemoryStream( m_strFileName );

			if( cloudSaveDataStream == null ){
				Debug.Log("GPGS Cloud Save: Memory stream is null, returning");
				return;
			}

			m_cloudData = new PTKeyValueStore( string.Empty );
			
			m_cloudData.Load( cloudSaveDataStream );
			
			int key = m_cloudData.GetNumKeys();
			
			if( key > 0 )
			{
				// there is a custom cloud save
			}
			
			if( m_cloudData.ContainsKey( TIME_STAMP_ID ) )
			{
				System.DateTime cloudSaveTimeStamp = m_cloudData.GetDateTime( TIME_STAMP_ID, System.DateTime.MinValue );
				if( cloudSaveTimeStamp != m_lastSuccessfulCloudSave )
				{
					// can't overwrite files that are newer than or not from the same device as this file..
					if( !( cloudSaveTimeStamp < m_lastSuccessfulCloudSave &&
					       GetString( DEVICE_NAME_ID, string.Empty ) == m_cloudData.GetString( DEVICE_NAME_ID, string.Empty ) &&
					       GetString( SAVE_GUID_ID, string.Empty ) == m_cloudData.GetString( SAVE_GUID_ID, string.Empty ) ) )
					{
						// files are different, user must resolve the conflict
						m_IsConflicted = true;
					}
				}
			}	
		}
	}
	
	public void SetLastSuccessfulSave()
	{
		m_lastSuccessfulCloudSave = GetDateTime( TIME_STAMP_ID, System.DateTime.MinValue );
	}
	
	public void SetUseCloudData( bool useCloudData )
	{
		m_IsConflicted = false;
		
		if( useCloudData && m_cloudData != null )
		{
			// set our save data to the cloud data
			m_Data = m_cloudData.GetData();
			// force an overwrite of the saved game data
			m_iDirtyCount = 1;
			m_cloudData = null;
			// save to disk and cloud
			Save( true );
		}
		else
		{
			// set the save to dirty
			m_iDirtyCount = m_Data.Count;
			// save over the cloud save data
			RemoveCloudData();
		}
	}
	
	public bool IsConflicted()
	{
		return m_IsConflicted;
	}
	
	public PTKeyValueStore GetCloudData()
	{
		return m_cloudData;
	}

}
