// Stand-in for the Unity engine's GameObject: a named holder of components in the scene. Active state,
// tag, layer, components and the messages Unity sends on activation (Awake, OnEnable, OnDisable) are real.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, ContainsRectTransform(components))
		{
			foreach (Type t in components)
			{
				if (t != typeof(Transform) && t != typeof(RectTransform))
				{
					AddComponent(t);
				}
			}
		}

		internal GameObject(string name, bool rect)
		{
			this.name = name;
			m_transform = rect ? new RectTransform() : new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
		}

		static bool ContainsRectTransform(Type[] components)
		{
			return components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return m_tag; }
			set { m_tag = value ?? "Untagged"; }
		}

		/// <summary>
		/// Any int is kept in this stub; Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_activeSelf || m_destroyed)
				{
					return false;
				}
				Transform parent = m_transform.m_parent;
				return ReferenceEquals(parent, null) || parent.m_gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed)
			{
				return;
			}
			bool was = activeInHierarchy;
			m_activeSelf = value;
			bool now = activeInHierarchy;
			if (was != now)
			{
				PropagateActivation(now);
			}
		}

		// After this object's activeInHierarchy flipped: Awake/OnEnable or OnDisable down the tree,
		// skipping the branches that are inactive on their own.
		internal void PropagateActivation(bool nowActive)
		{
			if (m_destroyed)
			{
				return;
			}
			Component[] comps = m_components.ToArray();
			foreach (Component c in comps)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (ReferenceEquals(mb, null) || mb.m_destroyed)
				{
					continue;
				}
				if (nowActive)
				{
					if (!activeInHierarchy)
					{
						return;
					}
					mb.ActivateInternal();
				}
				else
				{
					mb.DeactivateInternal();
				}
			}
			Transform[] children = m_transform.m_children.ToArray();
			foreach (Transform child in children)
			{
				GameObject go = child.m_gameObject;
				if (go.m_activeSelf && !go.m_destroyed && ReferenceEquals(child.m_parent, m_transform))
				{
					if (nowActive && !activeInHierarchy)
					{
						return;
					}
					go.PropagateActivation(nowActive);
				}
			}
		}

		// --- Components ------------------------------------------------------------------------------

		// The older engine's shortcuts to a component of this object.
		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: " + componentType + " is not a component type that can be added");
				return null;
			}
			if (componentType == typeof(Transform))
			{
				return m_transform;
			}
			if (componentType == typeof(RectTransform))
			{
				return MakeRectTransform();
			}
			AddRequiredComponents(componentType);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c);
			if (activeInHierarchy)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (!ReferenceEquals(mb, null))
				{
					mb.ActivateInternal();
				}
			}
			return c;
		}

		internal void AttachComponent(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (!ReferenceEquals(mb, null))
			{
				EnginePlayer.s_behaviours[mb.GetInstanceID()] = mb;
			}
		}

		void AddRequiredComponents(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (t != null && GetComponent(t) == null)
					{
						AddComponent(t);
					}
				}
			}
		}

		// A RectTransform takes the place of the Transform, keeping its place in the tree and its values.
		RectTransform MakeRectTransform()
		{
			RectTransform existing = m_transform as RectTransform;
			if (!ReferenceEquals(existing, null))
			{
				return existing;
			}
			Transform old = m_transform;
			RectTransform rt = new RectTransform();
			rt.m_gameObject = this;
			rt.TakeOver(old);
			rt.localPosition = old.m_localPosition;
			int index = m_components.IndexOf(old);
			m_components[index] = rt;
			m_transform = rt;
			old.MarkGone();
			return rt;
		}

		static bool Matches(Component c, Type type)
		{
			return !c.m_destroyed && type.IsInstanceOfType(c);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (Matches(c, type))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T)
				{
					found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found, bool includeInactive, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T)
				{
					found.Add((T)(object)c);
					if (firstOnly)
					{
						return;
					}
				}
			}
			foreach (Transform child in m_transform.m_children)
			{
				child.m_gameObject.CollectInChildren(found, includeInactive, firstOnly);
				if (firstOnly && found.Count > 0)
				{
					return;
				}
			}
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive, true);
			return found.Count > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive, false);
			return found.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> all = new List<Component>();
			CollectInChildren(all, includeInactive, false);
			return all.FindAll(c => type.IsInstanceOfType(c)).ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; !ReferenceEquals(t, null); t = t.m_parent)
			{
				if (t.m_gameObject.activeInHierarchy)
				{
					T found = t.m_gameObject.GetComponent<T>();
					if (found != null)
					{
						return found;
					}
				}
			}
			return default(T);
		}

		// --- Messages --------------------------------------------------------------------------------

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = DeliverMessage(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		bool Broadcast(string methodName, object parameter)
		{
			bool received = DeliverMessage(methodName, parameter);
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				received |= child.m_gameObject.Broadcast(methodName, parameter);
			}
			return received;
		}

		// Calls the method on every script of this object (messages reach disabled scripts, not inactive
		// objects); true if any script had it.
		internal bool DeliverMessage(string methodName, object value)
		{
			if (!activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (ReferenceEquals(mb, null) || mb.m_destroyed)
				{
					continue;
				}
				MethodInfo m = MessageCache.FindForValue(mb.GetType(), methodName, value);
				if (m == null)
				{
					continue;
				}
				received = true;
				object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
				EnginePlayer.CallGuarded(mb, m, args);
			}
			return received;
		}

		// --- Find ------------------------------------------------------------------------------------

		internal static List<GameObject> Roots()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (Object o in LiveSnapshot())
			{
				GameObject go = o as GameObject;
				if (!ReferenceEquals(go, null) && ReferenceEquals(go.m_transform.m_parent, null))
				{
					roots.Add(go);
				}
			}
			return roots;
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			bool rooted = name[0] == '/';
			string path = rooted ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (Object o in LiveSnapshot())
			{
				GameObject go = o as GameObject;
				if (ReferenceEquals(go, null) || go.name != first || !go.activeInHierarchy)
				{
					continue;
				}
				if (rooted && !ReferenceEquals(go.m_transform.m_parent, null))
				{
					continue;
				}
				if (slash < 0)
				{
					return go;
				}
				Transform t = go.m_transform.Find(path.Substring(slash + 1));
				if (!ReferenceEquals(t, null) && t.m_gameObject.activeInHierarchy)
				{
					return t.m_gameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (Object o in LiveSnapshot())
			{
				GameObject go = o as GameObject;
				if (!ReferenceEquals(go, null) && go.m_tag == tag && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		// --- Destroy ---------------------------------------------------------------------------------

		internal override void OnDestroyInternal()
		{
			if (activeInHierarchy)
			{
				PropagateActivation(false);
			}
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				child.m_gameObject.DestroyNow();
			}
			for (int i = m_components.Count - 1; i >= 0; i--)
			{
				Component c = m_components[i];
				if (!ReferenceEquals(c, m_transform))
				{
					c.DestroyNow();
				}
			}
			m_transform.DetachFromParent();
			m_transform.MarkGone();
		}
	}
}
