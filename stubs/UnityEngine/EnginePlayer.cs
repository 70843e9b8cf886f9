// Stand-in helper, not a Unity name: the engine player's loop. The start (the console host) and tests call
// it to run frames: Start, FixedUpdate, Update, coroutines, Invokes, LateUpdate, the cameras' render
// messages, end-of-frame coroutines, then what Destroy marked goes, then the scene loads asked for in the
// frame happen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EnginePlayer
	{
		sealed class PendingLoad
		{
			public string m_name;
			public bool m_additive;
			public AsyncOperation m_op;
		}

		sealed class InvokeEntry
		{
			public MonoBehaviour m_owner;
			public string m_method;
			public double m_at;
			public float m_repeat;
			public bool m_cancelled;
		}

		const int k_maxFixedStepsPerFrame = 10;
		const int k_maxLoadPasses = 16;

		internal static readonly SortedDictionary<int, MonoBehaviour> s_behaviours = new SortedDictionary<int, MonoBehaviour>();
		internal static readonly List<Object> s_pendingDestroy = new List<Object>();
		static readonly List<PendingLoad> s_pendingLoads = new List<PendingLoad>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static float s_fixedAccumulator;
		static bool s_quitSent;
		static float s_frameTime = 1f / 30f;
		static string s_persistentDataPath;

		// Raised when the game loads a scene by name, after a non-additive load has destroyed what was not
		// kept: the host creates that scene's objects here.
		public static event Action<string> SceneLoading;

		// Seconds of game time a frame takes (unscaled); 1/30 s unless set.
		public static float FrameTime
		{
			get { return s_frameTime; }
			set { s_frameTime = value > 0f ? value : s_frameTime; }
		}

		// True once the game called Application.Quit.
		public static bool QuitRequested { get; internal set; }

		// Exceptions thrown by the game's messages, coroutines and Invokes inside the loop (each logged).
		public static int ExceptionCount { get; private set; }

		// The folder Application.persistentDataPath answers (made when read); default under the user's home.
		public static string PersistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
				{
					string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
					s_persistentDataPath = Path.Combine(home, ".local", "share", "game-standin");
				}
				return s_persistentDataPath;
			}
			set { s_persistentDataPath = value; }
		}

		// --- The frame -------------------------------------------------------------------------------

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; i++)
			{
				RunFrame();
			}
		}

		public static void RunFrame()
		{
			Time.s_frameCount++;
			Time.s_unscaledDeltaTime = s_frameTime;
			Time.s_deltaTime = s_frameTime * Time.s_timeScale;
			Time.s_unscaledTime += s_frameTime;
			Time.s_time += Time.s_deltaTime;

			foreach (MonoBehaviour mb in Behaviours())
			{
				mb.StartIfDue();
			}

			s_fixedAccumulator += Time.s_deltaTime;
			int steps = 0;
			while (s_fixedAccumulator >= Time.s_fixedDeltaTime && steps < k_maxFixedStepsPerFrame)
			{
				s_fixedAccumulator -= Time.s_fixedDeltaTime;
				steps++;
				Time.s_inFixedUpdate = true;
				try
				{
					SendToReady("FixedUpdate");
				}
				finally
				{
					Time.s_inFixedUpdate = false;
				}
			}
			if (steps == k_maxFixedStepsPerFrame)
			{
				s_fixedAccumulator = 0f;
			}

			SendToReady("Update");
			CoroutineScheduler.Run(false);
			RunInvokes();
			SendToReady("LateUpdate");
			RenderCameras();
			CoroutineScheduler.Run(true);
			DestroyMarked();
			RunLoads();

			if (QuitRequested && !s_quitSent)
			{
				s_quitSent = true;
				SendToAll("OnApplicationQuit", null);
			}
		}

		// Each enabled camera of an active object renders, lowest depth first: the scripts on its object
		// get OnPreRender and OnPostRender, its target texture the active one. Nothing is drawn.
		static void RenderCameras()
		{
			foreach (Camera camera in Camera.allCameras.OrderBy(c => c.depth).ToArray())
			{
				if (!camera.enabled || !camera.gameObject.activeInHierarchy)
				{
					continue;
				}
				RenderTexture.active = camera.targetTexture;
				foreach (string message in new[] { "OnPreRender", "OnPostRender" })
				{
					foreach (MonoBehaviour mb in camera.GetComponents<MonoBehaviour>())
					{
						if (mb.m_started && mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
						{
							mb.CallMessage(message);
						}
					}
				}
			}
			RenderTexture.active = null;
		}

		static MonoBehaviour[] Behaviours()
		{
			MonoBehaviour[] all = new MonoBehaviour[s_behaviours.Count];
			s_behaviours.Values.CopyTo(all, 0);
			return all;
		}

		static void SendToReady(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.m_started && mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
				{
					mb.CallMessage(message);
				}
			}
		}

		// To every script of an active object (OnApplicationPause, OnApplicationQuit).
		static void SendToAll(string message, object value)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.m_destroyed || !mb.m_gameObject.activeInHierarchy)
				{
					continue;
				}
				MethodInfo m = MessageCache.FindForValue(mb.GetType(), message, value);
				if (m != null)
				{
					CallGuarded(mb, m, m.GetParameters().Length == 0 ? null : new object[] { value });
				}
			}
		}

		// Sends OnApplicationPause(paused) to the scripts, as a device does when the game goes to the
		// background and comes back.
		public static void SendApplicationPause(bool paused)
		{
			SendToAll("OnApplicationPause", paused);
		}

		// --- Messages and exceptions -----------------------------------------------------------------

		internal static object CallGuarded(Object target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				ReportException(e.InnerException ?? e, target);
				return null;
			}
		}

		// A call the host makes as the engine would make a UnityEvent's persistent call (a tap on a wired
		// button): what the method throws is logged and counted, as from any script.
		public static object CallAsEvent(Object target, MethodInfo method, object[] args)
		{
			return CallGuarded(target, method, args);
		}

		// Unity logs an exception thrown by a script and carries on; so does this loop, counting them.
		internal static void ReportException(Exception e, Object context)
		{
			ExceptionCount++;
			Debug.LogException(e, context);
		}

		// --- Destroy ---------------------------------------------------------------------------------

		static void DestroyMarked()
		{
			while (s_pendingDestroy.Count > 0)
			{
				Object[] batch = s_pendingDestroy.ToArray();
				s_pendingDestroy.Clear();
				foreach (Object o in batch)
				{
					o.DestroyNow();
				}
			}
		}

		// --- Invoke ----------------------------------------------------------------------------------

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			InvokeEntry e = new InvokeEntry();
			e.m_owner = owner;
			e.m_method = method;
			e.m_at = Time.s_time + Math.Max(0f, delay) - 1e-6;
			e.m_repeat = repeat;
			s_invokes.Add(e);
		}

		// A null name cancels all of the owner's.
		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_invokes)
			{
				if (ReferenceEquals(e.m_owner, owner) && (method == null || e.m_method == method))
				{
					e.m_cancelled = true;
				}
			}
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (e.m_cancelled || e.m_owner.m_destroyed || Time.s_time < e.m_at)
				{
					continue;
				}
				if (e.m_repeat > 0f)
				{
					e.m_at += e.m_repeat;
				}
				else
				{
					e.m_cancelled = true;
				}
				if (!e.m_owner.CallMessage(e.m_method))
				{
					Debug.LogError("Trying to Invoke method: " + e.m_owner.GetType().Name + "." + e.m_method + " couldn't be called.");
					e.m_cancelled = true;
				}
			}
			s_invokes.RemoveAll(e => e.m_cancelled || e.m_owner.m_destroyed);
		}

		// --- Scene loads -----------------------------------------------------------------------------

		internal static void QueueLoad(string name, bool additive, AsyncOperation op)
		{
			PendingLoad load = new PendingLoad();
			load.m_name = name;
			load.m_additive = additive;
			load.m_op = op;
			s_pendingLoads.Add(load);
		}

		// Loads asked for while loading (by the Awake of a loaded scene's objects) are done in the same
		// pass, so they too are in before the next frame's scripts run.
		static void RunLoads()
		{
			for (int pass = 0; pass < k_maxLoadPasses && s_pendingLoads.Count > 0; pass++)
			{
				PendingLoad[] loads = s_pendingLoads.ToArray();
				s_pendingLoads.Clear();
				for (int i = 0; i < loads.Length; i++)
				{
					PendingLoad load = loads[i];
					if (load.m_op != null && !load.m_op.allowSceneActivation)
					{
						// Held at 0.9 until activation is allowed; the loads after it wait too.
						load.m_op.m_progress = 0.9f;
						for (int j = loads.Length - 1; j >= i; j--)
						{
							s_pendingLoads.Insert(0, loads[j]);
						}
						return;
					}
					LoadSceneNow(load.m_name, load.m_additive);
					if (load.m_op != null)
					{
						load.m_op.m_progress = 1f;
						load.m_op.m_isDone = true;
					}
				}
			}
		}

		// Loads a scene at once: a single (not additive) load destroys every root object not kept by
		// DontDestroyOnLoad and becomes Application.loadedLevelName; then SceneLoading lets the host make the
		// scene's objects (their Awake sees the new name, as in Unity). The host starts its first scene here.
		public static void LoadSceneNow(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject root in GameObject.Roots())
				{
					if (!root.m_dontDestroyOnLoad && !root.m_destroyed)
					{
						root.DestroyNow();
					}
				}
				Application.s_loadedLevelName = name;
				Time.s_levelLoadTime = Time.s_time;
			}
			Action<string> handlers = SceneLoading;
			if (handlers != null)
			{
				handlers(name);
			}
		}

		// --- Reset (for tests) -----------------------------------------------------------------------

		// Destroys every object and clears the pending loads, Invokes and coroutines; Time (its frame time
		// 1/30 s again), QuitRequested, ExceptionCount and the loaded level name start again.
		public static void Reset()
		{
			foreach (GameObject root in GameObject.Roots())
			{
				if (!root.m_destroyed)
				{
					root.DestroyNow();
				}
			}
			foreach (Object o in Object.LiveSnapshot())
			{
				o.MarkGone();
			}
			s_behaviours.Clear();
			s_pendingDestroy.Clear();
			s_pendingLoads.Clear();
			s_invokes.Clear();
			CoroutineScheduler.Clear();
			Application.ResetCallbacks();
			Application.s_loadedLevelName = "";
			s_frameTime = 1f / 30f;
			Time.Reset(s_frameTime);
			s_fixedAccumulator = 0f;
			s_quitSent = false;
			QuitRequested = false;
			ExceptionCount = 0;
			TouchScreenKeyboard.LastOpened = null;
		}
	}
}
