/*
 * Holds one quest slot's lifecycle: the quest it carries, whether that quest is done, its reward,
 * and, for timed slots, the moment it expires. A caller drives it by calling CheckForCompletion
 * and then CheckForNewQuest each tick. A finished quest stays in place until CollectReward pays
 * the reward and empties the slot. After that, the next check clears the completed flag and, for
 * untimed slots, asks QuestSystem for a replacement. Load and Save persist the quest id, completed
 * flag, quest progress, reward and expiry under a key prefix built from the slot enum, and a cheat
 * flag forces one completion or replacement.
 */
using UnityEngine;
using System;

// Represents a single, fixed slot in the quest system. At any given time the system will contain one quest, or be null if there's no available quests

public class QuestSlot
{
	public QuestSlot(QuestSystem sys, EQuestSlot slot, int unlockLevel, string slotNameStringId, bool usesTimer, string rewardSetId, string unlockStringId)
	{
		m_questSystem = sys;
		m_slot = slot;
		m_activeQuest = null;
		// Keys take the form Quests.<slot>.questDef and so on, giving each slot enum value its own
		// save namespace.
		m_savePrefix = "Quests." + m_slot.ToString();
		m_cheatSkip = false;
		m_unlockLevel = unlockLevel;
		m_slotNameStringId = slotNameStringId;
		m_slotUnlockStringId = unlockStringId;
		m_usesTimer = usesTimer;
		// A date long past means a timed slot with no saved expiry counts as expired, so the first
		// CheckForNewQuest creates a quest at once.
		m_expiryTime = DateTime.Parse("1900-01-01");
		m_reward = null;
		m_rewardSetId = rewardSetId;
	}

	public string GetUnlockDescriptionId()
	{
		return m_slotUnlockStringId;
	}

	public int UnlockLevel()
	{
		return m_unlockLevel;
	}

	public void Load( PTKeyValueStore kvs )
	{
		// Locked slots skip loading entirely and keep their constructor defaults, including a null
		// quest.
		if ( IsUnlocked() == true )
		{
			string questDefId = kvs.GetString( m_savePrefix + ".questDef", string.Empty );
			QuestTypeBase def = m_questSystem.GetQuestDef( questDefId );
			// The saved id is matched against the current definitions; if none matches, the saved
			// quest is dropped and the slot is treated as empty.
			if ( def != null )
			{
				m_completed = kvs.GetBool( m_savePrefix + ".completed", false );
				m_activeQuest = def.Instantiate( m_slot );
				m_activeQuest.Load( kvs, m_savePrefix );
				m_reward = new RewardInstance( kvs, m_savePrefix );
			}
			else
			{
				m_activeQuest = null;
			}

			// This runs after loading, so the completed flag and reward read above remain set even
			// when the quest is dropped here.
			if ( m_activeQuest != null && m_activeQuest.IsQuestValidOnLoad() == false )
				m_activeQuest = null;
				
			if ( m_usesTimer == true )
				m_expiryTime = kvs.GetDateTime( m_savePrefix + ".expiry", m_expiryTime );
		}
	}
	
	public void Save( PTKeyValueStore kvs )
	{
		if ( m_activeQuest != null )
		{
			kvs.SetString( m_savePrefix + ".questDef", m_activeQuest.GetQuestDefID() );
			kvs.SetBool( m_savePrefix + ".completed", m_completed );
			m_activeQuest.Save( kvs, m_savePrefix );
			if ( m_reward != null )
				m_reward.Save( kvs, m_savePrefix );
		}
		else
		{
			// Clearing the stored id stops a previously saved quest from being restored on the
			// next Load.
			kvs.SetString( m_savePrefix + ".questDef", string.Empty );
		}
		
		if ( m_usesTimer == true )
			kvs.SetDateTime( m_savePrefix + ".expiry", m_expiryTime );
	}

