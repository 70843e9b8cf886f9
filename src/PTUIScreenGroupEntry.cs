/*
 * Holds data for one screen group: screen names, root, usage flags, loaded screens (starting
 * empty) and scene name.
 */
#region

using System.Collections.Generic;

#endregion

internal class PTUIScreenGroupEntry
{
  public string[] astrScreens;
  public PTUIScreenGroup groupRoot;
  public int iUsageFlags;
  public List<PTUIScreen> loadedScreens = new List<PTUIScreen>();
  public bool withinAnotherScene;
  public string strSceneName = string.Empty;
}
