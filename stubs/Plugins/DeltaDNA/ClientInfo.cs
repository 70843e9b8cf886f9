// Stand-in for DeltaDNA (analytics): ClientInfo, what the SDK reports of the device, read from this machine.
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace DeltaDNA
{
	public static class ClientInfo
	{
		public static string Platform
		{
			get { return "PC_CLIENT"; }
		}

		public static string DeviceName
		{
			get { return Environment.MachineName; }
		}

		public static string DeviceType
		{
			get { return "PC"; }
		}

		public static string DeviceModel
		{
			get { return RuntimeInformation.OSArchitecture.ToString(); }
		}

		public static string OperatingSystem
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return "WINDOWS";
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return "OSX";
				return "LINUX";
			}
		}

		public static string OperatingSystemVersion
		{
			get { return Environment.OSVersion.Version.ToString(); }
		}

		public static string Manufacturer
		{
			get { return "Unknown"; }
		}

		/// <summary>The local offset from UTC, as "+hhmm" or "-hhmm".</summary>
		public static string TimezoneOffset
		{
			get
			{
				TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
				string sign = offset < TimeSpan.Zero ? "-" : "+";
				offset = offset.Duration();
				return sign + offset.Hours.ToString("00", CultureInfo.InvariantCulture) + offset.Minutes.ToString("00", CultureInfo.InvariantCulture);
			}
		}

		public static string LanguageCode
		{
			get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }
		}
	}
}
