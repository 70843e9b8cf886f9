// Stand-in helper (no Unity name): Instantiate's copy. A GameObject is copied with its whole tree and
// components; a script's serialized fields (public or [SerializeField], not [NonSerialized], of a type Unity
// serializes) are copied, arrays, lists and [Serializable] classes deeply; a stand-in component's fields are
// copied whole; references to objects inside the copied tree point at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		const BindingFlags k_fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int k_maxDepth = 10;

		sealed class RefComparer : IEqualityComparer<Object>
		{
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null) || original.m_destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefComparer());
			GameObject sourceGo = original as GameObject;
			Component sourceComp = original as Component;
			if (ReferenceEquals(sourceGo, null) && !ReferenceEquals(sourceComp, null))
			{
				sourceGo = sourceComp.gameObject;
			}
			if (ReferenceEquals(sourceGo, null))
			{
				return CloneLoose(original, map);
			}

			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(sourceGo, map, pairs);
			root.name = sourceGo.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				ISerializationCallbackReceiver before = pair.Key as ISerializationCallbackReceiver;
				if (before != null)
				{
					Guard(pair.Key, before.OnBeforeSerialize);
				}
				CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
				ISerializationCallbackReceiver after = pair.Value as ISerializationCallbackReceiver;
				if (after != null)
				{
					Guard(pair.Value, after.OnAfterDeserialize);
				}
			}

			Transform rt = root.m_transform;
			if (!ReferenceEquals(parent, null))
			{
				rt.m_parent = parent;
				parent.m_children.Add(rt);
			}
			if (placed)
			{
				rt.position = position;
				rt.rotation = rotation;
			}
			if (root.activeInHierarchy)
			{
				root.PropagateActivation(true);
			}
			return ReferenceEquals(sourceComp, null) ? (Object)root : map[sourceComp];
		}

		static void Guard(Object context, Action call)
		{
			try
			{
				call();
			}
			catch (Exception e)
			{
				EnginePlayer.ReportException(e, context);
			}
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			RectTransform sourceRect = source.m_transform as RectTransform;
			GameObject copy = new GameObject(source.name, !ReferenceEquals(sourceRect, null));
			map[source] = copy;
			map[source.m_transform] = copy.m_transform;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.hideFlags = source.hideFlags;
			copy.m_activeSelf = source.m_activeSelf;
			Transform st = source.m_transform, ct = copy.m_transform;
			ct.m_localRotation = st.m_localRotation;
			ct.m_localScale = st.m_localScale;
			ct.m_localPosition = st.m_localPosition;
			if (!ReferenceEquals(sourceRect, null))
			{
				((RectTransform)ct).CopyRectValues(sourceRect);
			}
			foreach (Component c in source.m_components)
			{
				if (ReferenceEquals(c, st) || c.m_destroyed)
				{
					continue;
				}
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.AttachComponent(n);
				Behaviour b = c as Behaviour;
				if (!ReferenceEquals(b, null))
				{
					((Behaviour)n).m_enabled = b.m_enabled;
				}
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in st.m_children)
			{
				if (child.m_gameObject.m_destroyed)
				{
					continue;
				}
				GameObject cc = CloneTree(child.m_gameObject, map, pairs);
				cc.m_transform.m_parent = ct;
				ct.m_children.Add(cc.m_transform);
			}
			return copy;
		}

		// An object outside any GameObject (a ScriptableObject, a material, ...).
		static Object CloneLoose(Object original, Dictionary<Object, Object> map)
		{
			Type type = original.GetType();
			Object copy = (Object)Activator.CreateInstance(type, true);
			map[original] = copy;
			CopyFields(original, copy, type, map, 0);
			copy.name = original.name + "(Clone)";
			ScriptableObject so = copy as ScriptableObject;
			if (!ReferenceEquals(so, null))
			{
				so.CallMessage("Awake");
				so.CallMessage("OnEnable");
			}
			return copy;
		}

		static bool IsStandIn(Type t)
		{
			string name = t.Assembly.GetName().Name;
			return name == "UnityEngine" || name.StartsWith("UnityEngine.", StringComparison.Ordinal);
		}

		// The engine's own state, copied by CloneTree itself.
		static bool IsCore(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject) || t == typeof(ScriptableObject);
		}

		static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(object) && !IsCore(t); t = t.BaseType)
			{
				bool whole = IsStandIn(t);
				foreach (FieldInfo f in t.GetFields(k_fields))
				{
					if (f.IsLiteral || f.IsNotSerialized)
					{
						continue;
					}
					if (!whole && !IsSerializedField(f))
					{
						continue;
					}
					f.SetValue(target, CopyValue(f.GetValue(source), map, depth + 1));
				}
			}
		}

		static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsInitOnly)
			{
				return false;
			}
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
			{
				return false;
			}
			return IsSerializableType(f.FieldType, true);
		}

		static bool IsSerializableType(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
			}
			if (IsStandIn(t))
			{
				return !typeof(Delegate).IsAssignableFrom(t);
			}
			return IsGameSerializable(t);
		}

		static bool IsGameSerializable(Type t)
		{
			return !t.IsGenericType && !t.IsInterface && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Object unityObject = value as Object;
			if (!ReferenceEquals(unityObject, null))
			{
				Object mapped;
				return map.TryGetValue(unityObject, out mapped) ? mapped : unityObject;
			}
			Type t = value.GetType();
			// Past k_maxDepth the value itself is returned, so the source and the copy share it;
			// Unity instead stops serializing below its depth limit of ten, which leaves those
			// deeper fields unset in the copy.
			if (t.IsPrimitive || t.IsEnum || value is string || depth > k_maxDepth)
			{
				return value;
			}
			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1)
				{
					return array.Clone();
				}
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
				{
					list.Add(CopyValue(item, map, depth + 1));
				}
				return list;
			}
			if (typeof(Delegate).IsAssignableFrom(t))
			{
				return value;
			}
			bool standIn = IsStandIn(t);
			if (t.IsValueType && (standIn || t.IsPrimitive))
			{
				return value;
			}
			if (standIn || IsGameSerializable(t))
			{
				// As the engine's copy is a serialization and back, a game object's class that takes the
				// serialization callbacks gets them: the source before, the copy after.
				ISerializationCallbackReceiver receiver = value as ISerializationCallbackReceiver;
				if (receiver != null)
				{
					receiver.OnBeforeSerialize();
				}
				object copy = t.IsValueType ? Activator.CreateInstance(t) : CreateBlank(t);
				CopyFields(value, copy, t, map, depth);
				if (receiver != null)
				{
					((ISerializationCallbackReceiver)copy).OnAfterDeserialize();
				}
				return copy;
			}
			return value;
		}

		static object CreateBlank(Type t)
		{
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(t);
			}
		}
	}
}
