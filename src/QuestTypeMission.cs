/*
 * Tracks mission quests in three modes, fixed when Instantiate builds a slot instance. The modes
 * are a counter of one kind of event when both mission bounds are positive, a randomly chosen
 * mission or challenge, and a given mission or challenge with an optional star requirement. In
 * counter mode HandleQuestEvent counts events; otherwise it reads completion from
 * GameDataUnlocking for the stored mission, challenge and star level. Description, progress text
 * and progress bar all branch on the same mode. Load and Save store count and target in counter
 * mode and the mission and challenge IDs otherwise.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

public class QuestTypeMission : QuestTypeBase
{
    private EQuestEvent     m_evt;
    private string          m_missionID;
    private string          m_challengeID;
    private int             m_stars;
    /// <summary>
    /// Challenge IDs that GetRandomChallenge may pick; matching is exact and case-sensitive.
    /// </summary>
    private string[]        m_allowedObjectives = new string[] {"Kill", "Time", "Escort", "Destroy", "Protect"};

    private int             m_minMissions;
    private int             m_maxMissions;
    private bool            m_randomMission;

    /// <summary>
    /// Only the copy constructor sets this, and it switches every other method into counter mode.
    /// </summary>
    private bool            m_countMissions;
    private int             m_count;
    private int             m_target;

    /// DEFAULT constructor - generates quest NOT quest instance 
    public QuestTypeMission() : base() 
    {
        m_isQuestDef = true;
        m_evt = EQuestEvent.Mission;
        m_screen = EScreen.Campaign;
        
        m_stars = 0;
        m_minMissions = 0;
        m_maxMissions = 0;

        m_count = 0;
        m_target = 0;
        m_randomMission = false;
        m_countMissions = false;
    }
    
    /// QUEST constructor
    ///
    public QuestTypeMission( QuestSettings settings, EQuestEvent evt, string missionID="", string challengeID="", int stars=0) : base(settings)
    {
        m_evt = evt;
        m_missionID = missionID;
        m_challengeID = challengeID;
        m_stars = stars;

        Settings = settings;
        m_isQuestDef = true;
        m_screen = EScreen.Campaign;
    }

    /// COPY constructor - Quest instance from quest is built
    ///
    public QuestTypeMission(QuestTypeMission src, EQuestSlot slot)
            : base(src, slot)
    {
        m_evt = src.m_evt;
        m_missionID = src.m_missionID;
        m_challengeID = src.m_challengeID;
        m_stars = src.m_stars;
        m_minMissions = src.m_minMissions;
        m_maxMissions = src.m_maxMissions;
        m_randomMission = src.m_randomMission;
        m_countMissions = src.m_countMissions;

        // Counter mode takes priority over random selection. Random.Range with ints excludes the
        // maximum, so min 2 and max 5 give a target of 2, 3 or 4. Both IDs are cleared.
        if (m_minMissions > 0 && m_maxMissions > 0)
        {
            m_count = 0;
            m_target = UnityEngine.Random.Range(m_minMissions, m_maxMissions);
            m_countMissions = true;
            m_missionID = null;
            m_challengeID = null;
        }
        else if (m_randomMission)
        {
            switch (m_evt)
            {
                // Only Mission and MissionChallenge events pick a random target. If nothing is
                // found, the copied IDs stay.
                case EQuestEvent.Mission:
                {
                    GameDataLevel mission = GetRandomMission();
                    if (mission != null)
                    {
                        m_missionID = mission.GetID();
                    }
                    break;
                }
                case EQuestEvent.MissionChallenge:
                {
                    GameDataChallenge challenge = GetRandomChallenge();
                    if (challenge != null)
                    {
                        // A challenge carries its level, so both IDs are set together.
                        m_missionID = challenge.GetLevel().GetID();
                        m_challengeID = challenge.GetID();
                    }
                    break;
                }
            }
        }
    }

    public override QuestTypeBase Instantiate(EQuestSlot slot)
    {
        return new QuestTypeMission(this, slot);
    }

    public override void HandleQuestEvent(EQuestEvent evt, object param1, object param2)
    {
        if (evt != m_evt)
        {
            return;
        }

        // Every event of the matching kind counts, whatever its parameters.
        if ( m_countMissions )
        {
            m_count++;
            if (m_count >= m_target)
            {
                m_isCompleted = true;
            }
        }
        else
        {
            GameData gameData = GameData.GetInstance();
            GameDataLevel level = gameData.GetLevelByID(m_missionID);
            // The star count becomes a zero-based level: 3 stars checks level 2, and 0 or 1 star
            // both check level 0.
            int starLevel = Mathf.Max(0, m_stars - 1);
            if (evt == EQuestEvent.Mission)
            {
                // Completion is assigned directly, so a false result clears an earlier true.
                // Missions check challenge index 0.
                m_isCompleted = GameDataUnlocking.GetLevelCompleted(m_missionID, 0, starLevel);
            }
            else
            {
                // The challenge index comes from the level, so m_missionID must name a level that
                // GetLevelByID finds.
                int challengeIndex = level.GetChallengeIndex(m_challengeID);
                m_isCompleted = GameDataUnlocking.GetLevelCompleted(m_missionID, challengeIndex, starLevel);
            }
        }
    }

    /// Description for the quest
    public override string GetFormattedDescription()
    {
        if (m_countMissions)
        {
            // A single periodic challenge gets its own wording without a number.
            if (m_evt == EQuestEvent.PeriodicChallenge)
            {
                if (m_target > 1)
                {
                    return string.Format(GameText.Get("STR_QUEST_COUNTER_DAILY_CHALLENGES_DESC"), m_target);
                }
                else
                {
                    return GameText.Get("STR_QUEST_COMPLETE_DAILY_CHALLENGE");
                }
            }
            else if (m_evt == EQuestEvent.MissionChallenge)
            {
                return string.Format(GameText.Get("STR_QUEST_COUNTER_CHALLENGES_DESC"), m_target);
            }
            else if (m_evt == EQuestEvent.PatrolMission)
            {
                return string.Format(GameText.Get("STR_QUEST_COUNTER_PATROL_MISSIONS_DESC"), m_target);
            }
        }
        else
        {
            GameData gameData = GameData.GetInstance();
            GameDataLevel level = gameData.GetLevelByID(m_missionID);
            if (m_stars > 0)
            {
                if (m_evt == EQuestEvent.Mission)
                {
                    return string.Format(GameText.Get("STR_QUEST_MISSION_STARS"), level.GetMissionTitle(), m_stars);
                }
                else
                {
                    GameDataChallenge challenge = level.GetChallenge(m_challengeID);
                    string name = GameText.Get(challenge.GetChallengeIdStringLocalisationId());
                    return string.Format(GameText.Get("STR_QUEST_CHALLENGE_STARS"), level.GetMissionTitle(), name, m_stars);
                }
            }
            else
            {
                if (m_evt == EQuestEvent.Mission)
                {
                    return string.Format(GameText.Get("STR_QUEST_MISSION"), level.GetMissionTitle());
                }
                else
                {
                    GameDataChallenge challenge = level.GetChallenge(m_challengeID);
                    string name = GameText.Get(challenge.GetChallengeIdStringLocalisationId());
                    return string.Format(GameText.Get("STR_QUEST_CHALLENGE"), level.GetMissionTitle(), name);
                }
            }
        }
        // Counter mode with any other kind of event, such as Mission, ends here with an empty
        // description.
        return string.Empty;
    }

    /// Progress for mission quests
    public override string GetFormattedProgress() 
    {
        GameData gameData = GameData.GetInstance();
        if (m_countMissions)
        {
            // With a target of 1, the counter shows the not-completed text instead of 0 of 1.
            if (m_target > 1)
            {
                return string.Format(GameText.Get("STR_QUEST_COUNTER_COMPLETED_PROGRESS"), m_count, m_target);
            }
            else
            {
                return GameText.Get("STR_QUEST_NOT_COMPLETED");
            }
        }
        else
        {
            GameDataLevel level = gameData.GetLevelByID(m_missionID);
            if (m_stars > 0)
            {
                int stars;
                if (m_evt == EQuestEvent.Mission)
                {
                    // Index 0 is the same challenge that HandleQuestEvent checks for Mission
                    // events.
                    stars = level.GetChallenge(0).GetBestStars();
                }
                else
                {
                    stars = level.GetChallenge(m_challengeID).GetBestStars();
                }
                return string.Format(GameText.Get("STR_QUEST_COMPLETE_STARS_PROGRESS"), stars, m_stars);
            }
            else
            {
                return GameText.Get("STR_QUEST_NOT_COMPLETED");
            }
        }
    }

    // Is the quest valid (not completed and can be generated)
    public override bool IsQuestValid()
    {
        if (base.IsQuestValid())
        {
            // Random modes need a candidate to exist right now. A fixed mission or challenge, or
            // any other kind of event, only needs the base check.
            if (m_evt == EQuestEvent.Mission)
            {
                if (m_randomMission)
                {
                    if (GetRandomMission() == null)
                    {
                        return false;
                    }
                }
            }
            else if (m_evt == EQuestEvent.MissionChallenge)
            {
                if (m_randomMission)
                {
                    if (GetRandomChallenge() == null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        return false;
    }

    public override bool IsQuestValidOnLoad()
    {
        if (base.IsQuestValidOnLoad())
        {
            // Counter quests and quests without a mission ID pass; a named mission is checked with
            // IsMissionValid.
            if ( m_countMissions )
            {
                return true;
            }

            if (string.IsNullOrEmpty(m_missionID) == false)
            {
                return IsMissionValid(m_missionID);
            }
            return true;
        }
        return false;
    }

    public override float GetProgressBarValue() 
    { 
        if ( m_countMissions )
        {
            // Example: 2 of 5 gives 0.4, and a target of 0 gives infinity or NaN.
            return ((float) m_count) / ((float) m_target);
        }
        else
        {
            // Star quests show best stars over required stars, so 2 of 3 gives about 0.67. Fixed
            // quests without a star requirement show 0.
            if ( m_stars > 0 )
            {
                GameData gameData = GameData.GetInstance();
                GameDataLevel level = gameData.GetLevelByID(m_missionID);
                if ( m_evt == EQuestEvent.Mission )
                {
                    return ((float)level.GetChallenge(0).GetBestStars()) / ((float) m_stars);
                }
                else
                {
                    return ((float)level.GetChallenge(m_challengeID).GetBestStars()) / ((float)m_stars);
                }
            }
        }

        return 0;
    }
    
    public override void Load(PTKeyValueStore kvs, string prefix)
    {
        base.Load(kvs, prefix);

        // m_countMissions is not stored by this class, so the object must already be in the
        // matching mode before Load runs. Missing ID keys keep the current IDs.
        if ( m_countMissions )
        {
            m_count = kvs.GetInt(prefix + ".count", 0);
            m_target = kvs.GetInt(prefix + ".target", 0);
        }
        else
        {
            m_missionID = kvs.GetString(prefix + ".missionID", m_missionID);
            m_challengeID = kvs.GetString(prefix + ".challengeID", m_challengeID);
        }
    }

    public override void Save(PTKeyValueStore kvs, string prefix)
    {
        base.Save(kvs, prefix);

        if ( m_countMissions )
        {
            kvs.SetInt(prefix + ".count", m_count);
            kvs.SetInt(prefix + ".target", m_target);
        }
        else
        {
            // Null IDs are skipped, so Load keeps its existing values for them.
            if (m_missionID != null)
            {
                kvs.SetString(prefix + ".missionID", m_missionID);
            }

            if (m_challengeID != null)
            {
                kvs.SetString(prefix + ".challengeID", m_challengeID);
            }
        }
    }

    private GameDataLevel GetRandomMission()
    {
        GameData gameData = GameData.GetInstance();
        // Prefers an unplayed mission and falls back to a chapter mission for the required star
        // count. The result is null only if both fail.
        GameDataLevel level = gameData.SuggestUnplayedMission();
        if (level == null)
        {
            level = gameData.SuggestChapterMission(m_stars);
        }

        return level;
    }

    private GameDataChallenge GetRandomChallenge()
    {
        // The choice is not random. It scans unlocked levels for the unlocked, allowed challenge
        // with the fewest best stars. The strict less-than keeps the earliest challenge on ties,
        // so best stars of 2, 0, 0 pick the first 0. Starting from int.MaxValue means the first
        // eligible challenge is taken.
        List<GameDataLevel> levels = GameDataUnlocking.GetUnlockedLevels();

        GameDataChallenge challenge = null;
        int stars = int.MaxValue;
        for (int i = 0; i < levels.Count; i++)
        {
            GameDataLevel level = levels[i];
            List<GameDataChallenge> challenges = level.GetChallenges();
            for (int ii = 0; ii < challenges.Count; ii++)
            {
                GameDataChallenge c = challenges[ii];
                if (c.GetUnlocked() &&
                    (c.GetBestStars() < stars) && 
                    IsObjectiveValid(c.GetID()))
                {
                    stars = c.GetBestStars();
                    challenge = c;
                }
            }
        }

        if (challenge != null)
        {
            return challenge;
        }
        return null;
    }

    private bool IsMissionValid(string missionID)
    {
        GameData gameData = GameData.GetInstance();
        // Returns true only when the mission is found in an available chapter and its level is not
        // yet unlocked. An unknown ID, an unavailable chapter or an unlocked level gives false.
        for (int i = 0; i < gameData.GetNumChapters(); i++)
        {
            GameDataChapter chapter = gameData.GetChapter(i);
            for (int ii = 0; ii < chapter.GetNumLevels(); ii++)
            {
                int levelIndex = chapter.GetLevelIndex(ii);
                GameDataLevel level = GameData.GetInstance().GetLevel(levelIndex);
                if (level != null && level.GetID() == missionID)
                {
                    if (chapter.IsAvailable() == false)
                    {
                        return false;
                    }

                    if (level.GetUnlocked())
                    {
                        return false;
                    }

                    return true;
                }
            }
        }
        return false;
    }
    
    public override void Reset() 
    {
        // Clears the counter but keeps the target.
        base.Reset();
        m_count = 0;
    }

    public override int GetTargetCount() { return m_target; }

    private bool IsObjectiveValid(string objectiveID)
    {
        for (int i = 0; i < m_allowedObjectives.Length; i++)
        {
            if (objectiveID == m_allowedObjectives[i])
            {
                return true;
            }
        }

        return false;
    }

    public override bool IsRequiresInternetConnection()
    {
        // Only periodic challenge quests report that they need a connection.
        if ( m_evt == EQuestEvent.PeriodicChallenge)
        {
            return true;
        }
        return false;
    }

    // Properties
    public string MissionID
    {
        get { return m_missionID; }
        set { m_missionID = value; }
    }

    public string ChallengeID
    {
        get { return m_challengeID; }
        set { m_challengeID = value; }
    }

    public int Stars
    {
        get { return m_stars; }
        set { m_stars = value; }
    }

    public int MinMissions
    {
        get { return m_minMissions; }
        set { m_minMissions = value; }
    }

    public int MaxMissions
    {
        get { return m_maxMissions; }
        set { m_maxMissions = value; }
    }

    public EQuestEvent QuestEvent
    {
        get { return m_evt; }
        set { m_evt = value; }
    }

    public bool RandomMission
    {
        get { return m_randomMission; }
        set { m_randomMission = value; }
    }

    public bool CountMissions
    {
        // This property is read-only; the mode is decided in the copy constructor.
        get { return m_countMissions; }
    }
}
