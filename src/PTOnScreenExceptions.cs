/*
 * Forwards every Unity log message to a list of extra callbacks through a single handler, which
 * Awake registers with Application.RegisterLogCallback.
 */
using System.Collections.Generic;
using UnityEngine;

public class PTOnScreenExceptions : MonoBehaviour
{
    static public PTOnScreenExceptions s_instance = null;

	public static List<Application.LogCallback> s_additionalLogCallbacks = new List<Application.LogCallback>();

    public static PTOnScreenExceptions GetInstance()
    {
        return s_instance;
    }

    void Awake()
    {
        s_instance = this;
        Application.RegisterLogCallback(HandleLog);
    }

    /// <summary>
    /// Callbacks run in the order they were added.
    /// </summary>
    static void HandleLog(string message, string stackTrace, LogType type)
    {
		for(int i=0; i<s_additionalLogCallbacks.Count; ++i)
		{
			s_additionalLogCallbacks[i](message,stackTrace,type);
		}
    }

	public static void RegisterAdditionalLogCallback(Application.LogCallback callback)
	{
		s_additionalLogCallbacks.Add(callback);
		// Registers the same static handler again, so forwarding works even before Awake has run.
		Application.RegisterLogCallback(HandleLog);
	}
}
