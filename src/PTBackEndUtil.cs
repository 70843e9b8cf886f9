using System;
using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// Reads typed values from server data, using the default when the key is absent.
/// </summary>
public class PTBackEndUtil
{
    /// <summary>
    /// Parses the string.
    /// </summary>
    /// <returns>The string.</returns>
    /// <param name="dict">Dict.</param>
    /// <param name="strKey">String key.</param>
    /// <param name="strDefault">String default.</param>
    public static string GetString(IDictionary<string, object> dict, string strKey, string strDefault)
	{
		// A present but null value gives "NULL", not the default.
		if(dict.ContainsKey(strKey))
		{
			object o = dict[strKey];
			if(o == null)
			{
				// The key exists, but it's null.
				return "NULL";
			}
			return o.ToString();
		}
		else
		{
			return strDefault;
		}
	}

	/// <summary>
	/// Gets the int.
	/// </summary>
	/// <returns>The int.</returns>
	/// <param name="dict">Dict.</param>
	/// <param name="strKey">String key.</param>
	/// <param name="iDefault">I default.</param>
	public static int GetInt(IDictionary<string, object> dict, string strKey, int iDefault)
	{
		if(dict.ContainsKey(strKey))
		{
			object o = dict[strKey];
			// Strings and numbers are IConvertible; other types and null give the default.
			IConvertible convertable = o as IConvertible;
			if(convertable != null)
			{
				// Convert.ToInt32 rounds fractions to even and throws on non-numeric strings or
				// out-of-range values.
				return System.Convert.ToInt32(convertable);
			}

			return iDefault;
		}
		else
		{
			return iDefault;
		}
	}

	/// <summary>
	/// Gets the long.
	/// </summary>
	/// <returns>The long.</returns>
	/// <param name="dict">Dict.</param>
	/// <param name="strKey">String key.</param>
	/// <param name="iDefault">I default.</param>
	public static long GetLong(IDictionary<string, object> dict, string strKey, long iDefault)
	{
		if(dict.ContainsKey(strKey))
		{
			object o = dict[strKey];
			IConvertible convertable = o as IConvertible;
			if(convertable != null)
			{
				// Throws on unparsable strings or values outside the long range.
				return System.Convert.ToInt64(convertable);
			}
			
			return iDefault;
		}
		else
		{
			return iDefault;
		}
	}

	/// <summary>
	/// Gets the float.
	/// </summary>
	/// <returns>The float.</returns>
	/// <param name="dict">Dict.</param>
	/// <param name="strKey">String key.</param>
	/// <param name="fDefault">F default.</param>
	public static float GetFloat(IDictionary<string, object> dict, string strKey, float fDefault)
	{
		if(dict.ContainsKey(strKey))
		{
			object o = dict[strKey];
			IConvertible convertable = o as IConvertible;
			if(convertable != null)
			{
				// Numeric strings are parsed with the current culture.
				return System.Convert.ToSingle(convertable);
			}

			return fDefault;
		}
		else
		{
			return fDefault;
		}
	}

	/// <summary>
	/// Gets the double.
	/// </summary>
	/// <returns>The double.</returns>
	/// <param name="dict">Dict.</param>
	/// <param name="strKey">String key.</param>
	/// <param name="fDefault">F default.</param>
	public static double GetDouble(IDictionary<string, object> dict, string strKey, double fDefault)
	{
		if(dict.ContainsKey(strKey))
		{
			object o = dict[strKey];
			IConvertible convertable = o as IConvertible;
			if(convertable != null)
			{
				return System.Convert.ToDouble(convertable);
			}
			
			return fDefault;
		}
		else
		{
			return fDefault;
		}
	}

	/// <summary>
	/// Gets the bool.
	/// </summary>
	/// <returns>The bool.</returns>
	/// <param name="dict">Dict.</param>
	/// <param name="strKey">String key.</param>
	/// <param name="bDefault">If set to <c>true</c> b default.</param>
	public static bool GetBool(IDictionary<string, object> dict, string strKey, bool bDefault)
	{
		if(dict.ContainsKey(strKey))
		{
			object o = dict[strKey];
			if (o == null) return bDefault;
			// A present value that isn't an accepted true form gives false, never the
			// default.
			string str = o.ToString();
			if (str == "true" || str == "True" || str == "TRUE" || str == "1" || str == "1.0")
			{
				return true;
			}

			return false;
		}
		else
		{
			return bDefault;
		}
	}

	/// <summary>
	/// Gets the string list.
	/// </summary>
	/// <returns>The string list.</returns>
	/// <param name="dict">Dict.</param>
	/// <param name="strKey">String key.</param>
	public static List<string> GetStringList(IDictionary<string, object> dict, string strKey)
	{
		// Start of with no strings.
		List<string> result = new List<string>();

		if(dict.ContainsKey(strKey))
		{
			// Cast the valid to a list.
			IList<object> collection = dict[strKey] as IList<object>;

			// Add the strings to our list.
			foreach(object var in collection ?? new List<object>())
			{
				// Null items in the list throw here.
				result.Add(var.ToString());
			}
		}

		// Return the list.
		return result;
	}
}
