// Stand-in for the Unity engine's Shader: plain. Find gives a shader by name; PropertyToID gives each
// property name a stable number; global values and keywords are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
		static readonly List<string> s_PropertyNames = new List<string>();
		static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();
		static readonly HashSet<string> s_Keywords = new HashSet<string>();

		Shader(string name)
		{
			this.name = name;
		}

		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			Shader shader;
			// Any nonempty name not seen before makes a new shader here, so Find never gives null
			// for it; Unity gives null for a shader it doesn't have.
			if (!s_Shaders.TryGetValue(name, out shader))
			{
				shader = new Shader(name);
				s_Shaders.Add(name, shader);
			}
			return shader;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_PropertyIds.TryGetValue(name ?? "", out id))
			{
				id = s_PropertyNames.Count;
				s_PropertyNames.Add(name ?? "");
				s_PropertyIds.Add(name ?? "", id);
			}
			return id;
		}

		public static void SetGlobalFloat(string name, float value) { s_Globals[PropertyToID(name)] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { s_Globals[PropertyToID(name)] = value; }
		public static void SetGlobalColor(string name, Color value) { s_Globals[PropertyToID(name)] = value; }

		public static void EnableKeyword(string keyword) { s_Keywords.Add(keyword); }
		public static void DisableKeyword(string keyword) { s_Keywords.Remove(keyword); }

		public static void WarmupAllShaders()
		{
		}
	}
}
