/*
 * Development dialog that starts a patrol from a chosen seed. The user cycles an environment, a
 * progression level and a mode, and types a seed, plus an ID for periodic challenges, on the touch
 * keyboard. In Normal mode, Start enters the PL01 mission, overrides its environment and injects
 * debug values. In periodic-challenge mode, Start asks the backend for that challenge's state, and
 * the callback begins it. The labels double as storage: Start parses the seed back out of its
 * label and reads the ID and level ID from theirs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialog_DEVSeededPatrolTest : PTUIDefaultDialog
{
    /// <summary>
    /// The declaration order sets the cycling order in SwitchPatrolEnv, and GetPatrolLevelName maps
    /// each value to a level name.
    /// </summary>
    private enum EPatrolEnv
    {
        RS,
        HB,
        HH,
        DM
    }

    private enum EPatrolMode
    {
        Normal,
        PeriodicChallenge,
        /// <summary>
        /// Max is only the count used for wrap-around, not a selectable mode.
        /// </summary>
        Max
    }

    [SerializeField]
    private EPatrolEnv m_selectedPatrolEnv;
    [SerializeField]
    private PTTextMeshPro m_patrolEnvText;

    [SerializeField]
    private PTTextMeshPro m_SeedDisplayText;
    [SerializeField]
    private PTTextMeshPro m_PeriodicChallengeIDDisplayText;
    [SerializeField]
    private PTTextMeshPro m_ProgressionLevelText;

    private EPatrolMode m_ePatrolMode;
    [SerializeField]
    private PTTextMeshPro m_patrolModeBtnText;

    [SerializeField]
    private Transform[] m_normalPatrolVisibleItems;
    [SerializeField]
    private Transform[] m_PeriodicChallengeVisibleItems;

    /// <summary>
    /// Keyboard opened by OpenTextEntry and polled in Update.
    /// </summary>
    private TouchScreenKeyboard m_kb;

    /// <summary>
    /// Decides which label receives the keyboard text: the seed label when true, the periodic
    /// challenge ID label otherwise.
    /// </summary>
    private bool m_editingSeed;

    /// <summary>
    /// Index into the levels counted across all chapters in order. It starts at 1, and the
    /// Decrease/Increase methods keep it between 0 and GetNumLevels.
    /// </summary>
    private int m_selectedProgressionLevel = 1;

    private void Awake()
    {
        m_SeedDisplayText.text = "Select Seed";
        m_PeriodicChallengeIDDisplayText.text = "Select PC ID";
        // Run once so that only the items for the default Normal mode are visible at start.
        UpdateVisibleItems();
    }

    public void OpenTextEntry(string field)
    {
        string initialValue = string.Empty;

        // Any field name other than "seed" edits the periodic challenge ID.
        m_editingSeed = field.Equals("seed");
        string prompt = (m_editingSeed) ? "Enter Seed..." : "Enter PC ID";
        m_kb = TouchScreenKeyboard.Open(initialValue, TouchScreenKeyboardType.ASCIICapable,
            false, false, false, false, prompt);
    }

    protected override void Update()
    {
        // While the keyboard reports done, its text is copied into the target label on every
        // frame.
        if (m_kb != null && m_kb.done)
        {
            if (m_editingSeed)
            {
                SetSeed(m_kb.text);
            }
            else
            {
                SetPCID(m_kb.text);
            }
        }
    }

    private void SetSeed(string seed)
    {
        // Null and empty input both end up as an empty label.
        if (seed == null || seed == string.Empty)
        {
            seed = string.Empty;
        }

        m_SeedDisplayText.text = seed;
    }

    private void SetPCID(string pcid)
    {
        if (string.IsNullOrEmpty(pcid))
        {
            pcid = string.Empty;
        }

        m_PeriodicChallengeIDDisplayText.text = pcid;
    }

    public void SwitchPatrolEnv()
    {
        // Wraps from the last value back to the first: HH goes to DM, then DM goes to RS.
        if (m_selectedPatrolEnv == EPatrolEnv.DM)
        {
            m_selectedPatrolEnv = EPatrolEnv.RS;
        }
        else
        {
            m_selectedPatrolEnv = (EPatrolEnv)(((int)m_selectedPatrolEnv) + 1);
        }

        UpdateSwtichPatrolEnvBtnText();
    }

    private void UpdateSwtichPatrolEnvBtnText()
    {
        m_patrolEnvText.text = "Env: " + m_selectedPatrolEnv.ToString();
    }

    public void DecreaseProgressionLevel()
    {
        m_selectedProgressionLevel--;
        m_selectedProgressionLevel = Mathf.Max(m_selectedProgressionLevel, 0);
        UpdateProgressionLevelText();
    }

    public void IncreaseProgressionLevel()
    {
        m_selectedProgressionLevel++;
        m_selectedProgressionLevel = Mathf.Min(m_selectedProgressionLevel, GameData.GetInstance().GetNumLevels());
        UpdateProgressionLevelText();
    }

    /// <summary>
    /// Walks the chapters in order and skips every chapter whose range ends before the selected
    /// index. For example, with chapters of 5 and 4 levels and a selection of 7, the first chapter
    /// covers 0 to 4 and levelCount becomes 5. In the second chapter, local index 2 matches 5+2, so
    /// its level ID is shown. When no chapter matches, the selection is set to the count reached.
    /// </summary>
    private void UpdateProgressionLevelText()
    {
        GameData gameData = GameData.GetInstance();

        int levelCount = 0;
        for (int c = 0; c < gameData.GetNumChapters(); ++c)
        {
            GameDataChapter chapter = gameData.GetChapter(c);

            if (m_selectedProgressionLevel > (levelCount + chapter.GetNumLevels() - 1))
            {
                // not in this chapter because selected level is greater than the number of levels
                levelCount += chapter.GetNumLevels();
            }
            else
            {
                int levelNum = -1;
                for (int l = 0; l < chapter.GetNumLevels(); ++l)
                {
                    ++levelNum;

                    if (m_selectedProgressionLevel == (levelCount + levelNum))
                    {
                        // In this chapter
                        m_ProgressionLevelText.text = chapter.GetLevelID(levelNum);
                        return;
                    }
                }

                levelCount += levelNum;
            }
        }

        m_selectedProgressionLevel = levelCount;
    }

    public void StartSeededPatrolBtnPressed()
    {
        int debugSeed = 0;
        string periodicChallengeID = m_PeriodicChallengeIDDisplayText.text;

        // A seed that is not a number, including the initial "Select Seed" label, ends the method
        // without starting anything.
        if (!int.TryParse(m_SeedDisplayText.text, out debugSeed))
        {
            return;
        }

        if (m_ePatrolMode == EPatrolMode.Normal)
        {
            string patrolLevelName = GetPatrolLevelName(m_selectedPatrolEnv);

            // Normal patrols always enter this level with challenge 0, and the patrol environment
            // is then swapped in below.
            const string levelID = "PL01";
            const int challengeIndex = 0;
            int i = GameData.GetInstance().GetLevelIndexByID(levelID);
            UIActions_Missions.GetInstance().SetCurrentMission(i);
            UIActions_Missions.GetInstance().SetSelectedChallengeIndex(challengeIndex);
            UIActions_Missions.GetInstance().EnterMission();

            // The environment override and the debug values act on the level and challenge that
            // were just selected, so they must come after the selection calls.
            GameData.GetInstance().GetSelectedLevel().OverrideEnvironment(patrolLevelName);

            (GameData.GetInstance().GetSelectedChallenge() as GameDataPatrol).SetDebugPatrolValues(debugSeed, m_selectedPatrolEnv.ToString(), m_ProgressionLevelText.text);
        }
        else if (m_ePatrolMode == EPatrolMode.PeriodicChallenge)
        {
            // The backend request completes later in its callback. The lines below still exit the
            // front end and close this dialog straight away.
            GetPCStateForSpecificDateAndThenStart(periodicChallengeID, debugSeed);
        }

        FrontEnd.GetInstance().ExitFE();
        Close();
    }

    private string GetPatrolLevelName(EPatrolEnv env)
    {
        string levelName = string.Empty;

        switch (env)
        {
            case EPatrolEnv.RS:
                levelName = "[RSPatrol]";
                break;
            case EPatrolEnv.HB:
                levelName = "[HBPatrol]";
                break;
            case EPatrolEnv.HH:
                levelName = "[HHPatrol]";
                break;
            case EPatrolEnv.DM:
                levelName = "[DMPatrol]";
                break;
        }

        return levelName;
    }

    public void SwitchBetweenPatrolModes()
    {
        // Steps to the next mode and wraps to 0 on reaching the Max sentinel: Normal, then
        // PeriodicChallenge, then back to Normal.
        int mode = (int)(m_ePatrolMode + 1);
        const int ModeTotalNum = (int)EPatrolMode.Max;
        if (mode >= ModeTotalNum)
        {
            mode = 0;
        }

        m_ePatrolMode = (EPatrolMode)(mode);

        UpdateVisibleItems();
        UpdatePatrolModeBtn();
    }

    /// <summary>
    /// Each list is shown only in its own mode, so switching mode swaps which controls are visible.
    /// </summary>
    private void UpdateVisibleItems()
    {
        foreach (Transform periodicChallengeItem in m_PeriodicChallengeVisibleItems)
        {
            periodicChallengeItem.gameObject.SetActive(m_ePatrolMode == EPatrolMode.PeriodicChallenge);
        }

        foreach (Transform itemToToggle in m_normalPatrolVisibleItems)
        {
            itemToToggle.gameObject.SetActive(m_ePatrolMode == EPatrolMode.Normal);
        }
    }

    public void UpdatePatrolModeBtn()
    {
        m_patrolModeBtnText.text = m_ePatrolMode.ToString();
    }

    private void GetPCStateForSpecificDateAndThenStart(string periodicChallengeID, int debugSeed)
    {
        BackEnd.GetInstance().GetPCStateForSpecificDate(periodicChallengeID, debugSeed, OnGetPCStateForSpecificDateAndStart);
    }

    private void OnGetPCStateForSpecificDateAndStart(Dictionary<string, object> pcDataOfSpecificDate)
    {
        GameDataPeriodicChallengeBase newPCChallenge = ParsePCObj(pcDataOfSpecificDate);
        GameData.GetInstance().BeginPeriodicChallenge(newPCChallenge);

        // The test seed comes from the challenge data the backend returned.
        GameData.GetInstance().SetPeriodicChallengeTestSeed(newPCChallenge.Seed);

        // The front end is exited only if BeginPeriodicChallenge actually left a challenge active.
        if (GameData.GetInstance().IsPeriodicChallengeActive())
        {
            FrontEnd.GetInstance().ExitFE();
        }
    }

    private GameDataPeriodicChallengeBase ParsePCObj(Dictionary<string, object> availablePCDict)
    {
        // The dictionary is read into a PeriodicChallengeData, which then initialises the
        // challenge object that is returned.
        GameDataPeriodicChallengeBase pcData = new GameDataPeriodicChallengeBase();
        PeriodicChallengeData playerState = new PeriodicChallengeData();
        playerState.Init(availablePCDict);
        pcData.Init(playerState);

        return pcData;
    }
}
