/*
 * Holds typed settings as string values keyed by name and saves them through PTFile as lines of
 * the form key=T:value, where T is the one-letter tag for the value's PTDataType. Setters encode
 * each value into a culture-independent string and count entries changed since the last save. Save
 * writes only when that count is above zero, and writing clears the count and every modified flag.
 * Load replaces the contents by parsing such lines. Getters decode the stored string and return
 * the given default when the key is missing or the text doesn't parse.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;


/// <summary>
/// One entry: the encoded string, its type tag, and whether it has changed since it was last
/// written. Entries created by Parse start out unmodified.
/// </summary>
public class PTValue
{
    public PTDataType m_eType;
    public string m_strValue;

    public bool m_bModified;

    public PTValue(string strValue, PTDataType eType, bool bModified)
    {
        m_strValue = strValue;
        m_eType = eType;
        m_bModified = bModified;
    }
}

public class PTKeyValueStore
{
    protected static TalroLor s_Log = TalroLor.Create("PTKeyValueStore");

    /// <summary>
    /// Indexed by (int)PTDataType both when writing and in TypeFromChar, so the order must match
    /// the enum. PTDataType.Count must not exceed the array length. Matching is case-sensitive,
    /// which keeps "S" and "s" distinct.
    /// </summary>
    private static string[] s_aTypeIDs = new string[] {
        "S",
        "I",
        "F",
        "L",
        "B",
        "D",
        "T",
        "s",
    };

    public static string GetTypeID(int index)
    {
        return s_aTypeIDs[index];
    }

    protected const string TIME_STAMP_ID = "DateTimeStamp";
    protected const string DEVICE_NAME_ID = "DeviceName";
    protected const string SAVE_GUID_ID = "SaveGUID";

    protected string m_strFileName;
    /// <summary>
    /// Raised once per entry between saves, thanks to PTValue.m_bModified, and once per removal. It
    /// is only ever compared against zero.
    /// </summary>
    protected int m_iDirtyCount; // # of modified objects.

    /// <summary>
    /// Separates items in string-list values. Items containing it are dropped on write because they
    /// could not be split apart again.
    /// </summary>
    private const char c_stringListDelimiterChar = '*';

    /// <summary>
    /// Save writes lines in this dictionary's key order.
    /// </summary>
    protected SortedDictionary<string, PTValue> m_Data = new SortedDictionary<string, PTValue>();

    public PTKeyValueStore(string strFileName)
    {
        m_strFileName = strFileName;
    }



    public bool ContainsKey( string strKey )
    {
        return m_Data.ContainsKey(strKey);
    }

    public void Remove( string strKey )
    {
        if ( m_Data.Remove( strKey ) )
        {
            m_iDirtyCount++;
        }
    }

    public int GetNumKeys()
    {
        return m_Data.Count;
    }

    public void ClearAll()
    {
        // Overwrites any earlier count with the number of removed entries so the next Save writes
        // the emptied store. On an already empty store the count becomes zero and Save writes
        // nothing.
        m_iDirtyCount = m_Data.Count;
        m_Data.Clear();
    }

    /// <summary>
    /// Leaves the current contents untouched when neither the file nor its backup loads. Otherwise
    /// it clears first, so keys absent from the file disappear.
    /// </summary>
    public virtual bool Load()
    {
        MemoryStream ms = PTFile.LoadFileToMemoryStream( m_strFileName );
        if (null == ms)
        {
            return false;
        }
		
        m_Data.Clear();
        return Parse( ms );
    }

    public virtual bool Load( MemoryStream ms )
    {
        if (null == ms)
        {
            return false;
        }

        m_Data.Clear();
        return Parse( ms );
    }

    /// <summary>
    /// Once saved, the GUID persists across loads and so identifies the save file.
    /// </summary>
    public void SetGUIDIfUnset()
    {
        if (!ContainsKey(SAVE_GUID_ID))
        {
            SetString( SAVE_GUID_ID, Guid.NewGuid().ToString() );
        }
    }

    public void SetSaveInfo(DateTime timeStamp, string deviceName)
    {
        SetDateTime(TIME_STAMP_ID, timeStamp);
        SetString(DEVICE_NAME_ID, deviceName);
    }

    public DateTime GetSaveTimeStamp()
    {
        return GetDateTime( TIME_STAMP_ID, DateTime.MinValue );
    }
	
    /// <summary>
    /// The stored stamp is read as UTC, shifted by the local offset at that date and formatted with
    /// the current culture's short date and time pattern. A missing stamp uses the current time,
    /// and a missing device name uses the device model.
    /// </summary>
    public void GetSaveInfo(ref string timeStamp, ref string deviceName, bool getCloud)
    {
        DateTime dt = DateTime.UtcNow;
        dt = GetDateTime(TIME_STAMP_ID, DateTime.UtcNow );
        deviceName = GetString(DEVICE_NAME_ID, SystemInfo.deviceModel );
		
        // The stored time is treated as UTC; add the local offset to get device time
		
        System.TimeZone tmzUTC = TimeZone.CurrentTimeZone;
        System.TimeSpan tmOffset = tmzUTC.GetUtcOffset(dt);
        DateTime dtDeviceTime = dt.Add(tmOffset);
        timeStamp = dtDeviceTime.ToString("g", CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Does nothing when no change has been counted since the last write, so repeated calls don't
    /// rewrite the file.
    /// </summary>
    public void Save()
    {
        if (m_iDirtyCount > 0)
        {
            PTFile.Save( m_strFileName, ConvertToMemoryStream() );
        }
    }

    /// <summary>
    /// Each entry becomes one line; for example, key "Gold" with value "5" writes "Gold=", then its
    /// tag, then ":5". The writer disposes memStream when the using block ends, so the stream comes
    /// back closed. PTFile.Save still works because MemoryStream.ToArray is allowed after close.
    /// </summary>
    protected MemoryStream ConvertToMemoryStream()
    {
        MemoryStream memStream = new MemoryStream();
        StringBuilder sb = new StringBuilder(256);
        using (TextWriter tw = new StreamWriter(memStream))
        {
            foreach (KeyValuePair<string, PTValue> kvPair in m_Data)
            {
                sb.Length = 0;
                sb.AppendFormat("{0}={1}:{2}", kvPair.Key, s_aTypeIDs[(int)kvPair.Value.m_eType], kvPair.Value.m_strValue );
                string str = sb.ToString();
                tw.WriteLine( str );
				
                kvPair.Value.m_bModified = false;
            }
			
            tw.Flush();
            memStream.Flush();
        }
        m_iDirtyCount = 0;
        return memStream;
    }


    /// <summary>
    /// Splits at the first '=', so keys must not contain '=' while values may. The character after
    /// '=' is the type tag, and the one after that, normally ':', is skipped without being checked.
    /// Lines starting with '[' are ignored. An unknown tag or a line without '=' stops parsing and
    /// returns false, leaving the entries read so far in place. A repeated key overwrites its
    /// earlier value.
    /// </summary>
    protected bool Parse( MemoryStream Stream )
    {
        using (TextReader reader = new StreamReader(Stream))
        {
            string line = reader.ReadLine();
            while (line != null)
            {
                if (line[0] == '[')
                {
					
                }
                else
                {
                    int index = line.IndexOf('=');
                    if ( index >= 0 && line.Length >= (index + 3) )
                    {
                        string key = line.Substring(0, index);
                        string data = line.Substring(index + 3);
						
                        char type = line[index + 1];
						
                        PTDataType eType = TypeFromChar(type);
						
                        if ( eType != PTDataType.Count )
                        {
                            m_Data[key] = new PTValue( data, eType, false );
                        }
                        else
                        {
                            reader.Close();
                            return false;
                        }
                    }
                    else
                    {
                        reader.Close();
                        return false;
                    }
                }
                line = reader.ReadLine();
            }
            reader.Close();
            Stream.Dispose();
        }
        return true;
    }

    /// <summary>
    /// Linear search over the tags; PTDataType.Count signals that no tag matched.
    /// </summary>
    private PTDataType TypeFromChar(char cType)
    {
        for ( int i = 0; i < (int)PTDataType.Count; i++ )
        {
            if ( cType == s_aTypeIDs[i][0] )
            {
                return (PTDataType)i;
            }
        }
        return PTDataType.Count;
    }

    /// <summary>
    /// An existing key keeps its original type tag and only its string changes. Setting the same
    /// string again neither marks the entry modified nor counts it. A new key is counted at once.
    /// </summary>
    private void SetValue(string strKey, string strVal, PTDataType eType)
    {
        PTValue storeVal = null;
        if ( m_Data.TryGetValue(strKey, out storeVal) )
        {
            if ( !storeVal.m_strValue.Equals(strVal) )
            {
                storeVal.m_strValue = strVal;
                if ( !storeVal.m_bModified )
                {
                    storeVal.m_bModified = true;
                    m_iDirtyCount++;
                }
            }
        }
        else
        {
            m_Data[strKey] = new PTValue( strVal, eType, true );
            m_iDirtyCount++;
        }
    }

    public void SetString( string strKey, string strValue )
    {
        SetValue( strKey, strValue, PTDataType.String );
    }


    public void SetInt(string strKey, int iValue)
    {
        SetValue( strKey, iValue.ToString(), PTDataType.Int );
    }

    /// <summary>
    /// Stores the raw IEEE bits as an unsigned decimal, so the value round-trips exactly regardless
    /// of culture; for example, 1.0f is stored as "1065353216".
    /// </summary>
    public void SetFloat(string strKey, float fValue)
    {
        uint iFloat  = BitConverter.ToUInt32(BitConverter.GetBytes(fValue), 0);
        SetValue( strKey, iFloat.ToString(), PTDataType.Float );
    }

    /// <summary>
    /// Same scheme with 64 bits; for example, 1.0 is stored as "4607182418800017408".
    /// </summary>
    public void SetDouble(string strKey, double fValue)
    {
        ulong iFloat  = BitConverter.ToUInt64(BitConverter.GetBytes(fValue), 0);
        SetValue( strKey, iFloat.ToString(), PTDataType.Double );
    }

    public void SetBool(string strKey, bool bValue)
    {
        SetValue( strKey, bValue ? "1" : "0", PTDataType.Bool );
    }

    /// <summary>
    /// Only the date is kept. The time part is dropped, and GetDate reads the value back at
    /// midnight.
    /// </summary>
    public void SetDate(string strKey, DateTime dtValue)
    {
        SetValue( strKey, dtValue.ToString("yyyyMMdd", CultureInfo.InvariantCulture), PTDataType.Date );
    }

    /// <summary>
    /// Keeps whole seconds only. Fractional seconds and DateTimeKind are lost, so loaded values
    /// come back with Kind Unspecified.
    /// </summary>
    public void SetDateTime(string strKey, DateTime dtValue)
    {
        SetValue( strKey, dtValue.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture), PTDataType.DateTime );
    }

    /// <summary>
    /// Stored by member name, so renaming an enum member makes older saves fall back to the default
    /// in GetEnum.
    /// </summary>
    public void SetEnum<TEnum>(string strKey, TEnum value)
    {
        SetString(strKey, value.ToString());
    }

    /// <summary>
    /// Packs flags 32 per int under keys named strKey plus a block number. For example, bit 37 goes
    /// to key strKey + "1", bit 5.
    /// </summary>
    public void SetBitFlag(string strKey, int bitIndex, bool value)
    {
        int index = bitIndex / 32;
        bitIndex = bitIndex - (index * 32);

        int iValue = GetInt(strKey + index, 0);
        if (value)
        {
            iValue |= (1 << (bitIndex & 0x1F) );
        }
        else
        {
            iValue &= ~(1 << (bitIndex & 0x1F) );
        }
        SetInt(strKey + index, iValue);
    }

    /// <summary>
    /// Items containing a newline or '*' are skipped. The delimiter is added only once the builder
    /// is non-empty, so ["", "b"] saves as "b", while ["a", ""] saves as "a*" and reads back as two
    /// items.
    /// </summary>
    public void SetStringList( string strKey, List< string > bValue )
    {
        StringBuilder stringBuilder = new StringBuilder();
		
        for ( int i = 0; i < bValue.Count; ++i )
        {
            if ( bValue[i].Contains( "\n" ) || bValue[i].Contains( c_stringListDelimiterChar ) )
            {
                continue; // cut out invalid/broken strings.
            }
			
            if ( stringBuilder.Length > 0 )
            {
                stringBuilder.Append('*');
            }

            stringBuilder.Append(bValue[i]);
        }
		
        SetValue( strKey, stringBuilder.ToString(), PTDataType.StringList );
    }

    public string GetString(string strKey, string strDefault)
    {
        PTValue a_Data = null;
        if (m_Data.TryGetValue(strKey, out a_Data))
        {
            return a_Data.m_strValue;
        }
        return strDefault;
    }

    /// <summary>
    /// Returns iDefault for a missing key or unparsable text; the stored type tag is not consulted.
    /// </summary>
    public int GetInt(string strKey, int iDefault)
    {
        PTValue pairValue = null;
        if (m_Data.TryGetValue(strKey, out pairValue))
        {
            int iVal = 0;
            if (int.TryParse(pairValue.m_strValue, out iVal))
            {
                return iVal;
            }
        }
        return iDefault;
    }

    public float GetFloat(string strKey, float fDefault)
    {
        PTValue pairValue = null;
        if (m_Data.TryGetValue(strKey, out pairValue))
        {
            uint iFloatVal = 0;
            if (uint.TryParse(pairValue.m_strValue, out iFloatVal))
            {
                float fValue = BitConverter.ToSingle(BitConverter.GetBytes(iFloatVal), 0);
                return fValue;
            }
        }
        return fDefault;
    }

    public double GetDouble(string strKey, double fDefault)
    {
        PTValue pairValue = null;
        if (m_Data.TryGetValue(strKey, out pairValue))
        {
            ulong iFloatVal = 0;
            if (ulong.TryParse(pairValue.m_strValue, out iFloatVal))
            {
                double fValue = BitConverter.ToDouble(BitConverter.GetBytes(iFloatVal), 0);
                return fValue;
            }
        }
        return fDefault;
    }

    /// <summary>
    /// Any stored text other than "1" reads as false.
    /// </summary>
    public bool GetBool(string strKey, bool bDefault)
    {
        PTValue pairValue = null;
        if (m_Data.TryGetValue(strKey, out pairValue))
        {
            return ( pairValue.m_strValue == "1" );
        }
        return bDefault;
    }

    public DateTime GetDate(string strKey, DateTime dtDefault)
    {
        PTValue pairValue = null;
        if (m_Data.TryGetValue(strKey, out pairValue))
        {
            DateTime dt = new DateTime();
            if (DateTime.TryParseExact(pairValue.m_strValue, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
            {
                return dt;
            }
        }
        return dtDefault;
    }

    public DateTime GetDateTime(string strKey, DateTime dtDefault)
    {
        PTValue pairValue = null;
        if (m_Data.TryGetValue(strKey, out pairValue))
        {
            DateTime dt = new DateTime();
            if (DateTime.TryParseExact(pairValue.m_strValue, "yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
            {
                return dt;
            }
        }
        return dtDefault;
    }

    /// <summary>
    /// Accepts only a stored member name that Enum.IsDefined recognises exactly. Numeric text, or a
    /// name no longer in the enum, gives eDefault.
    /// </summary>
    public TEnum GetEnum<TEnum>(string strKey, TEnum eDefault)
    {
        PTValue pairValue = null;
        if (m_Data.TryGetValue(strKey, out pairValue))
        {
            if (pairValue.m_strValue != null)
            {
                if (!Enum.IsDefined(typeof(TEnum), pairValue.m_strValue))
                {
                    return eDefault;
                }
            }
            else
            {
                return eDefault;
            }
            return (TEnum)Enum.Parse(typeof(TEnum), pairValue.m_strValue);
        }

        return eDefault;
    }

    /// <summary>
    /// Reads the block written by SetBitFlag. A block that was never set reads as 0, so every flag
    /// in it is false.
    /// </summary>
    public bool GetBitFlag(string strKey, int bitIndex)
    {
        int index = bitIndex / 32;
        bitIndex = bitIndex - (index * 32);

        int iValue = GetInt(strKey + index, 0);
        return (iValue & (1 << bitIndex)) != 0;
    }

    /// <summary>
    /// A missing key gives a new empty list, the same as an empty stored value.
    /// </summary>
    public List<string> GetStringList( string strKey)
    {
        PTValue pairValue = null;
        if( m_Data.TryGetValue( strKey, out pairValue ) )
        {
            List< string > value = ParseStringListValue( pairValue.m_strValue );
            return value;
        }
        return new List< string >();
    }

    private void CheckTypeOnSet(string strKey, PTDataType eType)
    {
        PTValue pairValue = null;
        if (m_Data.TryGetValue(strKey, out pairValue))
        {
        }
        if (!strKey.Contains("=") && strKey.Contains("\n"))
        {
        }
    }

    private void CheckTypeOnGet(string strKey, PTDataType eType, PTDataType eExpectedType)
    {
    }

    /// <summary>
    /// Returns the live dictionary. Edits made through it bypass the modified flags and the dirty
    /// count, so Save may skip them.
    /// </summary>
    public SortedDictionary<string, PTValue> GetData()
    {
        return m_Data;
    }

    private List<string> ParseStringListValue( string m_strValue )
    {
        List< string > result = new List< string >();
        if ( m_strValue.Length == 0 )
        {
            return result;
        }
        string [] stringResult = m_strValue.Split( c_stringListDelimiterChar );
        for ( int i = 0; i < stringResult.Length; ++i )
        {
            result.Add( stringResult[ i ] );
        }
        return result;
    }

}
