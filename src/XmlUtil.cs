/*
 * Reads and writes XML attributes; each getter returns its caller's default when the attribute is
 * missing or can't be parsed. Floats use the invariant culture so their text round-trips across
 * locales, and bools are written as "1" or "0".
 */
using System;
using System.Xml;
using System.Reflection;
using Random = System.Random;
using System.Globalization;

public class XmlUtil {
	public static TEnum GetEnum<TEnum>(XmlElement el, string attrName, TEnum eDefault) {
		string strType = el.GetAttribute(attrName);
		if(strType!=null) {
			// IsDefined matches member names exactly, so only an exact enum name parses; anything
			// else returns eDefault.
			if(!Enum.IsDefined(typeof(TEnum), strType)) {
				return eDefault;
			}					
		} else {
			return eDefault;
		}
		
		return (TEnum)Enum.Parse(typeof(TEnum),strType);
	}
	
	
	
	public static void SetFloat(XmlElement el, string attrName, float fValue) {
		string strValue = Convert.ToString(fValue, CultureInfo.InvariantCulture);
		el.SetAttribute(attrName,strValue);
	}
	
	public static float GetFloat(XmlElement el, string attrName, float deflt) {
		float f = deflt;
		
		string strValue = string.Empty;
		
		try {
			strValue = el.GetAttribute(attrName);
		} catch {
			
		}
		
		try {
			// A missing or empty attribute keeps deflt, and conversion errors are swallowed: "abc"
			// gives deflt, "1.5" gives 1.5.
			if(strValue != string.Empty) {
				f = Convert.ToSingle(strValue, CultureInfo.InvariantCulture);
			}
		} catch {
			
		}
		
		return f;
	}

	public static void SetInt(XmlElement el, string attrName, int iValue) {
		el.SetAttribute(attrName,iValue.ToString());
	}

	public static int GetInt(XmlElement el, string attrName, int deflt) {
		int i = deflt;
		
		try {
			string strValue = el.GetAttribute(attrName);
	
			try {			
				if(strValue != string.Empty) {
					// Text such as "1.5", or a number outside int range, throws here and leaves
					// deflt in place.
					i = Convert.ToInt32(strValue);
				}
			} catch {
				
			}
		} catch {
				
		}
		
		return i;
	}
	
	public static string GetString(XmlElement el, string attrName, string deflt) {
		string str = deflt;
		
		// A missing attribute keeps deflt; a present attribute's value is returned as is.
		if(el.HasAttribute(attrName)) str = el.GetAttribute(attrName);
		
		return str;
	}

	
	public static void SetBool(XmlElement el, string attrName, bool bValue) {
		if(bValue) {
			el.SetAttribute(attrName,"1");
		} else {
			el.SetAttribute(attrName,"0");
		}
	}


	public static bool GetBool(XmlElement el, string attrName, bool deflt) {
		
		try {
			string strValue = el.GetAttribute(attrName);
			// Lowercasing first lets "TRUE" or "False" match; any other text, including empty,
			// falls through to deflt.
			strValue = strValue.ToLower();
		
			if (strValue == "1" || strValue == "true") {
				return true;
			}
			else if (strValue == "0" || strValue == "false") {
				return false;
			}			
		} catch {
		}
			
		return deflt;
	}

}
