using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The build's settings, a ScriptableObject loaded from Resources: versions, the crash reporter's
/// app id, debug switches and each module's log level. GetInstance is null while the resource is
/// not there (before the data pack is in place).
/// </summary>
public class PTSettings : ScriptableObject
{
	private const string k_strAssetName = "PTSettings";

	[System.Serializable]
	public class ModuleLogLevel
	{
		public string Module = string.Empty;
		public PTLogLevel Level = PTLogLevel.Info;
	}

	public string BundleVersion = string.Empty;
	public string ReleaseVersion = string.Empty;
	public string HockeyAppId = string.Empty;

	public bool GameSplineDebug;
	public bool OnScreenDebugEnabled;

	public PTLogLevel DefaultLogLevel = PTLogLevel.Info;
	public List<ModuleLogLevel> ModuleLogLevels = new List<ModuleLogLevel>();

	private static PTSettings s_instance = null;

	public static PTSettings GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = Resources.Load(k_strAssetName) as PTSettings;
		}
		return s_instance;
	}

	/// <summary>
	/// A module with no entry of its own logs at the default level.
	/// </summary>
	public PTLogLevel GetModuleLogLevel(string strModuleName)
	{
		for (int i = 0; i < ModuleLogLevels.Count; ++i)
		{
			if (ModuleLogLevels[i].Module == strModuleName)
			{
				return ModuleLogLevels[i].Level;
			}
		}
		return DefaultLogLevel;
	}
}
