/*
 * Owns the quest definitions taken from QuestsData and four slots (progress, daily, weekly, VIP),
 * and routes game events, deaths and per-tick processing to them. Process runs completion and
 * replacement checks on each unlocked slot and recounts active and completed quests.
 * HandleQuestEvent and OnDeath reach only uncompleted quest instances. Slots call back into
 * CreateQuest to get a new instance, which filters definitions by slot, validity and duplicates
 * and then picks by weight. Save and Load walk the definitions first and then the slots, sharing
 * one key-value store.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// Top level quest system for managing available quest definitions, and quest slots/states

public class QuestSystem
{
	public QuestSystem()
	{
		m_questDefs = QuestsData.Get().QuestDefs;

		// Clears completion and never-again flags on every definition before any saved state is
		// loaded.
		ResetToInitialState();

        GameData.GetInstance().RegisterSaveGameHandlers( Load, Save );

		// Unlock levels: progress 1, daily 5, VIP 10, weekly 15; only daily and weekly use an
		// expiry timer.
		m_questSlots.Add( new QuestSlot( this, EQuestSlot.Progress, 1, "STR_QUESTSLOT_PROGRESSION", false, "Quest_Progress", string.Empty) );
		m_questSlots.Add( new QuestSlot( this, EQuestSlot.Daily, 5, "STR_QUESTSLOT_DAILY", true, "Quest_Daily", "STR_LEVELUPREWARD_QUESTSLOT_DAILY") );
        m_questSlots.Add( new QuestSlot( this, EQuestSlot.Weekly, 15, "STR_QUESTSLOT_WEEKLY", true, "Quest_Weekly", "STR_LEVELUPREWARD_QUESTSLOT_WEEKLY") );
        m_questSlots.Add( new QuestSlot( this, EQuestSlot.VIP, 10, "STR_QUESTSLOT_VIP", false, "Quest_VIP", "STR_LEVELUPREWARD_QUESTSLOT_VIP") );
	}

    // returns the unlock description string id for the desired level
    public string GetQuestSlotUnlockStringId( int level )
    {
        // Returns the id of the first slot whose unlock level equals the given level exactly, so
        // level 5 gives the daily text and level 2 gives null.
        for( int i = 0; i < m_questSlots.Count; ++i )
        {
            if( m_questSlots[i].UnlockLevel() == level )
            {
                return m_questSlots[i].GetUnlockDescriptionId();
            }
        }
        return null;
    }

	public void Load( PTKeyValueStore kvs )
	{
		foreach( QuestTypeBase questDef in m_questDefs )
		{
			questDef.LoadDef( kvs);
		}
		
		foreach( QuestSlot slot in m_questSlots )
		{
			slot.Load( kvs);
		}
	}
	
	public void Save( PTKeyValueStore kvs )
	{
		foreach( QuestTypeBase questDef in m_questDefs )
		{
			questDef.SaveDef( kvs);
		}
		
		foreach( QuestSlot slot in m_questSlots )
		{
			slot.Save( kvs);
		}
	}
	
	public void ResetToInitialState()
	{
		for( int c = 0; c < m_questDefs.Count; c++ )
		{
			m_questDefs[c].Reset();	
		}
	}
	
	public void Process()
	{
        GameData gameData = GameData.GetInstance();

        if( !gameData.IsFeatureUnlocked( GameData.FeatureAccess.Quests ) )
        {
            return;
        }

        if( m_active == true )
		{
			// Counts are rebuilt each pass from unlocked slots only; while quests are locked or
			// the system is inactive, they keep their previous values.
			m_numActiveQuests = 0;
			m_numCompletedQuests = 0;
			
			for ( int i = 0; i < m_questSlots.Count; ++i )
			{
				QuestSlot slot = m_questSlots[i];
				if ( slot.IsUnlocked() == true )
				{
					// Completion is checked before replacement, so a quest that just finished is
					// flagged and kept rather than swapped when its timer runs out.
					slot.CheckForCompletion();
					slot.CheckForNewQuest();
					
					QuestTypeBase quest = slot.GetQuest();
					if ( quest != null )
					{
						if ( slot.IsCompleted() == true )
						{
							m_numCompletedQuests++;
						}
						else
						{
							m_numActiveQuests++;
						}
					}
				}
			}
		}
	}

    public void HandleQuestEvent( EQuestEvent evt, object param1 = null, object param2 = null )
    {
        GameData gameData = GameData.GetInstance();

        if( !gameData.IsFeatureUnlocked( GameData.FeatureAccess.Quests ) )
        {
            return;
        }

        if( m_active == true )
		{
	        for( int c = 0; c < m_questSlots.Count; c++ )
	        {
	        	QuestSlot slot = m_questSlots[c];
	        	QuestTypeBase quest = slot.GetQuest();
	        	// Completed instances and locked slots receive no events, so a counter stops once
	        	// its target is reached.
	        	if ( quest != null && quest.IsCompleted() == false && slot.IsUnlocked() == true )
		        {
		            quest.HandleQuestEvent( evt, param1, param2 );
		        }
	        }
	    }
    }
	
	public QuestTypeBase CreateQuest( EQuestSlot slotType )
	{
		List<QuestTypeBase> possibleQuests = new List<QuestTypeBase>();
		float possibleQuestWeight = 0.0f;
		
        for( int c = 0; c < m_questDefs.Count; c++ )
        {
        	if ( m_questDefs[c].IsQuestValidForSlot(slotType) && m_questDefs[c].IsQuestValid() )
        	{
       			bool duplicate = false;
				// A definition already carried by any slot is skipped, so no two slots hold the
				// same quest at once.
				for( int s = 0; s < m_questSlots.Count; s++ )
				{
					QuestTypeBase activeQuest = m_questSlots[s].GetQuest();
					if ( activeQuest != null && m_questDefs[c].GetQuestDefID() == activeQuest.GetQuestDefID() )
					{
						duplicate = true;
					}
				}
				
        		if ( duplicate == false )
        		{
		        	possibleQuests.Add( m_questDefs[c] );
        			possibleQuestWeight += m_questDefs[c].GetWeight();
	        	}
			}
        }
        
        if ( possibleQuests.Count < 1 )
        	return null;
        
        // The progress slot ignores weights and takes the first valid definition in list order.
        if ( slotType == EQuestSlot.Progress )
        {
        	return possibleQuests[0].Instantiate( slotType );
        }
        else
        {
       		// Weighted pick: with weights 2 and 3 the total is 5, and a roll of 3.5 misses [0,2]
       		// and falls in [2,5], choosing the second. A roll exactly on a shared edge goes to the
       		// earlier entry.
       		float rand = UnityEngine.Random.Range( 0.0f, possibleQuestWeight );

       		float accumulator = 0.0f;
       		for( int c = 0; c < possibleQuests.Count; c++ )
       		{
       			float rangeFrom = accumulator;
       			accumulator += possibleQuests[c].GetWeight();
       			
       			if ( rand >= rangeFrom && rand <= accumulator ) 
       			{
			    	return possibleQuests[c].Instantiate( slotType );
       			}
       		} 	
       }
       
       return null;
    }
    
    public QuestTypeBase GetQuestDef( string id )
    {
		for( int c = 0; c < m_questDefs.Count; c++ )
        {
        	if ( id == m_questDefs[c].GetQuestDefID() )
        	{
        		return m_questDefs[c];
        	}
        }
        
        return null;
    }
    
    public List<QuestSlot> GetQuestSlots()
    {
    	return m_questSlots;
    }
    
    public int GetNumActiveQuests()
    {
    	return m_numActiveQuests;
    }
    
    public int GetNumCompletedQuests()
    {
    	return m_numCompletedQuests;
    }
    
    public void SetActive( bool active ) 
    { 
    	m_active = active;
    }
    
    // inform quest system when player dies, to reset any quests that should be reset on death (e.g. coin collection)
    public void OnDeath()
    {
        if( m_active == true )
		{
	        for( int c = 0; c < m_questSlots.Count; c++ )
	        {
	        	QuestSlot slot = m_questSlots[c];
	        	QuestTypeBase quest = slot.GetQuest();
	        	// Resetting clears the instance's progress but leaves it in its slot with the same
	        	// target.
	        	if ( quest != null && quest.IsCompleted() == false && quest.IsResetOnDeath() == true )
		        {
		            quest.Reset();
		        }
	        }
	    }
    }
    
    private PTSerializableList<QuestTypeBase> m_questDefs;
    private List< QuestSlot > m_questSlots = new List< QuestSlot >();
	private int m_numActiveQuests;
    private int m_numCompletedQuests;
    private bool m_active = true;
}
