// Stand-in for HockeyApp (crash reporting): plain components that keep their settings; no report is ever
// sent, so the log callback keeps nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class HockeyAppAndroid : MonoBehaviour
{
	public string appID;
	public bool exceptionLogging = true;
	public Action<List<string>> gameStateHeaderDelegate;

	public void OnHandleLogCallback(string logString, string stackTrace, LogType type)
	{
	}
}

public class HockeyAppIOS : MonoBehaviour
{
}
