// Stand-in for the Unity engine's JsonUtility: real JSON read by Unity's rules (the game only reads). Public
// fields and [SerializeField] non-public fields, of primitive, string, enum (as int), nested [Serializable]
// class or struct, array and List<T> types; no properties, no dictionaries. UnityEngine.Object references
// are left null. ISerializationCallbackReceiver's OnAfterDeserialize is called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const int k_MaxDepth = 10;

		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			if (string.IsNullOrEmpty(json))
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			// Engine objects are refused here. Unity also refuses abstract types with an
			// ArgumentException, but here an abstract type gets past this check and only fails
			// later in NewInstance, with another exception.
			if (typeof(Object).IsAssignableFrom(type))
			{
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			}
			object obj = NewInstance(type);
			using (JsonDocument doc = Parse(json))
			{
				ReadInto(doc.RootElement, obj, type, 0);
			}
			return obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null)
			{
				throw new ArgumentNullException("objectToOverwrite");
			}
			if (string.IsNullOrEmpty(json))
			{
				return;
			}
			using (JsonDocument doc = Parse(json))
			{
				ReadInto(doc.RootElement, objectToOverwrite, objectToOverwrite.GetType(), 0);
			}
		}

		static JsonDocument Parse(string json)
		{
			JsonDocumentOptions options = new JsonDocumentOptions();
			options.AllowTrailingCommas = true;
			options.CommentHandling = JsonCommentHandling.Skip;
			return JsonDocument.Parse(json, options);
		}

		// The fields Unity serializes, base class fields first.
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ValueType); t = t.BaseType)
			{
				chain.Insert(0, t);
			}
			List<FieldInfo> fields = new List<FieldInfo>();
			foreach (Type t in chain)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Auto-property backing fields are always skipped here, even with [field:
					// SerializeField]. Unity serializes such fields under their generated names.
					if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
					{
						continue;
					}
					if (!f.IsPublic && !HasAttribute(f, "SerializeField"))
					{
						continue;
					}
					if (!IsSerializableType(f.FieldType))
					{
						continue;
					}
					fields.Add(f);
				}
			}
			return fields;
		}

		static bool HasAttribute(FieldInfo f, string name)
		{
			foreach (object a in f.GetCustomAttributes(true))
			{
				string n = a.GetType().Name;
				if (n == name || n == name + "Attribute")
				{
					return true;
				}
			}
			return false;
		}

		static bool IsPrimitive(Type t)
		{
			return t.IsPrimitive || t == typeof(string) || t.IsEnum || t == typeof(decimal);
		}

		static Type ElementType(Type t)
		{
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				return t.GetElementType();
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return t.GetGenericArguments()[0];
			}
			return null;
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPointer || t == typeof(IntPtr) || t == typeof(UIntPtr) || t.IsAbstract && !typeof(Object).IsAssignableFrom(t))
			{
				return false;
			}
			Type element = ElementType(t);
			if (element != null)
			{
				return ElementType(element) == null && IsSerializableType(element);
			}
			if (t.IsArray || t.IsGenericType && !t.IsValueType)
			{
				return false;
			}
			return IsPrimitive(t) || typeof(Object).IsAssignableFrom(t) || IsSerializableComposite(t);
		}

		static bool IsSerializableComposite(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsGenericType)
			{
				return false;
			}
			// The engine's own value types (vectors, colours, rects...) serialize by their fields.
			if (t.IsValueType && t.Namespace == "UnityEngine")
			{
				return true;
			}
			return t.IsSerializable && (t.IsValueType || t.IsClass && !typeof(Delegate).IsAssignableFrom(t));
		}

		// Reading: only the fields the JSON names are written; the rest keep their values.

		static void ReadInto(JsonElement json, object obj, Type type, int depth)
		{
			if (json.ValueKind != JsonValueKind.Object)
			{
				throw new ArgumentException("JSON parse error: the top level must be an object.");
			}
			foreach (FieldInfo f in SerializedFields(type))
			{
				JsonElement value;
				if (!json.TryGetProperty(f.Name, out value))
				{
					continue;
				}
				object current = f.GetValue(obj);
				object read;
				if (TryRead(value, f.FieldType, current, depth + 1, out read))
				{
					f.SetValue(obj, read);
				}
			}
			Callback(obj, "OnAfterDeserialize");
		}

		// ISerializationCallbackReceiver's methods, found by the interface's name.
		static void Callback(object obj, string method)
		{
			foreach (Type i in obj.GetType().GetInterfaces())
			{
				if (i.Name == "ISerializationCallbackReceiver")
				{
					MethodInfo m = i.GetMethod(method);
					if (m != null)
					{
						m.Invoke(obj, null);
					}
					return;
				}
			}
		}

		static bool TryRead(JsonElement json, Type type, object current, int depth, out object result)
		{
			result = null;
			if (typeof(Object).IsAssignableFrom(type))
			{
				return false;
			}
			Type element = ElementType(type);
			if (element != null)
			{
				if (json.ValueKind != JsonValueKind.Array)
				{
					return false;
				}
				IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
				foreach (JsonElement item in json.EnumerateArray())
				{
					object read;
					if (!TryRead(item, element, null, depth + 1, out read))
					{
						read = DefaultOf(element);
					}
					items.Add(read);
				}
				if (type.IsArray)
				{
					Array array = Array.CreateInstance(element, items.Count);
					items.CopyTo(array, 0);
					result = array;
				}
				else
				{
					result = items;
				}
				return true;
			}
			if (type == typeof(string))
			{
				if (json.ValueKind == JsonValueKind.String)
				{
					result = json.GetString();
					return true;
				}
				if (json.ValueKind == JsonValueKind.Null)
				{
					return true;
				}
				result = json.GetRawText();
				return true;
			}
			if (type == typeof(bool))
			{
				if (json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False)
				{
					result = json.GetBoolean();
					return true;
				}
				if (json.ValueKind == JsonValueKind.Number)
				{
					result = json.GetDouble() != 0.0;
					return true;
				}
				return false;
			}
			if (type.IsEnum)
			{
				if (json.ValueKind == JsonValueKind.Number)
				{
					result = Enum.ToObject(type, (long)json.GetDouble());
					return true;
				}
				if (json.ValueKind == JsonValueKind.String)
				{
					try
					{
						result = Enum.Parse(type, json.GetString(), true);
						return true;
					}
					catch (ArgumentException)
					{
						return false;
					}
				}
				return false;
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				double d;
				if (json.ValueKind == JsonValueKind.Number)
				{
					long l;
					if (json.TryGetInt64(out l) && type != typeof(float) && type != typeof(double) && type != typeof(decimal))
					{
						result = Convert.ChangeType(l, type, CultureInfo.InvariantCulture);
						return true;
					}
					d = json.GetDouble();
				}
				else if (json.ValueKind == JsonValueKind.String && double.TryParse(json.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				{
				}
				else
				{
					return false;
				}
				if (type == typeof(char))
				{
					result = (char)(int)d;
				}
				else if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
				{
					result = Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
				}
				else
				{
					result = Convert.ChangeType(Math.Truncate(d), type, CultureInfo.InvariantCulture);
				}
				return true;
			}
			if (json.ValueKind != JsonValueKind.Object || depth > k_MaxDepth)
			{
				return false;
			}
			object target = current ?? NewInstance(type);
			ReadInto(json, target, type, depth);
			result = target;
			return true;
		}

		static object DefaultOf(Type t)
		{
			if (t.IsValueType)
			{
				return Activator.CreateInstance(t);
			}
			if (t == typeof(string) || typeof(Object).IsAssignableFrom(t) || ElementType(t) != null)
			{
				return null;
			}
			return NewInstance(t);
		}

		// Like the engine, a class without a parameterless constructor is still made (its constructor and
		// field initializers don't run).
		static object NewInstance(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(t, true);
			}
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
