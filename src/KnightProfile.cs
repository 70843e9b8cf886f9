/*
 * Builds a view of a player's knight from back-end profile data. KnightProfile takes a knight
 * state, a stats object and a GameSparks script-data payload, then parses the last-online and
 * last-viewed dates, the view count and the player identity, and resolves a social name through
 * the friends list. When the profile belongs to the signed-in player, the knight state and stats
 * are replaced with local game data. KnightProfileStats gathers campaign and kill totals from
 * local data or from a GSData payload and writes them back with matching keys. GSDataHelper
 * provides reads that fall back to a default when a key is missing.
 */
using System;
using System.Globalization;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class KnightProfile : GSDataHelper
{
    /// <summary>
    /// Both objects come from the caller and are modified in place when the profile belongs to the
    /// local player.
    /// </summary>
    KnightState     m_profileKnightState;
    KnightProfileStats m_profileKnightStats;
    PlayerStats     m_playerStats = new PlayerStats();
    /// <summary>
    /// Each flag is set only when its date string parsed; otherwise the date is left at
    /// DateTime.MinValue.
    /// </summary>
    bool            m_hasLastUpdatedDate = false;
    DateTime        m_lastUpdated = DateTime.MinValue;

    bool            m_hasLastViewedInfo = false;
    DateTime        m_lastViewed = DateTime.MinValue;
    int             m_viewCount = 1;
    string          m_lastViewedDisplayName = string.Empty;
    string          m_lastViewedUID = string.Empty;

    string          m_playerId = string.Empty;
    string          m_displayName = string.Empty;
    bool            m_isLocalPlayer = false;

    BackEndFriend   m_friend;
    string          m_accountName = string.Empty;
    string          m_socialName = string.Empty;

    /// <summary>
    /// The order matters here. The player id is read before the local-player check, and local data
    /// is copied in before RecalcStats runs, so m_playerStats reflects whichever state ends up in
    /// m_profileKnightState.
    /// </summary>
    public KnightProfile(KnightState ks, KnightProfileStats stats, GSData scriptData)
    {
        m_profileKnightState = ks;
        m_profileKnightStats = stats;

        string lastOnline = GetStringWithDefault(scriptData, "lastOnline", string.Empty);
        // Dates must be exactly eight digits, day then month then year. A missing or malformed
        // string leaves the flag false.
        m_hasLastUpdatedDate = DateTime.TryParseExact(lastOnline, "ddMMyyyy", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out m_lastUpdated);
        
        string lastView = GetStringWithDefault(scriptData, "lastView", string.Empty);
        m_hasLastViewedInfo = DateTime.TryParseExact(lastView, "ddMMyyyy", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out m_lastViewed);

        // When numViews is missing, the count defaults to 1 rather than 0.
        m_viewCount = GetIntWithDefault(scriptData, "numViews", 1);
        m_lastViewedDisplayName = GetStringWithDefault(scriptData, "lastViewBy", string.Empty);
        m_lastViewedUID = GetStringWithDefault(scriptData, "lastViewByPlayerId", string.Empty);

        m_playerId = GetStringWithDefault(scriptData, "playerId", string.Empty);
        m_displayName = GetStringWithDefault(scriptData, "playerDisplayName", string.Empty);
        // The profile counts as local when the id is null or equals the signed-in GameSparks user
        // ID.
        m_isLocalPlayer = (m_playerId == null || m_playerId == BackEnd.GetInstance().GameSparksUserID);


        if (m_isLocalPlayer)
        {
            // For the local player, current local data replaces whatever the server sent.
            m_profileKnightState.CopyFrom(GameData.GetInstance().GetMainKnightState());
            m_profileKnightStats.PopulateForLocalPlayer();
        }

        BackEndFriends friends = BackEnd.GetInstance().GetFriends();
        m_friend = friends.GetFriendByUserID(m_playerId);
        // The account name is always the display name. The social name is set only when a friend
        // entry exists and otherwise stays empty.
        m_accountName = m_displayName;
        if (m_friend != null)
        {
            // A friend entry marked as the local player takes its social name from the back end
            // instead.
            if (!m_friend.bIsLocalPlayer)
            {
                m_socialName = m_friend.GetSocialName();
            }
            else
            {
                m_socialName = BackEnd.GetInstance().GetPlayerSocialName(false);
            }
        }

        m_profileKnightState.RecalcStats(m_playerStats);
    }

    public string GetAccountName()
    {
        return m_accountName;
    }

    public string GetSocialName()
    {
        return m_socialName;
    }

    public KnightState GetKnightState()
    {
        return m_profileKnightState;
    }

    public KnightProfileStats GetProfileStats()
    {
        return m_profileKnightStats;
    }

    public BackEndFriend GetFriend()
    {
        return m_friend;
    }

    public PlayerStats GetPlayerStats()
    {
        return m_playerStats;
    }

    public string GetLastOnlineString()
    {
        // Returns null when no date parsed, so callers must handle null.
        if (!m_hasLastUpdatedDate)
        {
            return null;
        }

        return GameText.Get("STR_KNIGHT_PROFILE_LAST_ONLINE") + " " + m_lastUpdated.ToShortDateString();
    }

    public string GetViewCountString()
    {
        // Checks the last-online flag, not the last-viewed one. It returns null outside the two
        // English languages because the label is a fixed English string.
        if (!m_hasLastUpdatedDate)
        {
            return null;
        }

        if ((PTLanguages.GetCurrentLanguage() != PTLanguage.en_GB) &&
            (PTLanguages.GetCurrentLanguage() != PTLanguage.en_US))
        {
            return null;
        }
        return "Profile Views: " + m_viewCount.ToString();
    }

    public string GetLastOnlineDate()
    {
        if (!m_hasLastUpdatedDate)
        {
            return null;
        }
        return m_lastUpdated.ToShortDateString();
    }

    public bool IsLocalPlayer()
    {
        return m_isLocalPlayer;
    }
}

