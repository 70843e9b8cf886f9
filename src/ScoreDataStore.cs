using System.Collections.Generic;

/// <summary>
/// Running score, kill and loot totals for the mission in progress, plus the last checkpoint
/// reached.
/// </summary>
public class ScoreDataStore
{
	//SCORE DATA
	public int m_score = 0;
	public float m_timeElapsed = 0.0f;

	public float m_xp = 0.0f;


	public int m_kills= 0;
	public int m_misses= 0;

	public float m_playerExpectedStopTime = 0.0f;
	public float m_playerActualStopTime = 0.0f;
	public int m_reviveCount = 0;

	//LOOT DROP
	public List<InventoryItem> m_loot = new List<InventoryItem>(); //our loot


	//CHECKPOINT DATA - Our last checkpoint spline position
	public string m_checkpointSpline = string.Empty;
	/// <summary>
	/// Any value below zero means no checkpoint has been saved; SetCheckpoint stores whatever index
	/// it is given without checking it.
	/// </summary>
	public int m_checkpointIdx = -1; //-1 is invalid and means no checkpoint

	public ScoreDataStore ()
	{
	}

	/// <summary>
	/// Copies every field of src into this store. The loot list keeps its own instance and is
	/// refilled, so later changes to src's list do not show up here, but the InventoryItem
	/// references inside it are shared.
	/// </summary>
	public void CopyFrom(ScoreDataStore src)
	{
		m_score = src.m_score;
		m_timeElapsed = src.m_timeElapsed;
		m_xp = src.m_xp;

		m_kills = src.m_kills;
		m_misses = src.m_misses;
		m_playerActualStopTime = src.m_playerActualStopTime;
		m_playerExpectedStopTime = src.m_playerExpectedStopTime;

		// Clear first so that copying into a store that already holds loot replaces that loot
		// instead of adding to it.
		m_loot.Clear();
		foreach(InventoryItem l in src.m_loot)
			m_loot.Add (l);

		m_checkpointSpline = src.m_checkpointSpline;
		m_checkpointIdx = src.m_checkpointIdx;
		// m_reviveCount is copied last; any field added to ScoreDataStore has to be added here too
		// or it will be dropped on copy.
		m_reviveCount = src.m_reviveCount;
	}

	//save our checkpoint
	public void SetCheckpoint(string splineName, int splinePoint)
	{
		m_checkpointSpline = splineName;
		m_checkpointIdx = splinePoint;
	}


}

/// <summary>
///  Stores results for current mission. Distilled from GameDataPlayerStats when we start the game, and when player dies.
/// </summary>
public class ScoreDataResults
{
	public int m_baseScore = 0;
	public int m_totalScore = 0;

	//TIME BONUS
	public int m_timeBonus = 0;
	public float m_timeDiffInSeconds = 0.0f; //difference between par time (using multiplier) to player's actual time
	public float m_timeBonusScale = 0.0f; //increases or decreases bonus based on difficulty
	public float m_actualTimePlayerStop = 0.0f;
	public float m_expectedTimePlayerToStop = 0.0f;
	public float m_patrolTimeBonusPercentage = 0.0f;

	//HEALTH BONUS
	public int m_healthBonus;
	public float m_healthBonusPercentage = 0.0f;

	//NEW HIGH SCORE
	public bool m_newHighScore = false;

	//Kills and Misses
	public int m_numKills = 0;
	public int m_numMisses = 0;

	//Experience	
	public int m_xpEarned = 0;
	public int m_levelBefore = 0;
	public int m_xpBefore = 0;
	public bool m_levelledUp = false;

	//Experience from Mission
	public int m_xpFromMission = 0;

	//Currency
	public int m_softCurrencyReward = 0;
	public int m_softCurrencySalvaged = 0;
	public int m_softCurrencyAwarded = 0;
	public float m_softCurrencySalvagedVIPAndConsumableMultiplier = 1.0f;
	public float m_softCurrencySalvagedRankMultiplier = 1.0f;
	public int m_softCurrencySalvagedBaseAmount = 0;
	public int m_hardCurrencyReward = 0;

	//PATROL RANK
	public PatrolRank m_patrolRank;

	//Time Elapsed
	public float m_timeElapsed = 0.0f;

	//Loot
	public List<InventoryItem> m_loot = new List<InventoryItem>();
	public bool m_bonusItemEarned = false;
	public ItemQuality m_bonusItemQuality = ItemQuality.Count;

	//NUM CRATES
	public int m_numCrates = 0;	//How many crates should player get this mission

	//Achieved Stars
	public int m_stars;

	//Stars with fraction value for UI
	public float m_starsWithFraction;

	//We newly obtained some stars this mission
	public int m_newStars;

	//Revive Count
	public int m_reviveCount;

	//Show Review game dialog
	public bool m_showReviewGameDialog;

	//first time going into results screen after a mission
	public bool m_firstTimeIntoResultsScreen;
}

//Data for displaying "xxx bonus"
public class ScoreDataEventPopup
{
	public EScoreEvent eventType = EScoreEvent.SwiftDeath; 
	public string text; //the text to display, has to be updated when count and level is updated
	public int level = 1;
	public int count = 1;
	public int score = 0; //the actual score gained for this event
	/// <summary>
	/// Zero marks a popup that has not been shown yet; the constructor always starts it at zero.
	/// </summary>
	public float displayTime = 0.0f; //0 is brand new event
	/// <summary>
	/// When several events are merged into this one, this decides whether it is still drawn.
	/// </summary>
	public bool show = true;  //used when accumulating events into this event, to toggle whether we should show this event or not

	/// <summary>
	/// A new popup always starts at count 1 and level 1, so its text carries no multiplier suffix.
	/// </summary>
	public ScoreDataEventPopup(EScoreEvent eventType, int score) 
	{
		this.score = score;
		count = 1;
		level = 1;
		this.eventType = eventType;
		displayTime = 0.0f;
		show = true;
		UpdateEventText();
	}

	//updates the text after level and count is updated
	public void UpdateEventText()
	{
		switch(eventType)
		{
		case EScoreEvent.SwiftDeath:
			text = GameText.Get("STRHUD_SCOREEVENT_SWIFTDEATH");
			break;
		case EScoreEvent.Execution:
			text = GameText.Get("STRHUD_SCOREEVENT_EXECUTION");
			break;
		case EScoreEvent.KillStreak:
			// The key takes the level as a suffix, so level 2 looks up
			// STRHUD_SCOREEVENT_KILLSTREAK2; every level used needs a matching text entry.
			text = GameText.Get( string.Format("STRHUD_SCOREEVENT_KILLSTREAK{0}", level));
			break;
		case EScoreEvent.KillBeforeSpawnUnits:
			text = GameText.Get("STRHUD_SCOREEVENT_KILLBEFORESPAWNUNITS");
			break;
		default:
			text = "ERROR!";
			break;
		}
		
		//multiplier
		if(count > 1)
			text = string.Format("{0} x{1}", text, count);
	}

}
