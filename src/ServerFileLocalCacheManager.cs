/*
 * Singleton component that maps resource names to server file ids and local cache file names, and
 * parses XML from Resources. Create builds one instance that survives scene loads. Awake registers
 * the CoreValues entry, which the id listing and SaveFileToLocalCache then walk to write
 * downloaded data to the matching cache path. The static helpers build the settings keys for a
 * file's version and path from its id.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System;
using System.Collections.Generic;

public class ServerFileLocalCacheManager : MonoBehaviour
{
	private const string k_strRootId = "ServerFile.";
	private const string k_strVersionId = ".Version";
	private const string k_strPathId = ".Path";

	public static ServerFileLocalCacheManager P_cInstance
	{
		get;
		private set;
	}
	
	private Dictionary<string, ServerFileLocalCacheDescriptor> m_dicResourcePathToLocalCacheMapper = new Dictionary<string, ServerFileLocalCacheDescriptor>();

	public static void Create()
	{
		if( null == P_cInstance )
		{
			GameObject cObj = new GameObject("[ServerFileLocalCacheManager]");
			DontDestroyOnLoad(cObj);
			P_cInstance = cObj.AddComponent<ServerFileLocalCacheManager>();
		}
	}
            
	public static String FileIdGetServerSettingsId_Version(string strServerFileId)
	{
		// For example, id "CoreValues" gives "ServerFile.CoreValues.Version", and the Path variant
		// ends in ".Path" instead.
		return string.Format("{0}{1}{2}", k_strRootId, strServerFileId, k_strVersionId);
	}

	public static String FileIdGetServerSettingsId_Path(string strServerFileId)
	{
		return string.Format("{0}{1}{2}", k_strRootId, strServerFileId, k_strPathId);
	}

	public System.IO.MemoryStream OpenCachedFileForResource(string strResourcePath)
	{
		return null;
	}        

	public string[] GetServerFileIdsOfFilesPotentiallyInLocalCache()
	{
		// The array is sized to the number of descriptors and filled in dictionary enumeration
		// order.
		string[] arrServerFileId = new string[m_dicResourcePathToLocalCacheMapper.Values.Count];
		int iArrIndex = 0;
		foreach(ServerFileLocalCacheDescriptor cDesc in m_dicResourcePathToLocalCacheMapper.Values)
		{
			arrServerFileId[iArrIndex++] = cDesc.P_strServerFileId;
		}
		
		return arrServerFileId;	
	}
	
	public void SaveFileToLocalCache(string strServerFileId,MemoryStream cFileData)
	{
		// Writes the data to every descriptor whose id matches, so one file can feed several cache
		// paths. An unknown id writes nothing.
		foreach(ServerFileLocalCacheDescriptor cDesc in m_dicResourcePathToLocalCacheMapper.Values)
		{
			if(cDesc.P_strServerFileId == strServerFileId)
			{
				PTFile.Save(cDesc.P_strLocalCachePath, cFileData);
			}
		}
	}
	
	public static XmlDocument GetXMLDocumentFromLocalCacheIfExistsOrResourceIfNot(string strXmlResourcePath)
	{
		XmlDocument cXmlDoc = null;

		if( null == cXmlDoc )
		{
			TextAsset cTextAssetXML = Resources.Load(strXmlResourcePath) as TextAsset;
			cXmlDoc = new XmlDocument();
			// Clearing the resolver stops the document from fetching external DTDs or entities
			// while loading.
			cXmlDoc.XmlResolver = null;
			
			try
		    {
				cXmlDoc.Load(new StringReader(cTextAssetXML.text));
		    }  
		    catch
		    {  
				// Any failure gives null instead of an exception, including a missing asset whose
				// text cannot be read.
				return (null);
		    }
		}
		
		return (cXmlDoc);
	}

    void Awake()
	{
		m_dicResourcePathToLocalCacheMapper.Add("CoreValues",new ServerFileLocalCacheDescriptor("CoreValues","CoreValues.dat"));
	}
	
	/// <summary>
	/// Local Cache Descriptor.
	/// </summary>
	private class ServerFileLocalCacheDescriptor
	{
		public ServerFileLocalCacheDescriptor(string strServerFileId,string strLocalCachePath)
		{
			P_strServerFileId = strServerFileId;
			P_strLocalCachePath = strLocalCachePath;
		}
		
		public string P_strServerFileId
		{
			get;
			private set;	
		}
		
		public string P_strLocalCachePath
		{
			get;
			private set;	
		}
	}
}
