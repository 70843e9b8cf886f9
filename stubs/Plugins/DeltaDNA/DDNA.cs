// Stand-in for DeltaDNA (analytics and A/B engagement): events are built for real and kept in a list
// (the most recent k_maxKeptEvents), never sent; an engagement request is answered on a later frame with
// null, as when Engage cannot be reached.
using System;
using System.Collections.Generic;
using PluginStandIns;

namespace DeltaDNA
{
	/// <summary>One instance per type, made on first use.</summary>
	public class Singleton<T> where T : class, new()
	{
		private static T s_instance;

		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new T();
				}
				return s_instance;
			}
		}
	}

	public class DDNA : Singleton<DDNA>
	{
		/// <summary>Passed as the user ID to have the SDK make one.</summary>
		public const string AUTO_GENERATED_USER_ID = null;

		private const int k_maxKeptEvents = 1000;

		private readonly Settings m_settings = new Settings();
		private readonly List<KeyValuePair<string, Dictionary<string, object>>> m_recordedEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

		public string ClientVersion { get; set; }

		public Settings Settings
		{
			get { return m_settings; }
		}

		public bool IsInitialised { get; private set; }

		public string UserID { get; private set; }

		private string m_sessionID;

		/// <summary>The events recorded, oldest first: name and parameters.</summary>
		public IList<KeyValuePair<string, Dictionary<string, object>>> RecordedEvents
		{
			get { return m_recordedEvents.AsReadOnly(); }
		}

		public void StartSDK(string envKey, string collectURL, string engageURL, string userID)
		{
			if (!string.IsNullOrEmpty(userID))
			{
				UserID = userID;
			}
			else if (string.IsNullOrEmpty(UserID))
			{
				UserID = Guid.NewGuid().ToString();
			}
			NewSession();
			IsInitialised = true;
		}

		public void StopSDK()
		{
			IsInitialised = false;
		}

		public void NewSession()
		{
			m_sessionID = Guid.NewGuid().ToString();
		}

		/// <summary>Keeps the event; nothing is sent.</summary>
		public void RecordEvent(string eventName, EventBuilder eventParams)
		{
			if (!IsInitialised)
			{
				return;
			}
			m_recordedEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, eventParams == null ? new Dictionary<string, object>() : eventParams.ToDictionary()));
			if (m_recordedEvents.Count > k_maxKeptEvents)
			{
				m_recordedEvents.RemoveAt(0);
			}
		}

		/// <summary>Engage cannot be reached: the callback gets null on a later frame.</summary>
		public void RequestEngagement(string decisionPoint, Dictionary<string, object> engageParams, Action<Dictionary<string, object>> callback)
		{
			PluginsRunner.Post(() =>
			{
				if (callback != null)
				{
					callback(null);
				}
			});
		}
	}

	public class Settings
	{
		public const string SDK_VERSION = "Unity SDK stand-in";

		public bool DebugMode { get; set; }
	}

	/// <summary>An event's parameters, kept by name; nested builders are kept as their own dictionaries.</summary>
	public class EventBuilder : IJsonValue
	{
		private readonly Dictionary<string, object> m_params = new Dictionary<string, object>();

		public EventBuilder AddParam(string key, object value)
		{
			m_params[key] = value;
			return this;
		}

		public Dictionary<string, object> ToDictionary()
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> pair in m_params)
			{
				if (pair.Value is EventBuilder)
				{
					result[pair.Key] = ((EventBuilder)pair.Value).ToDictionary();
				}
				else if (pair.Value is ProductBuilder)
				{
					result[pair.Key] = ((ProductBuilder)pair.Value).ToDictionary();
				}
				else
				{
					result[pair.Key] = pair.Value;
				}
			}
			return result;
		}

		object IJsonValue.ToJsonValue()
		{
			return ToDictionary();
		}
	}

	/// <summary>The products of a transaction or reward: items, real currency and virtual currencies.</summary>
	public class ProductBuilder : IJsonValue
	{
		private readonly List<object> m_items = new List<object>();
		private readonly List<object> m_virtualCurrencies = new List<object>();
		private Dictionary<string, object> m_realCurrency;

		public ProductBuilder AddItem(string name, string type, int amount)
		{
			Dictionary<string, object> item = new Dictionary<string, object>();
			item["itemName"] = name;
			item["itemType"] = type;
			item["itemAmount"] = amount;
			Dictionary<string, object> entry = new Dictionary<string, object>();
			entry["item"] = item;
			m_items.Add(entry);
			return this;
		}

		public ProductBuilder AddRealCurrency(string type, int amount)
		{
			m_realCurrency = new Dictionary<string, object>();
			m_realCurrency["realCurrencyType"] = type;
			m_realCurrency["realCurrencyAmount"] = amount;
			return this;
		}

		public ProductBuilder AddVirtualCurrency(string name, string type, int amount)
		{
			Dictionary<string, object> currency = new Dictionary<string, object>();
			currency["virtualCurrencyName"] = name;
			currency["virtualCurrencyType"] = type;
			currency["virtualCurrencyAmount"] = amount;
			Dictionary<string, object> entry = new Dictionary<string, object>();
			entry["virtualCurrency"] = currency;
			m_virtualCurrencies.Add(entry);
			return this;
		}

		public Dictionary<string, object> ToDictionary()
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			if (m_realCurrency != null)
			{
				result["realCurrency"] = new Dictionary<string, object>(m_realCurrency);
			}
			if (m_virtualCurrencies.Count > 0)
			{
				result["virtualCurrencies"] = new List<object>(m_virtualCurrencies);
			}
			if (m_items.Count > 0)
			{
				result["items"] = new List<object>(m_items);
			}
			return result;
		}

		object IJsonValue.ToJsonValue()
		{
			return ToDictionary();
		}
	}
}
