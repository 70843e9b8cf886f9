/*
 * Models counting quests: each instance counts occurrences of one event type and completes when
 * the count reaches a target. The target is rolled when Instantiate creates an instance, from the
 * definition's min/max range via GenerateTargetCount. Count and target are saved and loaded under
 * the slot's prefix, so a restored quest keeps both.
 */
using UnityEngine;

// Go and do X because X, counter that increases which does quest complete

public class QuestTypeEventCounter: QuestTypeBase
{
	public QuestTypeEventCounter()
	{
		m_isQuestDef = true;
	}

	public QuestTypeEventCounter( QuestSettings settings, EQuestEvent evt, int minCount, int maxCount, string descString, string progressString ) : base(settings)
	{
		m_minCount = minCount;
		m_maxCount = maxCount;
		m_evt = evt;
		m_progressStringID = progressString;
		m_descriptionStringID = descString;
		this.Settings = settings;
		m_isQuestDef = true;
	}
	
	public QuestTypeEventCounter( QuestTypeEventCounter src, EQuestSlot slot) : base(src, slot)
	{
		m_minCount = src.m_minCount;
		m_maxCount = src.m_maxCount;
		m_evt = src.m_evt ;
		m_progressStringID = src.m_progressStringID;
		m_descriptionStringID = src.m_descriptionStringID;
		m_count = 0;
		// The target is fixed per instance at creation, with a swing of ±0.075 on the level
		// fraction.
		m_target = GenerateTargetCount( m_minCount, m_maxCount, 0.075f );
	}	
	
	public override QuestTypeBase Instantiate( EQuestSlot slot )
	{
		return new QuestTypeEventCounter(this, slot);
	}

	public override bool IsQuestValid()
	{
		if ( base.IsQuestValid() == false )
			return false;
			
		return true;
	}
	
	public override string GetFormattedDescription()
	{
		return string.Format( GameText.Get( m_descriptionStringID ), m_target );
	}

	public override string GetFormattedProgress()
	{
		return string.Format( GameText.Get( m_progressStringID ), m_count, m_target );
	}
	
	public override float GetProgressBarValue()
	{
		// Example: a count of 3 with a target of 10 gives 0.3.
		float ret = (float)m_count / (float)m_target;
		return ret;
	}
	
	public override void HandleQuestEvent( EQuestEvent evt, object param1, object param2 )
	{
		// Event parameters are ignored; any matching event adds one.
		if ( evt == m_evt )
		{
			m_count++;
			if ( m_count >= m_target )
			{
				m_isCompleted = true;
			}
		}
	}
	
	public override void Load( PTKeyValueStore kvs, string prefix )
	{
		m_count = kvs.GetInt( prefix + ".count", 0 );
		// Loading replaces the target rolled at creation with the saved one.
		m_target = kvs.GetInt( prefix + ".target", 0 );
	}
	
	public override void Save( PTKeyValueStore kvs, string prefix )
	{
		kvs.SetInt( prefix + ".count", m_count );
		kvs.SetInt( prefix + ".target", m_target );
	}

	public override void Reset() 
	{
		base.Reset();
		// The target is kept, so a reset on death restarts the count toward the same goal.
		m_count = 0; 
	}
	
	public override int GetTargetCount() { return m_target; }

	public EQuestEvent QuestEvent
	{
		get{ return m_evt; }
		set{ m_evt = value; }
	}

	public string ProgressStringID
	{
		get{ return m_progressStringID; }
		set{ m_progressStringID = value; }
	}

	public string DescriptionStringID
	{
		get{ return m_descriptionStringID; }
		set{ m_descriptionStringID = value; }
	}

	public int MinCount
	{
		get{ return m_minCount; }
		set{ m_minCount = value; }
	}

	public int MaxCount
	{
		get{ return m_maxCount; }
		set{ m_maxCount = value; }
	}

	protected EQuestEvent m_evt;
	protected string m_progressStringID;
	protected string m_descriptionStringID;
	protected int m_minCount;
	protected int m_maxCount;
	protected int m_count;
	protected int m_target;
}
