// Stand-in for the Unity engine's Application: scene loads by name (done by the player loop at the end of
// the frame), Quit (ends the loop), folders on this machine, the network reachable (the SDK stand-ins stand
// for the servers, and the game's addresses point at this machine), and the log callbacks.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	public enum SystemLanguage
	{
		Afrikaans = 0,
		Arabic = 1,
		Basque = 2,
		Belarusian = 3,
		Bulgarian = 4,
		Catalan = 5,
		Chinese = 6,
		Czech = 7,
		Danish = 8,
		Dutch = 9,
		English = 10,
		Estonian = 11,
		Faroese = 12,
		Finnish = 13,
		French = 14,
		German = 15,
		Greek = 16,
		Hebrew = 17,
		Icelandic = 19,
		Indonesian = 20,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Latvian = 24,
		Lithuanian = 25,
		Norwegian = 26,
		Polish = 27,
		Portuguese = 28,
		Romanian = 29,
		Russian = 30,
		SerboCroatian = 31,
		Slovak = 32,
		Slovenian = 33,
		Spanish = 34,
		Swedish = 35,
		Thai = 36,
		Turkish = 37,
		Ukrainian = 38,
		Vietnamese = 39,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		Unknown = 42,
		Hungarian = 18,
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback s_registeredLogCallback;
		internal static string s_loadedLevelName = "";

		public static event LogCallback logMessageReceived;

		// Keeps only the one handler, as Unity's RegisterLogCallback did.
		public static void RegisterLogCallback(LogCallback handler)
		{
			s_registeredLogCallback = handler;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback registered = s_registeredLogCallback;
			if (registered != null)
			{
				registered(condition, stackTrace, type);
			}
			LogCallback handlers = logMessageReceived;
			if (handlers != null)
			{
				handlers(condition, stackTrace, type);
			}
		}

		internal static void ResetCallbacks()
		{
			s_registeredLogCallback = null;
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		// Reachable: the services the game reaches are the SDK stand-ins and this machine's files.
		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static int targetFrameRate { get; set; }

		public static string persistentDataPath
		{
			get
			{
				string path = EnginePlayer.PersistentDataPath;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(Path.GetTempPath(), "game-standin-cache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// Nothing opens a browser here; the address is logged.
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			EnginePlayer.QuitRequested = true;
		}

		public static string loadedLevelName
		{
			get { return s_loadedLevelName; }
		}

		public static void LoadLevel(string name)
		{
			EnginePlayer.QueueLoad(name, false, null);
		}

		public static void LoadLevelAdditive(string name)
		{
			EnginePlayer.QueueLoad(name, true, null);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			EnginePlayer.QueueLoad(name, false, op);
			return op;
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			EnginePlayer.QueueLoad(name, true, op);
			return op;
		}
	}

	// Stand-in for the Unity engine's AsyncOperation: a scene load that the player loop completes at the
	// end of the frame it was asked in (or, while allowSceneActivation is false, holds at progress 0.9).
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		internal float m_progress;

		public bool isDone
		{
			get { return m_isDone; }
		}

		public float progress
		{
			get { return m_progress; }
		}

		public bool allowSceneActivation { get; set; }

		public AsyncOperation()
		{
			allowSceneActivation = true;
		}
	}
}
