/*
 * Tracks the player's score during a level and turns it into end-of-level results and rewards. A
 * singleton, created lazily, keeps running totals in a ScoreDataStore: score, kills, misses, XP,
 * elapsed time, stop times, loot and checkpoint. Beside it, a combo multiplier (a level plus a 0–1
 * bar), a kill-streak counter and a queue of score popups advance each frame in Process. Kill and
 * other score events pass through ScoreEvent into ScoreEvent_Standard (bar growth, base score, XP)
 * or ScoreEvent_Bonus (scaled score plus popup). OnLevelStarted must run before any event, because
 * it loads the score definitions and stat tracker. OnLevelEnded builds a ScoreDataResults, then
 * pays currency, XP and loot, fires quests, achievements and analytics, and saves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public class ScoreData
{
    /// <summary>
    /// Display time for the head popup when other popups are waiting behind it, so a queue drains
    /// faster.
    /// </summary>
    private const float k_minScorePopupDuration = 2.5f;
    /// <summary>
    /// Display time for the head popup when it is the only one queued.
    /// </summary>
    private const float k_idealScorePopupDuration = 4.0f;

    /// <summary>
    /// Created and initialised on the first GetInstance call.
    /// </summary>
    private static ScoreData s_instance = null;

	static TalroLor s_Log = TalroLor.Create("ScoreData");

    // Temporary data
    private ScoreDataStore m_currentData = new ScoreDataStore();

    /// <summary>
    /// Snapshot of m_currentData taken at each checkpoint; OnLevelStarted copies it back when
    /// restarting from a checkpoint.
    /// </summary>
    private ScoreDataStore m_checkpointData = new ScoreDataStore();

    /// <summary>
    /// Stays null until the first OnLevelEnded. A checkpoint restart in OnLevelStarted reads its
    /// loot and revive count, so these come from the most recent level end.
    /// </summary>
    private ScoreDataResults m_results = null;

    // Constant data
    private ScoreDefs m_scoreDefs = null;
    /// <summary>
    /// Assigned in OnLevelStarted; Kill and KillStreak events increment stats on it, and
    /// ProcessAchievements reads its totals.
    /// </summary>
    private GameDataStatTracker m_statTracker = null;

    // Current state data
    private int m_multiplierLevel = 0;
    /// <summary>
    /// Highest multiplier level since the last ResetMultiplier; the combo achievement fires only
    /// when this rises.
    /// </summary>
    private int m_hReachedMultiplierLevel = 0;
    /// <summary>
    /// Filling it raises the level and empties it. Draining it to zero lowers the level and refills
    /// it to 1, so each lost level costs one full bar.
    /// </summary>
    private float m_multiplierBar = 0.0f;    // In the range [0 - 1]

    /// <summary>
    /// While positive, the bar does not decay and the decay ramp restarts from zero.
    /// </summary>
    private float m_multiplierFreezeTimer = 0.0f;

    /// <summary>
    /// Only the head entry is timed by Process; AddEventPopup merges repeats of an event type into
    /// its existing entry.
    /// </summary>
    private List<ScoreDataEventPopup> m_popupList = new List<ScoreDataEventPopup>();

    // Multiplier values
    private int[] m_multiplierValues = new int[] {1, 2, 4, 6, 8};
    /// <summary>
    /// Per-level divisor for bar increments. An increment of 0.5 at level 2 (size 2.0) adds 0.25 of
    /// a bar, so higher levels need more events.
    /// </summary>
    private float[] m_multiplierBarSizes = new float[] {1.0f, 1.5f, 2.0f, 2.5f, 3.0f};

    /// <summary>
    /// Seconds for the decay speed to ramp from 0 to full after a freeze ends. OnLevelStarted
    /// replaces this default and the rate from the scoring params.
    /// </summary>
    private float m_multiplierDecayAccTime = 2.0f;
    /// <summary>
    /// Bar units lost per second at full decay speed. With acc time 2 and rate 0.5, one second
    /// after a freeze the bar drains at 0.25 per second.
    /// </summary>
    private float m_multiplierDecayRate = 0.5f;
    /// <summary>
    /// Ramp factor in [0, 1], reset to 0 on every frame the multiplier is frozen.
    /// </summary>
    private float m_multiplierDecaySpeed = 0.0f;

    // Kill streak data
    private float m_killStreakTimer = 0.0f;
    /// <summary>
    /// 1-based index of the last threshold reached in m_killStreakValues; 0 means none.
    /// </summary>
    private int m_currentKillStreakLevel = 0;
    private int m_currentKillStreak = 0;
    /// <summary>
    /// Streak counts that trigger KillStreak events. A match must be exact, so the 10th kill gives
    /// level 2 and kills past 20 trigger nothing more.
    /// </summary>
    private int[] m_killStreakValues = new int[] { 5, 10, 15, 20 };
    /// <summary>
    /// Seconds allowed between kills before the streak resets; each kill restarts the timer.
    /// </summary>
    private float m_killStreakTimeOut = 1.5f;

    // Patrols and periodic mission constants
    private List<int> m_healthPercentagePointValues = null;
    /// <summary>
    /// Patrol thresholds from CoreValues, read in Init and used by GetPatrolRank to score kill
    /// percentage.
    /// </summary>
    private List<int> m_killsPercentagePointValues = null;
    private List<float> m_timeDiffPercentagePointValues = null;
    /// <summary>
    /// Upper point limit for each of ranks 1 to 4; any higher total is rank 5.
    /// </summary>
    private List<int> m_pointRequiredForRank = null;
    /// <summary>
    /// Indexed by the int value of a PatrolRank to scale salvaged soft currency.
    /// </summary>
    private List<float> m_softCurrencyRankMultiplier = null;
    
    /// <summary>
    /// One builder reused by every FormatTimeString call and cleared at the start of each call;
    /// callers get a new string from ToString.
    /// </summary>
    private static readonly StringBuilder s_formatTimeString = new StringBuilder();

    /// <summary>
    /// Lazy singleton; Init runs once, when the instance is first created.
    /// </summary>
    public static ScoreData GetInstance()
    {
        if (s_instance == null)
        {
            s_instance = new ScoreData();
            s_instance.Init();
        }

        return s_instance;
    }

    /// <summary>
    /// Reads the patrol ranking and reward lists from CoreValues; GetPatrolRank and OnLevelEnded
    /// index into them.
    /// </summary>
    public void Init()
    {
        m_pointRequiredForRank = CoreValues.Get().Patrols.PointsForRank;
        m_softCurrencyRankMultiplier = CoreValues.Get().Patrols.SoftCurrencyMult;
        m_healthPercentagePointValues = CoreValues.Get().Patrols.BonusHealthPercentage;
        m_killsPercentagePointValues = CoreValues.Get().Patrols.BonusKillsPercentage;
        m_timeDiffPercentagePointValues = CoreValues.Get().Patrols.BonusTimeDiffPercentage;
    }

    /// <summary>
    /// Advances per-frame state in this order: elapsed time, multiplier decay or freeze,
    /// kill-streak expiry, then the head popup's display time.
    /// </summary>
    public void Process(float timeStep)
    {
        m_currentData.m_timeElapsed += timeStep;

        // A freeze pauses decay and zeroes the ramp, so decay starts slowly again once it ends.
        if (m_multiplierFreezeTimer > 0.0f)
        {
            m_multiplierDecaySpeed = 0.0f;
            m_multiplierFreezeTimer = Mathf.Max(0.0f, m_multiplierFreezeTimer - timeStep);
        }
        else
        {
            // Speed climbs by timeStep / accTime up to 1. The bar loses timeStep × speed × rate
            // and is clamped at 0.
            m_multiplierDecaySpeed = Mathf.Min(1.0f, m_multiplierDecaySpeed + timeStep / m_multiplierDecayAccTime);
            float decayRate = m_multiplierDecaySpeed * m_multiplierDecayRate;
            m_multiplierBar = Mathf.Max(0.0f, m_multiplierBar - timeStep * decayRate);

            // An empty bar drops one level and refills to full; at level 0 it stays empty.
            if (m_multiplierBar <= 0.0f)
            {
                if (m_multiplierLevel > 0)
                {
                    m_multiplierLevel--;
                    m_multiplierBar = 1.0f;
                }
            }
        }

        // Once the timer runs out, the streak count and level both return to zero.
        if (m_killStreakTimer > 0.0f)
        {
            m_killStreakTimer = Mathf.Max(0.0f, m_killStreakTimer - timeStep);

            if (m_killStreakTimer <= 0.0f)
            {
                m_currentKillStreak = 0;
                m_currentKillStreakLevel = 0;
            }
        }

        // Only the head popup counts time. It gets 4 s when alone, or 2.5 s when more are queued.
        if (m_popupList.Count > 0)
        {
            ScoreDataEventPopup sdep = m_popupList[0];
            if (sdep.show)
            {
                sdep.displayTime += timeStep;
                float fMaxTime = k_idealScorePopupDuration;
                if (m_popupList.Count > 1)
                {
                    fMaxTime = k_minScorePopupDuration;
                }
                if (sdep.displayTime > fMaxTime)
                {
                    // This only hides the entry; it stays at the head until PopScorePopup removes
                    // it.
                    sdep.show = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns the head of the popup queue, or null when the queue is empty.
    /// </summary>
    public ScoreDataEventPopup GetCurrentScoreEventPopup()
    {
        if (m_popupList.Count > 0)
        {
            return m_popupList[0];
        }
        return null;
    }

    /// <summary>
    /// Removes the head popup; does nothing on an empty queue.
    /// </summary>
    public void PopScorePopup()
    {
        if (m_popupList.Count > 0)
        {
            m_popupList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Overwrites the running score; it does not add to it.
    /// </summary>
    public void SetScore(int score)
    {
        m_currentData.m_score = score;
    }

    /// <summary>
    /// Loads score definitions and decay parameters, then replaces the store. A checkpoint restart
    /// copies the snapshot, then takes loot and revive count from the last results instead.
    /// </summary>
    public void OnLevelStarted(bool restartingFromCheckpoint = false)
    {
        m_scoreDefs = GameData.GetInstance().GetScoreDefs();
        m_statTracker = GameData.GetInstance().GetStatTracker();
        
        m_multiplierDecayAccTime = m_scoreDefs.GetScoringParams().m_multiplierDecayAccTime;
        m_multiplierDecayRate = m_scoreDefs.GetScoringParams().m_multiplierDecayRate;

        // Clear temporary data
        m_currentData = new ScoreDataStore();

        if (restartingFromCheckpoint)
        {
            m_currentData.CopyFrom(m_checkpointData);

            // Loot and revives come from the run that just ended, not from the checkpoint
            // snapshot.
            m_currentData.m_loot = m_results.m_loot;
            m_currentData.m_reviveCount = m_results.m_reviveCount;
        }

        // The multiplier and streak are not in the snapshot, so every start, including a
        // checkpoint restart, begins at level 0 with no streak.
        ResetMultiplier();
        ResetKillStreak();
    }

    /// <summary>
    /// SetCheckpoint must run before the copy so the snapshot holds the checkpoint it was taken at.
    /// </summary>
    public void OnCheckpointReached(string splineName, int splinePoint)
    {
        m_currentData.SetCheckpoint(splineName, splinePoint);
        m_checkpointData.CopyFrom(m_currentData);
    }

    /// <summary>
    /// Also clears the highest reached level, so combo achievements can fire again in the next
    /// level.
    /// </summary>
    private void ResetMultiplier()
    {
        m_multiplierLevel = 0;
        m_hReachedMultiplierLevel = 0;
        m_multiplierBar = 0.0f;
    }

    private void ResetKillStreak()
    {
        m_currentKillStreak = 0;
        m_currentKillStreakLevel = 0;
        m_killStreakTimer = 0.0f;
    }

    /// <summary>
    /// Unknown score defs are ignored entirely, with no kill, streak or popup. The kill count rises
    /// only for defs flagged m_killTotal. A null attackable gives enemy level 0, which earns no XP.
    /// </summary>
    public void OnAttackableKilled(AttackableObject attackable, string scoreDef, float fTimeAlive)
    {
        ScoreDef sd = m_scoreDefs.Get(scoreDef);
        if (sd != null)
        {
            if (sd.m_killTotal)
            {
                m_currentData.m_kills++;
            }

            ScoreEvent(EScoreEvent.Kill, sd, attackable != null ? attackable.GetLevel() : 0);

            // A threshold of 0 disables the swift-death bonus; otherwise a target killed before
            // the threshold earns it.
            if ( sd.m_swiftDeathTime > 0.0f && fTimeAlive < sd.m_swiftDeathTime )
            {
                ScoreEvent( EScoreEvent.SwiftDeath, sd );
            }

            // A spawner target killed before it finished spawning earns an extra bonus; a null
            // attackable skips this check.
            BehaviourHandlerSpawnUnits behaviourUnit = null;
            if(attackable != null)
                behaviourUnit = attackable.GetComponent<BehaviourHandlerSpawnUnits>();

			if (null != behaviourUnit)
			{
				if (!behaviourUnit.HasFinishedSpawning())
				{
					ScoreEvent(EScoreEvent.KillBeforeSpawnUnits, sd);
				}
			}

            // KillStreak bonus
            m_currentKillStreak++;
            // Every kill restarts the timeout, so the streak lasts as long as kills keep coming
            // within 1.5 s.
            m_killStreakTimer = m_killStreakTimeOut;

            // At most one threshold can match a given count, so each level fires once per streak.
            for (int i = 0; i < m_killStreakValues.Length; i++)
            {
                if (m_currentKillStreak == m_killStreakValues[i])
                {
                    m_currentKillStreakLevel = (i + 1);
                    // Looks up a score def named after the level, such as "KillStreak2". The
                    // string overload ignores a name with no def.
                    ScoreEvent(EScoreEvent.KillStreak, string.Format("KillStreak{0}", m_currentKillStreakLevel));
                    // Reaching the last threshold, 20 kills, also raises the Massacre quest event
                    // and achievement.
                    if (i == (m_killStreakValues.Length - 1))
                    {
                        GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Massacre);

                        AchievementManager.GetInstance().OnMassacre();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unknown ids are ignored; known ones go to the ScoreDef overload.
    /// </summary>
    public void ScoreEvent(EScoreEvent eventType, string scoreDefID)
    {
        ScoreDef sd = m_scoreDefs.Get(scoreDefID);
        if (sd != null)
        {
            ScoreEvent(eventType, sd);
        }
    }

    /// <summary>
    /// Kill and Melee/DropCombo go to ScoreEvent_Standard; only Kill passes the enemy level, so
    /// only kills earn XP. The bonus types go to ScoreEvent_Bonus with their scale. Event types not
    /// listed here do nothing.
    /// </summary>
    public void ScoreEvent(EScoreEvent eventType, ScoreDef sd, int enemyLevel = 0)
    {
        switch (eventType)
        {
			case EScoreEvent.Kill:
				// Kill and KillStreak bump the def's stat when it names one.
				if (sd.m_statID != string.Empty)
				{
					m_statTracker.Increment(sd.m_statID, 1);
				}

				ScoreEvent_Standard(eventType, sd, enemyLevel);
				break;

			case EScoreEvent.Melee:
			case EScoreEvent.DropCombo:
				ScoreEvent_Standard(eventType, sd);
				break;

			case EScoreEvent.SwiftDeath:
				ScoreEvent_Bonus(eventType, sd, m_scoreDefs.ScoringParams.m_swiftDeathBonusScale, 0);
				break;

			case EScoreEvent.Execution:
				ScoreEvent_Bonus(eventType, sd, m_scoreDefs.ScoringParams.m_executionBonusScale);
				break;

            case EScoreEvent.KillStreak:
                if (sd.m_statID != string.Empty)
                {
                    m_statTracker.Increment(sd.m_statID, 1);
                }
                // Passes the current streak level so the popup can show it.
                ScoreEvent_Bonus(eventType, sd, 1.0f, m_currentKillStreakLevel);
                break;

			case EScoreEvent.KillBeforeSpawnUnits:
				ScoreEvent_Bonus(eventType, sd, m_scoreDefs.ScoringParams.m_killBeforeSpawnUnitsBonusScale);
				break;
        }
    }

    /// <summary>
    /// Adds a score without touching the bar: round(baseScore × current multiplier × scale), e.g.
    /// 100 × 4 × 0.5 = 200 at level 2. Also queues or merges a popup. A base score of 0 or less
    /// does nothing.
    /// </summary>
    public void ScoreEvent_Bonus(EScoreEvent eventType, ScoreDef sd, float fScale = 1.0f, int level = 0)
    {
        if (sd != null)
        {
            if (sd.m_baseScore > 0.0f)
            {
                int fMultiplier = m_multiplierValues[m_multiplierLevel];
                int iScore = Mathf.RoundToInt(sd.m_baseScore * fMultiplier * fScale);
                m_currentData.m_score += iScore;

                AddEventPopup(eventType, iScore, level);
            }
        }
    }

    /// <summary>
    /// Moves the bar by the def's increment, extends any freeze, adds baseScore × multiplier, and
    /// adds level-scaled XP. Unlike the bonus path it queues no popup.
    /// </summary>
    public void ScoreEvent_Standard(EScoreEvent eventType, ScoreDef sd, int enemyLevel = 0)
    {
        if (sd != null)
        {
            if (sd.m_multiplierIncrement > 0.0f)
            {
                // Divided by the current level's bar size; an increment of 0.6 at level 1 (size
                // 1.5) adds 0.4.
                m_multiplierBar += sd.m_multiplierIncrement / m_multiplierBarSizes[m_multiplierLevel];
                // A full bar moves up one level and empties, and any amount past 1 is lost. At the
                // top level (×8) the bar stays at 1.
                if (m_multiplierBar >= 1.0f)
                {
                    m_multiplierBar = 1.0f;
                    if (m_multiplierLevel < m_multiplierValues.Length - 1)
                    {
                        m_multiplierLevel++;
                        m_multiplierBar = 0.0f;

                        // Only a level above any reached since the last reset reports the combo
                        // value to achievements.
                        if (m_multiplierLevel > m_hReachedMultiplierLevel)
                        {
                            m_hReachedMultiplierLevel = m_multiplierLevel;
                            AchievementManager.GetInstance().OnCombo(m_multiplierValues[m_multiplierLevel]);
                        }
                    }
                }
            }
            else if (sd.m_multiplierIncrement < 0.0f)
            {
                // Removal is not divided by bar size and can cross levels. At level 2 with bar
                // 0.3, an increment of -0.8 takes 0.3 and drops to level 1 with a full bar, then
                // takes 0.5, leaving 0.5.
                float fToRemove = -sd.m_multiplierIncrement;
                while (fToRemove > 0.0f && (m_multiplierLevel > 0 || m_multiplierBar > 0.0f))
                {
                    float fBarRemain = Mathf.Min(m_multiplierBar, fToRemove);
                    fToRemove -= fBarRemain;
                    m_multiplierBar -= fBarRemain;

                    if (m_multiplierBar <= 0.0f)
                    {
                        if (m_multiplierLevel > 0)
                        {
                            // Lower level increment
                            m_multiplierBar = 1.0f;
                            m_multiplierLevel--;
                        }
                    }
                }
            }

            // Freezes extend but never shorten: the longer of the remaining time and this def's
            // time wins.
            m_multiplierFreezeTimer = Mathf.Max(m_multiplierFreezeTimer, sd.m_multiplierFreezeTime);
            
            if (sd.m_baseScore > 0.0f)
            {
                // Uses the level after this event's bar change, so the event that raises the level
                // already scores at the new multiplier; base 50 at level 1 gives 100.
                int fMultiplier = m_multiplierValues[m_multiplierLevel];
                int fScore = sd.m_baseScore * fMultiplier;

                m_currentData.m_score += fScore;
            }

            // XP needs a positive enemy level and def XP, and is scaled by that level's kill XP
            // factor. It builds up as a float and is rounded in CalculateResultsOnSuccess.
            if (enemyLevel > 0 && sd.m_xp > 0)
            {
                EnemyLevelScaling enemyLevelData = GameData.GetInstance().GetLevellingData().GetEnemyScalingData(enemyLevel);
                float xpScale = enemyLevelData.fKillXPScale;
                float xpToAdd = sd.m_xp * xpScale;

                m_currentData.m_xp += xpToAdd;
            }
        }
    }

    /// <summary>
    /// Looks anywhere in the queue for an entry of the same type. On a match it adds the score,
    /// restarts display time and refreshes the text. A higher level replaces the level and resets
    /// count to 1; otherwise count goes up. Without a match it appends a new entry.
    /// </summary>
    private void AddEventPopup(EScoreEvent eventType, int score, int level = 0)
    {
        for (int i = 0; i < m_popupList.Count; i++)
        {
            ScoreDataEventPopup sdep = m_popupList[i];
            if (sdep.eventType == eventType)
            {
                if (level > sdep.level)
                {
                    sdep.level = level;
                    sdep.count = 1;
                    sdep.score += score;
                    sdep.displayTime = 0.0f;

                    // Update localized text
                    sdep.UpdateEventText();
                }
                else
                {
                    sdep.count++;
                    sdep.score += score;
                    sdep.displayTime = 0.0f;

                    // Update localized text
                    sdep.UpdateEventText();
                }
                
                return;
            }
        }

        ScoreDataEventPopup popup = new ScoreDataEventPopup(eventType, score);
        m_popupList.Add(popup);
    }

    public void FreezeMultiplierForCutscene()
    {
        // Extends the current freeze to at least the post-cutscene time and never shortens it.
        m_multiplierFreezeTimer = Mathf.Max(m_multiplierFreezeTimer, m_scoreDefs.ScoringParams.m_multiplierFreezeAfterCutscene);
    }

    /// <summary>
    /// Builds the results, then applies them. Salvage and patrol rank adjust currency. Non-periodic
    /// challenges pay currency, update the high score or patrol, and grant XP and loot. Unlocking,
    /// achievements, the save and the back end always run. Completed missions also fire quests,
    /// analytics and the review prompt check.
    /// </summary>
    public void OnLevelEnded(bool missionCompleted)
    {
        GameData gameData = GameData.GetInstance();
        GameDataPlayer playerData = gameData.GetPlayerData();
        GameDataChallenge selectedChallenge = gameData.GetSelectedChallenge();
        EChallengeType selectedChallengeType = selectedChallenge.GetChallengeType();

        m_results = new ScoreDataResults();

        // Try to change the tips showed on fails
        gameData.GetFailureTips().OnMissionEnded(missionCompleted);

        // Fills m_results; later steps read kills, misses, health percentage, stop times, XP and
        // loot from it.
        if (missionCompleted)
        {
            CalculateResultsOnSuccess();
        }
        else
        {
            CalculateResultsOnFailure();
        }

        // Add salvage!
        m_results.m_softCurrencySalvagedBaseAmount = 0;

        // Copied on both outcomes; OnLevelStarted reads it back for a checkpoint restart.
        m_results.m_reviveCount = m_currentData.m_reviveCount;

        // Periodic challenges get no salvage, and the prologue gets none either because its reward
        // instance is dropped.
        if (selectedChallengeType != EChallengeType.Periodic)
        {
            // Get salvaged soft currency for the mission.
            string rewardListKey = "Mission_RepeatableReward";
            string sourceEnumId = selectedChallenge.GetChallengeType().ToString();
            RewardInstance soft = gameData.GetRewardSystem().CreateRewardInstance(rewardListKey, sourceEnumId, selectedChallenge.GetEnemyLevel());
			if (selectedChallenge.GetSpecialMissionType() == SpecialMissionType.Prologue)
			{
				soft = null;
			}

            if (soft != null)
            {
                RewardInstanceDataCurrency softData = soft.GetInstanceData() as RewardInstanceDataCurrency;
                if (softData != null)
                {
                    m_results.m_softCurrencySalvagedBaseAmount = softData.m_count;

                    int vipLevel = playerData.GetVIPLevel();
                    // The final multiplier is the VIP factor × the currency-boost factor (if
                    // active) × (1 + item effect). With 1.2, 2 and 0.1 it is 2.64, so 100 becomes
                    // 264.
                    float multiplier = CoreValues.Get().VIPBens[vipLevel].CuRe;
                    if (GameData.GetInstance().GetConsumables().IsCurrentlyActive(EConsumable.BoostCurrency))
                    {
                        // Boost the consumable value if currency boost is active
                        multiplier *= CoreValues.Get().Consumables.CURMUL;
                    }
                    float itemMultiplier = ItemEffects.GetInstance().GetItemEffectPercentage(EItemEffectType.IncreaseResourceDropRate);
                    if (itemMultiplier > 0)
                    {
                        multiplier *= 1 + itemMultiplier;
                    }
                    // Writes the scaled count back into the reward instance's data; the int cast
                    // truncates toward zero.
                    softData.m_count = (int)(multiplier * softData.m_count);

                    m_results.m_softCurrencySalvaged = softData.m_count;
                    m_results.m_softCurrencySalvagedVIPAndConsumableMultiplier = multiplier;
                }
            }            
        }

        float softCurrencyRankMultiplier = 1.0f;
        if (selectedChallengeType == EChallengeType.Patrol)
        {
            // Percentage of counted targets killed. With no kills and no misses this is 0/0, NaN;
            // every < test in GetPatrolRank then fails, so it scores the top band.
            float killPercentage = ((float)m_results.m_numKills / ((float)m_results.m_numKills + (float)m_results.m_numMisses)) * 100.0f;
            // Health is passed as 0–100 by scaling the 0–1 fraction set in
            // CalculateResultsOnSuccess.
            PatrolRank patrolRank = GetPatrolRank(m_results.m_healthBonusPercentage * 100.0f, killPercentage, m_results.m_expectedTimePlayerToStop, m_results.m_actualTimePlayerStop);
            m_results.m_patrolRank = patrolRank;

            // Scales salvage that is already VIP-scaled, truncating again.
            softCurrencyRankMultiplier = m_softCurrencyRankMultiplier[(int)patrolRank];
            m_results.m_softCurrencySalvaged = (int)(m_results.m_softCurrencySalvaged * softCurrencyRankMultiplier);
            m_results.m_softCurrencySalvagedRankMultiplier = softCurrencyRankMultiplier;
        }

        if (selectedChallengeType != EChallengeType.Periodic)
        {
            // Add currency
            if (m_results.m_softCurrencyReward > 0)
            {
                // LockDisplay is called on the currency bar before each non-zero grant.
                UICurrencyBar.GetInstance().LockDisplay();
                playerData.AddCurrency(m_results.m_softCurrencyReward, ECurrencyType.Soft);
            }
            if (m_results.m_softCurrencySalvaged > 0)
            {
                UICurrencyBar.GetInstance().LockDisplay();
                playerData.AddCurrency(m_results.m_softCurrencySalvaged, ECurrencyType.Soft);
            }
            if (m_results.m_hardCurrencyReward > 0)
            {
                UICurrencyBar.GetInstance().LockDisplay();
                playerData.AddCurrency(m_results.m_hardCurrencyReward, ECurrencyType.Hard);
            }

            // Total soft currency granted, used later in the analytics transaction.
            m_results.m_softCurrencyAwarded = m_results.m_softCurrencyReward + m_results.m_softCurrencySalvaged;
        }

        if (selectedChallengeType != EChallengeType.Periodic)
        {
            // Update mission completion data
            if (selectedChallengeType == EChallengeType.Patrol)
            {
                // Patrols record only pass or fail; other challenges update the high score, which
                // also sets the new-high-score flag.
                GameDataPatrol patrol = (GameDataPatrol)selectedChallenge;
                patrol.UpdatePatrolResult(missionCompleted);
            }
            else
            {
                m_results.m_newHighScore = selectedChallenge.UpdateHighScore(m_results.m_totalScore, m_results.m_stars);
            }

            if (missionCompleted)
            {
                // Only completed, ordinary non-patrol missions post their best score to the back
                // end.
                if (selectedChallengeType != EChallengeType.Patrol &&
					selectedChallenge.GetSpecialMissionType() == SpecialMissionType.None)
                {
					BackEnd.GetInstance().PostScore(selectedChallenge.GetBestScore());
                }
            }

            if (gameData.GetConsumables().IsCurrentlyActive(EConsumable.BoostXP) && 
                selectedChallengeType != EChallengeType.Periodic)
            {
                // The XP boost multiplies earned XP, truncating.
                float XPMUL = CoreValues.Get().Consumables.XPMUL;
                m_results.m_xpEarned = (int)(XPMUL * m_results.m_xpEarned);
            }

            // Level and XP are captured before the grant so results hold both the before and after
            // state.
            m_results.m_levelBefore = playerData.GetCurrentLevel();
            m_results.m_xpBefore = playerData.GetCurrentXP();
			if (GameData.GetInstance().IsPrologueActive())
			{
				m_results.m_xpEarned = 0;
			}

            // Add XP and update level
            m_results.m_levelledUp = playerData.AddXPAndCheckForLevelUp(m_results.m_xpEarned);

            // Actually add inventory items to player inventory
            if (missionCompleted && m_results.m_loot.Count > 0)
            {
                // Loot reaches the inventory only on success; on failure it stays in the results
                // only.
                foreach (InventoryItem item in m_results.m_loot)
                {
                    gameData.GetInventory().AddItem(item);
                }
            }
        }
        // These run for every challenge type and both outcomes, ahead of the save request.
        GameDataUnlocking.UpdateChapterAndLevelUnlocking();

        ProcessAchievements();

        gameData.RequestSaveGame();

        BackEnd.GetInstance().UpdateBackEndSupported();

        // Service updates
        if (missionCompleted)
        {
            // Each completion type has its own quest event; Periodic and any other type raise
            // none.
            switch (selectedChallengeType)
            {
                case EChallengeType.Story:
                    gameData.GetQuestSystem().HandleQuestEvent(EQuestEvent.Mission);
                    break;

                case EChallengeType.Challenge:
                    gameData.GetQuestSystem().HandleQuestEvent(EQuestEvent.MissionChallenge);
                    break;

                case EChallengeType.Patrol:
                    gameData.GetQuestSystem().HandleQuestEvent(EQuestEvent.PatrolMission);
                    break;
            }

            AchievementManager.GetInstance().OnMissionCompleted(selectedChallengeType);

            // Records one receive transaction for the awarded soft and hard currency plus each
            // looted item.
            PTDeltaDNAProducts products = new PTDeltaDNAProducts();
            products.AddVirtualCurrency(AnalyticsHelper.CreateVirtualCurrency(ECurrencyType.Soft, m_results.m_softCurrencyAwarded));
            products.AddVirtualCurrency(AnalyticsHelper.CreateVirtualCurrency(ECurrencyType.Hard, m_results.m_hardCurrencyReward));
            if (m_results.m_loot.Count > 0)
            {
                foreach (InventoryItem item in m_results.m_loot)
                {
                    products.AddItem(AnalyticsHelper.CreateInventoryItem(item));
                }
            }

            PTDeltaDNATransaction transaction = AnalyticsHelper.CreateReceiveTransaction("mission_complete", Analytics.GetCurrentMissionName(), products);
            Analytics analytics = Analytics.GetCastedInstance();
            analytics.RecordEvent_Transaction(transaction);
        }

        if (missionCompleted)
        {
            // Increments before the check so this mission counts toward the minimum since the last
            // prompt.
            gameData.GetSettings().MissionCompletedCountSinceLastReviewGameDialogPrompted++;

            CheckIfNeedToShowReviewGameDialog(m_results.m_loot, m_results.m_reviveCount);
        }

        m_results.m_firstTimeIntoResultsScreen = true;
    }

    /// <summary>
    /// Every condition must hold, and each failure returns with the flag false. The player must not
    /// have declined forever and must be within the decline limit. Enough missions must have passed
    /// since the last prompt, revives must be within the limit, and an item at or above the
    /// configured quality must be looted.
    /// </summary>
    private void CheckIfNeedToShowReviewGameDialog(List<InventoryItem> loot, int reviveTokensUsedCount)
    {
        m_results.m_showReviewGameDialog = false;

        bool needtoShow = true;

        CoreValues coreValues = CoreValues.Get();
        needtoShow &= !GameData.GetInstance().GetSettings().PlayerDeclinedToRateGameForever;
        if (!needtoShow) return;

        needtoShow &= GameData.GetInstance().GetSettings().PlayerDeclinedToRateGameCount <= coreValues.ReviewGame.AskToReviewMaxCount;
        if (!needtoShow) return;

        needtoShow &= GameData.GetInstance().GetSettings().MissionCompletedCountSinceLastReviewGameDialogPrompted >= coreValues.ReviewGame.AskToReviewMinMissionCountSinceLast;
        if (!needtoShow) return;

        needtoShow &= reviveTokensUsedCount <= coreValues.ReviewGame.AskToReviewMaxReviveTokensUsed;
        if (!needtoShow) return;

        bool isQualityItemLooted = false;
        // The minimum quality comes from a config name parsed with Enum.Parse, which throws when
        // the name matches no ItemQuality member.
        ItemQuality minQualityValue = (ItemQuality)Enum.Parse(typeof(ItemQuality), coreValues.ReviewGame.AskToReviewMinQualityItemLooted);
        for (int i = 0; i < loot.Count; i++)
        {
            if ((int)loot[i].GetQuality() >= (int)minQualityValue)
            {
                isQualityItemLooted = true;
                break;
            }
        }

        // A bonus item also counts; quality Count marks a bonus that was not an item.
        if (!isQualityItemLooted && m_results.m_bonusItemQuality != ItemQuality.Count &&
            (int)m_results.m_bonusItemQuality >= (int)minQualityValue)
        {
            isQualityItemLooted = true;
        }

        needtoShow &= isQualityItemLooted;
        if (!needtoShow) return;

        // needtoShow is always true when execution reaches here.
        m_results.m_showReviewGameDialog = needtoShow;
    }

    private void ProcessAchievements()
    {
        int totalKills = 0;
        // Kill achievements return the total kill count through the out parameter, which is then
        // sent to the total-kills leaderboard.
        AchievementManager.GetInstance().UpdateKillsAchievements(m_statTracker.Stats, out totalKills);
        LeaderboardManager.GetInstance().SubmitScore("Leaderboard_TotalKills", totalKills);
    }

    /// <summary>
    /// Copies totals from the store, then adds the health bonus: health fraction × scale × base.
    /// With half health, scale 0.5 and base 1000 that is 250. A second stage handles time, XP and
    /// total by challenge type, then stars or patrol reward, then loot.
    /// </summary>
    public void CalculateResultsOnSuccess()
    {
        GameDataChallenge selectedChallenge = GameData.GetInstance().GetSelectedChallenge();
        EChallengeType selectedChallengeType = selectedChallenge.GetChallengeType();

        m_results.m_baseScore = m_currentData.m_score;
        m_results.m_timeElapsed = m_currentData.m_timeElapsed;
        m_results.m_numKills = m_currentData.m_kills;
        m_results.m_numMisses = m_currentData.m_misses;

        // Bonuses
        Player player = Game.GetInstance().GetPlayer();
        // Health bonus
        m_results.m_healthBonusPercentage = Mathf.Clamp(player.GetHP() / player.GetInitialHP(), 0.0f, 1.0f);

        float fHealthBonus = m_results.m_healthBonusPercentage * m_scoreDefs.ScoringParams.m_healthBonusScale * m_results.m_baseScore;
        m_results.m_healthBonus = Mathf.RoundToInt(fHealthBonus);

        // Patrol and periodic use the accumulated stop times. Periodic then recomputes base,
        // health bonus, time bonus and total in CalculatePeriodicChallengeScore.
        if (selectedChallengeType == EChallengeType.Patrol || selectedChallengeType == EChallengeType.Periodic)
        {
            // Time bonus
            m_results.m_actualTimePlayerStop = m_currentData.m_playerActualStopTime;
            m_results.m_expectedTimePlayerToStop = m_currentData.m_playerExpectedStopTime;

            // XP earned from mission
            if (selectedChallengeType == EChallengeType.Patrol)
            {
                m_results.m_xpEarned = Mathf.RoundToInt(m_currentData.m_xp);
                m_results.m_totalScore = m_results.m_baseScore + m_results.m_healthBonus + m_results.m_timeBonus;
            }
            else
            {
                // No XP awarded on daily challenges.
                m_results.m_xpEarned = 0;
                CalculatePeriodicChallengeScore();
            }
        }
        else
        {
			// Prologue missions earn no XP.
			if (selectedChallenge.GetSpecialMissionType() == SpecialMissionType.Prologue)
			{
                m_results.m_xpEarned = 0;
			}
			else
			{
				m_results.m_xpEarned = Mathf.RoundToInt(m_currentData.m_xp);
			}

            CalculateStorySpecificBonuses(m_results, selectedChallenge);

            m_results.m_totalScore = m_results.m_baseScore + m_results.m_healthBonus + m_results.m_timeBonus;
        }

        // Calculate star
        if (selectedChallengeType != EChallengeType.Patrol && selectedChallengeType != EChallengeType.Periodic)
        {
            // Story-style challenges set stars, the soft reward and star XP here.
            CalculateStarAndStarReward(m_results, selectedChallenge);
        }
        else if (selectedChallengeType == EChallengeType.Patrol)
        {
            string rewardList = "Patrol_Reward";
            string enumId = selectedChallengeType.ToString();

            RewardInstance soft = null;
            // An initial patrol prices its reward from the player's level; later ones use the
            // enemy level. Each adds its own CoreValues offset.
            if ( ( selectedChallenge as GameDataPatrol ).IsInitialPatrol() )
            {
                soft = GameData.GetInstance().GetRewardSystem().CreateRewardInstance(rewardList, enumId,
                        GameData.GetInstance().GetPlayerData().GetCurrentLevel() + CoreValues.Get().Patrols.InitialPatrolSoftCurrencyRewardLevelOffset);
            }
            else
            {
                soft = GameData.GetInstance().GetRewardSystem().CreateRewardInstance(rewardList, enumId,
                        selectedChallenge.GetEnemyLevel() + CoreValues.Get().Patrols.PatrolSoftCurrencyRewardLevelOffset);
            }

            if (soft != null)
            {
                RewardInstanceDataCurrency softData = soft.GetInstanceData() as RewardInstanceDataCurrency;
                if (softData != null)
                {
                    m_results.m_softCurrencyReward = softData.m_count;
                }
            }
            
            // Patrol mission XP is computed as one star, with one new star.
            int missionXp = m_scoreDefs.CalculateMissionStarXP(selectedChallenge.GetChallengeType(), 1, 1, selectedChallenge.GetEnemyLevel());
            m_results.m_xpEarned += missionXp;
            m_results.m_xpFromMission = missionXp;
        }

        // Periodic challenges get no loot or bonus item.
        if (selectedChallengeType != EChallengeType.Periodic)
        {
            // Calculate loot
            CalculateLootAndBonusItem(m_results, selectedChallenge);
        }
    }

    /// <summary>
    /// Sets time scale = 1 + sin(-p·π/2), where p = (elapsed − fast)/(slow − fast) clamped to [-1,
    /// 1]. At the fast time the scale is 1, at the slow time 0, midway about 0.29, and a full span
    /// faster 2. Time bonus = base × scale.
    /// </summary>
    private void CalculateStorySpecificBonuses(ScoreDataResults results, GameDataChallenge challenge)
    {
        // Time bonus
        float fFastestTime = challenge.GetFastTime();
        float fSlowestTime = challenge.GetSlowTime();
        float fTimeBonusPercentage = (m_results.m_timeElapsed - fFastestTime) / (fSlowestTime - fFastestTime);
        fTimeBonusPercentage = Mathf.Clamp(fTimeBonusPercentage, -1.0f, 1.0f);
        m_results.m_timeBonusScale = 1.0f + Mathf.Sin(-fTimeBonusPercentage * Mathf.PI * 0.5f);

        float fTimeBonus = m_results.m_baseScore * m_results.m_timeBonusScale;
        m_results.m_timeBonus = Mathf.RoundToInt(fTimeBonus);
    }

    /// <summary>
    /// Above the three-star score gives 3. Between two and three stars, 2 to 3 is interpolated.
    /// Otherwise 1 to 2 is interpolated from 0 to the two-star score. Mathf.Lerp clamps its t, so a
    /// score of 0 or less gives 1. With thresholds 1000/2000, a score of 1500 gives 2.5 and so 2
    /// stars.
    /// </summary>
    private void CalculateStarAndStarReward(ScoreDataResults results, GameDataChallenge selectedChallenge)
    {
        float fOneThirdScore = 0.0f;
        float fTwoStarScore = selectedChallenge.GetTwoStarScore();
        float fThreeStarScore = selectedChallenge.GetThreeStarScore();

        float starScore = m_results.m_totalScore;
        float starsWithFraction = 1.0f;

        if (starScore > fThreeStarScore)
        {
            starsWithFraction = 3;
        }
        else if (starScore > fTwoStarScore)
        {
            starsWithFraction = Mathf.Lerp(2.0f, 3.0f, (starScore - fTwoStarScore) / (fThreeStarScore - fTwoStarScore));
        }
        else
        {
            starsWithFraction = Mathf.Lerp(1.0f, 2.0f, (starScore - fOneThirdScore) / (fTwoStarScore - fOneThirdScore));
        }

        m_results.m_starsWithFraction = starsWithFraction;
        m_results.m_stars = Mathf.FloorToInt(starsWithFraction);
        // New stars are only those above the challenge's previous best, never negative.
        m_results.m_newStars = Mathf.Max(0, m_results.m_stars - selectedChallenge.GetBestStars());

        int missionStarXp = m_scoreDefs.CalculateMissionStarXP(selectedChallenge.GetChallengeType(),
                                        m_results.m_newStars, m_results.m_stars, selectedChallenge.GetEnemyLevel());

        int rewardAmount = selectedChallenge.CalcCurrencyRewardForStars(m_results.m_newStars, m_results.m_stars);
        int vipLevel = GameData.GetInstance().GetPlayerData().GetVIPLevel();
        // The star currency reward is scaled by the VIP factor and truncated.
        m_results.m_softCurrencyReward = (int)(rewardAmount * CoreValues.Get().VIPBens[vipLevel].CuRe);
        
        m_results.m_xpEarned += missionStarXp;
        m_results.m_xpFromMission = missionStarXp;
    }

    /// <summary>
    /// Moves items added through AddLootItem into the results, one crate each, then rolls the bonus
    /// item. Its weight, scaled by the challenge, is the chance: a uniform draw in [0, 1] at or
    /// below it wins and adds a crate.
    /// </summary>
    private void CalculateLootAndBonusItem(ScoreDataResults results, GameDataChallenge selectedChallenge)
    {
		m_results.m_numCrates = 0;

		// Add any pre-awarded items.
		foreach (InventoryItem item in m_currentData.m_loot)
		{
			results.m_loot.Add(item);
			m_results.m_numCrates++;
		}

        // Bonus item
        RewardInstance bonus = selectedChallenge.GetBonusItem();
        if (bonus != null)
        {
            float dropChance = bonus.GetRewardDef().GetWeight();
            
            // Scale the drop chance if one or more bonus items has already been awarded to the player
            dropChance = selectedChallenge.ScaleBonusItemDropChance(dropChance);

            if (UnityEngine.Random.Range(0.0f, 1.0f) <= dropChance)
            {
                bonus.Award(ItemCrateType.Bonus);

                m_results.m_bonusItemEarned = true;
                RewardInstanceDataItem bonusItem = bonus.GetInstanceData() as RewardInstanceDataItem;
                if (bonusItem != null)
                {
                    ItemQuality bonusItemQuality = bonusItem.m_quality;
                    m_results.m_bonusItemQuality = bonusItemQuality;
                }
                else
                {
                    // Count marks a bonus that is not an item, which the review prompt check
                    // ignores.
                    m_results.m_bonusItemQuality = ItemQuality.Count;
                }

                selectedChallenge.IncBonusItemLootedCount();
                m_results.m_numCrates++;
            }
        }
    }

    /// <summary>
    /// Health bonus = base × lerp(first, second percentage, health)/100. Time compares
    /// actual/expected stop time as a percent against five descending thresholds. Each band lerps
    /// its bonus percentages with t = percent/100, and Lerp clamps t to 1. A value exactly on a
    /// threshold fails every band and gets the last percentage.
    /// </summary>
    private void CalculatePeriodicChallengeScore()
    {
        int baseScore = m_currentData.m_score;
        m_results.m_baseScore = baseScore;

        Player player = Game.GetInstance().GetPlayer();
        float healthPercent = Mathf.Clamp(player.GetHP() / player.GetInitialHP(), 0.0f, 1.0f);

        float healthBonus = baseScore *
                            (Mathf.Lerp(CoreValues.Get().DailyChallengeBonusHealthPercentage[0],
                                        CoreValues.Get().DailyChallengeBonusHealthPercentage[1], healthPercent) / 100);

        float percentageTimeDiff = m_currentData.m_playerActualStopTime / m_currentData.m_playerExpectedStopTime * 100;
        float timeBonus = 0;
        float percent = percentageTimeDiff;

        if (percentageTimeDiff > CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[0])
        {
            // Above the first threshold the bonus runs from 0 up to the first percentage.
            float timeBonusPercent = Mathf.Lerp(0, CoreValues.Get().DailyChallengeTimeBonusPercentage[0], percent / 100);
            timeBonus = baseScore * (timeBonusPercent / 100);
        }
        else if (percentageTimeDiff < CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[0] &&
                percentageTimeDiff > CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[1])
        {
            float timeBonusPercent = Mathf.Lerp(CoreValues.Get().DailyChallengeTimeBonusPercentage[0],
                                                CoreValues.Get().DailyChallengeTimeBonusPercentage[1], percent / 100);
            timeBonus = baseScore * (timeBonusPercent / 100);
        }
        else if (percentageTimeDiff < CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[1] &&
                percentageTimeDiff > CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[2])
        {
            float timeBonusPercent = Mathf.Lerp(CoreValues.Get().DailyChallengeTimeBonusPercentage[1],
                                                CoreValues.Get().DailyChallengeTimeBonusPercentage[2], percent / 100);
            timeBonus = baseScore * (timeBonusPercent / 100);
        }
        else if (percentageTimeDiff < CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[2] &&
                percentageTimeDiff > CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[3])
        {
            float timeBonusPercent = Mathf.Lerp(CoreValues.Get().DailyChallengeTimeBonusPercentage[2],
                                                CoreValues.Get().DailyChallengeTimeBonusPercentage[3], percent / 100);
            timeBonus = baseScore * (timeBonusPercent / 100);
        }
        else if (percentageTimeDiff < CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[3] &&
                percentageTimeDiff > CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[4])
        {
            float timeBonusPercent = Mathf.Lerp(CoreValues.Get().DailyChallengeTimeBonusPercentage[3],
                                                CoreValues.Get().DailyChallengeTimeBonusPercentage[4], percent / 100);
            timeBonus = baseScore * (timeBonusPercent / 100);
        }
        else
        {
            float timeBonusPercent = CoreValues.Get().DailyChallengeTimeBonusPercentage[4];
            timeBonus = baseScore * (timeBonusPercent / 100);
        }

        // All bonuses are floored. Unlike the success path's 0–1 fraction, the health percentage
        // here is a whole percent, e.g. 60.
        m_results.m_healthBonus = Mathf.FloorToInt(healthBonus);
        m_results.m_healthBonusPercentage = Mathf.FloorToInt(healthPercent * 100);
        m_results.m_timeBonus = Mathf.FloorToInt(timeBonus);
        // Whole seconds between actual and expected stop time, floored, so it can be negative.
        m_results.m_timeDiffInSeconds = Mathf.FloorToInt(m_currentData.m_playerActualStopTime - m_currentData.m_playerExpectedStopTime);
        m_results.m_totalScore = baseScore + m_results.m_healthBonus + m_results.m_timeBonus;
    }

    /// <summary>
    /// Failure keeps counts and time but zeroes base score and XP. Loot still reaches the results
    /// so a checkpoint restart can recover it, but OnLevelEnded does not add it to the inventory.
    /// </summary>
    public void CalculateResultsOnFailure()
    {
        GameDataChallenge selectedChallenge = GameData.GetInstance().GetSelectedChallenge();
        EChallengeType selectedChallengeType = selectedChallenge.GetChallengeType();

        m_results.m_baseScore = 0;
        m_results.m_timeElapsed = m_currentData.m_timeElapsed;
        m_results.m_numKills = m_currentData.m_kills;
        m_results.m_numMisses = m_currentData.m_misses;
        m_results.m_xpEarned = 0;

        if (selectedChallengeType != EChallengeType.Periodic)
        {
            m_results.m_numCrates = 0;
            foreach (InventoryItem item in m_currentData.m_loot)
            {
                m_results.m_loot.Add(item);
                m_results.m_numCrates++;
            }
        }
    }

    /// <summary>
    /// Misses count only for defs flagged m_killTotal, matching how kills are counted.
    /// </summary>
    public void OnAttackableMissed(string scoreDef)
    {
        ScoreDef sd = m_scoreDefs.Get(scoreDef);
        if (sd != null && sd.m_killTotal)
        {
            m_currentData.m_misses++;
        }
    }

    /// <summary>
    /// Stop times add up over the level and feed both patrol ranking and the periodic time bonus.
    /// </summary>
    public void AddPlayerActualStopTime(float fTime)
    {
        m_currentData.m_playerActualStopTime += fTime;
    }

    public void AddPlayerExpectedStopTime(float fTime)
    {
        m_currentData.m_playerExpectedStopTime += fTime;
    }

    /// <summary>
    /// Index 0 means no checkpoint has been reached.
    /// </summary>
    public bool HasValidCheckpoint()
    {
        return m_currentData.m_checkpointIdx > 0;
    }

    public int GetCheckpointSplinePoint()
    {
        return m_currentData.m_checkpointIdx;
    }

    public string GetCheckpointSplineName()
    {
        return m_currentData.m_checkpointSpline;
    }

    /// <summary>
    /// Returns the store's own list, so additions by the caller become part of this level's loot.
    /// </summary>
    public List<InventoryItem> GetCurrentLoot()
    {
        return m_currentData.m_loot;
    }

    // Gets
    public int GetScore()
    {
        return m_currentData.m_score;
    }

    public float GetElapsedTime()
    {
        return m_currentData.m_timeElapsed;
    }

    public int GetNumberMisses()
    {
        return m_currentData.m_misses;
    }

    public int GetMultiplier()
    {
        // Maps the level to its factor, e.g. level 3 gives 6.
        return m_multiplierValues[m_multiplierLevel];
    }

    public int GetMultiplierLevel()
    {
        return m_multiplierLevel;
    }

    public int GetHighestReachedMultiplier()
    {
        return m_multiplierValues[m_hReachedMultiplierLevel];
    }

    public int GetHighestReachedMultiplierLevel()
    {
        return m_hReachedMultiplierLevel;
    }

    public float GetMultiplierBarPercent()
    {
        return m_multiplierBar;
    }

    public ScoreDataResults GetResults()
    {
        return m_results;
    }

    /// <summary>
    /// These become the pre-awarded items copied into the results at level end.
    /// </summary>
    public void AddLootItem(InventoryItem item)
    {
        m_currentData.m_loot.Add(item);
    }

    /// <summary>
    /// Negative times become 0 unless allowed. Without hundredths it rounds up, so 59.2 shows
    /// "01:00" and an allowed -75.5 shows "-01:15". With hundredths it truncates: 65.437 shows
    /// "01:05.43" using the culture's decimal separator. Under a minute the minutes are dropped, as
    /// in "05.50".
    /// </summary>
    public static string FormatTimeString(float time, bool showHundredths = false, int monoSpace = 0, bool allowNegativeTime = false)
    {
        s_formatTimeString.Length = 0;

        if (!allowNegativeTime && time < 0.0f)
        {
            time = 0.0f;
        }

        if (showHundredths == false)
        {
            int iTimeRemaining = Mathf.CeilToInt(time);
            int iMinutes = iTimeRemaining / 60;
            int iSeconds = iTimeRemaining - (iMinutes * 60);

            if (iTimeRemaining < 0)
            {
                s_formatTimeString.Append("-");
            }

            s_formatTimeString.AppendFormat("{0:D2}:{1:D2}", Mathf.Abs(iMinutes), Mathf.Abs(iSeconds));
        }
        else
        {
            int iTimeTotal = (int)time;
            int iMinutes = iTimeTotal / 60;
            int iSeconds = iTimeTotal - (iMinutes * 60);
            int iHundreds = (int)((time - iTimeTotal) * 100);
            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            // A positive monoSpace wraps the digits in a rich-text mspace tag of that width.
            if (monoSpace > 0)
            {
                if (iTimeTotal < 0)
                {
                    s_formatTimeString.Append("-");
                }

                if (iMinutes < 1)
                {
                    s_formatTimeString.AppendFormat("<mspace={0}>{1:D2}" + decimalSeparator + "{2:D2}</mspace>", monoSpace, Mathf.Abs(iSeconds), Mathf.Abs(iHundreds));
                }
                else
                {
                    s_formatTimeString.AppendFormat("<mspace={0}>{1:D2}:{2:D2}" + decimalSeparator + "{3:D2}</mspace>", monoSpace, Mathf.Abs(iMinutes), Mathf.Abs(iSeconds), Mathf.Abs(iHundreds));
                }
            }
            else
            {
                if (iTimeTotal < 0)
                {
                    s_formatTimeString.Append("-");
                }
                if (iMinutes < 1)
                {
                    s_formatTimeString.AppendFormat("{0:D2}" + decimalSeparator + "{1:D2}", Mathf.Abs(iSeconds), Mathf.Abs(iHundreds));
                }
                else
                {
                    s_formatTimeString.AppendFormat("{0:D2}:{1:D2}" + decimalSeparator + "{2:D2}", Mathf.Abs(iMinutes), Mathf.Abs(iSeconds), Mathf.Abs(iHundreds));
                }
            }
        }

        return s_formatTimeString.ToString();
    }

    /// <summary>
    /// Under a day it fills a localized hours/minutes/seconds format, a timer variant when forTimer
    /// is set. One day or more shows the day count only.
    /// </summary>
    public static string FormatTimeSpan(TimeSpan ts, bool forTimer = false)
    {
        if (ts.Days == 0)
        {
            if (forTimer)
            {
                return string.Format(GameText.Get("STR_TIMESPAN_BUTTON_TIMER"), ts.Hours, ts.Minutes, ts.Seconds);
            }
            else
            {
                return string.Format(GameText.Get("STR_TIMESPAN"), ts.Hours, ts.Minutes, ts.Seconds);
            }
        }
        else if(ts.Days == 1)
        {
            return GameText.GetDays(1);
        }
        else
        {
            return GameText.GetDays(ts.Days);
        }
    }

    /// <summary>
    /// Scores health, kill percentage and stop-time ratio from 1 to 5 points each, for 3–15 in
    /// total, then maps the total onto ranks with m_pointRequiredForRank. Health and kills earn
    /// more points the higher they are; with thresholds 25/50/75/90 a health of 80 scores 4.
    /// </summary>
    private PatrolRank GetPatrolRank (float healthLeftPercentage, float killPercentage, float playerExpectedStopTime, float playerActualStopTime)
    {
        int totalPoints = 0;
        PatrolRank rank = PatrolRank.Rank1;
        if ( healthLeftPercentage < m_healthPercentagePointValues[0] )
        {
            totalPoints++;
        }
        else if ( healthLeftPercentage < m_healthPercentagePointValues[1] )
        {
            totalPoints += 2;
        }
        else if ( healthLeftPercentage < m_healthPercentagePointValues[2] )
        {
            totalPoints += 3;
        }
        else if ( healthLeftPercentage < m_healthPercentagePointValues[3] )
        {
            totalPoints += 4;
        }
        else
        {
            totalPoints += 5;
        }

        if ( killPercentage < m_killsPercentagePointValues[0] )
        {
            totalPoints ++;
        }
        else if ( killPercentage < m_killsPercentagePointValues[1] )
        {
            totalPoints += 2;
        }
        else if ( killPercentage < m_killsPercentagePointValues[2] )
        {
            totalPoints += 3;
        }
        else if ( killPercentage < m_killsPercentagePointValues[3] )
        {
            totalPoints += 4;
        }
        else
        {
            totalPoints += 5;
        }

        // A lower ratio of actual to expected stop time is better, so bands are tested from the
        // smallest threshold, index 4, upward; 90 s against 100 s gives 90.
        float timePercentage = playerActualStopTime / playerExpectedStopTime * 100.0f;
        if ( timePercentage < m_timeDiffPercentagePointValues[4] )
        {
            totalPoints += 5;
        }
        else if ( timePercentage < m_timeDiffPercentagePointValues[3] )
        {
            totalPoints += 4;
        }
        else if ( timePercentage < m_timeDiffPercentagePointValues[2] )
        {
            totalPoints += 3;
        }
        else if ( timePercentage < m_timeDiffPercentagePointValues[1] )
        {
            totalPoints += 2;
        }
        else
        {
            totalPoints += 1;
        }

        // Set the patrol time bonus percentage for finish screen.
        m_results.m_patrolTimeBonusPercentage = timePercentage;

        // The first limit the total does not exceed sets the rank; with limits 5/8/11/13 a total
        // of 12 is Rank4.
        if ( totalPoints <= m_pointRequiredForRank[0] )
        {
            rank = PatrolRank.Rank1;
        }
        else if ( totalPoints <= m_pointRequiredForRank[1] )
        {
            rank = PatrolRank.Rank2;
        }
        else if ( totalPoints <= m_pointRequiredForRank[2] )
        {
            rank = PatrolRank.Rank3;
        }
        else if ( totalPoints <= m_pointRequiredForRank[3] )
        {
            rank = PatrolRank.Rank4;
        }
        else
        {
            rank = PatrolRank.Rank5;
        }

        return rank;
    }
}
