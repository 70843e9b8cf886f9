/*
 * Returns the local time zone's offset from UTC at the given moment.
 */
using System;
using UnityEngine;

public class PTTimeZone 
{
	public static TimeSpan GetUtcOffset(DateTime time)
	{
		return TimeZone.CurrentTimeZone.GetUtcOffset( time );
	}
}	
