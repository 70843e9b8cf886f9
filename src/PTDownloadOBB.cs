/// <summary>
/// Checks for and fetches the app's Google Play expansion file. ShouldTriggerDownload removes old
/// expansion files and reports a download is needed when no main file exists, and DownloadOBB
/// starts the fetch.
/// </summary>
public class PTDownloadOBB
{

	public PTDownloadOBB ()
	{	
	}
	
	public static bool ExpansionStorageAvailable()
	{
		
		string filePath = GooglePlayDownloader.GetExpansionFilePath ();
		if (filePath == null)
		{
			return false;
		}
		
		return true;		
	}
	
	public static bool ShouldTriggerDownload()
	{

		string filePath = GooglePlayDownloader.GetExpansionFilePath ();
		string mainOBBFile = GooglePlayDownloader.GetMainOBBPath (filePath);
		
		
		GooglePlayDownloader.RemoveOldOBBs ();
		
		if (mainOBBFile == null)
		{
			return true;
		}  
		
		return false; 
	}
	
	
	
	
	public static void DownloadOBB()
	{
		
		GooglePlayDownloader.FetchOBB ();
	}
}
