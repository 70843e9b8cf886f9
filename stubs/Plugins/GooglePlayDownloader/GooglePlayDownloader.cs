// Stand-in for the Google Play expansion-file (OBB) downloader: the game's data is already inside the build,
// so the expansion path is the build's own folder, the main OBB answers present there, and a fetch has
// nothing left to do.
using System;

public static class GooglePlayDownloader
{
	public static string GetExpansionFilePath()
	{
		return AppContext.BaseDirectory;
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		return expansionFilePath;
	}

	public static void RemoveOldOBBs()
	{
	}

	public static void FetchOBB()
	{
	}
}
