/*
 * Keeps a keyed set of periodic challenges from the back end, merges fresh server data into it,
 * and saves per-challenge counters through the game's save system.
 * RefreshPeriodicChallengesIfNeeded asks the back end for challenges only when the feature is
 * unlocked, the player is logged in and the synced clock is valid, at most once per ten minutes.
 * The reply arrives in OnAllAvailablePeriodicChallengesReceived, which updates known entries or
 * creates new ones with their saved values, then notifies subscribers. Query methods treat a null
 * dictionary as empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PeriodicChallengeCollection
{
	public delegate void OnPeriodicChallengesRefreshed();

  /// <summary>
  /// Earliest synced UTC time at which the next refresh may be sent; starting at 1970 lets the
  /// first check pass.
  /// </summary>
  private System.DateTime m_nextChallengeCollectionLastRefreshTime = new System.DateTime(1970,1,1);
	
	/// <summary>
	/// Multicast delegate built by the subscribe methods; null while nobody is subscribed.
	/// </summary>
	private OnPeriodicChallengesRefreshed m_periodicChallengesHaveBeenRefreshed;
  
  /// <summary>
  /// Keyed by challenge ID; stays null until the first server reply arrives.
  /// </summary>
  public Dictionary<string, GameDataPeriodicChallengeBase> m_periodicChallengesDict;
	
  public PeriodicChallengeCollection()
  {
    // Load and Save read and write keys that start with each challenge ID, so they only act on
    // challenges already in the dictionary.
    GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
  }
  
  protected static System.DateTime s_defaultDate = new System.DateTime(1970,1,1);
  
  public void RefreshPeriodicChallengesIfNeeded()
  {
    if(GSManager.IsInstantiated() == true)
    {
      bool canEvaluateSalesEvents = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.DailyChallenge) == true;
      bool player_is_authenticated = GSManager.GetInstance().IsLoggedIn();
      if(canEvaluateSalesEvents && player_is_authenticated)
      {
        BackEnd backEnd = BackEnd.GetInstance();
        if(backEnd.IsSyncedTimeValid())
        {
          /*
           * refresh 600 seconds after you see data
           **/
          System.DateTime currentTime = backEnd.GetCurrentSyncedUTCTime();
          if(currentTime > this.m_nextChallengeCollectionLastRefreshTime)
          {
						// The window moves forward before the request is sent, whatever the
						// request's outcome. Example: a check at 12:00 sends a request and sets
						// 12:10, a check at 12:05 does nothing, and a check at 12:11 sends again.
						this.m_nextChallengeCollectionLastRefreshTime = currentTime + new System.TimeSpan(0,10,0);
						this.RefreshWithAllAvailablePeriodicChallenges();
          }
        }
      }
    }
  }
  
  /// <summary>
  /// Not throttled; calling this directly skips the time window and the login and feature checks.
  /// </summary>
  public void RefreshWithAllAvailablePeriodicChallenges()
  {
    BackEnd.GetInstance().GetAllAvailablePeriodicChallenges( OnAllAvailablePeriodicChallengesReceived );
  }
	
	/// <summary>
	/// Returns a new list each call, empty when nothing has been received, in dictionary
	/// enumeration order.
	/// </summary>
	public List<GameDataPeriodicChallengeBase> GetChallengeList()
	{
		List<GameDataPeriodicChallengeBase> challengeList = new List<GameDataPeriodicChallengeBase>();

		if(this.m_periodicChallengesDict != null)
		{
			foreach( var challenge in this.m_periodicChallengesDict )
			{
				challengeList.Add( challenge.Value );
			}
		}
		return challengeList;
	}
  
  private void OnAllAvailablePeriodicChallengesReceived( List<object> availablePCDataObj )
  {
    if(this.m_periodicChallengesDict == null)
    {
      this.m_periodicChallengesDict = new Dictionary<string, GameDataPeriodicChallengeBase>();
    }
    List<PeriodicChallengeData> periodicChallengeDataList = new List<PeriodicChallengeData>();
	
    var availablePCData = availablePCDataObj as IList;
            
    // Each element must be a string-keyed dictionary, because the foreach casts every item to that
    // type.
    foreach(Dictionary<string, object> periodicDataJSON in availablePCData)
    {
      PeriodicChallengeData periodicChallengeData = new PeriodicChallengeData();
      periodicChallengeData.Init(periodicDataJSON);
      periodicChallengeDataList.Add(periodicChallengeData);
    }
    
    // A challenge already known keeps its object and saved counters and only takes the new server
    // data. A challenge missing from this reply stays in the dictionary. If an ID appears twice,
    // the second copy takes this update path.
    foreach(PeriodicChallengeData periodicChallege in periodicChallengeDataList)
    {
      //this should add any new events that have come in since last time the corresponding challenge was refreshed
      if(this.m_periodicChallengesDict.ContainsKey(periodicChallege.m_challengeID))
      {
        this.m_periodicChallengesDict[periodicChallege.m_challengeID].RefreshPeriodicChallengeData(periodicChallege);
        this.m_periodicChallengesDict[periodicChallege.m_challengeID].RemoveOldEntriesFromRecentlyEnteredEvents();
      }
      else
      {
        GameDataPeriodicChallengeBase newChallenge = new GameDataPeriodicChallengeBase();
        newChallenge.Init(periodicChallege);
        this.m_periodicChallengesDict.Add(periodicChallege.m_challengeID, newChallenge);
        
        // Saved values are loaded only for the challenge just added, because a full Load touches
        // only challenges already in the dictionary. Old recent-event entries are then pruned from
        // the loaded list.
        Load((PTKeyValueStore)GameData.GetInstance().GetSaveData(), periodicChallege.m_challengeID);
        this.m_periodicChallengesDict[periodicChallege.m_challengeID].RemoveOldEntriesFromRecentlyEnteredEvents();
      }
    }
	// Subscribers are told only after every entry in the reply has been merged, even when the
	// reply was empty.
	if(this.m_periodicChallengesHaveBeenRefreshed != null)
	{
	  //broadcast to the subscribers of the event that the periodic challenges have now been refreshed
	  this.m_periodicChallengesHaveBeenRefreshed.Invoke();
	}
  }
  
  /// <summary>
  /// Returns null when nothing has been received or the ID is unknown.
  /// </summary>
  public GameDataPeriodicChallengeBase GetPCByID(string pCID)
  {
    if(this.m_periodicChallengesDict != null && this.m_periodicChallengesDict.ContainsKey(pCID) == true)
    {
      return this.m_periodicChallengesDict[pCID];
    }
    return null;
  }
	
	public void SubscribeToPCRefreshed(OnPeriodicChallengesRefreshed pcRefreshedDel)
	{
		m_periodicChallengesHaveBeenRefreshed += pcRefreshedDel;
	}

	public void UnSubscribeFromPCRefreshed(OnPeriodicChallengesRefreshed pcRefreshedDel)
	{
		// Removing a delegate that was never added leaves the list unchanged.
		m_periodicChallengesHaveBeenRefreshed -= pcRefreshedDel;
	}

  public int ChallengeCount()
  {
    if(this.m_periodicChallengesDict == null)
      return 0;
    return this.m_periodicChallengesDict.Count;
  }
  
  /// <summary>
  /// With an empty dictionary the loop never runs and TimeSpan.MaxValue is returned. A fixed span
  /// is returned only when the dictionary is null.
  /// </summary>
  public System.TimeSpan GetLowestTimeRemainingOnAPeriodicChallenge()
  {
    if(this.m_periodicChallengesDict != null)
    {
      System.TimeSpan lowestTimeSpan = System.TimeSpan.MaxValue;
      foreach(var challenge in this.m_periodicChallengesDict)
      {
        System.TimeSpan timeSpan = challenge.Value.TimeRemaining;
        if(timeSpan < lowestTimeSpan)
        {
          lowestTimeSpan = timeSpan;
        }
      }
      return lowestTimeSpan;
    }
    return new System.TimeSpan(0, 13, 37);
  }
  
  public int GetNumAvailableUnplayedEvents()
  {
	
    int retVal = 0;
    if(this.m_periodicChallengesDict != null)
    {
	  foreach(var challenge in this.m_periodicChallengesDict)
	  {
        GameDataPeriodicChallengeBase challengeObj = challenge.Value;
        // Counts a challenge only if it was never attempted, can be entered now, its requirements
        // are met and no level warning applies.
        if(challengeObj.AttemptCount == 0 && challengeObj.IsChallengeEnterable() && challengeObj.DoesPlayerMeetRequirements() && challengeObj.ShouldWarnPlayerAboutLevel() == false)
        {
          retVal ++;
        }
	  }
    }
	  return retVal;
  }
  
  public void ResetRanksOnAccountChange()
  {
    if(this.m_periodicChallengesDict != null)
    {
	  foreach(var challenge in this.m_periodicChallengesDict)
	  {
        GameDataPeriodicChallengeBase challengeObj = challenge.Value;
        challengeObj.ResetRanksOnAccountChange();
	  }
    }
  }

    private void Load( PTKeyValueStore kvs )
    {
      Load(kvs, null);
    }
    
    /// <summary>
    /// A null challengeId loads every known challenge; otherwise only the matching one. Missing
    /// keys fall back to 0, DateTime.MinValue, or whatever GetStringList returns.
    /// </summary>
    private void Load(PTKeyValueStore kvs, string challengeId)
    {
      if(this.m_periodicChallengesDict != null)
      {
        foreach(var challenge in this.m_periodicChallengesDict)
        {
          if(challengeId == null || challenge.Value.GetChallengeID() == challengeId)
          {
            challenge.Value.LastChallengeIndexAvailable = kvs.GetInt(challenge.Value.GetChallengeID() + ".LastIndexAvailable", 0);
            challenge.Value.AttemptCount = kvs.GetInt(challenge.Value.GetChallengeID() + ".AttemptCount", 0);
            challenge.Value.NextTimeResetCosts = kvs.GetDateTime(challenge.Value.GetChallengeID() + ".NextTimeResetCosts", System.DateTime.MinValue);
            challenge.Value.HardCurrencyAttemptCount = kvs.GetInt(challenge.Value.GetChallengeID() + ".HardAttemptCount", 0);
            challenge.Value.AdvertAttemptCount = kvs.GetInt(challenge.Value.GetChallengeID() + ".AdvertAttemptCount", 0);
            challenge.Value.RecentlyEnteredEvents = kvs.GetStringList(challenge.Value.GetChallengeID() + ".RecentlyEntered");
          }
        }
      }
    }

    /// <summary>
    /// Keys must match Load exactly. For example, ID "weekly" stores its attempts under
    /// "weekly.AttemptCount".
    /// </summary>
    private void Save( PTKeyValueStore kvs )
    {
      if(this.m_periodicChallengesDict != null)
      {
        foreach(var challenge in this.m_periodicChallengesDict)
        {
          kvs.SetInt(challenge.Value.GetChallengeID() + ".LastIndexAvailable", challenge.Value.LastChallengeIndexAvailable);
          kvs.SetInt(challenge.Value.GetChallengeID() + ".AttemptCount", challenge.Value.AttemptCount);
          kvs.SetDateTime(challenge.Value.GetChallengeID() + ".NextTimeResetCosts", challenge.Value.NextTimeResetCosts);
          kvs.SetInt(challenge.Value.GetChallengeID() + ".HardAttemptCount", challenge.Value.HardCurrencyAttemptCount);
          kvs.SetInt(challenge.Value.GetChallengeID() + ".AdvertAttemptCount", challenge.Value.AdvertAttemptCount);
          kvs.SetStringList(challenge.Value.GetChallengeID() + ".RecentlyEntered", challenge.Value.RecentlyEnteredEvents);
        }
      }
    }
}
