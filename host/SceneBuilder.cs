// Makes a scene's objects as the engine would when it loads the scene: the root objects of the scene
// table, built inactive, given their scene values and blanks, then woken root by root (Awake, OnEnable).
// The game's classes are found by name, so the host builds while some of them don't compile yet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static class SceneBuilder
	{
		const int k_maxBlankDepth = 5;
		const BindingFlags k_fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static Dictionary<string, Type> s_types;
		static Assembly s_game;

		// A type by its name: the game's classes first, then the engine's and the SDKs' stand-ins.
		public static Type FindType(string name)
		{
			if (s_types == null)
			{
				s_types = new Dictionary<string, Type>();
				s_game = Assembly.Load("Assembly-CSharp");
				Assembly[] assemblies =
				{
					s_game,
					typeof(GameObject).Assembly,
					typeof(UnityEngine.UI.CanvasScaler).Assembly,
					Assembly.Load("Plugins"),
				};
				foreach (Assembly a in assemblies)
				{
					foreach (Type t in a.GetTypes())
					{
						if (!t.IsNested && !s_types.ContainsKey(t.Name))
						{
							s_types[t.Name] = t;
						}
					}
				}
			}
			Type found;
			return s_types.TryGetValue(name, out found) ? found : null;
		}

		// Builds one scene: each root (its component types), then wakes the roots in order.
		public static List<GameObject> Build(IList<Scenes.Root> roots)
		{
			return Build(roots, null);
		}

		// The roots built under parent (a prefab's under the engine's inactive prefab holder, where they
		// don't wake).
		public static List<GameObject> Build(IList<Scenes.Root> roots, Transform parent)
		{
			List<Component> made = new List<Component>();
			List<GameObject> objects = new List<GameObject>();
			foreach (Scenes.Root root in roots)
			{
				GameObject go = new GameObject(root.m_name);
				go.SetActive(false);
				go.transform.SetParent(parent, false);
				MakeTree(go, root, made);
				objects.Add(go);
			}
			foreach (Component c in made.ToArray())
			{
				Fill(c, made, 0);
			}
			for (int i = 0; i < objects.Count; i++)
			{
				objects[i].SetActive(roots[i].m_active);
			}
			return objects;
		}

		// An object's components, its children (each with theirs, inactive where the scene holds them
		// so), its tag and its scene values.
		static void MakeTree(GameObject go, Scenes.Root root, List<Component> made)
		{
			foreach (string typeName in root.m_components)
			{
				Add(go, typeName);
			}
			made.AddRange(go.GetComponents<MonoBehaviour>());
			foreach (Scenes.Root child in root.m_children)
			{
				GameObject childGo = new GameObject(child.m_name);
				childGo.transform.SetParent(go.transform, false);
				childGo.SetActive(child.m_active);
				MakeTree(childGo, child, made);
			}
			if (root.m_tag != null)
			{
				go.tag = root.m_tag;
			}
			SetValues(go, root.m_values);
		}

		static Component Add(GameObject go, string typeName)
		{
			Type t = FindType(typeName);
			if (t == null)
			{
				throw new InvalidOperationException("The scene table names " + typeName + ", which is not in the build");
			}
			return Add(go, t);
		}

		// The component, and those the scene table says its object holds besides.
		static Component Add(GameObject go, Type t)
		{
			Component c = go.GetComponent(t) ?? go.AddComponent(t);
			for (Type b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
			{
				string[] held;
				if (Scenes.Holds.TryGetValue(b.Name, out held))
				{
					foreach (string other in held)
					{
						Add(go, other);
					}
				}
			}
			return c;
		}

		// Scene values: "Type.field=value" set on the object's component of that type (value a plain
		// value, or a {JSON} object); "Type={JSON}" the component's serialized fields that the JSON names
		// (read as JsonUtility.FromJsonOverwrite reads them); "Type.field" that field as data serializes
		// it, from Resources/SceneObjects/<Type.field>.json (JSON of the component naming the field).
		public static void SetValues(GameObject go, string[] values)
		{
			foreach (string v in values)
			{
				int dot = v.IndexOf('.');
				int eq = v.IndexOf('=');
				if (eq < 0)
				{
					JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("SceneObjects/" + v).text, go.GetComponent(FindType(v.Substring(0, dot))));
					continue;
				}
				if (dot < 0 || eq < dot)
				{
					JsonUtility.FromJsonOverwrite(v.Substring(eq + 1), go.GetComponent(FindType(v.Substring(0, eq))));
					continue;
				}
				Component c = go.GetComponent(FindType(v.Substring(0, dot)));
				FieldInfo f = FindField(c.GetType(), v.Substring(dot + 1, eq - dot - 1));
				string value = v.Substring(eq + 1);
				// A serializable class or list as the scene's JSON of its fields.
				f.SetValue(c, value.StartsWith("{") ? JsonUtility.FromJson(value, f.FieldType) : f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value) : Convert.ChangeType(value, f.FieldType));
			}
		}

		// What deserializing the scene gives a component: serialized strings, lists, arrays and plain
		// serializable classes are never null; its named children; and a blank for each reference the
		// scene table says the code reads without a null check (another object of the scene when the
		// scene has one of that type).
		static void Fill(Component c, List<Component> scene, int depth)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				string[] values;
				if (Scenes.Values.TryGetValue(t.Name, out values))
				{
					foreach (string v in values)
					{
						// A value naming another component's type ("Type.field=value") is set on that one.
						SetValues(c.gameObject, new[] { v.IndexOf('.') >= 0 && v.IndexOf('.') < v.IndexOf('=') ? v : t.Name + "." + v });
					}
				}
				foreach (FieldInfo f in t.GetFields(k_fields))
				{
					if (t.Assembly == s_game && IsSerialized(f) && f.GetValue(c) == null)
					{
						object value = PlainDefault(f.FieldType, 0);
						if (value != null)
						{
							f.SetValue(c, value);
						}
					}
				}
				AddChildren(t.Name, c.transform, scene, depth);
				string[] names;
				if (Scenes.Clips.TryGetValue(t.Name, out names))
				{
					// Blank clips (art) of those names on the object's Animation.
					Animation animation = c.GetComponent<Animation>();
					foreach (string name in names)
					{
						AnimationClip clip = new AnimationClip();
						clip.name = name;
						animation.AddClip(clip, name);
					}
				}
				Action<Component> fromData;
				if (Scenes.FromData.TryGetValue(t.Name, out fromData))
				{
					fromData(c);
				}
				if (Scenes.Blanks.TryGetValue(t.Name, out names) && depth < k_maxBlankDepth)
				{
					foreach (string spec in names)
					{
						string[] parts = spec.Split(':');
						// "field=parent": the object the owner sits under (a row template's list), or for a
						// component the nearest above it holding one (a challenge row's details panel).
						if (parts[0].EndsWith("=parent"))
						{
							FieldInfo up = FindField(c.GetType(), parts[0].Substring(0, parts[0].Length - 7));
							Transform above = c.transform.parent;
							while (up.FieldType != typeof(GameObject) && above.GetComponent(up.FieldType) == null)
							{
								above = above.parent;
							}
							up.SetValue(c, up.FieldType == typeof(GameObject) ? (object)above.gameObject : above.GetComponent(up.FieldType));
							continue;
						}
						// "path=@prefab": a prefab of the scene table's prefabs; "path=&field": the
						// object another of the owner's fields holds (a reference within the scene).
						int assign = parts[0].IndexOf("=@");
						if (assign > 0)
						{
							SetReference(c, parts[0].Substring(0, assign), Resources.PrefabMaker(parts[0].Substring(assign + 2)));
							continue;
						}
						assign = parts[0].IndexOf("=&");
						if (assign > 0)
						{
							SetReference(c, parts[0].Substring(0, assign), (UnityEngine.Object)FindField(c.GetType(), parts[0].Substring(assign + 2)).GetValue(c));
							continue;
						}
						// "field[N]": an array the code indexes up to N - 1 without a length check; "field[N]/row"
						// puts each element in a row object of its own (the code reaches it as the parent).
						bool rows = parts[0].EndsWith("/row");
						parts[0] = rows ? parts[0].Substring(0, parts[0].Length - 4) : parts[0];
						int count = 1;
						int bracket = parts[0].IndexOf('[');
						bool all = parts[0].EndsWith("[*]");
						if (bracket > 0 && !all)
						{
							count = int.Parse(parts[0].Substring(bracket + 1, parts[0].Length - bracket - 2));
						}
						parts[0] = bracket > 0 ? parts[0].Substring(0, bracket) : parts[0];
						// "field:Type@other": the blank is made under the object of the owner's field other.
						string under = null;
						int at = spec.IndexOf('@');
						if (at > 0)
						{
							under = spec.Substring(at + 1);
							parts[parts.Length - 1] = parts[parts.Length - 1].Substring(0, parts[parts.Length - 1].IndexOf('@'));
						}
						FieldInfo f = FindField(c.GetType(), parts[0]);
						if (f == null)
						{
							throw new InvalidOperationException("The scene table names " + t.Name + "." + parts[0] + ", which is not a field of it");
						}
						object value = f.GetValue(c);
						if (all)
						{
							// "field[*]": every component of the array's or list's element type that the
							// scene holds, its own children from the scene table among them.
							f.SetValue(c, OfType(scene, f.FieldType, c));
							continue;
						}
						IList list = value as IList;
						if (list != null && !f.FieldType.IsArray && parts.Length > 1)
						{
							// "field:Type=name": a list the code searches by name holds a blank of that name.
							string[] typeAndName = parts[1].Split('=');
							GameObject go = Blank(typeAndName[1], c);
							Component item = Add(go, typeAndName[0]);
							FillAll(go, scene, depth + 1);
							SetSerialized(item, typeAndName[1]);
							SetInitialActive(item);
							list.Add(item);
						}
						else if (IsNull(value) || (list != null && list.Count == 0) || (bracket > 0 && (list.Count < count || HasNull(list))))
						{
							object blank = Blank(c, f, parts.Length > 1 ? parts[1] : null, scene, depth, count, rows);
							if (under != null)
							{
								TransformOf(blank).SetParent(TransformOf(FindField(c.GetType(), under).GetValue(c)), false);
							}
							f.SetValue(c, blank);
						}
					}
				}
			}
		}

		static IList OfType(List<Component> scene, Type collection, Component owner)
		{
			Type element = collection.IsArray ? collection.GetElementType() : collection.GetGenericArguments()[0];
			List<Component> found = scene.FindAll(element.IsInstanceOfType);
			foreach (Component child in owner.gameObject.GetComponentsInChildren(element, true))
			{
				if (!found.Contains(child))
				{
					found.Add(child);
				}
			}
			IList items = collection.IsArray ? Array.CreateInstance(element, found.Count) : (IList)Activator.CreateInstance(collection);
			for (int i = 0; i < found.Count; i++)
			{
				if (collection.IsArray)
				{
					items[i] = found[i];
				}
				else
				{
					items.Add(found[i]);
				}
			}
			return items;
		}

		// A reference set in the owner along a path of fields: "field" (set, or added to a list),
		// "field.member" (a member of the object the field holds), "field[i].member" (a member of an
		// array's or list's i-th plain element, made if missing). A GameObject stands for its
		// component of the field's type, and a component for its GameObject.
		static void SetReference(object owner, string path, UnityEngine.Object target)
		{
			int dot = path.IndexOf('.');
			string name = dot < 0 ? path : path.Substring(0, dot);
			int bracket = name.IndexOf('[');
			FieldInfo f = FindField(owner.GetType(), bracket < 0 ? name : name.Substring(0, bracket));
			if (dot > 0 && bracket < 0)
			{
				SetReference(f.GetValue(owner), path.Substring(dot + 1), target);
				return;
			}
			if (dot > 0)
			{
				int index = int.Parse(name.Substring(bracket + 1, name.Length - bracket - 2));
				IList items = (IList)f.GetValue(owner);
				Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
				if (f.FieldType.IsArray && items.Count <= index)
				{
					Array grown = Array.CreateInstance(element, index + 1);
					items.CopyTo(grown, 0);
					f.SetValue(owner, grown);
					items = grown;
				}
				for (int i = 0; i < items.Count || (!f.FieldType.IsArray && i <= index); i++)
				{
					if (i == items.Count)
					{
						items.Add(null);
					}
					items[i] = items[i] ?? PlainDefault(element, 0);
				}
				SetReference(items[index], path.Substring(dot + 1), target);
				return;
			}
			bool isList = f.FieldType.IsGenericType;
			Type type = isList ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			object value = type == typeof(GameObject) ? (object)go : go.GetComponent(type);
			if (isList)
			{
				((IList)f.GetValue(owner)).Add(value);
			}
			else
			{
				f.SetValue(owner, value);
			}
		}


		static void FillAll(GameObject go, List<Component> scene, int depth)
		{
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			{
				Fill(mb, scene, depth);
			}
		}

		static object Blank(Component owner, FieldInfo f, string withComponent, List<Component> scene, int depth, int count, bool rows)
		{
			Type type = f.FieldType;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				// A blank asset as deserializing gives it: no null among its plain classes.
				ScriptableObject asset = ScriptableObject.CreateInstance(type);
				Deserialized(asset, type, 0);
				return asset;
			}
			if (type == typeof(Material))
			{
				return new Material((Shader)null);
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				// The component the owner's class requires on its own object (RequireComponent).
				foreach (RequireComponent rc in owner.GetType().GetCustomAttributes(typeof(RequireComponent), true))
				{
					foreach (Type required in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					{
						if (required != null && type.IsAssignableFrom(required))
						{
							return owner.GetComponent(required);
						}
					}
				}
				foreach (Component other in scene)
				{
					if (type.IsInstanceOfType(other) && other != owner)
					{
						return other;
					}
				}
			}
			if (type.IsArray)
			{
				// An array the code indexes without a length check: a blank element for each index it
				// reaches (components each on a blank object of its own, named by the field and index).
				Type element = type.GetElementType();
				Array blanks = Array.CreateInstance(element, count);
				string[] values;
				Scenes.Values.TryGetValue(f.DeclaringType.Name + "." + f.Name + "[]", out values);
				for (int i = 0; i < count; i++)
				{
					if (element == typeof(GameObject))
					{
						// "field[N]:Type": each a blank object holding that component.
						GameObject item = Blank(f.Name + i, owner);
						AddChildren(f.DeclaringType.Name + "." + f.Name, item.transform, scene, depth);
						if (withComponent != null)
						{
							Component added = AddAll(item, withComponent);
							FillAll(item, scene, depth + 1);
							SetInitialActive(added);
						}
						blanks.SetValue(item, i);
					}
					else if (typeof(Component).IsAssignableFrom(element))
					{
						GameObject item = Blank(f.Name + i, rows ? (Component)Blank(f.Name + "Row" + i, owner).transform : owner);
						AddChildren(f.DeclaringType.Name + "." + f.Name, item.transform, scene, depth);
						Component blank = Add(item, element);
						if (values != null)
						{
							SetValues(item, new[] { values[i] });
						}
						FillAll(item, scene, depth + 1);
						SetInitialActive(blank);
						blanks.SetValue(blank, i);
					}
					else
					{
						// A value, or a plain serializable class with its serialized fields filled.
						blanks.SetValue(PlainDefault(element, 0) ?? Activator.CreateInstance(element, true), i);
					}
				}
				return blanks;
			}
			GameObject go = Blank(f.Name, owner);
			AddChildren(f.DeclaringType.Name + "." + f.Name, go.transform, scene, depth);
			if (withComponent != null)
			{
				Renderer renderer = AddAll(go, withComponent) as Renderer;
				if (renderer != null)
				{
					// Its material, which the code reads (renderer.material) without a null check.
					renderer.sharedMaterial = new Material((Shader)null);
				}
				FillAll(go, scene, depth + 1);
			}
			if (type == typeof(GameObject))
			{
				return go;
			}
			if (type == typeof(Transform))
			{
				return go.transform;
			}
			Component c = go.GetComponent(type);
			if (c == null)
			{
				if (type.IsAbstract)
				{
					throw new InvalidOperationException("The scene table gives " + owner.GetType().Name + "." + f.Name + " a blank of " + type.Name + ", which is abstract: name a component (field:Type)");
				}
				c = Add(go, type);
				FillAll(go, scene, depth + 1);
				SetSerialized(c, f.DeclaringType.Name + "." + f.Name);
			}
			SetInitialActive(c);
			return c;
		}

		// The components of "Type" or "Type+Other" (an object holding both); the first is returned.
		static Component AddAll(GameObject go, string types)
		{
			Component first = null;
			foreach (string typeName in types.Split('+'))
			{
				Component c = Add(go, typeName);
				first = first ?? c;
			}
			return first;
		}

		// The children the scene table gives a component type or a blank ("Type.field"): "name", or a
		// path "name/name" down to the last; "name:Type" holding that component (its blanks filled), with
		// "name:Type.field=value" a scene value set on it.
		static void AddChildren(string key, Transform parent, List<Component> scene, int depth)
		{
			string[] specs;
			if (!Scenes.Children.TryGetValue(key, out specs))
			{
				return;
			}
			foreach (string spec in specs)
			{
				Transform at = parent;
				foreach (string part in spec.Split('/'))
				{
					string[] nameAndType = part.Split(new[] { ':' }, 2);
					GameObject child = new GameObject(nameAndType[0]);
					child.transform.SetParent(at, false);
					if (nameAndType.Length > 1)
					{
						int dot = nameAndType[1].IndexOf('.');
						Add(child, dot < 0 ? nameAndType[1] : nameAndType[1].Substring(0, dot));
						if (dot > 0)
						{
							SetValues(child, new[] { nameAndType[1] });
						}
						FillAll(child, scene, depth + 1);
					}
					at = child.transform;
				}
			}
		}

		// The values a scene serializes on a blank (a dialog definition's text ids): data, so from
		// Resources/SceneObjects/<name>.json when there is one, name being "Type.field" for a field's
		// blank and the object's name for a list's, read as JsonUtility.FromJsonOverwrite does.
		static void SetSerialized(Component c, string name)
		{
			TextAsset values = Resources.Load<TextAsset>("SceneObjects/" + name);
			if (values != null)
			{
				JsonUtility.FromJsonOverwrite(values.text, c);
			}
		}

		static Transform TransformOf(object o)
		{
			GameObject go = o as GameObject;
			return go != null ? go.transform : ((Component)o).transform;
		}

		static void SetInitialActive(Component c)
		{
			foreach (string name in Scenes.Inactive)
			{
				Type t = FindType(name);
				if (t != null && t.IsInstanceOfType(c))
				{
					c.gameObject.SetActive(false);
				}
			}
		}

		// A blank object under the one whose field it fills. The references filled are nearly all of the
		// interface, whose objects have a RectTransform (code casts their transforms to it).
		static GameObject Blank(string name, Component owner)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(owner.transform, false);
			return go;
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized)
			{
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static object PlainDefault(Type type, int depth)
		{
			if (type == typeof(string))
			{
				return "";
			}
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(type);
			}
			if (depth < 3 && type.IsClass && !type.IsAbstract && type.IsSerializable && type.Assembly != typeof(object).Assembly && !typeof(UnityEngine.Object).IsAssignableFrom(type)
				&& !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object o = Activator.CreateInstance(type);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (IsSerialized(f) && f.GetValue(o) == null)
					{
						object value = PlainDefault(f.FieldType, depth + 1);
						if (value != null)
						{
							f.SetValue(o, value);
						}
					}
				}
				return o;
			}
			return null;
		}

		// What deserializing gives an object's serialized fields of the game's own types: strings, lists,
		// arrays and plain classes never null, nor the plain class elements of an array.
		static void Deserialized(object o, Type type, int depth)
		{
			for (Type t = type; t != null && t.Assembly == s_game; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(k_fields))
				{
					if (!IsSerialized(f))
					{
						continue;
					}
					object value = f.GetValue(o) ?? PlainDefault(f.FieldType, 0);
					f.SetValue(o, value);
					Array array = value as Array;
					Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : null;
					if (array != null && depth < 3 && element.IsClass && element.Assembly == s_game && !typeof(UnityEngine.Object).IsAssignableFrom(element))
					{
						for (int i = 0; i < array.Length; i++)
						{
							object item = array.GetValue(i) ?? PlainDefault(element, 0);
							array.SetValue(item, i);
							Deserialized(item, element, depth + 1);
						}
					}
				}
			}
		}

		static bool HasNull(IList list)
		{
			foreach (object item in list)
			{
				if (IsNull(item))
				{
					return true;
				}
			}
			return false;
		}

		static bool IsNull(object value)
		{
			UnityEngine.Object o = value as UnityEngine.Object;
			return value == null || (!ReferenceEquals(o, null) && o == null);
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, k_fields);
				if (f != null)
				{
					return f;
				}
			}
			return null;
		}
	}
}
