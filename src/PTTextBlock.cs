using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Text block loaded from XML; TransferToDictionary must run before GetString or Add, which use the
/// dictionary it builds.
/// </summary>
public class PTTextBlock : PTXmlResource
{
    private Dictionary<string, string> m_textDict;

    [XmlElement( "TextList" )]
    public List<TextList> TextLists;

    [XmlAttribute( "Type" )]
    public string Type {
        get { return "PTTextBlock"; }
        set { }
    }

    public void TransferToDictionary(string platform)
    {
        m_textDict = new Dictionary<string, string>();
        TextList applicableAll = null;
        TextList applicableToPlatform = null;

        // Only the first list for "all" (or with no platform) and the first list matching the
        // platform are used; later duplicates are ignored.
        foreach (TextList textList in TextLists)
        {
            if(string.IsNullOrEmpty(textList.Platform) || textList.Platform.ToLower() == "all")
            {
                if(applicableAll == null)
                {
                    applicableAll = textList;
                }
            } 
            else if(textList.Platform.ToLower() == platform.ToLower())
            {
                if(applicableToPlatform == null)
                {
                    applicableToPlatform = textList;
                }
            }
        }

        // The keys/value pairs applicable for all platforms are stored in the dictionary
        if (applicableAll != null)
        {
            for (int j = 0; j < applicableAll.StringList.Count; ++j)
            {
                // Dictionary.Add throws if the shared list repeats a string ID.
                m_textDict.Add(applicableAll.StringList[j].m_stringID, applicableAll.StringList[j].m_string);
            }
        }

        // Any key/value pairs applicable for the given platform are stored in the dictionary,
        // overriding any identical keys.
        if (applicableToPlatform != null)
        {
            for (int j = 0; j < applicableToPlatform.StringList.Count; ++j)
            {
                string key = applicableToPlatform.StringList[j].m_stringID;
                string value = applicableToPlatform.StringList[j].m_string;

                // If the key already exists, just override the text
                if (m_textDict.ContainsKey(key))
                {
                    m_textDict[key] = value;
                }
                else
                {
                    m_textDict.Add(key, value);
                }
            }
        }

        // Set the list to null so save memory, since we have converted to a dictionary
        TextLists = null;
    }

    public string GetString(string strID)
    {
        string returnStr = string.Empty;
        m_textDict.TryGetValue(strID, out returnStr);
        // A stored empty string is reported the same as a missing key, so callers only ever see
        // null for both.
        if (returnStr == null || returnStr == string.Empty)
        {
            return null;
        }

        return returnStr;
    }

    public void Add(string strID, string str)
    {
        // Throws if the ID is already present, rather than overwriting it.
        m_textDict.Add(strID, str);
    }

}
