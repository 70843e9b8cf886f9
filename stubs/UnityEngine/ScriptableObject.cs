// Stand-in for the Unity engine's ScriptableObject: a data object not attached to a GameObject; made by
// CreateInstance, which calls its Awake and OnEnable as Unity does.
using System;
using System.Reflection;

namespace UnityEngine
{
	public partial class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			return CreateInstance(type, null);
		}

		// For the stand-in's own loaders (Resources): fill runs before Awake and OnEnable, as Unity
		// deserializes an asset before those messages.
		internal static ScriptableObject CreateInstance(Type type, Action<ScriptableObject> fill)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("CreateInstance: " + type + " is not a ScriptableObject type that can be made");
				return null;
			}
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			if (fill != null)
			{
				fill(so);
			}
			so.CallMessage("Awake");
			so.CallMessage("OnEnable");
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		internal void CallMessage(string message)
		{
			for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null)
				{
					EnginePlayer.CallGuarded(this, m, null);
					return;
				}
			}
		}

		internal override void OnDestroyInternal()
		{
			CallMessage("OnDisable");
			CallMessage("OnDestroy");
		}
	}
}
