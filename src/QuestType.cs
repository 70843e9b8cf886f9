/*
 * Defines the data and base behaviour shared by quest definitions and the live quest instances
 * made from them. A definition holds QuestSettings and its once-ever state, decides whether it may
 * be offered to a slot, and makes an instance through Instantiate using the copying constructor.
 * The instance keeps the slot it belongs to and tracks its own completion. Subclasses override
 * Instantiate, event handling, text, progress and per-instance Load/Save, while LoadDef/SaveDef
 * persist the definition-wide never-again flag. GenerateTargetCount scales a subclass's target
 * range by player level and slot.
 */
using UnityEngine;
using System;

// base functionality that is copied between definition and active quest

[System.Serializable]
public struct QuestSettings
{
	/// <summary>
	/// A struct, so each assignment, including into every instance, stores its own copy of these
	/// settings.
	/// </summary>
	public QuestSettings( string id, string unlockAt, float weight, bool onceEver, bool progress, bool always, bool daily, bool weekly, bool VIP, float dailyScale, float weeklyScale )
	{
		ID = id;
		UnlockAt = unlockAt;
		Weight = weight;
		OnceEver = onceEver;
		SlotProgress = progress;
		SlotAlways = always;
		SlotDaily = daily;
		SlotWeekly = weekly;
		DailyScale = dailyScale;
		SlotVIP = VIP;
		WeeklyScale = weeklyScale;
	}	
	
	public string ID;
	public string UnlockAt;
	public float Weight;
	public bool OnceEver;
	public bool SlotProgress;
	public bool SlotAlways;
	public bool SlotDaily;
	public bool SlotWeekly;
	public bool SlotVIP;
	public float DailyScale;
	public float WeeklyScale;
}

[System.Serializable]
public class QuestTypeBase
{
	public enum EScreen
	{
		None,
		Campaign,
		Crafting,
		Wargear,
		Settings,
		Codex,
		Customisation,
		PeriodicChallenge,
		ViewKnight,
		FacebookConnect,
		FacebookInvite,
		Count
	}

	public QuestTypeBase()
	{
		m_isQuestDef = true;
	}

	public QuestTypeBase( QuestSettings settings )
	{
		m_settings = settings;
		m_isQuestDef = true;
	}
		
	/// <summary>
	/// Makes an instance: copies the settings, target screen and reward id and records the slot,
	/// but not completion or never-again state, which start false.
	/// </summary>
	public QuestTypeBase( QuestTypeBase src, EQuestSlot slot )
	{
		m_questSlot = slot;
		m_settings = src.m_settings;
		m_isQuestDef = false;
		m_screen = src.m_screen;
		m_rewardId = src.m_rewardId;
	}	
	
	/// <summary>
	/// The base returns null, so CreateQuest yields no quest when it picks a definition of this
	/// exact type.
	/// </summary>
	public virtual QuestTypeBase Instantiate( EQuestSlot slot )
	{
		return null;
	}
    
    public virtual bool IsQuestValid() 
    { 
		if ( m_neverAgain == true )
			return false;

		// A definition tied to a level is offered only once any challenge on that level is
		// cleared; an id that matches no level does not block it.
		if ( m_settings.UnlockAt != string.Empty )
		{
			GameDataLevel level = GameData.GetInstance().GetLevelByID( m_settings.UnlockAt );
			if( level == null )
				return true;
			return level.IsAnyChallengeCleared();
		}
		
    	return true; 
    }

    public virtual bool IsQuestValidOnLoad()
    {
        if (GetWeight() == 0.0f)
        {
            return false;
        }
        return true;
    }

	public bool IsQuestValidForSlot( EQuestSlot slotType )
	{
		// Each flag gates only its own slot type; a slot type with no check here accepts any
		// definition.
		if ( slotType == EQuestSlot.AlwaysOn && m_settings.SlotAlways == false )
			return false;

		if ( slotType == EQuestSlot.Daily && m_settings.SlotDaily == false )
			return false;

		if ( slotType == EQuestSlot.VIP && m_settings.SlotVIP == false )
			return false;

		if ( slotType == EQuestSlot.Weekly && m_settings.SlotWeekly == false )
			return false;		

		if ( slotType == EQuestSlot.Progress && m_settings.SlotProgress == false )
			return false;		

		return true;
	}

    public virtual void OnQuestEvent(  EQuestEvent evt, int param = 0 )
    {
		
	}
    
    public virtual bool IsCompleted() 
    { 
    	return m_isCompleted; 
    }

    public virtual bool IsResetOnDeath()
    {
        return m_resetOnDeath;
    }
	
	public virtual bool IsRequiresInternetConnection()
	{
		return false;
	}
	
	public virtual void Load( PTKeyValueStore kvs, string prefix)
	{
	}
	public virtual void Save( PTKeyValueStore kvs, string prefix )
	{
	}
	
