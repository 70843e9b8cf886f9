// Stand-in for the Unity engine's Resources: loads the game's data from a Resources folder on disk.
// The folder is Resources.rootPath (the stand-in's own setting): "Resources" beside the built program
// (AppContext.BaseDirectory) unless set. A path names a file there less its extension.
// - TextAsset: from a .xml, .txt, .json or .bytes file.
// - ScriptableObject: from a .json file, a new instance filled as JsonUtility.FromJsonOverwrite does,
//   then Awake and OnEnable called. Its class is the asked type; if the ask is Object or
//   ScriptableObject, the class the JSON names in "m_Script" (as the engine's asset files do), else
//   the ScriptableObject class named like the file.
// - GameObject prefabs and components: none on disk; PrefabMaker (the stand-in's own, set by a host) makes
//   the prefab a path names, else null, as the engine answers a missing asset. An untyped load asks it
//   first.
// - Art (textures, sprites, audio, fonts, materials, meshes and other engine objects): no art ships
//   with the stand-in, so a blank placeholder of the asked type named after the path's last part
//   (an untyped load gives a blank Texture2D).
// A missing TextAsset or ScriptableObject is null. Each asset loads once and is kept until UnloadAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] k_TextExtensions = { ".xml", ".txt", ".json", ".bytes" };
		static readonly string[] k_ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".tif", ".tiff", ".exr", ".gif" };
		static readonly string[] k_AudioExtensions = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };

		static string s_RootPath;
		static readonly Dictionary<string, List<Object>> s_Loaded = new Dictionary<string, List<Object>>();

		public static string rootPath
		{
			get { return s_RootPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set
			{
				s_RootPath = value;
				s_Loaded.Clear();
			}
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			Type type = systemTypeInstance ?? typeof(Object);
			path = path.Replace('\\', '/').Trim().Trim('/');
			List<Object> loadedHere;
			if (!s_Loaded.TryGetValue(path, out loadedHere))
			{
				loadedHere = new List<Object>();
				s_Loaded.Add(path, loadedHere);
			}
			foreach (Object asset in loadedHere)
			{
				if (asset != null && type.IsInstanceOfType(asset))
				{
					return asset;
				}
			}
			Object loaded = LoadFromDisk(path, type);
			if ((object)loaded != null)
			{
				loadedHere.Add(loaded);
			}
			return loaded;
		}

		// Every asset in the folder and its subfolders that loads as the type.
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			path = (path ?? "").Replace('\\', '/').Trim().Trim('/');
			string folder = Path.Combine(rootPath, path);
			List<Object> result = new List<Object>();
			if (!Directory.Exists(folder))
			{
				return result.ToArray();
			}
			List<string> files = new List<string>(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
			files.Sort(StringComparer.Ordinal);
			HashSet<string> seen = new HashSet<string>();
			foreach (string file in files)
			{
				if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				string relative = Path.GetRelativePath(rootPath, file).Replace('\\', '/');
				string assetPath = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
				if (!seen.Add(assetPath) || !KindFits(Path.GetExtension(file), type))
				{
					continue;
				}
				Object asset = Load(assetPath, type);
				if ((object)asset != null)
				{
					result.Add(asset);
				}
			}
			return result.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (List<Object> loadedHere in s_Loaded.Values)
			{
				loadedHere.RemoveAll(asset => ReferenceEquals(asset, assetToUnload));
			}
		}

		static bool KindFits(string extension, Type type)
		{
			if (Has(k_TextExtensions, extension))
			{
				return type.IsAssignableFrom(typeof(TextAsset)) || typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(ScriptableObject));
			}
			if (Has(k_ImageExtensions, extension))
			{
				return type.IsAssignableFrom(typeof(Texture2D)) || type == typeof(Sprite);
			}
			if (Has(k_AudioExtensions, extension))
			{
				return type.IsAssignableFrom(typeof(AudioClip));
			}
			return false;
		}

		static bool Has(string[] extensions, string extension)
		{
			foreach (string e in extensions)
			{
				if (string.Equals(e, extension, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		static string FindFile(string path, string[] extensions)
		{
			string basePath = Path.Combine(rootPath, path);
			foreach (string extension in extensions)
			{
				string file = basePath + extension;
				if (File.Exists(file))
				{
					return file;
				}
			}
			return null;
		}

		static string LastPart(string path)
		{
			int slash = path.LastIndexOf('/');
			return slash < 0 ? path : path.Substring(slash + 1);
		}

		// The stand-in's own: makes the prefab that a path names (a host's prefab table), its objects under
		// PrefabRoot; null for a path that names none.
		public static Func<string, GameObject> PrefabMaker;

		// The stand-in's own: an inactive object kept across loads that holds the prefabs. A prefab is active
		// itself, as an asset is, but out of the scene: nothing of it runs or is found, and Instantiate's copy
		// of it is active.
		public static Transform PrefabRoot
		{
			get
			{
				if (s_PrefabRoot == null)
				{
					GameObject holder = new GameObject("Prefabs");
					holder.SetActive(false);
					Object.DontDestroyOnLoad(holder);
					s_PrefabRoot = holder.transform;
				}
				return s_PrefabRoot;
			}
		}

		static Transform s_PrefabRoot;

		static Object LoadFromDisk(string path, Type type)
		{
			string name = LastPart(path);
			if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = PrefabMaker == null ? null : PrefabMaker(path);
				if (prefab != null && type != typeof(GameObject) && type != typeof(Object))
				{
					return prefab.GetComponent(type);
				}
				if (prefab != null || type != typeof(Object))
				{
					return prefab;
				}
			}

			string json = FindFile(path, new[] { ".json" });
			if (json != null && (typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(ScriptableObject))))
			{
				string text = File.ReadAllText(json);
				Type assetType = typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(ScriptableObject) ? type : ScriptableObjectType(text, name);
				if (assetType != null && type.IsAssignableFrom(assetType))
				{
					return LoadScriptableObject(assetType, text, name);
				}
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				return null;
			}

			string textFile = FindFile(path, k_TextExtensions);
			if (textFile != null && type.IsAssignableFrom(typeof(TextAsset)))
			{
				return new TextAsset(name, File.ReadAllBytes(textFile));
			}
			if (typeof(TextAsset).IsAssignableFrom(type))
			{
				return null;
			}

			string image = FindFile(path, k_ImageExtensions);
			return Placeholder(type, name, image);
		}

		static Object LoadScriptableObject(Type type, string json, string name)
		{
			ScriptableObject asset = (ScriptableObject)Activator.CreateInstance(type, true);
			asset.name = name;
			JsonUtility.FromJsonOverwrite(json, asset);
			asset.CallMessage("Awake");
			asset.CallMessage("OnEnable");
			return asset;
		}

		// The class a ScriptableObject's JSON names in "m_Script", else the one named like the file.
		static Type ScriptableObjectType(string json, string name)
		{
			string className = name;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					JsonElement script;
					if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("m_Script", out script) && script.ValueKind == JsonValueKind.String)
					{
						className = script.GetString();
					}
				}
			}
			catch (JsonException)
			{
				return null;
			}
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && !t.IsAbstract && (t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t))
					{
						return t;
					}
				}
			}
			return null;
		}

		// A blank stand-in for art the build doesn't carry.
		static Object Placeholder(Type type, string name, string imageFile)
		{
			Object asset;
			if (type == typeof(Object) || type == typeof(Texture) || type == typeof(Texture2D))
			{
				Texture2D texture = new Texture2D(4, 4);
				int width, height;
				if (imageFile != null && Texture2D.ReadImageSize(imageFile, out width, out height))
				{
					texture = new Texture2D(width, height);
				}
				asset = texture;
			}
			else if (type == typeof(Sprite))
			{
				Texture2D texture = (Texture2D)Placeholder(typeof(Texture2D), name, imageFile);
				asset = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			}
			else if (!type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				asset = (Object)Activator.CreateInstance(type, true);
			}
			else
			{
				return null;
			}
			asset.name = name;
			return asset;
		}
	}
}
