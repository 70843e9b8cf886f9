// Stand-in for the Unity engine's Object: the base of every engine object. Plain C#, no engine behind it.
// Every live object sits in a registry (for FindObjectOfType and the player loop); a destroyed object,
// and a component made with new (not AddComponent: it has no object behind it), compares equal to null,
// as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		static int s_nextId = 1;
		internal static readonly SortedDictionary<int, Object> s_live = new SortedDictionary<int, Object>();

		readonly int m_instanceId;
		string m_name = "";
		internal bool m_destroyed;
		internal bool m_markedForDestroy;
		internal bool m_dontDestroyOnLoad;

		public Object()
		{
			m_instanceId = s_nextId++;
			s_live[m_instanceId] = this;
		}

		public string name
		{
			get { return GetNameInternal(); }
			set { SetNameInternal(value); }
		}

		internal virtual string GetNameInternal() { return m_name; }
		internal virtual void SetNameInternal(string value) { m_name = value ?? ""; }

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return m_instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other) || (other == null && IsNull(this));
		}

		public override int GetHashCode()
		{
			return m_instanceId;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed || o.IsDetached();
		}

		// A component not on a GameObject (made with new).
		internal virtual bool IsDetached()
		{
			return false;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
			{
				return an && bn;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		// --- Instantiate -----------------------------------------------------------------------------

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)ObjectCloner.Clone(original, null, false, default(Vector3), default(Quaternion));
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)ObjectCloner.Clone(original, null, true, position, rotation);
		}

		// --- Destroy ---------------------------------------------------------------------------------

		static bool IsTransform(Object obj)
		{
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return true;
			}
			return false;
		}

		// Destroyed at the end of the current frame (by the player loop).
		public static void Destroy(Object obj)
		{
			if (IsNull(obj) || obj.m_markedForDestroy || IsTransform(obj))
			{
				return;
			}
			obj.m_markedForDestroy = true;
			EnginePlayer.s_pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj) || IsTransform(obj))
			{
				return;
			}
			obj.DestroyNow();
		}

		internal void DestroyNow()
		{
			if (m_destroyed)
			{
				return;
			}
			OnDestroyInternal();
			MarkGone();
		}

		internal void MarkGone()
		{
			m_destroyed = true;
			s_live.Remove(m_instanceId);
		}

		// Each kind of object undoes itself here (a GameObject its components and children, a component
		// its place on its GameObject).
		internal virtual void OnDestroyInternal()
		{
		}

		// Keeps a root object (or the root object a component sits on) across non-additive scene loads;
		// as in Unity, a child object is not kept on its own.
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target))
			{
				return;
			}
			GameObject go = target as GameObject;
			if (ReferenceEquals(go, null))
			{
				Component c = target as Component;
				go = ReferenceEquals(c, null) ? null : c.gameObject;
			}
			if (ReferenceEquals(go, null))
			{
				target.m_dontDestroyOnLoad = true;
				return;
			}
			if (!ReferenceEquals(go.transform.parent, null))
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.m_dontDestroyOnLoad = true;
		}

		// --- Find ------------------------------------------------------------------------------------

		internal static Object[] LiveSnapshot()
		{
			Object[] all = new Object[s_live.Count];
			s_live.Values.CopyTo(all, 0);
			return all;
		}

		static bool IsFindable(Object o)
		{
			if (o.m_destroyed)
			{
				return false;
			}
			GameObject go = o as GameObject;
			if (!ReferenceEquals(go, null))
			{
				return go.activeInHierarchy;
			}
			Component c = o as Component;
			if (!ReferenceEquals(c, null))
			{
				return !ReferenceEquals(c.gameObject, null) && c.gameObject.activeInHierarchy;
			}
			return true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (Object o in LiveSnapshot())
			{
				if (type.IsInstanceOfType(o) && IsFindable(o))
				{
					found.Add(o);
				}
			}
			Array typed = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
			for (int i = 0; i < found.Count; i++)
			{
				typed.SetValue(found[i], i);
			}
			return (Object[])typed;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])FindObjectsOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in LiveSnapshot())
			{
				if (type.IsInstanceOfType(o) && IsFindable(o))
				{
					return o;
				}
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}
	}
}