public class KnightProfileStats : GSDataHelper
{
    public int m_NumMissionsCompleted = 0;
    public int m_TotalMissions = 0;
    public int m_TotalScore = 0;
    public int m_NumCampaignMedals = 0;
    public int m_NumPatrolMedals = 0;

    public int m_NumDailyEventsEntered = 0;
    public int m_NumDeaths = 0;
    public int m_NumOrksKilled = 0;
    public int m_NumChaosKilled = 0;

    /// <summary>
    /// Recomputes the totals from local game data by walking every available chapter and level,
    /// skipping dev-only levels, patrol challenges and special missions. Each remaining challenge
    /// adds its best score to the total and counts toward the mission total, and it counts as
    /// completed when it has at least one star.
    /// </summary>
    public void PopulateForLocalPlayer()
    {
        int totalScore = 0;
        int totalNumScores = 0;
        int numMissionsMedaled = 0;
        int numChapters = GameData.GetInstance().GetNumAvailableChapters();
        for (int j = 0; j < numChapters; j++)
        {
            GameDataChapter chapter = GameData.GetInstance().GetChapter(j);
            int numLevels = chapter.GetNumLevels();

            for (int i = 0; i < numLevels; i++)
            {
                GameDataLevel level = GameData.GetInstance().GetLevelByID(chapter.GetLevelID(i));
                System.Collections.Generic.List<GameDataChallenge> levelChallenges = level.GetChallenges();
                if (level.GetDevOnly())
                {
                    continue;
                }

                for (int c = 0; c < levelChallenges.Count; ++c)
                {
                    GameDataChallenge challenge = levelChallenges[c];
                    if (challenge.IsPatrol())
                    {
                        continue;
                    }
                    if (challenge.GetSpecialMissionType() != SpecialMissionType.None)
                    {
                        continue;
                    }
                    totalScore += challenge.GetBestScore();
                    ++totalNumScores;

                    int stars = challenge.GetBestStars();
                    if (stars > 0)
                    {
                        ++numMissionsMedaled;
                    }
                }
            }
        }
        // Medal counts come from player data and unlocking rather than from the loop above.
        m_NumPatrolMedals = GameData.GetInstance().GetPlayerData().GetNumPatrolMedals();
        m_NumCampaignMedals = GameDataUnlocking.GetCurrentTotalStars();
        m_NumMissionsCompleted = numMissionsMedaled;
        m_TotalMissions = totalNumScores;
        m_TotalScore = totalScore;

        GameDataStatTracker stats = GameData.GetInstance().GetStatTracker();
        m_NumDailyEventsEntered = (int)stats.GetValue("DailyChallengesEntered");
        m_NumDeaths = (int)stats.GetValue("PlayerDeaths");
        // Kill counts sum the tracker entries that contain both words, and each tracker value is
        // cast to int.
        m_NumOrksKilled = (int)stats.GetTotalCountContaining("Ork", "Kill");
        m_NumChaosKilled = (int)stats.GetTotalCountContaining("Chaos", "Kill");
    }

    /// <summary>
    /// The keys here must match the ones Deserialise reads.
    /// </summary>
    public void Serialise(GSRequestData data)
    {
        data.AddNumber("patrolMedals", m_NumPatrolMedals);
        data.AddNumber("campaignMedals", m_NumCampaignMedals);
        data.AddNumber("missionsCompleted", m_NumMissionsCompleted);
        data.AddNumber("totalMissions", m_TotalMissions);
        data.AddNumber("totalScore", m_TotalScore);

        data.AddNumber("dailyEventsEntered", m_NumDailyEventsEntered);
        data.AddNumber("deaths", m_NumDeaths);
        data.AddNumber("orksKilled", m_NumOrksKilled);
        data.AddNumber("chaosKilled", m_NumChaosKilled);
    }

    /// <summary>
    /// Any missing key becomes 0.
    /// </summary>
    public void Deserialise(GSData data)
    {
        m_NumPatrolMedals = GetIntWithDefault(data, "patrolMedals", 0);
        m_NumCampaignMedals = GetIntWithDefault(data, "campaignMedals", 0);
        m_NumMissionsCompleted = GetIntWithDefault(data, "missionsCompleted", 0);
        m_TotalMissions = GetIntWithDefault(data, "totalMissions", 0);
        m_TotalScore = GetIntWithDefault(data, "totalScore", 0);
        m_NumDailyEventsEntered = GetIntWithDefault(data, "dailyEventsEntered", 0);
        m_NumDeaths = GetIntWithDefault(data, "deaths", 0);
        m_NumOrksKilled = GetIntWithDefault(data, "orksKilled", 0);
        m_NumChaosKilled = GetIntWithDefault(data, "chaosKilled", 0);
    }
}

public class GSDataHelper
{
    /// <summary>
    /// Returns deflt only when the key is absent. Otherwise the long is narrowed to int.
    /// </summary>
    public static int GetIntWithDefault(GSData data, string key, int deflt)
    {
        long? val = data.GetNumber(key);
        if (val == null)
        {
            return deflt;
        }
        return (int)val;
    }

    public static string GetStringWithDefault(GSData data, string key, string deflt)
    {
        // Returns deflt only when the stored string is null, so an empty string is kept as is.
        string val = data.GetString(key);
        if (val == null)
        {
            return deflt;
        }
        return val;
    }
}
