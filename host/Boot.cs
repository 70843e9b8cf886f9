// The boot as the engine player does it: the first scene's objects, then frames; each scene the game
// loads by name gets its objects from the scene table. It prints each scene loaded and each screen the
// screen manager makes active, and stops once the front end's Home screen is active, or after a frame
// limit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static class Boot
	{
		const BindingFlags k_any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

		// The screen active when the boot stopped (Home, or the one the frame limit left); null if none.
		public static string Screen { get; private set; }

		// Runs the game from its first scene in a fresh player until the front end's Home screen is
		// active or frameLimit frames have run, then leaves it as a player does (paused, then quit),
		// which lets the game save into dataPath. True if Home is active.
		public static bool Run(string dataPath, int frameLimit, TextWriter log)
		{
			Screen = null;
			EnginePlayer.Reset();
			Directory.CreateDirectory(dataPath);
			EnginePlayer.PersistentDataPath = dataPath;

			Action<string> onLoad = name => LoadScene(name, log);
			EnginePlayer.SceneLoading += onLoad;
			// An exception the game's scripts threw, with its stack.
			Application.LogCallback onLog = (message, stack, type) =>
			{
				if (type == LogType.Exception)
				{
					log.WriteLine(message);
					log.WriteLine(stack);
				}
			};
			Application.logMessageReceived += onLog;
			try
			{
				EnginePlayer.LoadSceneNow(Scenes.First, false);
				for (int frame = 1; frame <= frameLimit && Screen != Scenes.HomeScreen && !EnginePlayer.QuitRequested; frame++)
				{
					EnginePlayer.RunFrame();
					string screen = ActiveScreen();
					if (screen != Screen && screen != null)
					{
						log.WriteLine("frame " + frame + ": screen " + screen + " active");
					}
					Screen = screen;
				}
				if (EnginePlayer.QuitRequested)
				{
					log.WriteLine("the game quit");
				}
				else
				{
					EnginePlayer.SendApplicationPause(true);
					Application.Quit();
					EnginePlayer.RunFrame();
				}
				return Screen == Scenes.HomeScreen;
			}
			finally
			{
				EnginePlayer.SceneLoading -= onLoad;
				Application.logMessageReceived -= onLog;
			}
		}

		// A scene's objects from the scene table (public: a test that goes on past Home loads as the boot does).
		public static void LoadScene(string name, TextWriter log)
		{
			log.WriteLine("scene " + name);
			List<Scenes.Root> roots = new List<Scenes.Root>();
			Scenes.Root[] listed;
			bool known = Scenes.Roots.TryGetValue(name, out listed);
			string[] screens;
			if (IsScreenGroup(name, out screens))
			{
				roots.Add(ScreenGroupRoot(name, screens, listed ?? new Scenes.Root[0]));
			}
			else if (known)
			{
				roots.AddRange(listed);
			}
			else
			{
				log.WriteLine("scene " + name + " is not in the scene table: nothing made");
			}
			SceneBuilder.Build(roots);
		}

		// A screen group scene: its PTUIScreenGroup with the scene's name and no parent scene (as a
		// serialized empty string), and a child per screen it registered.
		static Scenes.Root ScreenGroupRoot(string scene, string[] screens, Scenes.Root[] extra)
		{
			Scenes.Root root = new Scenes.Root();
			root.m_name = scene;
			root.m_components = new[] { "PTUIScreenGroup" };
			root.m_values = new[] { "PTUIScreenGroup.ThisScene=" + scene, "PTUIScreenGroup.ParentScene=" };
			List<Scenes.Root> children = new List<Scenes.Root>();
			foreach (string screen in screens ?? new string[0])
			{
				string cls;
				if (!Scenes.ScreenClasses.TryGetValue(screen, out cls))
				{
					cls = "UIScreen_" + screen;
				}
				if (SceneBuilder.FindType(cls) == null)
				{
					cls = "PTUIScreen";
				}
				Scenes.Root child = new Scenes.Root();
				child.m_name = screen;
				child.m_components = new[] { cls };
				child.m_values = new[] { "PTUIScreen.ScreenName=" + screen };
				children.Add(child);
			}
			children.AddRange(extra);
			root.m_children = children.ToArray();
			return root;
		}

		// The groups PTUIScreenManager registered (ScreenGroups.Register), by scene name.
		static bool IsScreenGroup(string scene, out string[] screens)
		{
			screens = null;
			Type manager = SceneBuilder.FindType("PTUIScreenManager");
			if (manager == null)
			{
				return false;
			}
			IEnumerable groups = (IEnumerable)manager.GetField("s_ScreenGroups", k_any).GetValue(null);
			foreach (object entry in groups)
			{
				Type t = entry.GetType();
				if ((string)t.GetField("strSceneName", k_any).GetValue(entry) == scene)
				{
					screens = (string[])t.GetField("astrScreens", k_any).GetValue(entry);
					return true;
				}
			}
			return false;
		}

		// The name of the screen manager's current screen once it is Active; null before.
		static string ActiveScreen()
		{
			Type manager = SceneBuilder.FindType("PTUIScreenManager");
			if (manager == null)
			{
				return null;
			}
			UnityEngine.Object instance = (UnityEngine.Object)manager.GetField("s_Instance", k_any).GetValue(null);
			if (instance == null)
			{
				return null;
			}
			object screen = manager.GetMethod("GetCurrentScreen", k_any).Invoke(instance, null);
			if (screen == null || (UnityEngine.Object)screen == null)
			{
				return null;
			}
			object state = screen.GetType().GetMethod("GetState", k_any).Invoke(screen, null);
			if (state.ToString() != "Active")
			{
				return null;
			}
			return (string)screen.GetType().GetMethod("GetName", k_any).Invoke(screen, null);
		}
	}
}
