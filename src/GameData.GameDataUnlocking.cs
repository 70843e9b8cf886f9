/*
 * Computes and applies progression unlocks for campaign chapters, their levels and sub-missions,
 * and patrol slots, all from star counts, patrol medals, feature flags and VIP level read through
 * the GameData singleton. A chapter counts as unlocked exactly when the main challenge of its
 * first level is unlocked, so chapter state is only ever changed by unlocking levels.
 * UpdateChapterAndLevelUnlocking is the central pass: it opens at most one chapter or one extra
 * level per call, then reruns sub-mission, patrol and wargear unlocking. The remaining methods are
 * queries over chapter and level order, and debug-style helpers that fake results or unlock
 * missions in bulk.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


/**  Methods to get and set the unlock state of elements where there is a progression by way of star count and licenses, e.g. Chapters, Levels, and Challenges. */
public class GameDataUnlocking
{
    /// <summary>
    /// Patrol slot that is always open once the Patrols feature is unlocked, before progression and
    /// VIP slots are added.
    /// </summary>
    private const int BaseNumPatrols = 1;

    //--------------------------------------------------------------------------------
    // Support for Chapter Unlocking
    //--------------------------------------------------------------------------------

    public static int GetStarsRequiredForChapter(int chapterIndex)
    {
        return GameData.GetInstance().GetChapter(chapterIndex).GetStarsRequired();
    }

    public static int GetPatrolMedalsRequiredForChapter(int chapterIndex)
    {
        return GameData.GetInstance().GetChapter(chapterIndex).GetPatrolMedalsRequired();
    }

    /// <summary>
    /// Turns what is still missing into a currency price. With 30 stars required and 25 earned, 5
    /// stars are missing and cost 5 times ChapMultStars; missing patrol medals are priced the same
    /// way with ChapMultPatrols. The sum is floored at ChapMin, so even a chapter with nothing
    /// missing costs ChapMin.
    /// </summary>
    public static int GetCurrencyRequiredForChapter(int chapterIndex)
    {
        int starsRequired       = System.Math.Max(0, GetStarsRequiredForChapter(chapterIndex) - GetCurrentTotalStars());
        int starsCurrency       = starsRequired * CoreValues.Get().ChapMultStars;

        int patrolMedalsRequired = System.Math.Max(0, GetPatrolMedalsRequiredForChapter(chapterIndex) - GetPatrolMedalCount());
        int patrolCurrency      = patrolMedalsRequired * CoreValues.Get().ChapMultPatrols;

        int finalCurrency       = System.Math.Max(starsCurrency + patrolCurrency, CoreValues.Get().ChapMin);

        return finalCurrency;
    }

    public static int GetPatrolMedalCount()
    {
        int count = GameData.GetInstance().GetPlayerData().GetNumPatrolMedals();
        return count;
    }

    /// <summary>
    /// When the player's fake medal flag is set, the fake count replaces the real total in every
    /// caller, including the chapter unlock check.
    /// </summary>
    public static int GetCurrentTotalStars()
    {
        GameData gameData = GameData.GetInstance();
        //Return fake star count if it has been set.
        if (gameData.GetPlayerData().GetUseFakeMedalCount())
        {
            return gameData.GetPlayerData().GetFakeCampaignMedalCount();
        }

        //Get actual stars when fake count is disabled.
        int totalStars = 0;
        // The loop starts at chapter index 1, so levels of chapter 0 add nothing here, while
        // GetMaxPossibleStars starts at index 0.
        for (int c=1; c<gameData.GetNumChapters(); ++c)
        {
            totalStars += GetCurrentStarsInChapter(c);
        }
        return totalStars;
    }

    public static int GetMaxPossibleStars()
    {
        GameData gameData = GameData.GetInstance();
        int totalStars = 0;
        for (int c=0; c<gameData.GetNumChapters(); ++c)
        {
            totalStars += GetMaxPossibleStarsInChapter(c);
        }
        return totalStars;
    }

