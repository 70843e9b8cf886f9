using UnityEngine;

using System.Collections.Generic;

public class Achievement
{

	// achievement display delegate - called by the UI Dialog after it finished displaying - this
	// get the displayed achievement and marks it as having had it's unlock displayed
	static public void DisplayFinishedCallback()
	{
		Achievement displayedAchievementUnlock = AchievementManager.GetInstance().GetDisplayedAchievementUnlock();
		displayedAchievementUnlock.m_hasUnlockDisplayed = true;
	}

	// the achievement value, used to determine its rank
	protected int m_value;
	protected bool m_isHidden = false;

	// this is set to true once we have achieved this achievement
	protected bool m_isUnlocked = false;

	// this is set to true once we have displayed this achievement via the UnlockAchievement call
	protected bool m_hasUnlockDisplayed = false;

	// set to true whenever we change state so that we can report it via our timer to online sync
	protected bool m_needsToSync = false;

	// cached client achievement image
	protected Texture2D m_texAvatar = null;

	// the identifier for this achievement used with the AchievementManager
	protected string m_strGameID = string.Empty;

	// the display name for this achievement
	protected string m_strName = string.Empty;

	// the description for this achievement
	protected string m_strDescription = string.Empty;

	// the description for this achievement when unlocked (this should be a congratulations text)
	protected string m_strUnlockText = string.Empty;

	// number of seconds that we will be active and the UI shows us before looking for a new achievement
	protected float m_secondsActive = 3.0f; // can be changed for incremental achievements that continue to display

	//get the achievement mapping this will contain the mapping between the GameID and the Google/Amazon ID used when reporting to their services	
	static private Dictionary<string, string> s_AchievementMapping = new Dictionary<string, string>(); // mapping between GameID and service ID
	
	//accessors to the achievement mapping
	static public Dictionary<string, string> AchievementMapping
	{
		get { return s_AchievementMapping; }
	}
	
	//has the achievement been unlocked
	public bool IsUnlocked
	{
		get { return m_isUnlocked; }
	}
	
	//is this an incremental achievement - override to return true to specify
	public virtual bool IsIncremental
	{
		get { return false; }
	}
	
	//accessor for the unlock text of the achievement
	public string UnlockText
	{
		get { return m_strUnlockText; }
	}

	//accessor for the achievement value
	public int Value
	{
		get { return m_value; }
	}
	
	//accessor for the achievement image
	public Texture2D AvatarTexture
	{
		get { return m_texAvatar; }
	}
	
	//accessor for the achievement string id (gameId)
	public string GameID
	{
		get { return m_strGameID; }
	}

	//accessor for the name of the achievement
	public string Name
	{
		get { return m_strName; }
	}
	
	//accessor for if the unlock for this achievement has been displayed (to the user)
	public bool HasUnlockBeenDisplayed
	{
		get { return m_hasUnlockDisplayed; }
	}

	//accessor for the save load key
	protected string SaveLoadKey						{get {return "Achievement."+m_strGameID; } }

	//accessor for the description key based on whether it's hidden or not
	public string Description						{get {return !m_isHidden ? m_strDescription : "STR_ACHI_HIDDEN_DESCRIPTION"; } }

	public Achievement(	string strGameID,			// the identifier for this achievement used with the AchievementManager
						string strName, 				// the display name for this achievement
						string strDescription, 		// the description for this achievement
						string strUnlockText,			// the description for this achievement when unlocked (this should be a congratulations text)
						int val = 1, 					// achievement value, used to determine its rank
						bool isVisible = true, 		// flag to show if we should hide the description in the list
						float secondsActive = 3.0f,	// number of seconds that we will be active and the UI shows us before looking for a new achievement
						Texture2D texAvatar = null)	// the display texture/image for the achievement
	{
		m_strGameID = strGameID;
		m_strName = strName;
		m_strDescription = strDescription;
		m_strUnlockText = strUnlockText;
		m_needsToSync = false;
		m_secondsActive = secondsActive;
		m_texAvatar = texAvatar;
		m_value = val;
		m_isHidden = !isVisible;
	}

	//return the percentage complete but will be overridden in derived concrete achievement to do the actual calc
	public virtual float PercentComplete
	{
		get { return m_isUnlocked ? 100.0f : 0.0f; }
	}
	
	//resets the unlocked status, but only used for testing
	public virtual void Reset()
	{
		// reset just the unlocked and the displayed - there are so many variables
		// in the achievement system that it may be good to have a full reset too.
		m_isUnlocked = false;
		m_hasUnlockDisplayed = false;
	}

