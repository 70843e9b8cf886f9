/*
 * Holds per-player settings and flags (audio volumes, news progress, social login rewards, cheat
 * and rating-prompt markers, tutorial flags and graphics choices) and persists them through a
 * PTKeyValueStore. The constructor registers Load and Save with the GameData singleton, which then
 * drives both directions. Each field maps to a fixed "Settings." key, and the two methods must use
 * identical key strings. Load also pushes the music and SFX volumes into the audio systems, while
 * Save only writes. Graphics choices are keyed by a sanitised device name, and
 * GetNumberOfNewNewsItems compares NewsIndexRead against the loaded news list.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class GameDataSettings
{
  // Sound Settings
  public float MusicVolume = 0.4f;
  /// <summary>
  /// The field initialisers match the defaults Load passes to the store, so a fresh object and one
  /// loaded from an empty store agree; VOVolume starts at 0 in both.
  /// </summary>
  public float SfxVolume = 1.0f;
  public float VOVolume;
  
  // News
  public int NewsIndexRead = -1;
  
  // Rewards
  public bool FacebookLoginRewarded;
  public bool TwitterLoginDone;
  public bool ReceiveUpdates;
  /// <summary>
  /// Starts non-null, but Load replaces it with whatever GetStringList returns for the key.
  /// </summary>
  public List<string> RewardedInvitedFBFriendID = new List<string>();

  public bool CombatDamageTextEnabled;
  
  //Rating the app
  public bool PlayerHasEverCheatedHardCurrency;
  public bool PlayerHasEverCheatedSoftCurrency;
  public bool PlayerHasEverCheatedJailbreak;
  public bool PlayerHasEverCheatedReceiptValidation;
  public bool PlayerHasRatedGameBefore;
  public int PlayerDeclinedToRateGameCount;
  public bool PlayerDeclinedToRateGameForever;
  public int MissionCompletedCountSinceLastReviewGameDialogPrompted;
  public bool StubberOverheatDialogShown;
  public bool MostRecentReceiptIsInvalid;

  // Graphics settings
  public int UserFacingVisQualityLevel = -1;
  /// <summary>
  /// -1 is the default both here and in Load, and it is what these three fields hold when nothing
  /// is stored for the current device name.
  /// </summary>
  public int UserFacingResolutionLevel = -1;
  public int UserFacingLimitTo30FPS = -1;


  // Tutorials
  public bool SeenTutorial_Zoom_3DTouch;
  public bool SeenTutorial_Zoom_Pencil;
  public bool SeenTutorial_Cannon_3DTouch;
  public bool SeenTutorial_Cannon_Pencil;
  public bool SeenTutorial_Cannon_TwoFingers;


  public GameDataSettings()
  {
    // Registration happens in the constructor, so an instance must exist before GameData loads or
    // saves for these fields to take part.
    GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
  }

  public void Load(PTKeyValueStore kvs)
  {
    // 0.400000006f is the float nearest 0.4, the same value as the MusicVolume initialiser.
    MusicVolume = kvs.GetFloat("Settings.MusicVolume", 0.400000006f);
    SfxVolume = kvs.GetFloat("Settings.SFXVolume", 1);
    VOVolume = kvs.GetFloat("Settings.VOVolume", 0);
    FacebookLoginRewarded = kvs.GetBool("Settings.FacebookLoginRewarded", false);
    TwitterLoginDone = kvs.GetBool("Settings.TwitterLoginDone", false);
    ReceiveUpdates = kvs.GetBool("Settings.ReceiveUpdates", false);
    NewsIndexRead = kvs.GetInt("Settings.NewsIndexRead", -1);
    CombatDamageTextEnabled = kvs.GetBool("Settings.CombatDamageTextEnabled", false);
    PlayerHasEverCheatedHardCurrency = kvs.GetBool("Settings.PlayerHasEverCheatedHardCurrency", false);
    PlayerHasEverCheatedSoftCurrency = kvs.GetBool("Settings.PlayerHasEverCheatedSoftCurrency", false);
    PlayerHasEverCheatedJailbreak = kvs.GetBool("Settings.PlayerHasEverCheatedJailbreak", false);
    PlayerHasEverCheatedReceiptValidation = kvs.GetBool("Settings.PlayerHasEverCheatedReceiptValidation", false);
    PlayerHasRatedGameBefore = kvs.GetBool("Settings.PlayerHasRatedGameBefore", false);
    PlayerDeclinedToRateGameCount = kvs.GetInt("Settings.PlayerDeclinedToRateGameCount", 0);
    PlayerDeclinedToRateGameForever = kvs.GetBool("Settings.PlayerDeclinedToRateGameForever", false);
    MissionCompletedCountSinceLastReviewGameDialogPrompted = kvs.GetInt("Settings.MissionCompletedCountSinceLastReviewGameDialogPrompted", 0);
    StubberOverheatDialogShown = kvs.GetBool("Settings.StubberOverheatDialogShown", false);
    MostRecentReceiptIsInvalid = kvs.GetBool("Settings.MostRecentReceiptIsInvalid", false);
    // No default is passed here, so what a missing key yields depends on GetStringList.
    RewardedInvitedFBFriendID = kvs.GetStringList("Settings.RewardedInvitedFBFriendID");
    
    SeenTutorial_Zoom_3DTouch = kvs.GetBool("Settings.SeenTutZoom3DT", false);
    SeenTutorial_Zoom_Pencil = kvs.GetBool("Settings.SeenTutZoomPencil", false);
    SeenTutorial_Cannon_3DTouch = kvs.GetBool("Settings.SeenTutCannon3DT", false);
    SeenTutorial_Cannon_Pencil = kvs.GetBool("Settings.SeenTutCannonPencil", false);
    SeenTutorial_Cannon_TwoFingers = kvs.GetBool("Settings.SeenTutCannonFingers", false);

    // The keys embed the sanitised device name, e.g. Settings.UsrResLvl[MyPhone 2]; a device whose
    // name sanitises to a different string finds no stored value and gets -1 for all three.
    string deviceIdString = GetDeviceIdStringForGraphicsSettings();
    UserFacingVisQualityLevel = kvs.GetInt("Settings.UsrVisQualLvl[" + deviceIdString + "]", -1);
    UserFacingResolutionLevel = kvs.GetInt("Settings.UsrResLvl[" + deviceIdString + "]", -1);
    UserFacingLimitTo30FPS = kvs.GetInt("Settings.UsrFPSLimit[" + deviceIdString + "]", -1);
    
    // Only Load pushes the volumes into PTMusic and PTAudio; Save and the plain fields do not.
    PTMusic.SetMasterVolume(MusicVolume);
    PTAudio.SetMasterVolume(SfxVolume);
  }

  public void Save(PTKeyValueStore kvs)
  {
    kvs.SetFloat("Settings.MusicVolume", MusicVolume);
    kvs.SetFloat("Settings.SFXVolume", SfxVolume);
    kvs.SetFloat("Settings.VOVolume", VOVolume);
    kvs.SetBool("Settings.FacebookLoginRewarded", FacebookLoginRewarded);
    kvs.SetBool("Settings.TwitterLoginDone", TwitterLoginDone);
    kvs.SetBool("Settings.ReceiveUpdates", ReceiveUpdates);
    kvs.SetInt("Settings.NewsIndexRead", NewsIndexRead);
    kvs.SetBool("Settings.CombatDamageTextEnabled", CombatDamageTextEnabled);
    kvs.SetBool("Settings.PlayerHasEverCheatedHardCurrency", PlayerHasEverCheatedHardCurrency);
    kvs.SetBool("Settings.PlayerHasEverCheatedSoftCurrency", PlayerHasEverCheatedSoftCurrency);
    kvs.SetBool("Settings.PlayerHasEverCheatedJailbreak", PlayerHasEverCheatedJailbreak);
    kvs.SetBool("Settings.PlayerHasEverCheatedReceiptValidation", PlayerHasEverCheatedReceiptValidation);
    kvs.SetBool("Settings.PlayerHasRatedGameBefore", PlayerHasRatedGameBefore);
    kvs.SetInt("Settings.PlayerDeclinedToRateGameCount", PlayerDeclinedToRateGameCount);
    kvs.SetBool("Settings.PlayerDeclinedToRateGameForever", PlayerDeclinedToRateGameForever);
    kvs.SetInt("Settings.MissionCompletedCountSinceLastReviewGameDialogPrompted", MissionCompletedCountSinceLastReviewGameDialogPrompted);
    kvs.SetBool("Settings.StubberOverheatDialogShown", StubberOverheatDialogShown);
    kvs.SetBool("Settings.MostRecentReceiptIsInvalid", MostRecentReceiptIsInvalid);
    kvs.SetStringList("Settings.RewardedInvitedFBFriendID", RewardedInvitedFBFriendID);
    
    kvs.SetBool("Settings.SeenTutZoom3DT", SeenTutorial_Zoom_3DTouch);
    kvs.SetBool("Settings.SeenTutZoomPencil", SeenTutorial_Zoom_Pencil);
    kvs.SetBool("Settings.SeenTutCannon3DT", SeenTutorial_Cannon_3DTouch);
    kvs.SetBool("Settings.SeenTutCannonPencil", SeenTutorial_Cannon_Pencil);
    kvs.SetBool("Settings.SeenTutCannonFingers", SeenTutorial_Cannon_TwoFingers);

    // This must produce the same string as in Load, or saved graphics values are written under
    // keys that Load never reads.
    string deviceIdString = GetDeviceIdStringForGraphicsSettings();
    kvs.SetInt("Settings.UsrVisQualLvl[" + deviceIdString + "]", UserFacingVisQualityLevel);
    kvs.SetInt("Settings.UsrResLvl[" + deviceIdString + "]", UserFacingResolutionLevel);
    kvs.SetInt("Settings.UsrFPSLimit[" + deviceIdString + "]", UserFacingLimitTo30FPS);
  }

  /// <summary>
  /// Strips every character other than ASCII letters, digits, space and underscore, so "Test-Device
  /// #1" becomes "TestDevice 1", and the key's brackets cannot appear inside the name.
  /// </summary>
  private string GetDeviceIdStringForGraphicsSettings()
  {
    // deviceUniqueIdentifier was changing seemingly randomly, resulting in empty values being returned.  Use deviceName instead.
    string deviceID = Regex.Replace(SystemInfo.deviceName, "[^A-Za-z0-9 _]", string.Empty);
    return deviceID;
  }

  /// <summary>
  /// Returns the latest Index minus NewsIndexRead, treating the last list entry as the newest;
  /// returns 0 when the NewsData resource is not found.
  /// </summary>
  public int GetNumberOfNewNewsItems()
  {
    NewsData newsData = (NewsData)PTXmlResources.Instance.Get("NewsData");
    int newNewsCount = 0;
    if (newsData != null)
    {
      int newsSceneListCount = newsData.NewsSceneList.Count;
      int firstNewsIndex = newsData.NewsSceneList[0].Index;
      int latestNewsIndex = newsData.NewsSceneList[newsSceneListCount - 1].Index;
      // Example: indices run -3..2 and NewsIndexRead is -10, so it is raised to -4 and the count
      // is 2 - (-4) = 6; with NewsIndexRead -1 it stays, giving 3. The field itself changes, so
      // the next Save persists it.
      if (NewsIndexRead < firstNewsIndex)
      {
        // all news read was set to 0 instead of -1 originally, so we need to do this mini backwards compatibility,
        // this lets us track read news items even when the numbering of the news items is below 0
        NewsIndexRead = firstNewsIndex - 1;
      }

      newNewsCount = latestNewsIndex - NewsIndexRead;
    }
    return newNewsCount;
  }
}
