/*
 * Models one-off action quests, completed when a Complete event reports the matching action kind,
 * with extra target checks for codex entries and event tiers. Setting Complete also picks the
 * screen the player is sent to. The copying constructor carries the kind, target id, target value
 * and custom string into each instance. Descriptions use the custom string id when set, and
 * otherwise a fixed string per kind.
 */
using UnityEngine;

// Go and do X quest, complete when X completed

public class QuestTypeComplete : QuestTypeBase
{	
	public enum EComplete
	{
		PaintKnight,
		TakePicture,
		LearnCodex,
		PeriodicChallengeTop,
	}
	
	public QuestTypeComplete()
	{
		m_isQuestDef = true;
	}

	public QuestTypeComplete( QuestTypeComplete src, EQuestSlot slot) : base(src, slot)
	{
		m_complete = src.m_complete;
		m_targetID = src.m_targetID;
		m_targetValue = src.m_targetValue;
		m_stringID = src.m_stringID;
	}	
	
	public override QuestTypeBase Instantiate( EQuestSlot slot )
	{
		return new QuestTypeComplete(this, slot);
	}
	
	public override string GetFormattedDescription()
	{
		if (!string.IsNullOrEmpty(m_stringID))
		{
			return GameText.Get(m_stringID);
		}
		switch ( m_complete )
		{
		case EComplete.LearnCodex:
			return string.Format( GameText.Get( m_stringIDs[(int)m_complete] ), PTText.Get( "TextBlock_Codex", m_targetID ) );
		case EComplete.PeriodicChallengeTop:
			// Target value 1 to 5 maps to rank names at index 0 to 4.
			string tierName = GameText.Get( m_tierNames[(int)m_targetValue - 1] );
			return string.Format( GameText.Get( m_stringIDs[(int)m_complete] ), tierName );
		default:
			return GameText.Get( m_stringIDs[(int)m_complete] );
		}
	}
	
	public override string GetFormattedProgress()
	{
		return GameText.Get("STR_QUEST_NOT_COMPLETED");
	}

	public override bool IsQuestValid()
	{
		// Photo quests are offered only when the server enables photo sharing.
		return base.IsQuestValid() 
			&& (m_complete != EComplete.TakePicture || ServerSettingsInterface.GetInstance().GetBool("Sharing.PhotoSharing", false));
	}

	public override void HandleQuestEvent( EQuestEvent evt, object param1, object param2 )
	{
		if ( evt == EQuestEvent.Complete )
		{
			if ( param1 == null )
				return;
			
			// param1 carries the action kind as an integer matching EComplete.
			if ( (int)m_complete == (int)param1 )
			{
                if( m_complete == EComplete.LearnCodex )
                {
                    // For codex quests param2 is the learned entry id, which must equal the target
                    // id.
                    if( m_targetID == (string)param2 )
                    {
                        m_isCompleted = true;
                    }
                }
                else if( m_complete == EComplete.PeriodicChallengeTop )
                {
                    // Completes when the reported tier is at or below the target value; for
                    // example, target 3 accepts tiers 1, 2 and 3.
                    int tier = (int)param2;
                    if( m_targetValue >= tier )
                    {
                        m_isCompleted = true;
                    }
                }
                else
                {
				    m_isCompleted = true;
                }
			}
		}
	}

	public EComplete Complete
	{
		get{ return m_complete; }
		set
		{
			// Assigning the kind also sets m_screen, which the base copying constructor passes on
			// to each instance.
			m_complete = value;
			
			switch( m_complete )
			{
			case EComplete.PeriodicChallengeTop:
				m_screen = EScreen.PeriodicChallenge;
				break;
			case EComplete.LearnCodex:
				m_screen = EScreen.Codex;
				break;
			case EComplete.PaintKnight:
				m_screen = EScreen.Customisation;
				break;
			case EComplete.TakePicture:
				m_screen = EScreen.ViewKnight;
				break;
			}
		}
	}
	
	public float TargetValue
	{
		get{ return m_targetValue; }
		set{ m_targetValue = value; }
	}

	public string TargetID
	{
		get{ return m_targetID; }
		set{ m_targetID = value; }
	}

	public string StringID
	{
		get{ return m_stringID; }
		set{ m_stringID = value; }
	}
	
	protected EComplete m_complete;
	protected string m_targetID;
	protected float m_targetValue;
	protected string m_stringID;
	
	/// <summary>
	/// Indexed by EComplete value, so the order must match the enum.
	/// </summary>
	string[] m_stringIDs = new string[] { "STR_QUEST_COMPLETE_PAINT_KNIGHT", 
											"STR_QUEST_COMPLETE_TAKE_PICTURE",
											"STR_QUEST_COMPLETE_LEARN_CODEX",
											"STR_QUEST_COMPLETE_EVENT_TOP" };
	string[] m_tierNames = new string[] { "STR_RANK_1", "STR_RANK_2", "STR_RANK_3", "STR_RANK_4", "STR_RANK_5" };
}
