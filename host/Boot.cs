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

		// Frames an action may take to settle, and the frames in a row the managers must stay the same.
		const int k_settleLimit = 900;
		const int k_settledFrames = 10;

		// The frames a swipe's finger takes to move from one point to the other (a sixth of a second).
		const int k_swipeFrames = 5;

		// The screen active now (the first the boot settled on, then the one the last action left); null
		// if none.
		public static string Screen { get; private set; }

		static TextWriter s_log;
		static Action<string> s_onLoad;
		static Application.LogCallback s_onLog;
		static int s_frame;
		static string s_state;
		static int s_sameFrames;

		// Runs the game from its first scene in a fresh player until its first screen is active and
		// settled, then the player's actions read from input, one a line, until the input ends; then
		// leaves it as a player does (paused, then quit), which lets the game save into dataPath. True if
		// a first screen came up and every action named something it could call.
		public static bool Run(string dataPath, int frameLimit, TextReader input, TextWriter log)
		{
			bool ok = Start(dataPath, frameLimit, log);
			try
			{
				string line;
				while (ok && !EnginePlayer.QuitRequested && (line = input.ReadLine()) != null)
				{
					ok = Act(line);
				}
			}
			finally
			{
				Leave();
			}
			return ok;
		}

		// The boot: the first scene, then frames until a screen is active and the screen and dialog
		// managers are settled, or frameLimit frames have run. True if a screen is active. Leave ends it.
		public static bool Start(string dataPath, int frameLimit, TextWriter log)
		{
			Screen = null;
			s_log = log;
			s_frame = 0;
			s_state = null;
			EnginePlayer.Reset();
			Directory.CreateDirectory(dataPath);
			EnginePlayer.PersistentDataPath = dataPath;

			s_onLoad = name => LoadScene(name, log);
			EnginePlayer.SceneLoading += s_onLoad;
			// An exception the game's scripts threw, with its stack.
			s_onLog = (message, stack, type) =>
			{
				if (type == LogType.Exception)
				{
					log.WriteLine(message);
					log.WriteLine(stack);
				}
			};
			Application.logMessageReceived += s_onLog;
			Resources.PrefabMaker = MakePrefab;
			EnginePlayer.LoadSceneNow(Scenes.First, false);
			return RunUntilSettled(frameLimit);
		}

		// One of the player's actions (the forms are in the README): a tap, the keyboard's text, frames
		// with no input, the back button, a touch or a swipe on the screen, or the app left and come back
		// to; then frames until the managers settle.
		// Prints the action and where it left the player. False if it named nothing it could call.
		public static bool Act(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				return true;
			}
			s_log.WriteLine("> " + line);
			bool done;
			if (line.StartsWith("frames "))
			{
				int frames;
				done = int.TryParse(line.Substring(7), out frames);
				for (int i = 0; done && i < frames && !EnginePlayer.QuitRequested; i++)
				{
					RunFrame();
				}
			}
			else if (line.StartsWith("type "))
			{
				done = Type(line.Substring(5));
			}
			else if (line == "back")
			{
				// The device's back button (Escape): down for the next frame, then released.
				Input.SetKey(KeyCode.Escape, true);
				RunFrame();
				Input.SetKey(KeyCode.Escape, false);
				done = true;
			}
			else if (line.StartsWith("touch ") || line.StartsWith("swipe "))
			{
				done = Touch(line);
			}
			else if (line == "pause" || line == "resume")
			{
				// The player leaves the app, or comes back to it: the engine tells every script; no
				// frame runs while it is left.
				EnginePlayer.SendApplicationPause(line == "pause");
				done = true;
			}
			else
			{
				done = Tap(line);
			}
			if (done && line != "pause")
			{
				RunUntilSettled(k_settleLimit);
			}
			s_log.WriteLine("  screen " + (Screen ?? "none") + Shown());
			return done;
		}

		// Leaves the game as a player does (paused, then quit) unless it quit itself; ends the boot.
		public static void Leave()
		{
			if (EnginePlayer.QuitRequested)
			{
				// The game quit itself: the frame of its call ends, and the engine tells every script.
				EnginePlayer.RunFrame();
				s_log.WriteLine("the game quit");
			}
			else
			{
				EnginePlayer.SendApplicationPause(true);
				Application.Quit();
				EnginePlayer.RunFrame();
			}
			EnginePlayer.SceneLoading -= s_onLoad;
			Application.logMessageReceived -= s_onLog;
		}

		// "Class.Method [argument]" or "Class#n.Method [argument]": the public method of the n-th (from 1,
		// in the order made) active object of the class, with the argument as its one parameter takes it.
		static bool Tap(string line)
		{
			int space = line.IndexOf(' ');
			string call = space < 0 ? line : line.Substring(0, space);
			string argument = space < 0 ? null : line.Substring(space + 1);
			int dot = call.LastIndexOf('.');
			if (dot <= 0)
			{
				return Fail("not an action: " + line);
			}
			string cls = call.Substring(0, dot);
			UnityEngine.Object target = Find(cls);
			if (target == null)
			{
				return Fail("no active " + cls);
			}
			foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				ParameterInfo[] parameters = method.GetParameters();
				object[] args;
				if (method.Name == call.Substring(dot + 1) && parameters.Length == (argument == null ? 0 : 1) && TryArgument(parameters, argument, out args))
				{
					EnginePlayer.CallAsEvent(target, method, args);
					return true;
				}
			}
			return Fail("no public method " + call.Substring(dot + 1) + " of " + cls + " takes " + (argument == null ? "no argument" : "\"" + argument + "\""));
		}

		// "Class" or "Class#n": the n-th (from 1, in the order made) active object of the class, or null.
		static UnityEngine.Object Find(string name)
		{
			int index = 1;
			int hash = name.IndexOf('#');
			if (hash > 0 && (!int.TryParse(name.Substring(hash + 1), out index) || index < 1))
			{
				return null;
			}
			Type type = SceneBuilder.FindType(hash > 0 ? name.Substring(0, hash) : name);
			UnityEngine.Object[] found = type == null ? new UnityEngine.Object[0] : UnityEngine.Object.FindObjectsOfType(type);
			return found.Length < index ? null : found[index - 1];
		}

		// The argument as the method's one parameter takes it: int, float, bool, string, an enum value, or
		// an object of the scene named as a tap names its target (a persistent call's object argument).
		static bool TryArgument(ParameterInfo[] parameters, string argument, out object[] args)
		{
			args = new object[parameters.Length];
			if (parameters.Length == 0)
			{
				return true;
			}
			Type t = parameters[0].ParameterType;
			if (typeof(UnityEngine.Object).IsAssignableFrom(t))
			{
				args[0] = Find(argument);
				return t.IsInstanceOfType(args[0]);
			}
			try
			{
				args[0] = t.IsEnum ? Enum.Parse(t, argument) : Convert.ChangeType(argument, t, System.Globalization.CultureInfo.InvariantCulture);
				return t.IsEnum || t == typeof(int) || t == typeof(float) || t == typeof(bool) || t == typeof(string);
			}
			catch (Exception)
			{
				return false;
			}
		}

		// The text typed on the keyboard the game opened, then done.
		static bool Type(string text)
		{
			TouchScreenKeyboard keyboard = TouchScreenKeyboard.LastOpened;
			if (keyboard == null || !keyboard.active)
			{
				return Fail("no keyboard is open");
			}
			keyboard.text = text;
			keyboard.Finish();
			return true;
		}

		// A finger on the screen, at points in pixels from the bottom left, as the engine reports it in
		// Input.touches frame by frame: "touch x y [n]" goes down at a point, stays there for n frames in
		// all (1 unless given) and is lifted; "swipe x1 y1 x2 y2" goes down at the first point, moves to the
		// second over k_swipeFrames frames and is lifted there.
		static bool Touch(string line)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			bool swipe = words[0] == "swipe";
			int[] n = new int[words.Length - 1];
			for (int i = 0; i < n.Length; i++)
			{
				if (!int.TryParse(words[i + 1], out n[i]))
				{
					return Fail("not an action: " + line);
				}
			}
			if (swipe ? n.Length != 4 : n.Length < 2 || n.Length > 3 || n.Length == 3 && n[2] < 1)
			{
				return Fail("not an action: " + line);
			}
			Vector2 from = new Vector2(n[0], n[1]);
			Vector2 to = swipe ? new Vector2(n[2], n[3]) : from;
			int held = swipe ? k_swipeFrames : n.Length == 3 ? n[2] - 1 : 0;
			Vector2 at = from;
			for (int i = 0; i <= held + 1; i++)
			{
				Vector2 next = i > held ? to : Vector2.Lerp(from, to, held == 0 ? 0f : (float)i / held);
				TouchPhase phase = i == 0 ? TouchPhase.Began : i > held ? TouchPhase.Ended : swipe ? TouchPhase.Moved : TouchPhase.Stationary;
				Input.SetTouches(new[] { new Touch { fingerId = 0, position = next, deltaPosition = next - at, phase = phase } });
				RunFrame();
				at = next;
			}
			Input.SetTouches(null);
			return true;
		}

		static bool Fail(string why)
		{
			s_log.WriteLine("  " + why);
			return false;
		}

		// Frames until a screen is active, or a level other than the prologue is being played (no screen or
		// loading screen over it; the prologue plays to its end with no input), and the screen and dialog
		// managers and the level have stayed the same for k_settledFrames frames; false if that is not so
		// within frameLimit frames.
		static bool RunUntilSettled(int frameLimit)
		{
			s_sameFrames = 0;
			for (int i = 0; i < frameLimit && !EnginePlayer.QuitRequested; i++)
			{
				RunFrame();
				bool playing = Game.GetInstance() != null && Game.GetInstance().IsInActiveState() && LoadingScreen.GetInstance() == null && !GameData.GetInstance().IsPrologueActive();
				if ((Screen != null || playing) && s_sameFrames >= k_settledFrames)
				{
					return true;
				}
			}
			return false;
		}

		// A frame, printing each screen that becomes active.
		static void RunFrame()
		{
			EnginePlayer.RunFrame();
			s_frame++;
			string screen = ActiveScreen();
			if (screen != Screen && screen != null)
			{
				s_log.WriteLine("frame " + s_frame + ": screen " + screen + " active");
			}
			Screen = screen;
			string state = ManagersState();
			s_sameFrames = state == s_state ? s_sameFrames + 1 : 0;
			s_state = state;
		}

		// What the screen and dialog managers are doing: the screen and its state, the one coming, the
		// dialog shown or queued, and the level's state while one is loaded.
		static string ManagersState()
		{
			PTUIScreenManager manager = Manager();
			if (manager == null)
			{
				return "";
			}
			PTUIScreen current = manager.GetCurrentScreen();
			PTUIScreen next = manager.GetNextScreen();
			string state = (current == null ? "" : current.GetName() + " " + current.GetState()) + " > " + (next == null ? "" : next.GetName());
			if (PTUIDialogManager.IsReady())
			{
				PTUIDialogBase dialog = PTUIDialogManager.GetActiveDialog();
				state += " dialog " + (dialog == null ? "" : dialog.name + " " + dialog.IsOpen()) + " " + PTUIDialogManager.IsDialogActiveOrQueued();
			}
			if (Game.GetInstance() != null)
			{
				state += " level " + Game.GetInstance().GetState();
			}
			return state;
		}

		// "; dialog <name>" and "; notification <name>" for those shown, if any.
		static string Shown()
		{
			string shown = "";
			if (PTUIDialogManager.IsReady() && PTUIDialogManager.GetActiveDialog() != null)
			{
				shown += "; dialog " + PTUIDialogManager.GetActiveDialog().name;
			}
			if (PTUINotificationManager.IsInitialised() && PTUINotificationManager.GetActiveNotification() != null)
			{
				shown += "; notification " + PTUINotificationManager.GetActiveNotification().name;
			}
			return shown;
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

		// A prefab the game loads by name, from the scene table's prefabs; null for one it doesn't hold.
		static GameObject MakePrefab(string path)
		{
			Scenes.Root root;
			return Scenes.Prefabs.TryGetValue(path, out root) ? SceneBuilder.Build(new[] { root }, Resources.PrefabRoot)[0] : null;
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
			PTUIScreenManager manager = Manager();
			PTUIScreen screen = manager == null ? null : manager.GetCurrentScreen();
			return screen != null && screen.GetState() == PTUIScreenState.Active ? screen.GetName() : null;
		}

		// The screen manager once the game made it (GetInstance would make it).
		static PTUIScreenManager Manager()
		{
			return (PTUIScreenManager)typeof(PTUIScreenManager).GetField("s_Instance", k_any).GetValue(null);
		}
	}
}