	public void CreateQuest()
	{ 
		// Emptying the slot before asking QuestSystem means the outgoing quest is not counted as a
		// duplicate, so it can be picked again.
		m_activeQuest = null;
		m_activeQuest = m_questSystem.CreateQuest( m_slot );
		m_completed = false;

		if ( m_activeQuest != null && m_usesTimer == true )
		{
			// Daily expiry is the next UTC midnight: a quest created at 14:30 UTC expires at 00:00
			// of the following day.
			m_expiryTime = (PTAntiCheatTime.GetDeviceDateTimeUTC()).Date;
			if ( m_slot == EQuestSlot.Daily )
			{
				m_expiryTime = m_expiryTime.AddDays(1.0); 
			}
			else
			{
				// Weekly expiry is the next Monday midnight. Example: on a Wednesday, DayOfWeek is
				// 3, delta is 2, stepping back gives Monday, plus 7 gives next Monday. On Sunday
				// (DayOfWeek 0) delta is 6, so the next Monday is the day after.
				int delta = ((int)m_expiryTime.DayOfWeek + 6) % 7;
				m_expiryTime = (m_expiryTime.AddDays( -1.0 * delta )).Date;
				m_expiryTime = m_expiryTime.AddDays(7.0);
			}
		}
		
		// create the matching reward item
		if ( m_activeQuest != null )
		{
			GameData data = GameData.GetInstance();
			
			RewardSystem rewardSystem = data.GetRewardSystem();
			int level = data.GetPlayerData().GetCurrentLevel();
			// Progression rewards are looked up by the quest's own RewardID; other slots get a
			// reward generated from their set and the player level.
			if ( m_rewardSetId.Equals( "Quest_Progress" ) == true )
			{
				m_reward = rewardSystem.GetRewardInstance( m_rewardSetId, m_activeQuest.RewardID, level );
			}
			else
			{
				m_reward = rewardSystem.CreateRewardInstance( m_rewardSetId, null, level );
			}

            Analytics.GetCastedInstance().RecordEvent_QuestActivated(this);
        }
	}	
	
	public void CheckForNewQuest()
	{
		// Timed slots are refreshed only when their expiry passes or a cheat skip is set, even
		// while empty; untimed slots refill whenever empty. A completed quest is never replaced
		// here, so it waits for CollectReward. If CreateQuest finds nothing, the expiry stays in
		// the past and a timed slot retries on every call.
		bool timerUp = false;
		if ( m_usesTimer == true )
		{
			timerUp = PTAntiCheatTime.GetDeviceDateTimeUTC() >= m_expiryTime;
		}
		
		if ( m_completed == false )
		{
			if ( m_cheatSkip == true || timerUp == true || ( m_activeQuest == null && m_usesTimer == false ) )
			{
				m_cheatSkip = false;
				CreateQuest();
			}
		}
	}
	
	public void CheckForCompletion()
	{
		if ( m_activeQuest != null )
		{
			if ( m_completed == false )
			{
				// The cheat flag forces completion of the current quest; it is cleared below
				// whether or not completion happened, so it applies once.
				m_completed = m_activeQuest.IsCompleted() || m_cheatSkip;
				
				if ( m_completed == true )
				{
					PTUINotification notif = PTUINotificationManager.GetListedNotification("UIQuestCompleteNotification");
					UIQuestCompleteNotificationData data = new UIQuestCompleteNotificationData(notif, m_activeQuest, m_slot);
					PTUINotificationManager.QueueEntry(data);

        	        AchievementManager.GetInstance().OnQuestCompleted();

                    Analytics.GetCastedInstance().RecordEvent_QuestCompleted(this);
                }
			}
			m_cheatSkip = false;
		}
		else
		{
			// Once a collected quest has left the slot, the completed flag is reset so
			// CheckForNewQuest can fill it again.
			m_completed = false;
		}
	}

