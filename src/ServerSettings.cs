/*
 * Provides server configuration in two forms. PTServerSettings is a settings asset loaded lazily
 * through Instance, and its static properties expose its strings and flags. PTServerSettingsParser
 * holds a parsed JSON object of parameters, read from a string or a local file and written back
 * with Save. Each typed getter calls Get, which resolves a key's default value and any platform or
 * region overrides, then converts the result or falls back to the caller's default.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// Set these in teh ServerSettings Asset
/// </summary>
public class PTServerSettings : ScriptableObject
{
	[SerializeField] 
	private string m_AWSBucketName      = string.Empty;
	[SerializeField] 
	private string m_AWSAccessKeyID     = string.Empty;
	[SerializeField] 
	private string m_AWSSecretAccessKey = string.Empty;
	[SerializeField] 
	private string m_AWSRegion          = string.Empty; // keep this blank unless you know what you are doing
	[SerializeField] 
	private string m_S3FileName         = string.Empty;
	[SerializeField] 
	private string m_S3FileNameDev         = string.Empty;
	[SerializeField] 
	private string m_S3LocalFileName    = string.Empty;
	[SerializeField] 
	private string m_S3LocalFileNameDev = string.Empty;

	[SerializeField] 
	private string m_S3URL              = string.Empty; // the S3 service's address, which the bucket's path follows
	[SerializeField] 
	private string m_TimeURL            = string.Empty; // the time server's address, for a signed request's retry

	[SerializeField]    
	private bool m_DebugBuildUsesPreviewGamesparks = true;
	[SerializeField]    
	private bool m_MasterBuildUsesPreviewGamesparks = true;

	private const string settingsAssetName = "ServerSettings";
	private const string settingsPath = "Bravadex/Resources";
	private const string settingsAssetExtension = ".asset";

	private static PTServerSettings m_instance;
	/// <summary>
	/// Loads the asset named ServerSettings from Resources on first use; when none exists, a blank
	/// instance with empty strings and both preview flags true is created and cached, so the load
	/// is not retried.
	/// </summary>
	private static PTServerSettings Instance
	{
		get		
		{ 
			if (m_instance == null)
			{
				m_instance = Resources.Load(settingsAssetName) as PTServerSettings;
				
				if (m_instance == null)
				{
					// If not found, autocreate the asset object.
					m_instance = ScriptableObject.CreateInstance<PTServerSettings>();
				}
			}

			return m_instance;
		}
	}

	/// <summary>
	/// The static properties below call these through Instance, so the first static read triggers
	/// the load.
	/// </summary>
	public string GetAWSBucketName()      { return m_AWSBucketName; }
	public string GetAWSAccessKeyID()     { return m_AWSAccessKeyID; }
	public string GetAWSSecretAccessKey() { return m_AWSSecretAccessKey; }
	public string GetAWSRegion()          { return m_AWSRegion; }
	public string GetS3FileName()         { return m_S3FileName; }
	public string GetS3FileNameDev()      { return m_S3FileNameDev; }
	public string GetS3LocalFileName()    { return m_S3LocalFileName; }
	public string GetS3LocalFileNameDev() { return m_S3LocalFileNameDev; }
	public string GetS3URL()              { return m_S3URL; }
	public string GetTimeURL()            { return m_TimeURL; }

	// Static accessors
	public static String  AWSBucketName      { get { return PTServerSettings.Instance.GetAWSBucketName();      } }
	public static String  AWSAccessKeyID     { get { return PTServerSettings.Instance.GetAWSAccessKeyID();     } }
	public static String  AWSSecretAccessKey { get { return PTServerSettings.Instance.GetAWSSecretAccessKey(); } }
	public static String  AWSRegion          { get { return PTServerSettings.Instance.GetAWSRegion();          } }
	public static String  S3FileName         { get { return PTServerSettings.Instance.GetS3FileName();         } }
	public static String  S3FileNameDev      { get { return PTServerSettings.Instance.GetS3FileNameDev();      } }
	public static String  S3LocalFileName    { get { return PTServerSettings.Instance.GetS3LocalFileName();    } }
	public static String  S3LocalFileNameDev { get { return PTServerSettings.Instance.GetS3LocalFileNameDev(); } }
	public static String  S3URL              { get { return PTServerSettings.Instance.GetS3URL();              } }
	public static String  TimeURL            { get { return PTServerSettings.Instance.GetTimeURL();            } }
	public static bool DebugGameSparksUsePreview { get { return PTServerSettings.Instance.m_DebugBuildUsesPreviewGamesparks; } }
	public static bool MasterGameSparksUsePreview { get { return PTServerSettings.Instance.m_MasterBuildUsesPreviewGamesparks; } }

}


internal class PTServerSettingsParser
{
	/// <summary>
	/// Maps each key to an entry holding a default value under d and an optional override list
	/// under o; it stays null until a parse succeeds.
	/// </summary>
	Dictionary<string, object> parameters;

	public PTServerSettingsParser()
	{}

	/// <summary>
	/// The parse result is dropped here, so a bad string leaves parameters null; Load reports
	/// success instead.
	/// </summary>
	public PTServerSettingsParser(string settings)
	{
		if(!Parse(settings))	
		{}
	}

	public bool Load(string localFilename)
	{
		// Returns false when Parse fails on the loaded text.
		return(Parse(PTFile.LoadString(localFilename)));
	}

	public void Save(string localFilename)
	{
		string json = Json.Serialize(parameters);
		PTFile.Save(localFilename, json);
	}

	private bool Parse(string json)
	{
		// A null result is reported as false and leaves parameters unchanged.
		object obj = Json.Deserialize(json);

		if(obj == null)	
			return(false);

		// The top-level value must be a JSON object, or the cast throws.
		parameters = (Dictionary<string, object>)obj;

		if(parameters == null)		
			return(false);

		return(true);
	}

	public PTVersionNumber GetVersionNumber(string key, PTVersionNumber defaultValue, string platform, string region = null)
	{
		object obj;
		
		bool hasValue = Get(key, out obj, platform, region);
		if(hasValue)
		{
			PTVersionNumber vers = new PTVersionNumber();
			string serverValue = obj as string;
			if(serverValue != null)
			{
				string[] versionFragments = serverValue.Split(new char[]{'.'});
				if(versionFragments.Length >= 3)	// got at least major, minor, bugfix
				{
					int.TryParse(versionFragments[0], out vers.major);
					int.TryParse(versionFragments[1], out vers.minor);
					int.TryParse(versionFragments[2], out vers.bugfix);
				}
				if(versionFragments.Length >= 4)	// got other fragment..
				{
					int.TryParse(versionFragments[3], out vers.other);
				}
				return(vers);
			}
		}

		return(defaultValue);
	}


	public bool GetBool(string key, bool defaultValue, string platform, string region = null)
	{
		object outVal;

		bool hasValue = Get(key, out outVal, platform, region);
		if(hasValue)
		{
			// The value is unboxed directly, so it must be a JSON boolean.
			return((bool)outVal);
		}

		return(defaultValue);
	}

	public int GetInt(string key, int defaultValue, string platform, string region = null)
	{
		object outVal;

		bool hasValue = Get(key, out outVal, platform, region);
		// Whole JSON numbers may arrive as int or long; any other type, such as a fractional
		// number or a string, returns defaultValue.
		if(hasValue && outVal != null)
		{
			// fun fact - JSON numbers can be either int or long depending on what they are.
			// No implicit numeric type conversion in C#
			if(outVal is int)
			{
				return((int)outVal);
			}
			
			if(outVal is long)
			{
				// Values beyond the int range are cut to their low 32 bits in an unchecked
				// context.
				return((int)(long)outVal);
			}
		}

		return(defaultValue);
	}

	public string GetString(string key, string defaultValue, string platform, string region = null)
	{
		object outVal;

		bool hasValue = Get(key, out outVal, platform, region);
		if(hasValue)
		{
			// A value that is not a string returns null rather than defaultValue.
			return(outVal as string);
		}

		return(defaultValue);
	}

	public DateTime GetDateTime(string key, DateTime defaultValue, string platform, string region = null)
	{
		object outVal;

		bool hasValue = Get(key, out outVal, platform, region);
		if(hasValue)
		{
			// In: 1970-01-01T00:00:00Z
			// Out : DateTime Friday, 01 January 1970 00:00:00

			System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-GB");

			string sDate = outVal as string;
			// en-GB reads ambiguous numeric dates day first, so "03/04/2020" is 3 April; with
			// AssumeUniversal alone, the parsed UTC instant comes back converted to local time.
			System.DateTime dtime = System.DateTime.Parse(sDate, culture.DateTimeFormat, System.Globalization.DateTimeStyles.AssumeUniversal);

			return(dtime);
		}

		return(defaultValue);
	}

	public TimeSpan GetTimeSpan(string key, TimeSpan defaultValue, string platform, string region = null)
	{
		object outVal;

		bool hasValue = Get(key, out outVal, platform, region);
		if(hasValue)
		{
			// In: 00:00:00:00-days:hours:mins:seconds
			// Out : TimeSpan

			string sVal = outVal as string;

			// This one-minute value is returned when the string splits into 2 parts or into more
			// than 5.
			TimeSpan ts = new TimeSpan(0, 1, 0);

			int days = 0;
			int hours = 0;
			int mins = 0;
			int secs = 0;
			int ms = 0;

			string[] vals = sVal.Split(':');

			if (vals.Length == 1)
			{
				// A single part is read as milliseconds,
				// so "5000" is five seconds.
				int.TryParse(vals[0], out ms);
				ts = TimeSpan.FromMilliseconds(ms);
			}
			else if (vals.Length == 3)
			{
				// "01:30:00" gives 1 hour 30 minutes; any part that fails to parse counts as 0.
				int.TryParse(vals[0], out hours);
				int.TryParse(vals[1], out mins);
				int.TryParse(vals[2], out secs);
				ts = new TimeSpan(hours, mins, secs);
			}
			else if (vals.Length == 4)
			{
				// Four parts put days first, so "2:00:00:00" is two days.
				int.TryParse(vals[0], out days);
				int.TryParse(vals[1], out hours);
				int.TryParse(vals[2], out mins);
				int.TryParse(vals[3], out secs);
				ts = new TimeSpan(days, hours, mins, secs);
			}
			else if (vals.Length == 5)
			{
				int.TryParse(vals[0], out days);
				int.TryParse(vals[1], out hours);
				int.TryParse(vals[2], out mins);
				int.TryParse(vals[3], out secs);
				int.TryParse(vals[4], out ms);
				ts = new TimeSpan(days, hours, mins, secs, ms);
			}

			return (ts);
		}

		return(defaultValue);
	}

	public float GetFloat(string key, float defaultValue, string platform, string region = null)
	{
		object outVal;

		bool hasValue = Get(key, out outVal, platform, region);

		// The value must be stored as a JSON string; invariant culture parses "1.5" as 1.5
		// whatever the device locale.
		if(hasValue && outVal != null)
		{
			// Must read as a string and convert with float.parse due to the protocol being JSON. !!!
			return(float.Parse((string)outVal, System.Globalization.CultureInfo.InvariantCulture));
		}
        
		return(defaultValue);
	}

	/// <summary>
	/// Starts from the entry's d value, then walks each override in o that carries its own o value.
	/// When both platform and region are given and an override has p and r, both must match, and a
	/// match returns at once. Otherwise, when a platform is given and the override has p, only p is
	/// compared; else, when a region is given and it has r, only r is compared. Such a match
	/// replaces the value, and a later match wins. For example, platform "ios" with no region
	/// matches {p:"ios", r:"eu", o:5} and yields 5.
	/// </summary>
	private bool Get(string key, out object outVar, string platform = null, string region = null)
	{
		outVar = null;

		if(parameters.ContainsKey(key))
		{
			Dictionary<string, object> entries = (Dictionary<string, object>)parameters[key];

			// Without a d default the key is treated as absent, even if overrides exist.
			if(entries.ContainsKey("d"))
			{
				outVar = entries["d"];

    			if(entries.ContainsKey("o"))
    			{
    				var overrides = entries["o"] as IEnumerable;
    				foreach(Dictionary<string, object> entries2 in overrides)
    				{
    					if(entries2.ContainsKey("o"))
    					{
    						if(platform != null && region != null && 
    							entries2.ContainsKey("p") && 
    							entries2.ContainsKey("r"))
    						{
    							if(String.Compare(platform, (string)entries2["p"]) == 0 &&
    							   String.Compare(region, (string)entries2["r"]) == 0 )
    							{
    								outVar = entries2["o"];
    								
    								// A null value under o does not return, and leaves outVar null
    								// unless a later override sets it.
    								if(outVar != null)
    									return(true);
    							}
    						}
    						else if(platform != null && entries2.ContainsKey("p"))
    						{
    							if(String.Compare(platform, (string)entries2["p"]) == 0)
    							{
    								outVar = entries2["o"];
    							}
    						}
    						else if(region != null && entries2.ContainsKey("r"))
    						{
    							if(String.Compare(region, (string)entries2["r"]) == 0)
    							{
    								outVar = entries2["o"];
    							}
    						}
    					}
    				}
    			}

				// A JSON null default with no matching override also reports false, so callers get
				// their defaultValue.
				if(outVar != null)
				
					return(true);
			}

		}
		return(false);
	}
}