    /// <summary>
    /// Sums the current stars of every level listed in the chapter; a chapter with no levels gives
    /// 0.
    /// </summary>
    public static int GetCurrentStarsInChapter(int chapterIndex)
    {
        GameData gameData = GameData.GetInstance();
        GameDataChapter chapter = gameData.GetChapter(chapterIndex);
        int chapStars = 0;

        for (int i=0; i<chapter.GetNumLevels(); ++i)
        {
            int levelIndex = chapter.GetLevelIndex(i);
            chapStars += gameData.GetLevel(levelIndex).GetCurrentStars();
        }

        return chapStars;
    }

    public static int GetMaxPossibleStarsInChapter(int chapterIndex)
    {
        GameData gameData = GameData.GetInstance();
        GameDataChapter chapter = gameData.GetChapter(chapterIndex);
        int chapStars = 0;

        for (int i=0; i<chapter.GetNumLevels(); ++i)
        {
            int levelIndex = chapter.GetLevelIndex(i);
            chapStars += gameData.GetLevel(levelIndex).GetMaxPossibleStars();
        }

        return chapStars;
    }

    /// <summary>
    /// A chapter with no levels returns true, since the flag starts true and is only cleared inside
    /// the loop.
    /// </summary>
    public static bool AreAllStoryMissionsCleared(int chapterIndex)
    {
        GameData gameData = GameData.GetInstance();
        GameDataChapter chapter = gameData.GetChapter(chapterIndex);
        var allMissionsCleared = true;

        for (var j=0; j<chapter.GetNumLevels(); ++j)
        {
            var levelIndex = chapter.GetLevelIndex(j);
            // Only challenge 0, the main mission, is checked; sub-missions do not affect the
            // result.
            if (gameData.GetLevel(levelIndex).GetChallenge(0).GetBestStars() == 0)
            {
                allMissionsCleared = false;
            }
        }

        return allMissionsCleared;
    }

    /// <summary>
    /// Reacts only when a regular challenge, with no special mission type, earns its first stars.
    /// If that leaves every main mission in the chapter cleared, the campaign map is moved to the
    /// furthest chapter.
    /// </summary>
    public static void OnStarsEarned(GameDataChallenge chal, int challengeStarsBefore, int challengeStarsAfter)
    {
        GameData gameData = GameData.GetInstance();

        if (chal.GetChallengeType() == EChallengeType.Challenge && 
            chal.GetSpecialMissionType() == SpecialMissionType.None && 
            challengeStarsBefore == 0)
        {
            int levelIndex   = gameData.GetLevelIndexByID(chal.GetLevel().GetID());
            int chapterIndex = gameData.GetChapterIndexFromLevel( levelIndex );

            bool skippingChapter = GameDataUnlocking.AreAllStoryMissionsCleared(chapterIndex);
            if (skippingChapter)
            {
                UIScreen_CampaignMap.GoToFurthestChapter(true);
            }
        }
    }

    public static void UpdateChapterAndLevelUnlocking()
    {
        GameData gameData = GameData.GetInstance();

        //--------------------------------------------------------------------------------
        // Chapter Unlock support
        //--------------------------------------------------------------------------------

        int nextLocked = GetNextLockedChapter();
        bool chapterUnlocked = false;

        int prevChapIndex = nextLocked - 1;

        // All four conditions must hold: a locked chapter exists, enough stars and enough patrol
        // medals have been earned, and every level of the previous chapter has stars on its main
        // mission.
        if (nextLocked < gameData.GetNumChapters() &&
            GetCurrentTotalStars() >= GetStarsRequiredForChapter(nextLocked) &&
            GameData.GetInstance().GetPlayerData().GetNumPatrolMedals() >= GetPatrolMedalsRequiredForChapter(nextLocked) &&
            GetAllChapterLevelsCompleted(prevChapIndex, 0))
        {
            // Unlocking a chapter only opens its first level; the rest of its levels are opened
            // one per later call through the else branch.
            UnlockChapter(nextLocked);
            chapterUnlocked = true;

            UIScreen_CampaignMap.GoToFurthestChapter(true);
        }
        else
        {
            //--------------------------------------------------------------------------------
            // Secondary Level Unlocking Support (first level is unlocked with the chapter)
            //--------------------------------------------------------------------------------

            // See if there are any more levels in the previous chapter to unlock (recently completed missions unlock the next story/mast1)
            // This will unlock the next level without a star requirement

            int levelIndex      = -1;
            int prevLevelIndex  = -1;

            //Start at 1 because earlier levels are unlocked by a recently cleared level (or new chapter unlock condition)
            int lvl=1; 
            GameDataChapter prevChapter = gameData.GetChapter(prevChapIndex);

            for (; lvl<prevChapter.GetNumLevels(); ++lvl)
            {
                int candidateIndex = prevChapter.GetLevelIndex(lvl);
                GameDataLevel thisLevel = gameData.GetLevel(candidateIndex);
                if (!thisLevel.GetChallenges()[0].GetUnlocked())
                {
                    levelIndex      = candidateIndex;
                    prevLevelIndex  = prevChapter.GetLevelIndex(lvl-1);
                    break;
                }
            }


            // The index is below the level count only when the loop broke on a locked level. That
            // level is opened only if its predecessor has stars. Example: levels A, B, C with A
            // cleared and B locked opens B; C waits until a later call after B is cleared.
            if (lvl < prevChapter.GetNumLevels()    && 
                gameData.GetLevel(prevLevelIndex).GetChallenges()[0].GetBestStars() > 0 )
            {
                GameDataUnlocking.UnlockLevel(levelIndex);
            }       
        }

        // These run on every call, whether or not a chapter or level was just unlocked.
        UpdateChallengeUnlocking();
        UpdatePatrolUnlocking();
        WargearDatabase.GetInstance().UpdateItemSubTypeUnlocking(false);
    }

