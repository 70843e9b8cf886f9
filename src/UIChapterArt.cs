/*
 * Looks up chapter artwork settings in a single ScriptableObject asset loaded from Resources. Each
 * ChapterArtResource row is matched either by campaign chapter number or by periodic challenge
 * reference. Each kind of lookup has its own fallback row for keys that match nothing. The asset
 * is loaded on the first GetInstance call and cached in a static field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//////////////////////////////////////////////////////////////////////////////////////////
[Serializable]
public class ChapterArtResource
{
	public string DevName = "Friendly Name";
	/// <summary>
	/// A value of -1 marks the fallback row for campaign lookups.
	/// </summary>
	public int CampaignMapRef = 0;
	/// <summary>
	/// The value "default" marks the fallback row for periodic challenge lookups.
	/// </summary>
	public string PeriodicChallengeRef = "[HHPatrol]";
	public string ResourceName = "resource_path";
	public PTAutocroppedImage.AtlasModes AtlasMode = PTAutocroppedImage.AtlasModes.Full;
	public PTAutocroppedImage.VerticalAlign ImageAlignV_PeriodicChallenge = PTAutocroppedImage.VerticalAlign.Center;
	public PTAutocroppedImage.VerticalAlign ImageAlignV_CampaignMapBanner = PTAutocroppedImage.VerticalAlign.Center;
	public PTAutocroppedImage.VerticalAlign ImageAlignV_CampaignMapFull = PTAutocroppedImage.VerticalAlign.Center;
}

//////////////////////////////////////////////////////////////////////////////////////////
public class UIChapterArt : ScriptableObject 
{
	private const string k_strAssetName = "UIChapterArt";
	private const string k_strAssetPath = "Bravadex/UI/UI Prefabs"; 
	private const string k_strAssetExt = ".asset";

	private static UIChapterArt s_Instance;

	[SerializeField]
	private List<ChapterArtResource> m_chapterArtResources = new List<ChapterArtResource>();

	//////////////////////////////////////////////////////////////////////////////////////////
	public ChapterArtResource GetChapterArtResource_ForCampaign( int chapterNumber )
	{
		// The first row whose CampaignMapRef equals the chapter wins. If none matches, the first
		// row with -1 is used. If that row is also absent, the result is null.
		ChapterArtResource resource = m_chapterArtResources.Find( r => r.CampaignMapRef == chapterNumber );
		if( resource == null )
		{
			resource = m_chapterArtResources.Find( r => r.CampaignMapRef == -1 );
		}
		return resource;
	}

	//////////////////////////////////////////////////////////////////////////////////////////
	public ChapterArtResource GetChapterArtResource_ForPerChallenge( string periodicChallengeEnvRef )
	{
		// Compares with exact, case-sensitive string equality. It then falls back to the "default"
		// row, or returns null if there is none.
		ChapterArtResource resource = m_chapterArtResources.Find( r => r.PeriodicChallengeRef == periodicChallengeEnvRef );
		if( resource == null )
		{
			resource = m_chapterArtResources.Find( r => r.PeriodicChallengeRef == "default" );
		}
		return resource;
	}

	//////////////////////////////////////////////////////////////////////////////////////////
	public int GetCount()
	{
		return m_chapterArtResources.Count;
	}

	//////////////////////////////////////////////////////////////////////////////////////////
	public static UIChapterArt GetInstance()
	{
		// ReferenceEquals checks only the C# reference and skips UnityEngine.Object's overloaded
		// null test. If the asset is not found in Resources, an empty in-memory instance is
		// created. Lookups then return null and GetCount returns 0, instead of GetInstance
		// returning null.
		if( ReferenceEquals( s_Instance, null ) )
		{
			s_Instance = Resources.Load( k_strAssetName ) as UIChapterArt;
			if( ReferenceEquals( s_Instance, null ) )
			{
				s_Instance = ScriptableObject.CreateInstance<UIChapterArt>();
			}
		}
		return s_Instance;
	}
}
