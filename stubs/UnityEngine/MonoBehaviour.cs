// Stand-in for the Unity engine's MonoBehaviour: script components whose messages (Awake, OnEnable, Start,
// Update, ..., found by reflection whatever their access) the player loop calls; Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_onEnableCalled;
		internal bool m_started;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		// Calls a message of this script if its type has one; false when there is none.
		internal bool CallMessage(string message)
		{
			MethodInfo m = MessageCache.Find(GetType(), message);
			if (m == null)
			{
				return false;
			}
			EnginePlayer.CallGuarded(this, m, null);
			return true;
		}

		internal void ActivateInternal()
		{
			if (m_destroyed)
			{
				return;
			}
			if (!m_awoken)
			{
				m_awoken = true;
				CallMessage("Awake");
				if (m_destroyed || !m_gameObject.activeInHierarchy)
				{
					return;
				}
			}
			if (m_enabled && !m_onEnableCalled)
			{
				m_onEnableCalled = true;
				CallMessage("OnEnable");
			}
		}

		internal void DisableInternal()
		{
			if (m_onEnableCalled)
			{
				m_onEnableCalled = false;
				CallMessage("OnDisable");
			}
		}

		// The object went inactive: OnDisable, and its coroutines end, as in Unity.
		internal void DeactivateInternal()
		{
			DisableInternal();
			CoroutineScheduler.StopAll(this);
		}

		// Start runs once, before the first Update, for a script that is awake, enabled and active.
		internal void StartIfDue()
		{
			if (m_started || m_destroyed || !m_awoken || !m_enabled || !m_gameObject.activeInHierarchy)
			{
				return;
			}
			m_started = true;
			MethodInfo m = MessageCache.Find(GetType(), "Start");
			if (m == null)
			{
				return;
			}
			object result = EnginePlayer.CallGuarded(this, m, null);
			IEnumerator routine = result as IEnumerator;
			if (routine != null)
			{
				StartCoroutine(routine);
			}
		}

		internal override void OnDestroyInternal()
		{
			DisableInternal();
			CoroutineScheduler.StopAll(this);
			EnginePlayer.CancelInvokes(this, null);
			if (m_awoken)
			{
				CallMessage("OnDestroy");
			}
			EnginePlayer.s_behaviours.Remove(GetInstanceID());
			base.OnDestroyInternal();
		}

		// --- Invoke ----------------------------------------------------------------------------------

		public void Invoke(string methodName, float time)
		{
			EnginePlayer.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EnginePlayer.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			EnginePlayer.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EnginePlayer.CancelInvokes(this, methodName ?? "");
		}

		// --- Coroutines ------------------------------------------------------------------------------

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutineNamed(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = MessageCache.FindForValue(GetType(), methodName, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)m.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				EnginePlayer.ReportException(e.InnerException ?? e, this);
				return null;
			}
			return StartCoroutineNamed(routine, methodName);
		}

		Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: the routine is null");
				return null;
			}
			if (m_destroyed || ReferenceEquals(m_gameObject, null) || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return CoroutineScheduler.Start(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			CoroutineScheduler.Stop(this, c => c.m_routine == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			CoroutineScheduler.Stop(this, c => c == routine);
		}

		public void StopCoroutine(string methodName)
		{
			CoroutineScheduler.Stop(this, c => c.m_methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			CoroutineScheduler.StopAll(this);
		}
	}

	// Stand-in helper (no Unity name): finds a script's messages by name, whatever their access, and
	// keeps what it found per type.
	internal static class MessageCache
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		const BindingFlags k_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Every method of that name on the type and its bases, most derived first.
		static MethodInfo[] All(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				s_cache[type] = byName;
			}
			MethodInfo[] found;
			if (!byName.TryGetValue(name, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(k_flags))
					{
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						{
							list.Add(m);
						}
					}
				}
				found = list.ToArray();
				byName[name] = found;
			}
			return found;
		}

		// The parameterless method of that name, or null.
		internal static MethodInfo Find(Type type, string name)
		{
			foreach (MethodInfo m in All(type, name))
			{
				if (m.GetParameters().Length == 0)
				{
					return m;
				}
			}
			return null;
		}

		// A method of that name taking the value (or taking nothing), or null.
		internal static MethodInfo FindForValue(Type type, string name, object value)
		{
			MethodInfo none = null;
			if (value == null)
			{
				none = Find(type, name);
				if (none != null)
				{
					return none;
				}
			}
			foreach (MethodInfo m in All(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (none == null)
					{
						none = m;
					}
					continue;
				}
				Type pt = ps[0].ParameterType;
				if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value))
				{
					return m;
				}
			}
			return none;
		}
	}
}
