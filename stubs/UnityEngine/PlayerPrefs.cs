// Stand-in for the Unity engine's PlayerPrefs: a real key-value store kept in the file PlayerPrefs.json
// under Application.persistentDataPath, read on first use and written on every change and on Save.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string k_FileName = "PlayerPrefs.json";

		static Dictionary<string, int> s_Ints;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, k_FileName); }
		}

		static void EnsureLoaded()
		{
			if (s_Ints != null)
			{
				return;
			}
			s_Ints = new Dictionary<string, int>();
			if (!File.Exists(FilePath))
			{
				return;
			}
			try
			{
				Dictionary<string, int> stored = JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath));
				if (stored != null)
				{
					s_Ints = stored;
				}
			}
			catch (JsonException e)
			{
				Debug.LogWarning("PlayerPrefs: " + FilePath + " is not readable, starting empty: " + e.Message);
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			EnsureLoaded();
			int value;
			return s_Ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			EnsureLoaded();
			s_Ints[key] = value;
			Save();
		}

		public static void Save()
		{
			EnsureLoaded();
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Ints));
		}
	}
}
