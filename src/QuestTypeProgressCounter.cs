/*
 * Tracks a quest goal measured against one player statistic (level, cumulative XP, stars plus
 * patrol medals, or gear score), either as a fixed goal or as a gain over the value when the quest
 * starts. A definition holds the counter kind and a min/max range; Instantiate hands it to the
 * copy constructor, which reads the player's current value as the baseline and picks the target.
 * IsCompleted refreshes the count through UpdateCount and latches completion once the target is
 * reached. Save and Load keep only the count, target and baseline.
 */
using UnityEngine;


public class QuestTypeProgressCounter : QuestTypeBase
{
	public enum EProgressCounter
	{
		LevelAbsolute,
		LevelRelative,
		XPRelative,
		XPRelativeWithoutDying,
		StarsAbsolute,
		StarsRelative,
		GearScoreAbsolute,
		GearScoreRelative
	}

	
	/// <summary>
	/// Definition settings, copied into each instance by the copy constructor and not saved by
	/// Save.
	/// </summary>
	protected EProgressCounter	m_counter;
	protected int				m_minCount;
	protected int				m_maxCount;

	/// <summary>
	/// Stat value when the instance was created (or reset), subtracted in UpdateCount for the XP
	/// and StarsRelative kinds.
	/// </summary>
	private int					m_initial;
	/// <summary>
	/// Progress value shown to the player and compared with m_target: the raw stat for absolute
	/// kinds and level/gear kinds, a gain for XP and StarsRelative.
	/// </summary>
	private int					m_count;
	private int					m_target;


	/// <summary>
	/// Marks the object as a definition; the counter kind and range are then set through the
	/// Counter, MinCount and MaxCount properties.
	/// </summary>
	public QuestTypeProgressCounter()
	{
		m_isQuestDef = true;
	}

	public QuestTypeProgressCounter( QuestSettings settings, EProgressCounter counter, int minCount, int maxCount ) : base( settings )
	{
		m_minCount	= minCount;
		m_maxCount	= maxCount;
		m_counter	= counter;
		Settings	= settings;

		m_isQuestDef = true;
	}

	/// <summary>
	/// Instance constructor: copies the definition's settings, then reads the player's current
	/// stats to set baseline, count and target for the chosen counter kind.
	/// </summary>
	public QuestTypeProgressCounter( QuestTypeProgressCounter	src, EQuestSlot slot ) : base( src, slot )
	{
		m_minCount	= src.m_minCount;
		m_maxCount	= src.m_maxCount;
		m_counter	= src.m_counter;

		GameDataPlayer	playerData	= GameData.GetInstance().GetPlayerData();
		
		switch ( m_counter )
		{
			case EProgressCounter.LevelAbsolute:
			{
				m_count		= m_initial	= playerData.GetCurrentLevel();
				m_target	= m_minCount;
				break;
			}
			case EProgressCounter.LevelRelative:
			{
				m_count		= m_initial	= playerData.GetCurrentLevel();
				// Target is the current level plus a generated amount, capped at the level cap: at
				// level 10 with a generated 3 the target is 13, but with a cap of 12 it becomes
				// 12.
				m_target	= m_count + GenerateTargetCount( m_minCount, m_maxCount, 0.075f );
				int				levelCap	= GameDataLevelling.GetPlayerLevelCap();
				m_target = Mathf.Min( m_target, levelCap );
				break;	
			}
			case EProgressCounter.XPRelativeWithoutDying:
			{
				// Count starts at 0 and UpdateCount measures the gain: with a baseline of 1000 XP
				// and 1250 later, the count is 250.
				m_initial	= playerData.GetTotalCumulativeXP();
				m_count		= 0;
				m_target	= GenerateTargetCount( m_minCount, m_maxCount, 0.075f );

				// Only this kind sets the reset-on-death flag; Reset restarts its baseline while
				// the target is not yet met.
				m_resetOnDeath = true;
				break;
			}
			case EProgressCounter.XPRelative:
			{
				m_initial	= playerData.GetTotalCumulativeXP();
				m_count		= 0;
				m_target	= GenerateTargetCount( m_minCount, m_maxCount, 0.075f );
				break;
			}
			case EProgressCounter.StarsAbsolute:
			{
				// The absolute star count adds patrol medals to stars, and UpdateCount uses the
				// same sum.
				m_initial	= m_count = GameDataUnlocking.GetCurrentTotalStars() + GameDataUnlocking.GetPatrolMedalCount();
				m_target	= m_minCount;
				break;
			}
			case EProgressCounter.StarsRelative:
			{
				m_initial	= GameDataUnlocking.GetCurrentTotalStars() + GameDataUnlocking.GetPatrolMedalCount();
				m_count		= 0;
				m_target	= GenerateTargetCount( m_minCount, m_maxCount, 0.075f );
				// The cap uses the maximum possible stars alone, without medals.
				m_target	= Mathf.Min( m_target, GameDataUnlocking.GetMaxPossibleStars() );

				break;
			}
			case EProgressCounter.GearScoreAbsolute:
			{
				m_initial	= m_count = playerData.GetGearScore();
				m_target	= m_minCount;
				break;
			}
			case EProgressCounter.GearScoreRelative:
			{
				// Gear score target is a gain on top of the current score: score 200 plus a
				// generated 15 gives 215.
				m_initial	= m_count = playerData.GetGearScore();
				m_target	= m_count + GenerateTargetCount( m_minCount, m_maxCount, 0.075f );
				break;
			}
		}
	}

