using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Reads typed values from dictionaries from a JSON parser; missing keys give the default.
/// </summary>
public class PTJSONUtil
{	
	/// <summary>
	/// Gets a string by key from an IDictionary.
	/// </summary>
	public static string GetString(IDictionary<string,object>dict, string strKey, string strDefault)
	{        
		if(dict.ContainsKey(strKey))
		{
			object o = dict[strKey];
			
			// A key present with a null value gives the default.
			return o != null ? o.ToString() : strDefault; 
		}
		return strDefault;
	}
	
	/// <summary>
	/// Gets a int by key from an IDictionary.
	/// </summary>
	public static int GetInt(IDictionary<string,object>dict, string strKey, int iDefault)
	{
		if(dict.ContainsKey(strKey))
		{
			object o = dict[strKey];
			
			// Values that are not IConvertible, such as nested objects and lists, give the
			// default. A convertible value out of range or not numeric throws, as when a string is
			// not a number.
			IConvertible val = o as IConvertible;
			if(val != null)
				return Convert.ToInt32(val);
            else
                return iDefault;
		}      

		return iDefault; 
	}

	/// <summary>
	/// Gets a long by key from an IDictionary.
	/// </summary>
	public static long GetLong(IDictionary<string,object>dict, string strKey, long iDefault)
	{
		if(dict.ContainsKey(strKey))
		{
			object o = dict[strKey];
			
			IConvertible val = o as IConvertible;
			if(val != null)
				return Convert.ToInt64(val);
			else
				return iDefault;
		}
		
		return iDefault; 
	}
	
	/// <summary>
	/// Gets a float by key from an IDictionary.
	/// </summary>
	public static float GetFloat(IDictionary<string,object>dict, string strKey, float fDefault)
	{        
		if(dict.ContainsKey(strKey))
		{
			object o = dict[strKey];            
			
			IConvertible val = o as IConvertible;
			if(val != null)
				return Convert.ToSingle(val);
            else
                return fDefault;
		}
		
		return fDefault; 
	}

	/// <summary>
	/// Gets a double by key from an IDictionary.
	/// </summary>
	public static double GetDouble(IDictionary<string,object>dict, string strKey, double fDefault)
	{        
		if(dict.ContainsKey(strKey))
		{
			object o = dict[strKey];            
			
			IConvertible val = o as IConvertible;
			if(val != null)
				return Convert.ToDouble(val);
			else
				return fDefault;
		}
		
		return fDefault; 
	}

    public static bool GetBool(IDictionary<string,object>dict, string strKey, bool bDefault)
    {
        if(dict.ContainsKey(strKey))
        {
			object o = dict[strKey];
			
			if (o == null) return bDefault;
			string s = o.ToString();
			// Any present non-null value that is not one of these spellings counts as false, not as the
			// default.
			if ( s == "true" || s == "True" || s == "TRUE" || s == "1" || s == "1.0")
				return true;
			else
				return false;
        }
        return bDefault;
    }
		
	public static List<string> GetStringList(IDictionary<string,object>dict, string strKey)
	{
		List<string> strOut = new List<string>();
		
		if(dict.ContainsKey(strKey))
		{
			// A value that is not a list makes o null, which gives an empty list.
			IList<object> o = dict[strKey] as IList<object>;
			
			foreach(object item in o ?? new List<object>())
				strOut.Add(item.ToString());            
		}
		return strOut;
	}
}
