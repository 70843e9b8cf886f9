/*
 * Reads a fixed set of server settings each time a settings download reports back. Start registers
 * DownloadSettings as the callback and then asks for the first download. Each callback reads the
 * current settings, if there are any, through the typed getters, and then starts another download.
 * The values read are kept in locals and used nowhere else.
 */
using System;
using UnityEngine;

public class AWSTest : MonoBehaviour
{
	/// <summary>
	/// One lookup case: the value type to read, the setting key and optional platform and region
	/// filters. Null means no filter is passed.
	/// </summary>
	private struct SettingsTest
	{
		public string type;

		public string setting;

		public string platform;

		public string region;

		public SettingsTest(string t, string s, string p, string r)
		{
			type = t;
			setting = s;
			platform = p;
			region = r;
		}
	}

	private static TalroLor s_log = TalroLor.Create("AWSTest");

	private void Start()
	{
		// Init must register the callback before the first download is requested, so the result of
		// that download reaches DownloadSettings.
		ServerSettingsInterface.Init(true, DownloadSettings);
		ServerSettingsInterface.GetInstance().DownloadSettings();
	}

	/// <summary>
	/// Neither flag is read. Every call ends by starting a new download, so the read-and-download
	/// cycle repeats each time this is called back.
	/// </summary>
	public void DownloadSettings(bool firstDownload, bool isCachedSettings)
	{
		PTServerSettingsParser currentSettings = ServerSettingsInterface.GetInstance().CurrentSettings;
		// Before settings exist there is nothing to read, but the next download is still started.
		if (currentSettings != null)
		{
			TestSettings(currentSettings);
		}
		ServerSettingsInterface.GetInstance().DownloadSettings();
	}

	private void TestSettings(PTServerSettingsParser settings)
	{
		// The same key is read with different platform and region pairs, including the running
		// platform, so each filter path of the getters gets used.
		SettingsTest[] array = new SettingsTest[14]
		{
			new SettingsTest("bool", "GameSparks.Active", null, null),
			new SettingsTest("bool", "GameSparks.Active", "gp", null),
			new SettingsTest("bool", "GameSparks.Active", "gp", "russia"),
			new SettingsTest("bool", "GameSparks.Active", "ios", null),
			new SettingsTest("bool", "GameSparks.Active", null, "china"),
			new SettingsTest("bool", "GameSparks.Active", "wp8", null),
			new SettingsTest("string", "stringtest", null, null),
			new SettingsTest("date", "datetest", null, null),
			new SettingsTest("float", "floattest", null, null),
			new SettingsTest("int", "numbertest", null, null),
			new SettingsTest("bool", "GameSparks.Active", ServerSettingsInterface.CurrentPlatform, null),
			new SettingsTest("version", "LatestVersion", "ios", null),
			new SettingsTest("version", "LatestVersion", "wp8", null),
			new SettingsTest("version", "LatestVersion", "w8", null)
		};
		SettingsTest[] array3 = array;
		// Each entry is routed by its type string. A type with no branch, such as "float", does no
		// lookup.
		foreach (SettingsTest settingsTest in array3)
		{
			if (string.Compare("bool", settingsTest.type) == 0)
			{
				// The second argument is the default value passed to the getter along with the
				// filters.
				bool @bool = settings.GetBool(settingsTest.setting, false, settingsTest.platform, settingsTest.region);
			}
			else if (string.Compare("string", settingsTest.type) == 0)
			{
				string @string = settings.GetString(settingsTest.setting, "d", settingsTest.platform, settingsTest.region);
			}
			else if (string.Compare("int", settingsTest.type) == 0)
			{
				int @int = settings.GetInt(settingsTest.setting, -1, settingsTest.platform, settingsTest.region);
			}
			else if (string.Compare("date", settingsTest.type) == 0)
			{
				DateTime dateTime = settings.GetDateTime(settingsTest.setting, DateTime.Now, settingsTest.platform, settingsTest.region);
			}
			else if (string.Compare("version", settingsTest.type) == 0)
			{
				PTVersionNumber defaultValue = new PTVersionNumber();
				PTVersionNumber versionNumber = settings.GetVersionNumber(settingsTest.setting, defaultValue, settingsTest.platform, settingsTest.region);
			}
		}
	}
}