	/// <summary>
	/// Indexed by (int)m_counter, so entries must follow the enum order.
	/// </summary>
	static string[]	s_aDescriptionStrings = 
	{
		"STR_QUEST_PROGRESSCOUNTER_LEVELABSOLUTE_DESC"		,
		"STR_QUEST_PROGRESSCOUNTER_LEVELRELATIVE_DESC"		,
		"STR_QUEST_PROGRESSCOUNTER_XPRELATIVE_DESC"			,
		"STR_QUEST_PROGRESSCOUNTER_XPRELATIVE_WITHOUT_DYING_DESC",
		"STR_QUEST_PROGRESSCOUNTER_STARSABSOLUTE_DESC"		,
		"STR_QUEST_PROGRESSCOUNTER_STARSRELATIVE_DESC"		,
		"STR_QUEST_PROGRESSCOUNTER_GEARSCOREABSOLUTE_DESC"	,
		"STR_QUEST_PROGRESSCOUNTER_GEARSCORERELATIVE_DESC"
	};

	/// <summary>
	/// The two XP kinds use the same progress key, so both show gain against target the same way.
	/// </summary>
	static string[]	s_aProgressStrings = 
	{
		"STR_QUEST_PROGRESSCOUNTER_LEVELABSOLUTE_PROGRESS"		,
		"STR_QUEST_PROGRESSCOUNTER_LEVELRELATIVE_PROGRESS"		,
		"STR_QUEST_PROGRESSCOUNTER_XPRELATIVE_PROGRESS"			,
		"STR_QUEST_PROGRESSCOUNTER_XPRELATIVE_PROGRESS"			,
		"STR_QUEST_PROGRESSCOUNTER_STARSABSOLUTE_PROGRESS"		,
		"STR_QUEST_PROGRESSCOUNTER_STARSRELATIVE_PROGRESS"		,
		"STR_QUEST_PROGRESSCOUNTER_GEARSCOREABSOLUTE_PROGRESS"	,
		"STR_QUEST_PROGRESSCOUNTER_GEARSCORERELATIVE_PROGRESS"
	};
	
	public override QuestTypeBase Instantiate(EQuestSlot slot)
	{
		return new QuestTypeProgressCounter( this, slot );
	}

	/// <summary>
	/// Rejects a counter kind when the player is too close to its limit: with a level cap of 30,
	/// level quests need level 27 or lower and XP quests need level 25 or lower.
	/// </summary>
	public override bool IsQuestValid()
	{
		if ( base.IsQuestValid() )
		{
			GameDataPlayer	playerData	= GameData.GetInstance().GetPlayerData();
		
			switch ( m_counter )
			{
				case EProgressCounter.LevelAbsolute:
				case EProgressCounter.LevelRelative:
				{	
					if ( playerData.GetCurrentLevel() > (GameDataLevelling.GetPlayerLevelCap() - 3) )
					{
						return false;
					}
					break;
				}	
				case EProgressCounter.XPRelative:
				case EProgressCounter.XPRelativeWithoutDying:
				{
					if ( playerData.GetCurrentLevel() > (GameDataLevelling.GetPlayerLevelCap() - 5) )
					{
						return false;
					}
					break;
				}
				case EProgressCounter.StarsAbsolute:
				case EProgressCounter.StarsRelative:
				{
					// Compares stars without patrol medals against the maximum minus 10.
					if ( GameDataUnlocking.GetCurrentTotalStars() > GameDataUnlocking.GetMaxPossibleStars() - 10 )
					{
						return false;
					}
					break;
				}
				case EProgressCounter.GearScoreAbsolute:
				case EProgressCounter.GearScoreRelative:
				{
					// Gear score quests are offered only below the level cap.
					if ( playerData.GetCurrentLevel() >= GameDataLevelling.GetPlayerLevelCap() )
					{
						return false;
					}
					break;
				}
			}

			return true;
		}
		return false;
	}

	/**
	Format the quest description according to the type of quest and its specific counter/target/progress
	**/
	public override string GetFormattedDescription()
	{
		// The description key receives only the target as its single format argument.
		return string.Format( GameText.Get( s_aDescriptionStrings[(int)m_counter] ), m_target );
	}