    public virtual string GetFormattedDescription()
    {
        return "[Not Implemented: " + m_settings.ID + "]";
    }

    public virtual string GetFormattedProgress()
    {
        return "[Progress]";
    }
    
    public virtual float GetProgressBarValue()
    {
    	return 0.0f;
    }
    
    public virtual void HandleQuestEvent( EQuestEvent evt, object param1, object param2 )
    {
    }
	
	public virtual void LoadDef( PTKeyValueStore kvs )
	{
		// Only once-ever definitions persist state, under QuestDefs.<id>.neverAgain, and the
		// current value is the default when no key exists.
		if ( m_settings.OnceEver == true ) 					// neverAgain quests
			m_neverAgain = kvs.GetBool("QuestDefs." + m_settings.ID + ".neverAgain", m_neverAgain);
	}
	
	public virtual void SaveDef( PTKeyValueStore kvs )
	{
		// Only a true flag is written, so false is never stored and an earlier true stays in the
		// store.
		if ( m_settings.OnceEver == true && m_neverAgain == true ) 					// neverAgain quests
			kvs.SetBool( "QuestDefs."+ m_settings.ID +".neverAgain", m_neverAgain );
	}

	public void MarkAsCompleted()
	{
		if ( m_settings.OnceEver == true )
			m_neverAgain = true;
	}

	protected int GenerateTargetCount( int min, int max, float randomFactor )
	{
		GameData data = GameData.GetInstance();

		// Example: min 10, max 50, player level 20 of a cap of 40 gives 0.5; a roll of +0.05 gives
		// 0.55 and a lerp of 32, and a daily scale of 0.5 makes 16 before rounding. The result is
		// at least 1.
		float levelPercent = (float)data.GetPlayerData().GetCurrentLevel() / (float)GameDataLevelling.GetPlayerLevelCap();

		float randomisedLevelPercent = Mathf.Clamp(levelPercent + UnityEngine.Random.Range( -randomFactor, randomFactor), 0f, 1f);

		float target = Mathf.Lerp((float)min, (float)max, randomisedLevelPercent);
		
		if ( m_questSlot == EQuestSlot.Daily )
		{
			target = target * m_settings.DailyScale;
		}
		
		if ( m_questSlot == EQuestSlot.Weekly )
		{
			target = target * m_settings.WeeklyScale;
		}

		int roundedTarget = Mathf.Max(1, PTMath.RoundToNiceFriendlyInt(target));
		return roundedTarget;
	}
	
	public virtual int GetTargetCount() { return 1; }

	public virtual void Reset()
	{
		m_isCompleted = false; 
		// Clearing never-again here leaves every definition offerable after ResetToInitialState
		// until LoadDef restores saved flags.
		m_neverAgain = false;
	}
	
    public string GetQuestDefID()
    {
    	return m_settings.ID;
    }
    
    public float GetWeight()
    {
    	return m_settings.Weight;
    }

	public string RewardID
	{
		get{ return m_rewardId; }
		set{ m_rewardId = value; }
	}

	public QuestTypeBase.EScreen Screen
	{
		get{ return m_screen; }
		set{ m_screen = value; }
	}

	public QuestSettings Settings
	{
		get{ return m_settings; }
		set{ m_settings = value; }
	}

	public string GetGoToString()
	{
		// None and Count fall through to an empty string.
		switch (m_screen)
		{
		case QuestTypeBase.EScreen.Campaign:
			return GameText.Get("STR_CAMPAIGN_MAP");
		case QuestTypeBase.EScreen.Crafting:
			return GameText.Get("STR_CRAFTING");
		case QuestTypeBase.EScreen.Wargear:
			return GameText.Get("STR_WARGEAR");
		case QuestTypeBase.EScreen.Settings:
			return GameText.Get("STR_SETTINGS");
		case QuestTypeBase.EScreen.Codex:
			return GameText.Get("STR_CODEX");
		case QuestTypeBase.EScreen.Customisation:
			return GameText.Get("STR_CUSTOMISE");
		case QuestTypeBase.EScreen.PeriodicChallenge:
			return GameText.Get("STR_EVENTS");
		case QuestTypeBase.EScreen.ViewKnight:
			return GameText.Get("STR_VIEW_KNIGHT");
		case QuestTypeBase.EScreen.FacebookConnect:
		case QuestTypeBase.EScreen.FacebookInvite:
			return GameText.Get("STR_FACEBOOK");
		default:
			break;
		}
		return string.Empty;
	}
	
	protected QuestSettings m_settings;
	protected EQuestSlot m_questSlot;
	protected bool m_isQuestDef;

	protected bool m_isCompleted;			// persistent state, read from/written to save state
	protected bool m_neverAgain;
	protected bool m_resetOnDeath;

	protected EScreen m_screen;				// data on where to go after collecting a quest
	protected string m_rewardId;
}
