// Stand-in for the Unity engine's SystemInfo: this machine's own answers where .NET knows them (name,
// operating system, processors, memory); no graphics device here, so the graphics values are those of
// the engine's null device.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceName
		{
			get { return Environment.MachineName; }
		}

		public static string deviceModel
		{
			get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.OSDescription; }
		}

		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static int processorCount
		{
			get { return Environment.ProcessorCount; }
		}

		public static string processorType
		{
			get { return RuntimeInformation.ProcessArchitecture.ToString(); }
		}

		// In megabytes.
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		public static string graphicsDeviceName
		{
			get { return "Null Device"; }
		}

		public static string graphicsDeviceVendor
		{
			get { return "None"; }
		}

		public static int graphicsMemorySize
		{
			get { return 0; }
		}

		public static int graphicsPixelFillrate
		{
			get { return -1; }
		}

		public static int graphicsShaderLevel
		{
			get { return 0; }
		}
	}
}
