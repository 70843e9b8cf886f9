using System;

/// <summary>
/// Class representing an AB Variable (A/B test variable).
/// Can be created with a default value, and this value will be used until an Engage decision point updates it!
/// Also handles saving and loading the variable to and from PTKeyValueStore.
/// </summary>
public class ABVariable
{
	protected string m_uniqueID;
	protected string m_currentValue;

	public ABVariable(string uniqueID, object defaultValue)
	{
		m_uniqueID = uniqueID;
		// The default is stored as a string, so enum defaults are stored as their names and parse
		// back with Enum.Parse.
		m_currentValue = defaultValue.ToString();

		// Registered with GameData on construction, so the saved value overrides the default on
		// load.
		GameData.GetInstance().RegisterSaveGameHandlers(OnLoad, OnSave);
	}

	/// <summary>
	/// Gets whether or not this AB Variable has been activated (updated from an Engage decision point), both in current session and previous sessions (restored on game load).
	/// </summary>
	public bool HasBeenActivated { get; protected set; }

	/// <summary>
	/// Gets the current value of this variable.
	/// </summary>
	public string CurrentValue
	{
		get { return m_currentValue; }
	}

	/// <summary>
	/// Attempts to convert the current value of this variable to the type/enum specified by T and return TRUE.
	/// If conversion fails, the outValue will be the default value for output type T, and the method will return FALSE.
	/// </summary>
	public bool GetValueAsType<T>(out T convertedValue)
	{
		// Simple case if we're trying to retrieve the string.
		if (typeof(T) == typeof(string))
		{
			convertedValue = (T)((object)m_currentValue);
			return true;
		}

		// Parse value to int and return that as int type.
		else if (typeof(T) == typeof(int))
		{
			int intValue;
			if (Int32.TryParse(m_currentValue, out intValue))
			{
				convertedValue = (T)((object)intValue);
				return true;
			}
		}

		// Get value as Enum.
		else if (typeof(T).IsEnum)
		{
			// Enum.IsDefined is case-sensitive and accepts names or numeric strings only in the
			// enum's underlying type.
			if (Enum.IsDefined(typeof(T), m_currentValue))
			{
				convertedValue = (T)Enum.Parse(typeof(T), m_currentValue);
				return true;
			}
		}

		// Failed conversion, pass out the default type output value.
		convertedValue = default(T);
		return false;
	}

	/// <summary>
	/// Sets the value for this variable from an object type.
	/// We convert it to string for internal processing.
	/// </summary>
	public void SetValueFromObject(object obj)
	{
		// A null object becomes an empty string, and the variable still counts as activated.
		SetValueFromString(Convert.ToString(obj));
	}

	/// <summary>
	/// Sets the value for this variable, accounting for whether or not this AB Variable had been activated yet.
	/// </summary>
	public void SetValueFromString(string stringValue)
	{
		m_currentValue = stringValue;
		// Any set marks the variable activated, even if the value is unchanged, so it gets saved.
		HasBeenActivated = true;
	}

#region "Serialization"

	/// <summary>
	/// Gets the key save ID...
	/// </summary>
	private string SaveID_Prefix { get { return String.Format("ABVars.{0}.", m_uniqueID); } }
	private string SaveID_Activated { get { return SaveID_Prefix + "Active"; } }
	private string SaveID_Value { get { return SaveID_Prefix + "Value"; } }

	/// <summary>
	/// Loads this AB Variable from PTKeyValueStore.
	/// </summary>
	public void OnLoad(PTKeyValueStore kvs)
	{
		// First load the variable state (inactive, vs active).
		if (kvs.GetBool(SaveID_Activated, false))
		{
			// If it's active, then we load the value, otherwise we leave it as the default value when constructed.
			HasBeenActivated = true;
			m_currentValue = kvs.GetString(SaveID_Value, m_currentValue);
		}
		else
		{
			HasBeenActivated = false;
		}
	}

	/// <summary>
	/// Saves this AB Variable to PTKeyValueStore.
	/// </summary>
	public void OnSave(PTKeyValueStore kvs)
	{
		kvs.SetBool(SaveID_Activated, HasBeenActivated);

		if (HasBeenActivated)
		{
			kvs.SetString(SaveID_Value, m_currentValue.ToString());
		}
		else
		{
			// The stale value is removed so a deactivated variable cannot reload an old value.
			kvs.Remove(SaveID_Value);
		}
	}

#endregion
}