	public void CollectReward()
	{
		if ( m_activeQuest != null && m_completed == true )
		{		
			string questId = m_activeQuest.GetQuestDefID();
			
			int count = m_activeQuest.GetTargetCount();
			// The analytics id includes the target when it is above one, for example the quest id
			// followed by " (25)".
			if ( count > 1 )
				questId += " (" + count + ")";
			
			PTDeltaDNAProducts products = AnalyticsHelper.CreateProducts( new [] { m_reward } );
			
			PTDeltaDNATransaction transaction = AnalyticsHelper.CreatePurchaseTransaction( "Quest Collect", questId, Analytics.GenerateID(), ECurrencyType.Soft, 0, products );
			Analytics.GetCastedInstance().RecordEvent_Transaction( transaction );			
			
			m_reward.Award( ItemCrateType.QuestReward );
			
			// clean up the quest from the quest definition
			
			QuestTypeBase def = m_questSystem.GetQuestDef( m_activeQuest.GetQuestDefID() );
			// Marks the shared definition rather than the instance, so once-ever definitions fail
			// IsQuestValid and are not offered again.
			def.MarkAsCompleted();
			
			m_activeQuest = null;
		}		
	}
	
	public bool IsCompleted()
	{
		return m_completed;
	}
	
	public QuestTypeBase GetQuest( )
	{
		return m_activeQuest;
	}
	
	public RewardInstance GetReward()
	{
		return m_reward;
	}

	public bool IsUnlocked()
	{
		int level = GameData.GetInstance().GetPlayerData().GetCurrentLevel();

		// VIP slots need both the unlock level and a VIP level of at least 1; other slots need
		// only the level.
		if(m_slot == EQuestSlot.VIP)
		{
			GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

			if(level >= m_unlockLevel && playerData.GetVIPLevel() >= 1)
				return true;
		}
		else
		{
			return level >= m_unlockLevel;
		}

		return false;
	}
	
	public string GetLockedMessage()
	{
		if(m_slot == EQuestSlot.VIP)
		{
			return string.Format(GameText.Get("STR_QUESTSLOT_UNLOCKSAT_VIP"), m_unlockLevel);
		}
		return string.Format( GameText.Get("STR_QUESTSLOT_UNLOCKSAT"), m_unlockLevel );
	}
	
	public string GetNoQuestMessage()
	{
		bool timerUp = false;
		if ( m_usesTimer == true )
		{
			// Here the flag is true while time remains, so the countdown message is shown only
			// before expiry.
			timerUp = PTAntiCheatTime.GetDeviceDateTimeUTC() < m_expiryTime;
		}

		if ( timerUp ) 
		{
			System.TimeSpan span = m_expiryTime - PTAntiCheatTime.GetDeviceDateTimeUTC();
			string formattedTime = ScoreData.FormatTimeSpan( span );
			return string.Format( GameText.Get("STR_QUESTSLOT_MOREINTIME"), formattedTime );
		}
		
		return GameText.Get("STR_QUESTSLOT_MORESOON");
	}
	
	public bool UsesTimer()
	{
		return m_usesTimer;
	}
	
	public string GetTimerString()
	{
		if ( m_usesTimer == true )
		{
			System.TimeSpan span = m_expiryTime - PTAntiCheatTime.GetDeviceDateTimeUTC();
			// After expiry the span is negative, and a placeholder is returned instead.
			if ( span.TotalSeconds >= 0 )
				return ScoreData.FormatTimeSpan( span );
		}
		return "-:--:--";
	}

	public string GetTitle()
	{
		return GameText.Get( m_slotNameStringId );
	}
	
	public EQuestSlot GetQuestSlotType()
	{
		return m_slot;
	}
	
	public void CheatSkip()
	{
		m_cheatSkip = true;
	}
	
	private QuestSystem m_questSystem;
	private EQuestSlot m_slot;
	private string m_savePrefix;
	private int m_unlockLevel;
	private string m_slotNameStringId;
	private string m_slotUnlockStringId;
	private bool m_usesTimer;
	private string m_rewardSetId;
	 
	private QuestTypeBase m_activeQuest;
	private DateTime m_expiryTime;

	private bool m_completed;
	private bool m_cheatSkip;
	
	private RewardInstance m_reward;
}
