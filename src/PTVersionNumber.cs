/*
 * Represents a four-part version number with a dev marker, parsed from loose strings such as the
 * release version held by PTSettings. ConvertFromString keeps only digits and dots, drops leading
 * zero parts and fills major, minor, bugfix and other. The comparison operators order versions
 * part by part, and IsMajorUpdate and IsMinorUpdate classify how a newer version differs. Equality
 * compares the four numbers and never the dev flag.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class PTVersionNumber
{
	public int major;
	public int minor;
	public int bugfix;
	public int other;
	public bool dev;

	public PTVersionNumber() {}
	public PTVersionNumber(int major, int minor, int bugfix, int other, bool dev = false)
	{
		this.major = major;
		this.minor = minor;
		this.bugfix = bugfix;
		this.other = other;
		this.dev = dev;
	}

	public override string ToString( )
	{
		return ( major + "." + minor + "." + bugfix + "." + other);
	}

	public int ToInt( )
	{
		return ( major * 1000000 + minor * 10000 + bugfix * 100 + other);
	}

	public bool IsDevBuild( )
	{
		return dev;
	}

	/// <summary>
	/// Example: "v0.1.2 Dev" is lowercased and sets dev, is reduced to "0.1.2", loses its leading
	/// zero to leave 1 and 2, and so becomes 1.2.0.0. A string with one numeric part, or none,
	/// leaves every number 0.
	/// </summary>
	public static PTVersionNumber ConvertFromString( string VersionString )
	{
		PTVersionNumber newNum = new PTVersionNumber();

		VersionString = VersionString.ToLower();
		if ( VersionString.Contains("dev") )
		{
			newNum.dev = true;
		}

		VersionString = Regex.Replace( VersionString, @"[^.0-9]", string.Empty);
		VersionString = VersionString.Trim(new char[] {' ', '*', '.'});

		string[] nums = VersionString.Split( char.Parse(".") );
		List<string> numsList = new List<string>( nums );

		if ( numsList != null && numsList.Count > 0 )
		{
			//remove any zeroes from the front...
			//100.1.200 != 1.100.1.200
			bool foundNonZero = false;
			for ( int i=0; i<numsList.Count; i++ )
			{
				if ( foundNonZero == false && numsList[i] == "0" )
				{
					// While only zeros have been seen, the current part is always at index 0, so
					// removing index 0 and stepping i back keeps the loop on the new first part.
					numsList.RemoveAt(0);
					i--;
				}
				else
				{
					foundNonZero = true;
				}
			}

			if ( numsList.Count == 2 )
			{
				newNum.major = strToInt( numsList[0] );
				newNum.minor = strToInt( numsList[1] );
			}

			if ( numsList.Count >= 3 )
			{
				newNum.major = strToInt( numsList[0] );
				newNum.minor = strToInt( numsList[1] );
				newNum.bugfix = strToInt( numsList[2] );
			}

			// other is read from the fourth part left after leading zeros are removed.
			if (numsList.Count > 3)
				newNum.other = strToInt(numsList[3]);
		}

		return newNum;
	}


	/// <summary>
	/// TryParse sets result to 0 when it fails, so an empty or oversized part becomes 0.
	/// </summary>
	private static int strToInt( string value )
	{
		int result = 0;
		
		if ( !int.TryParse ( value, out result ) )
		{
			
		}
		return result;
	}
	
	
	/// <summary>
	/// An object that is not a PTVersionNumber becomes null here and so compares unequal.
	/// </summary>
	public override bool Equals( object obj )
	{
		return Equals( obj as PTVersionNumber);
	}

	/* Compares another version structure to this one */
	public bool Equals( PTVersionNumber obj )
	{
		// The null test must come first because the == operator reads fields of both sides without
		// checking for null.
		return !ReferenceEquals( obj, null ) && this == obj;
	}
	
	/// <summary>
	/// Returns -1, 0 or 1 as v1 is below, equal to or above v2; the ordering operators test this
	/// result one part at a time.
	/// </summary>
	private static int CheckValue( int v1, int v2 )
	{
		int returnValue = 0;

		if ( v1 == v2 )
		{
			returnValue = 0;
		}
		else if ( v1 < v2)
		{
			returnValue = -1;
		}
		else if ( v1 > v2 )
		{
			returnValue = 1;
		}

		return returnValue;
	}
	/// <summary>
	/// Mixes all five fields by multiply-and-add; unchecked lets the products wrap on overflow
	/// instead of throwing.
	/// </summary>
	public override int GetHashCode()
	{
		unchecked
		{
			int hash = 17;
			const int prime = 486187739;
			hash = hash*prime + major.GetHashCode ();
			hash = hash*prime + minor.GetHashCode ();
			hash = hash*prime + bugfix.GetHashCode ();
			hash = hash*prime + other.GetHashCode ();
			hash = hash*prime + dev.GetHashCode ();

			return hash;
		}
	}

	/*Gets the current version number of player*/
	public static string GetCurrentVersionNumberStr()
	{

		string strResult = "Not Found";

		strResult = GetAppVersion();

		return strResult;
	}

	public static PTVersionNumber GetCurrentVersionNumber()
	{
		PTVersionNumber result;

		string versionStr = GetCurrentVersionNumberStr ();

		result = ConvertFromString ( versionStr );

		return result;
	}

	private static string GetAppVersion( )
	{
		return (PTSettings.GetInstance().ReleaseVersion);
	}

	public bool NotSet()
	{
		bool result=false;

		if ( major == 0 && minor == 0 && bugfix == 0 && other == 0 )
		{
			result=true;
		}

		return result;
	}

	public bool IsValid()
	{
		bool result = false;

		if ( major > 0 || minor > 0 || bugfix > 0 || other > 0 )
		{
			if ( major >=0 && minor >= 0 && bugfix >= 0 && other >= 0 )
			{
				result = true;
			}
		}

		return result;
	}
	public static bool IsMajorUpdate( PTVersionNumber vn1, PTVersionNumber vn2 )
	{
		bool result = false;
		if ( vn1 > vn2 )
		{
			if ( vn1.major > vn2.major
			     || (vn1.major == vn2.major && vn1.minor > vn2.minor)
			     )
			{
				result = true;
			}
		}
		return result;
	}

	public static bool IsMinorUpdate( PTVersionNumber vn1, PTVersionNumber vn2 )
	{
		bool result = false;
		if ( vn1 > vn2 && !IsMajorUpdate( vn1, vn2) )
		{
			if ( (vn1.bugfix > vn2.bugfix)
			     || (vn1.bugfix == vn2.bugfix && vn1.other > vn2.other)
			     )
			{
				result = true;
			}
		}
		return result;
	}

	/* Get the passed in "version first played" and parse it into a version number.
	*If the param is null our empty, set it to the current version number */
	public static PTVersionNumber GetVersionFirstPlayed( string strVersionFirstPlayed )
	{
		PTVersionNumber result = GetCurrentVersionNumber();
		if ( !String.IsNullOrEmpty( strVersionFirstPlayed ) )
		{
			result = PTVersionNumber.ConvertFromString( strVersionFirstPlayed );
		}
		return result;
	}
	//Defind == operator
	public static bool operator == (PTVersionNumber vn1, PTVersionNumber vn2)
	{
		bool result = false;
		if ( vn1.major == vn2.major
		    		&& vn1.minor == vn2.minor
		    		&& vn1.bugfix == vn2.bugfix
		    		&& vn1.other == vn2.other
		    		)
		{
			result = true;
		}
		return result;
	}
		
		//Define != Operator
	public static bool operator != (PTVersionNumber vn1, PTVersionNumber vn2)
	{
		bool result = false;
		if ( vn1.major != vn2.major
		    		|| vn1.minor != vn2.minor
		    		|| vn1.bugfix != vn2.bugfix
		    		|| vn1.other != vn2.other
		    		)
		{
			result = true;
		}
		return result;
	}
		
		/// <summary>
		/// Orders from major down to other like a dictionary; equal versions give false for both
		/// &lt; and &gt;.
		/// </summary>
		public static bool operator < (PTVersionNumber vn1, PTVersionNumber vn2)
		{
			if (CheckValue(vn1.major, vn2.major) == -1)
			{
				return true;
			}
			else if (CheckValue(vn1.major, vn2.major) == 0)
			{
				if (CheckValue(vn1.minor, vn2.minor) == -1)
				{
					return true;
				}
				else if (CheckValue(vn1.minor, vn2.minor) == 0)
				{
					if (CheckValue(vn1.bugfix, vn2.bugfix) == -1)
					{
						return true;
					}
					else if (CheckValue(vn1.bugfix, vn2.bugfix) == 0)
					{
						if (CheckValue(vn1.other, vn2.other) == -1)
						{
							return true;
						}
						else
							return false;
					}
					else return false;
				}
				else return false;
			}
			else return false;
		}
		
		/// <summary>
		/// Mirrors &lt; with the operands' roles swapped, so vn1 &gt; vn2 gives the same answer as
		/// vn2 &lt; vn1.
		/// </summary>
		public static bool operator >(PTVersionNumber vn1, PTVersionNumber vn2)
		{
			if (CheckValue(vn1.major, vn2.major) == 1)
			{
				return true;
			}
			else if (CheckValue(vn1.major, vn2.major) == 0)
			{
				if (CheckValue(vn1.minor, vn2.minor) == 1)
				{
					return true;
				}
				else if (CheckValue(vn1.minor, vn2.minor) == 0)
				{
					if (CheckValue(vn1.bugfix, vn2.bugfix) == 1)
					{
						return true;
					}
					else if (CheckValue(vn1.bugfix, vn2.bugfix) == 0)
					{
						if (CheckValue(vn1.other, vn2.other) == 1)
						{
							return true;
						}
						else
							return false;
					}
					else return false;
				}
				else return false;
			}
			else return false;
		}
	}
