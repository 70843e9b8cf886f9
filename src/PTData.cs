using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Named values the build carries for the services (such as the server's keys), a ScriptableObject
/// loaded from Resources.
/// </summary>
public class PTData : ScriptableObject
{
	private const string k_strAssetName = "PTData";

	[System.Serializable]
	public class Entry
	{
		public string Key = string.Empty;
		public string Value = string.Empty;
	}

	public List<Entry> Entries = new List<Entry>();

	private static PTData s_instance = null;

	public static PTData GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = Resources.Load(k_strAssetName) as PTData;
		}
		return s_instance;
	}

	/// <summary>
	/// The value held under the key.
	/// </summary>
	public string GetValue(string strKey)
	{
		for (int i = 0; i < Entries.Count; ++i)
		{
			if (Entries[i].Key == strKey)
			{
				return Entries[i].Value;
			}
		}
		throw new KeyNotFoundException(strKey);
	}
}