	//gets the achievement rank, based on its value
	public AchievementRank GetRank()
	{
		if (m_value >= 11 && m_value <= 29)
		{
			return AchievementRank.Silver;
		}
		if (m_value >= 30)
		{
			return AchievementRank.Gold;
		}
		return AchievementRank.Bronze;
	}

	public void Display()
	{
	}

	//save the state of the achievement (used for local and cloud)
	public virtual void Save(PTKeyValueStore kvs)
	{
		// Invalid is never written; every path picks Locked, Unlocked or UnlockedAndDisplayed.
		ESaveState saveState = ESaveState.Invalid;
		
		if(m_isUnlocked && m_hasUnlockDisplayed)
		{
			saveState = ESaveState.UnlockedAndDisplayed;
		}
		else if( m_isUnlocked )
		{
			saveState = ESaveState.Unlocked;
		}
		else
		{
			saveState = ESaveState.Locked;
		}
		
		kvs.SetInt(SaveLoadKey, (int)saveState);
	}
	
	/// <summary>
	/// Numbers are stored in saves, so existing values must not be renumbered.
	/// </summary>
	private enum ESaveState
	{
		Invalid = 0,
		Locked = 1,
		Unlocked = 2,
		UnlockedAndDisplayed = 3
	}

	//load the state of the achievement (from the local datastore)
	public virtual void Load(PTKeyValueStore kvs)
	{
		ESaveState saveState = (ESaveState)kvs.GetInt(SaveLoadKey, (int)ESaveState.Locked);
		switch(saveState)
		{
		case ESaveState.Unlocked:
			m_isUnlocked = true;
			break;
		case ESaveState.UnlockedAndDisplayed:
			m_isUnlocked = true;
			m_hasUnlockDisplayed = true;
			break;
		}
	}

	//report the achievement to the service for account based achievements - this will only report
	//if we are in an unlocked state and if we are logged into a service
	//for incremental achievements this will check the percentage complete
	public void ReportUnlockedAchievementOnline(bool reportAll = false)
	{

		// if we don't need to sync skip if we are just reporting once
		if( !m_needsToSync && !reportAll )
		{
			return;
		}

		// Both the connection and sign-in state gate this path, like the incremental
		// report.
		bool authenticated = PTGPGServicesManager.GetInstance().IsAuthenticated();

		// we are sync'ing online, not local
		if(PTInternet.IsConnected() && authenticated)
		{					
			string achievementID = string.Empty;

			// check that we have our achievement service ID's initialized in the mapping (this should be done by our derived derived manager classes)
			if( s_AchievementMapping.TryGetValue(m_strGameID, out achievementID) )
			{
				// Incremental achievements are only cleared here; their progress goes through
				// ReportIncrementalAchievementOnline.
				if( !IsIncremental )
				{
					if(PercentComplete >= 100.0f)
					{
						PTGPGServicesManager.GetInstance().UnlockAchievement(achievementID);
					}
				}

				// clear the flag as we are done - do it anyways to make sure we retry
				m_needsToSync = false;
			}
		}
		else
		{
			// we will perform a sync when we are ready
			AchievementManager.GetInstance().PendingOnlineNotifications = true;

		}
	}

	//increment the incremental achievement based on the value
	protected void ReportIncrementalAchievementOnline( int iIncrement = 1 )
	{
		// if we are passed 0 lets not make an API call right???
		if( iIncrement <= 0 )
		{
			return;
		}

		// Offline or unauthenticated, the increment itself is not queued here; only the manager's
		// pending flag is set.
		if(PTInternet.IsConnected() && PTGPGServicesManager.GetInstance().IsAuthenticated())
		{
			// check if the achievement state is unchanged to determine if we need to update with GPG
			string achievementID = string.Empty;
			if( s_AchievementMapping.TryGetValue(m_strGameID, out achievementID) )
			{
				Debug.Log("Achievement.IncrementAchievement() - achievementID " + achievementID + " " + PercentComplete + "%");
				PTGPGServicesManager.GetInstance().IncrementAchievement(achievementID, iIncrement);
			}
			else
			{
				Debug.LogError("Achievement.IncrementAchievement() - could not find achievementID for " + m_strName);
			}
		} 
		else 
		{

			// no internet connection, mark our manager to do an online sync later when we will plan to do so
			AchievementManager.GetInstance().PendingOnlineNotifications = true;
		}
	}
}
