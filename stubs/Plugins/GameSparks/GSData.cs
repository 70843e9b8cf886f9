// Stand-in for GameSparks (the game's server SDK): the data holders GSData, GSRequestData and GSObject, real:
// a dictionary of plain values, read and written by key, JSON in and out through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using PluginStandIns;

namespace GameSparks.Core
{
	/// <summary>Read-only view of GameSparks data: a dictionary of strings, numbers, booleans, objects and lists.</summary>
	public class GSData : IJsonValue
	{
		protected readonly IDictionary<string, object> _data;

		public GSData()
			: this(new Dictionary<string, object>())
		{
		}

		public GSData(IDictionary<string, object> data)
		{
			_data = data ?? new Dictionary<string, object>();
		}

		public IDictionary<string, object> BaseData
		{
			get { return _data; }
		}

		public string JSON
		{
			get { return PluginsJson.Serialize(_data); }
		}

		public bool ContainsKey(string name)
		{
			return name != null && _data.ContainsKey(name);
		}

		private object Get(string name)
		{
			object value;
			if (name != null && _data.TryGetValue(name, out value))
			{
				return value;
			}
			return null;
		}

		/// <summary>The string at the key; a number or boolean as its text; null when missing or an object or list.</summary>
		public string GetString(string name)
		{
			object value = Get(name);
			if (value == null || value is string)
			{
				return (string)value;
			}
			if (value is IDictionary || value is GSData || value is IList)
			{
				return null;
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private static bool IsNumber(object value)
		{
			return value is long || value is int || value is double || value is float || value is short
				|| value is byte || value is sbyte || value is ushort || value is uint || value is ulong || value is decimal;
		}

		public long? GetNumber(string name)
		{
			return GetLong(name);
		}

		public long? GetLong(string name)
		{
			object value = Get(name);
			if (!IsNumber(value))
			{
				return null;
			}
			if (value is double || value is float || value is decimal)
			{
				return (long)Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			return Convert.ToInt64(value, CultureInfo.InvariantCulture);
		}

		public bool? GetBoolean(string name)
		{
			object value = Get(name);
			return value is bool ? (bool?)(bool)value : null;
		}

		internal static GSData AsGSData(object value)
		{
			if (value is GSData)
			{
				return (GSData)value;
			}
			IDictionary<string, object> dict = value as IDictionary<string, object>;
			return dict != null ? new GSData(dict) : null;
		}

		/// <summary>The object at the key; null when missing or not an object.</summary>
		public GSData GetGSData(string name)
		{
			return AsGSData(Get(name));
		}

		/// <summary>The list of objects at the key; null when missing or not a list.</summary>
		public List<GSData> GetGSDataList(string name)
		{
			IList list = Get(name) as IList;
			if (list == null)
			{
				return null;
			}
			List<GSData> result = new List<GSData>(list.Count);
			foreach (object item in list)
			{
				GSData data = AsGSData(item);
				if (data != null)
				{
					result.Add(data);
				}
			}
			return result;
		}

		/// <summary>The list of strings at the key; null when missing or not a list.</summary>
		public List<string> GetStringList(string name)
		{
			IList list = Get(name) as IList;
			if (list == null || list is string)
			{
				return null;
			}
			List<string> result = new List<string>(list.Count);
			foreach (object item in list)
			{
				result.Add(item == null ? null : Convert.ToString(item, CultureInfo.InvariantCulture));
			}
			return result;
		}

		public override string ToString()
		{
			return JSON;
		}

		object IJsonValue.ToJsonValue()
		{
			return _data;
		}
	}

	/// <summary>GameSparks data being built for a request: values added by key.</summary>
	public class GSRequestData : GSData
	{
		public GSRequestData()
		{
		}

		public GSRequestData AddString(string name, string value)
		{
			_data[name] = value;
			return this;
		}

		public GSRequestData AddNumber(string name, long value)
		{
			_data[name] = value;
			return this;
		}

		public GSRequestData AddBoolean(string name, bool value)
		{
			_data[name] = value;
			return this;
		}

		public GSRequestData AddObject(string name, GSData value)
		{
			_data[name] = value == null ? null : value.BaseData;
			return this;
		}

		public GSRequestData AddStringList(string name, List<string> value)
		{
			_data[name] = value == null ? null : new List<object>(value);
			return this;
		}
	}

	/// <summary>A typed GameSparks message or reply: data whose "@class" names its type.</summary>
	public class GSObject : GSRequestData
	{
		public GSObject(string type)
		{
			_data["@class"] = type;
		}
	}
}