    /// <summary>
    /// Opens sub-missions in chapters that are already unlocked. It never locks anything, so
    /// challenges that are already unlocked stay unlocked.
    /// </summary>
    public static void UpdateChallengeUnlocking()
    {
        GameData gameData = GameData.GetInstance();

        int submissionsUnlocked = 0;
        // The highest enabled slot flag wins, because the checks run in ascending order and each
        // overwrites the previous value.
        if (gameData.IsFeatureUnlocked(GameData.FeatureAccess.SubMissionsSlot1))
            submissionsUnlocked = 1;
        if (gameData.IsFeatureUnlocked(GameData.FeatureAccess.SubMissionsSlot2))
            submissionsUnlocked = 2;
        if (gameData.IsFeatureUnlocked(GameData.FeatureAccess.SubMissionsSlot3))
            submissionsUnlocked = 3;
        if (gameData.IsFeatureUnlocked(GameData.FeatureAccess.SubMissionsSlot4))
            submissionsUnlocked = 4;

        bool newlyUnlocked = false;

        for (int c=0; c<gameData.GetNumChapters(); ++c)
        {
            if (GetChapterUnlocked(c, ref newlyUnlocked))
            {
                GameDataChapter chapter = gameData.GetChapter(c);
                for (int l=0; l<chapter.GetNumLevels(); ++l)
                {
                    int levelIndex = chapter.GetLevelIndex(l);
                    GameDataLevel level = gameData.GetLevel(levelIndex);

                    List<GameDataChallenge> challenges = level.GetChallenges();
                    // The main mission is already unlocked, the submissions are counted as unlocked if the previous mission has more than 0 stars
                    for (int submIndex=1; submIndex<challenges.Count; ++submIndex)
                    {
                        bool isPreviousMissionCompleted = challenges[submIndex-1].GetBestStars() > 0;
                        // Sub-mission s opens only when s is within the unlocked slot count and
                        // the challenge before it has stars. With 2 slots and 4 challenges, index
                        // 1 opens after the main mission, index 2 after index 1, and index 3 never
                        // opens.
                        if (isPreviousMissionCompleted && submIndex <= submissionsUnlocked)
                        {
                            challenges[submIndex].SetUnlocked();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts the open patrol slots, unlocks that many patrols in order, and tags the rest with a
    /// locked reason for display. Nothing runs unless the Patrols feature is unlocked.
    /// </summary>
    public static void UpdatePatrolUnlocking()
    {
        GameData gameData = GameData.GetInstance();
        if (gameData.IsFeatureUnlocked(GameData.FeatureAccess.Patrols))
        {
            GameDataChapter patrols = gameData.GetPatrols();
            int vipLevel = gameData.GetPlayerData().GetVIPLevel();
            int progressionPatrols = GetPatrolNumFromProgression();

            int unlockedPatrols = BaseNumPatrols + progressionPatrols;
            // Each VIP benefit entry at an index not above the player's VIP level adds its PInc
            // slots, so entry 0 applies at VIP level 0.
            for (int i=0; i<CoreValues.Get().VIPBens.Count; ++i)
            {
                VIPBen ben = CoreValues.Get().VIPBens[i];
                if (vipLevel >= i)
                {
                    unlockedPatrols += ben.PInc;
                }
            }

            int numProgressionLocked = 0;
            int numVIPLocked = 0;

            for (int l=0; l<patrols.GetNumLevels(); ++l)
            {
                int levelIndex = patrols.GetLevelIndex(l);

                GameDataLevel level = gameData.GetLevel(levelIndex);
                GameDataPatrol challenge = level.GetChallenge(0) as GameDataPatrol;

                // Worked example with one progression patrol and no VIP increments: 2 slots are
                // open, so patrols 0 and 1 unlock. Patrol 2 gets CampaignProgression_2, and while
                // VIP level is below 2, patrols 3 and 4 get VIPLevel2 and VIPLevel3.
                if (l < unlockedPatrols)
                {
                    level.UnlockChallenge(0);
                    challenge.SetUnlocked();
                    challenge.SetLockedReason(GameDataPatrol.EPatrolLockedReason.None);
                }
                else if (numProgressionLocked < 2 - progressionPatrols)
                {
                    numProgressionLocked++;
                    if (progressionPatrols == 1) 
                    {
                        if (numProgressionLocked == 1) //-> Third Patrol lock
                            challenge.SetLockedReason(GameDataPatrol.EPatrolLockedReason.CampaignProgression_2);
                    }
                    else if (progressionPatrols == 0)
                    {
                        if (numProgressionLocked == 1)
                            challenge.SetLockedReason(GameDataPatrol.EPatrolLockedReason.CampaignProgression_1);
                        else if (numProgressionLocked == 2)
                            challenge.SetLockedReason(GameDataPatrol.EPatrolLockedReason.CampaignProgression_2);
                    }
                }
                else if (vipLevel < 2)
                {
                    numVIPLocked++;
                    if (numVIPLocked == 1)
                        challenge.SetLockedReason(GameDataPatrol.EPatrolLockedReason.VIPLevel2);
                    else if (numVIPLocked == 2)
                        challenge.SetLockedReason(GameDataPatrol.EPatrolLockedReason.VIPLevel3);
                }
                else if (vipLevel == 2)
                {
                    challenge.SetLockedReason(GameDataPatrol.EPatrolLockedReason.VIPLevel3);
                }
            }
        }
    }

    /// <summary>
    /// Returns 0, 1 or 2, one for each of the two configured levels that has any challenge cleared.
    /// </summary>
    static int GetPatrolNumFromProgression()
    {
        int patrolCount = 0;

        GameDataLevel firstPatrolLevel = GameData.GetInstance().GetLevelByID(CoreValues.Get().Patrols.FirstProgressionPatrolSlotLevelID);
        GameDataLevel secondPatrolLevel = GameData.GetInstance().GetLevelByID(CoreValues.Get().Patrols.SecondProgressionPatrolSlotLevelID);
        
        if (firstPatrolLevel.IsAnyChallengeCleared())
            patrolCount++;
        if (secondPatrolLevel.IsAnyChallengeCleared())
            patrolCount++;

        return patrolCount;
    }

    /// <summary>
    /// Chapters with no levels count as locked here, so an empty chapter stops the scan at its
    /// index.
    /// </summary>
    public static int GetNextLockedChapter()
    {
        int chapterIndex = 0;

        bool newlyUnlocked = false;
        for (; chapterIndex<GameData.GetInstance().GetNumChapters(); ++chapterIndex)
        {
            bool chapterUnlocked = GetChapterUnlocked(chapterIndex, ref newlyUnlocked);
            if (!chapterUnlocked)
                break;
        }

        return chapterIndex;
    }

    /// <summary>
    /// Only the first level is unlocked. The unlock animation flag is set only for chapter index 2
    /// and later, while the crafting level setup runs even when the chapter has no levels.
    /// </summary>
    public static void UnlockChapter(int chapterIndex)
    {
        GameDataChapter chapter = GameData.GetInstance().GetChapter(chapterIndex);
        if (chapter.GetNumLevels() > 0)
        {
            int levelIndex = chapter.GetLevelIndex(0);
            if (chapterIndex > 1)
            {
                chapter.SetNeedToPlayUnlockAnim(true);
            }
            UnlockLevel(levelIndex);
        }

        GameData.GetInstance().GetCraftingData().SetUpCraftingLevel();
    }
    
    /// <summary>
    /// Counts every unlocked chapter, not just a leading run, and discards the newly-unlocked flag.
    /// </summary>
    public static int GetNumChaptersUnlocked()
    {
        int numUnlocked = 0;
        int numChapters = GameData.GetInstance().GetNumChapters();
        bool newlyUnlocked = false;
        for (int i=0; i<numChapters; ++i)
        {
            if (GetChapterUnlocked(i, ref newlyUnlocked))
            {
                ++numUnlocked;
            }
        }
        return numUnlocked;
    }

    /// <summary>
    /// Opens only the main challenge. When ClearChallenge is true, it also clears that challenge.
    /// </summary>
    static void UnlockLevel(int levelIndex, bool ClearChallenge = false)
    {
        GameDataLevel level = GameData.GetInstance().GetLevel(levelIndex);
        level.UnlockChallenge(0);
        if (ClearChallenge) GameData.GetInstance().GetLevel(levelIndex).ClearChallenge(0);

        // This special-case is needed to unlock sub-mission that is granted when MAST9 is Completed
        if (level.GetID() == "RS09")
        {
            level = GameData.GetInstance().GetLevelByID("RS09A");
            level.UnlockChallenge(0);
        }
    }

    /// <summary>
    /// A level counts as completed when it has at least one challenge and its main challenge's best
    /// stars are strictly above starLevel. With the default 0, any star counts. A chapter with no
    /// levels returns false.
    /// </summary>
    public static bool GetAllChapterLevelsCompleted(int chapterIndex, int starLevel = 0)
    {
        GameData gameData = GameData.GetInstance();
        GameDataChapter chapter = gameData.GetChapter(chapterIndex);
        if (chapter.GetNumLevels() == 0)
            return false;
        
        int levelsCompleted = 0;
        int numLevels = chapter.GetNumLevels();
        for (int l=0; l<numLevels; ++l)
        {
            int levelIndex = chapter.GetLevelIndex(l);
            GameDataLevel level = gameData.GetLevel(levelIndex);
            int numChallenges = level.GetChallenges().Count;
            if (numChallenges > 0 && level.GetChallenges()[0].GetBestStars() > starLevel)
            {
                ++levelsCompleted;
            }
        }

        return (levelsCompleted == numLevels);
    }

    //--------------------------------------------------------------------------------
    // Support older methods for Scene Manager
    //--------------------------------------------------------------------------------

    public static List<GameDataLevel> GetIncompletedLevels()
    {
        GameData gameData = GameData.GetInstance();
        List<GameDataLevel> levels = gameData.GetLevels();
        List<GameDataLevel> incompletedLevels = new List<GameDataLevel>();
        for (int i=0; i<levels.Count; ++i) 
        {
            if (levels[i].GetUnlocked() && levels[i].GetCurrentStars() == 0)
                incompletedLevels.Add(levels[i]);
        }
        return incompletedLevels;
    }

    public static List<GameDataLevel> GetUnlockedLevels()
    {
        GameData gameData = GameData.GetInstance();
        List<GameDataLevel> levels = gameData.GetLevels();
        List<GameDataLevel> unlockedLevels = new List<GameDataLevel>();
        for (int i=0; i<levels.Count; ++i) 
        {
            GameDataLevel lvl = levels[i];
            if (lvl.GetUnlocked())
                unlockedLevels.Add(levels[i]);
        }
        return unlockedLevels;
    }

    //--------------------------------------------------------------------------------
    // Support for more generic GameData Unlocking using locked out chapters and levels
    //--------------------------------------------------------------------------------

    public static bool GetChapterUnlocked(string chapterID, ref bool newlyUnlocked)
    {
        GameData gameData = GameData.GetInstance();
        int chapterIndex = gameData.GetChapterIndexByID(chapterID);

        return GetChapterUnlocked(chapterIndex, ref newlyUnlocked);
    }
    
    /// <summary>
    /// A chapter is unlocked exactly when its first level is unlocked; newlyUnlocked is filled in
    /// by that level. Empty chapters are reported as locked.
    /// </summary>
    public static bool GetChapterUnlocked(int chapterIndex, ref bool newlyUnlocked)
    {
        GameData gameData = GameData.GetInstance();
        GameDataChapter chapter = gameData.GetChapter(chapterIndex);
        if (chapter.GetNumLevels() > 0)
        {
            int levelIndex = chapter.GetLevelIndex(0);
            return gameData.GetLevel(levelIndex).GetUnlocked(ref newlyUnlocked);
        }

        return false;
    }
    
    public static bool GetLevelUnlocked(string levelID, ref bool newlyUnlocked)
    {
        GameData gameData = GameData.GetInstance();
        int levelId = gameData.GetLevelIndexByID(levelID);

        return GetLevelUnlocked(levelId, ref newlyUnlocked);
    }

    public static bool GetLevelUnlocked(string levelID)
    {
        GameData gameData = GameData.GetInstance();
        int levelId = gameData.GetLevelIndexByID(levelID);

        return GetLevelUnlocked(levelId);
    }

    public static bool GetLevelUnlocked(int levelIndex, ref bool newlyUnlocked)
    {
        GameData gameData = GameData.GetInstance();
        return gameData.GetLevel(levelIndex).GetUnlocked(ref newlyUnlocked);
    }

    public static bool GetLevelUnlocked(int levelIndex)
    {
        GameData gameData = GameData.GetInstance();
        return gameData.GetLevel(levelIndex).GetUnlocked();
    }

    public static bool GetLevelEnabled(int levelIndex)
    {
        GameData gameData = GameData.GetInstance();
        return gameData.GetLevel(levelIndex).GetEnabled();
    }

    /// <summary>
    /// The comparison is strictly greater than starLevel, so starLevel 0 means at least one star
    /// and starLevel 2 means three or more.
    /// </summary>
    public static bool GetLevelCompleted(int levelIndex, int challengeIndex = 0, int starLevel = 0)
    {
        GameData gameData = GameData.GetInstance();
        GameDataLevel level = gameData.GetLevel(levelIndex);
        return (level.GetChallenges()[challengeIndex].GetBestStars() > starLevel);
    }

    public static bool GetLevelCompleted(string levelID, int challengeIndex = 0, int starLevel = 0)
    {
        GameData gameData = GameData.GetInstance();
        int levelId = gameData.GetLevelIndexByID(levelID);
        return GetLevelCompleted(levelId, challengeIndex, starLevel);
    }

    /// <summary>
    /// Walks chapters and levels in order and returns the first level with no cleared challenge, or
    /// an empty string when every level has one cleared.
    /// </summary>
    public static string GetLevelIDFurthestUnlocked()
    {
        GameData gameData = GameData.GetInstance();
        int numChapters = gameData.GetNumChapters();
        for (int c=0; c<numChapters; ++c)
        {
            GameDataChapter chapter = gameData.GetChapter(c);
            for (int l=0; l<chapter.GetNumLevels(); ++l)
            {
                GameDataLevel level = gameData.GetLevelByID(chapter.GetLevelID(l));
                if (!level.IsAnyChallengeCleared())
                    return level.GetID();
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Only each chapter's first level is checked, and chapters without levels are skipped. With
    /// chapters 0 and 1 unlocked and chapter 2 locked, it returns 1; a locked chapter 0 also
    /// returns 0.
    /// </summary>
    public static int GetChapterIndexFurthestUnlocked()
    {
        GameData gameData = GameData.GetInstance();
        int numChapters = gameData.GetNumChapters();
        for (int c=0; c<numChapters; ++c)
        {
            GameDataChapter chapter = gameData.GetChapter(c);
            if (chapter.GetNumLevels()>0)
            {
                GameDataLevel level = gameData.GetLevelByID(chapter.GetLevelID(0));
                if (!level.GetUnlocked())
                    return Mathf.Max(0, c - 1); // Make sure we treat the previous chapter as the furthest unlocked
            }
        }
        return gameData.GetNumChapters() - 1; // All have been unlocked, return last index
    }

    /// <summary>
    /// Returns the last cleared level before the first uncleared one. It returns an empty string
    /// both when the very first level is uncleared and when every level has been cleared, because
    /// the loops then fall through.
    /// </summary>
    public static string GetLevelIDFurthestCompleted ()
    {
        GameData gameData = GameData.GetInstance();
        string levelIdFurthest = string.Empty;
        int numAvChapters = gameData.GetNumChapters();
        for (int c = 0; c < numAvChapters; ++c)
        {
            GameDataChapter chapter = gameData.GetChapter(c);
            
            for (int l = 0; l < chapter.GetNumLevels(); ++l)
            {
                GameDataLevel level = gameData.GetLevelByID(chapter.GetLevelID(l));
                if (level.IsAnyChallengeCleared())
                    levelIdFurthest = level.GetID();
                else
                    return levelIdFurthest;
            }

            
        }
        return string.Empty;
    }

    /// <summary>
    /// Gives the target's position between two levels as a fraction of the span in campaign order.
    /// The target returns 0 when it comes before min and 1 when it comes after max, and the method
    /// returns -1 if max is never reached after the target.
    /// </summary>
    public static float GetDistanceOneLevelBetweenTwoOther(string levelIDToFindDistanceOf, string levelIDMin, string levelIDMax)
    {
        float judgementFindDistance = -1;
        float indexCounter = 0;
        bool hasFoundMin = false, hasFoundMax = false;
        //check edge cases indicating the value is min or max, no math to do.
        if (levelIDToFindDistanceOf == levelIDMin)
            return 0;
        if (levelIDToFindDistanceOf == levelIDMax)
            return 1;

        //count all levels between those two by ID.
        GameData gameData = GameData.GetInstance();
        for (int c = 0; c < gameData.GetNumChapters(); ++c)
        {
            GameDataChapter chapter = gameData.GetChapter(c);
            for (int l = 0; l < chapter.GetNumLevels(); ++l)
            {
                GameDataLevel level = gameData.GetLevelByID(chapter.GetLevelID(l));
                if (level.GetID() == levelIDToFindDistanceOf)
                {
                    if (!hasFoundMin)
                        return 0;
                    if (hasFoundMax)
                        return 1;
                }
                if (level.GetID() == levelIDMin)
                    hasFoundMin = true;
                if (level.GetID() == levelIDMax)
                    hasFoundMax = true;

                // indexCounter counts the levels seen from min onward. With min at step 0, the
                // target at step 2 and max at step 4, judgementFindDistance is 2 when max is
                // reached, so the result is 2 / 4 = 0.5.
                if (hasFoundMin)
                {
                    if (level.GetID() == levelIDToFindDistanceOf)
                        judgementFindDistance = indexCounter;
                    if (level.GetID() == levelIDMax && judgementFindDistance != -1)
                        return judgementFindDistance / indexCounter;
                    indexCounter++;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Adds one star tier per call to the given challenge, or marks a patrol result as successful,
    /// then reruns the full unlock pass so dependent chapters and levels react.
    /// </summary>
    public static void ApplyFakeMissionResults(int levelIndex, int challengeIndex)
    {
		GameDataLevel level = GameData.GetInstance().GetLevel(levelIndex);
        GameDataChallenge challenge = level.GetChallenges()[challengeIndex];
        //Reset NewlyUnlockedStatusOnAllMissions
        challenge.ClearNewlyUnlocked();
        // Need to apply different logic for patrol missions
        if (challenge.IsPatrol())
        {
            GameDataPatrol patrol = (GameDataPatrol)challenge;
            patrol.UpdatePatrolResult(true);
        }
        else
        {
            // do what is needed to just to make another mission complete
            if (challenge.GetBestScore() == 0)
            {
                challenge.UpdateHighScore(challenge.GetTwoStarScore()-1, 1);
            }
            else if (challenge.GetBestScore() < challenge.GetTwoStarScore())
            {
                challenge.UpdateHighScore(challenge.GetThreeStarScore()-1, 2);
            }
            else
            {
                challenge.UpdateHighScore(challenge.GetThreeStarScore()+100, 3);
            }
        }
        UpdateChapterAndLevelUnlocking();
    }

    /// <summary>
    /// Indexes the level's challenge list directly, so an index outside the list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private static GameDataChallenge GetChallenge(int levelIndex, int challengeIndex)
    {
        GameData gameData = GameData.GetInstance();

        GameDataLevel level = gameData.GetLevel(levelIndex);
        return level.GetChallenges()[challengeIndex];
    }

    /// <summary>
    /// Passes the total level count from GameData, while the walk only covers available chapters.
    /// </summary>
    public static void UnlockAllMissions()
    {
        int numLevels = GameData.GetInstance().GetNumLevels();
        UnlockMissionsInOrder(numLevels, false);
    }

    /// <summary>
    /// Unlocks the main missions first, then unlocks every challenge of every level in the
    /// available chapters, ignoring the sub-mission slot limits.
    /// </summary>
    public static void UnlockAllChallenges()
    {
        int numLevels = GameData.GetInstance().GetNumLevels();
        UnlockMissionsInOrder(numLevels, false);
        
        for(int c = 0 ; c < GameData.GetInstance().GetNumAvailableChapters() ; ++c)
        {
            GameDataChapter chapter = GameData.GetInstance().GetChapter(c);
            for(int l = 0 ; l < chapter.GetNumLevels() ; ++l)
            {
                int levelIndex = chapter.GetLevelIndex(l);
                GameDataLevel level = GameData.GetInstance().GetLevel(levelIndex);
                foreach (GameDataChallenge challenge in level.GetChallenges())
                {
                    challenge.SetUnlocked();
                }
            }
        }
    }

    /// <summary>
    /// Walks available chapters in order, unlocking each chapter and then counting its levels. The
    /// level reached at the numMissions-th count is unlocked but never cleared, and the method
    /// returns right there, so the wargear refresh at the end runs only when that count is never
    /// reached. Example: numMissions 3 with ClearChallenge true unlocks and clears the first two
    /// levels and only unlocks the third.
    /// </summary>
    public static void UnlockMissionsInOrder(int numMissions, bool ClearChallenge = false)
    {
        int missionUnlooked = 0;
        for(int c = 0 ; c < GameData.GetInstance().GetNumAvailableChapters() ; ++c)
        {
            GameDataChapter chapter = GameData.GetInstance().GetChapter(c);
            GameDataUnlocking.UnlockChapter(c);
            for(int l = 0 ; l < chapter.GetNumLevels() ; ++l)
            {
                int levelIndex = chapter.GetLevelIndex(l);
                missionUnlooked++; 
                if (missionUnlooked == numMissions)
                {
                    GameDataUnlocking.UnlockLevel(levelIndex, false); // Unlock without clearing the challenge
                    return;
                }
                GameDataUnlocking.UnlockLevel(levelIndex, ClearChallenge); // Unlock and clear if set true
            }
        }
        WargearDatabase.GetInstance().UpdateItemSubTypeUnlocking(false);
    }

    /// <summary>
    /// Full crafting counts as available when the feature is unlocked or, failing that, when the
    /// named intervention is done.
    /// </summary>
    public static bool IsFullCraftingAvailable()
    {
        bool isCraftingUnlocked = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.FullCrafting);

        if (!isCraftingUnlocked)
        {
            Intervention CraftingIntervention = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention("UJ03Crafting_05");
            if (CraftingIntervention.Done)
            {
                isCraftingUnlocked = true;
            }
        }

        return isCraftingUnlocked;
    }

    //Returns -1 if levelA is first, 0 if they are the same, 1 if levelB is first, -2 if errored
    public static int CheckWhichLevelIsFirst(string levelIDA, string levelIDB)
    {
        if (levelIDA == levelIDB)
            return 0;

        GameData gameData = GameData.GetInstance();
        for (int c = 0; c < gameData.GetNumAvailableChapters(); ++c)
        {
            GameDataChapter chapter = gameData.GetChapter(c);
            for (int l = 0; l < chapter.GetNumLevels(); ++l)
            {
                int levelIndex = chapter.GetLevelIndex(l);
                GameDataLevel level = gameData.GetLevel(levelIndex);
                if (level.GetID() == levelIDA)
                    return -1;
                if (level.GetID() == levelIDB)
                    return 1;
            }
        }
        return -2;
    }
}
