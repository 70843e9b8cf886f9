/*
 * Looks up localised preloader text by id through parallel arrays: each language's strings hold,
 * at index i, the text for m_stringIds[i]. The language is read from the system once, on the first
 * lookup, and then kept.
 */
using UnityEngine;

public class PreloaderLocs : ScriptableObject
{
	[SerializeField] protected string[] m_stringIds;
	[SerializeField] protected PreloaderLanguage[] m_languages;
	
	private PTLanguage m_currentLanguage = PTLanguage.Null;
	
	public static PreloaderLocs GetInstance()
	{
		// Works only after the preloader's Awake has stored its instance.
		return Preloader.GetInstance().GetLocsInstance();
	}
	
	public string GetString( string stringId )
	{
		if( m_currentLanguage == PTLanguage.Null )
		{
			m_currentLanguage = PTLanguages.systemPTLanguage;
		}
		
		if (m_stringIds != null)
		{
			int stringNo = System.Array.IndexOf( m_stringIds, stringId );
			// An unknown id comes back unchanged; a language list that is too short, a missing
			// language or a missing id table each return a fixed message instead.
			if( stringNo < 0 )
			{
				return stringId;
			}
			
			foreach( PreloaderLanguage language in m_languages )
			{
				if( language.GetLanguage() == m_currentLanguage )
				{
					string[] strings = language.GetStrings();
					if( stringNo < strings.Length )
					{
						return strings[stringNo];
					}
					else
					{
						return "STRING LIST LENGTH MISMATCH!";
					}
				}
			}
			
			return "LANGUAGE NOT FOUND";
		}
		else
		{
			return "NO DATA";
		}
	}
	
}

[System.Serializable]
public class PreloaderLanguage
{
	[SerializeField] protected PTLanguage m_lang;
	[SerializeField] protected string[] m_strings;
	
	public PreloaderLanguage( PTLanguage lang, string[] strings )
	{
		m_lang = lang;
		m_strings = strings;
	}
	
	public string[] GetStrings()
	{
		return m_strings;
	}
	
	public PTLanguage GetLanguage()
	{
		return m_lang;
	}
}