	public override string GetFormattedProgress()
	{
		// The progress key receives the count first and the target second.
		return string.Format( GameText.Get( s_aProgressStrings[(int)m_counter] ), m_count, m_target );
	}


	public override float GetProgressBarValue()
	{
		float	value = 0.0f;
		switch ( m_counter )
		{
			case EProgressCounter.LevelAbsolute:
			case EProgressCounter.LevelRelative:
			case EProgressCounter.XPRelative:
			case EProgressCounter.XPRelativeWithoutDying:
			case EProgressCounter.StarsAbsolute:
			case EProgressCounter.StarsRelative:
			case EProgressCounter.GearScoreAbsolute:
			case EProgressCounter.GearScoreRelative:
			{
				// Ratio of count to target, clamped to 0..1 below: a count of 3 with a target of 4
				// gives 0.75, and a count of 5 gives 1.
				value = (float)m_count / (float)m_target; break;
			}
		}

		value = Mathf.Clamp( value, 0, 1);
		return value;
	}

	public override bool IsCompleted()
	{
		// Once completed the flag stays set and UpdateCount is no longer called, so the count
		// stays at its value at completion.
		if ( !m_isCompleted )
		{
			UpdateCount();
			if ( m_count >= m_target )
			{
				// Force completion
				m_isCompleted = true;
			}
		}
		return m_isCompleted;
	}

	/// <summary>
	/// Refreshes m_count from live player data so that it matches the meaning chosen in the copy
	/// constructor for each kind.
	/// </summary>
	private void UpdateCount()
	{
		GameData		gameData	= GameData.GetInstance();
		GameDataPlayer	playerData	= gameData.GetPlayerData();

		switch ( m_counter )
		{
			case EProgressCounter.LevelAbsolute:
			case EProgressCounter.LevelRelative:
			{
				m_count = playerData.GetCurrentLevel();
				m_count = playerData.GetCurrentLevel();
				break;
			}
			case EProgressCounter.XPRelative:
			case EProgressCounter.XPRelativeWithoutDying:
			{
				m_count = playerData.GetTotalCumulativeXP() - m_initial;
				break;
			}
			case EProgressCounter.StarsAbsolute:
			{
				m_count = GameDataUnlocking.GetCurrentTotalStars() + GameDataUnlocking.GetPatrolMedalCount();
				break;
			}
			case EProgressCounter.StarsRelative:
			{
				// Gain in stars plus medals since the baseline was taken.
				m_count = (GameDataUnlocking.GetCurrentTotalStars() + GameDataUnlocking.GetPatrolMedalCount()) - m_initial;
				break;
			}
			case EProgressCounter.GearScoreAbsolute:
			case EProgressCounter.GearScoreRelative:
			{
				if ( gameData.GetActiveKnightState() == gameData.GetMainKnightState() )	// unequipping during the quest goes back into the same recorded score so it is possible to do this trivially - only count gear scores while wearing main
				{
					m_count = playerData.GetGearScore();
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Beyond the base reset, only XPRelativeWithoutDying changes state here.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		GameDataPlayer		playerData = GameData.GetInstance().GetPlayerData();

		switch( m_counter )
		{
			case EProgressCounter.XPRelativeWithoutDying:
			{
				// An unmet XP goal restarts from zero with the current XP as the new baseline; a
				// met goal keeps its count.
				if ( m_count < m_target )
				{
					m_count = 0;
					m_initial = playerData.GetTotalCumulativeXP();
				}
				break;
			}
		}
	}

	public override int GetTargetCount()
	{
		return m_target;
	}	

	/// <summary>
	/// Any key missing from the store reads as 0; the counter kind and range come from
	/// construction, not from storage.
	/// </summary>
	public override void Load( PTKeyValueStore kvs, string prefix )
	{
		m_count		= kvs.GetInt( prefix + ".count", 0 );
		m_target	= kvs.GetInt( prefix + ".target", 0 );
		m_initial	= kvs.GetInt( prefix + ".initial", 0 );
	}

	public override void Save( PTKeyValueStore kvs, string prefix )
	{
		kvs.SetInt( prefix + ".count", m_count );
		kvs.SetInt( prefix + ".target", m_target );
		kvs.SetInt( prefix + ".initial", m_initial );
	}

	/// <summary>
	/// Setters let a definition built with the parameterless constructor be configured.
	/// </summary>
	public EProgressCounter Counter
	{
		set { m_counter = value; }
		get { return m_counter; }
	}

	public int MinCount
	{
		set { m_minCount = value; }
		get { return m_minCount; }
	}

	public int MaxCount
	{
		set { m_maxCount = value; }
		get { return m_maxCount; }
	}

}
