/*
 * Shows what a player still lacks to unlock a chapter (patrol medals, campaign stars or both),
 * with a button that takes them where those are earned and a button that pays hard currency to
 * skip the gate. Setup must run before Open, because Open builds the title, the requirement text
 * and both button labels from the stored chapter ID and gold cost. Open works out the mode from
 * deficits read live from player data, and it stores the navigation delegate that
 * OnPressedMissionFinder later calls. Close clears the purchase handler, so Setup has to run again
 * before the skip button can spend anything.
 */
using UnityEngine;

public class UIDialog_ChapterUnlockOptions : PTUIDialogBase
{
    [SerializeField] private PTTextMeshPro m_titleText;
    [SerializeField] private PTTextMeshPro m_requirementsText;
    [SerializeField] private PTTextMeshPro m_takeMeButtonText;
    [SerializeField] private PTTextMeshPro m_skipMessageText;
    [SerializeField] private PTTextMeshPro m_skipButtonText;
    /// <summary>
    /// Stays -1 until Setup assigns it, and Open formats this value straight into the title key.
    /// </summary>
    private int m_chapterID = -1;
    private int m_goldCost = 0;
    private UIPurchaseHelper.PurchaseFlowCompletedFunc m_purchaseHandler;
    /// <summary>
    /// Chosen by Open for the current mode, and null when nothing is missing, in which case the
    /// mission-finder button only closes the dialog.
    /// </summary>
    private System.Action TakeMeThereAction;

    private enum RequirementsMode
    {
        PatrolMedals,
        CampaignStars,
        Both,
        None
    }
    private const string c_titleSIDFormat = "STR_CHAPTER_{0}";

    private const string c_takeMeToPatrolsSID = "STR_ADVISOR_GO_TO_PATROLS";
    private const string c_takeMeToCampaignSID = "STR_ADVISOR_GO_TO_CHAPTER";

    // Replacement param 0: one or two integers
    private const string c_requirementsSID_Patrols = "STR_UNLOCK_CHAPTER_GATE_REQ_PATONLY";
    private const string c_requirementsSID_Stars = "STR_UNLOCK_CHAPTER_GATE_REQ_CAMPONLY";
    /// <summary>
    /// Open formats this key with the star deficit as the first argument and the medal deficit as
    /// the second, in that order.
    /// </summary>
    private const string c_requirementsSID_Both = "STR_UNLOCK_CHAPTER_GATE_REQ_BOTH";

    private const string c_goldSkipMessageSID = "STR_UNLOCK_CHAPTER_GATE_ORPAYGOLD";
    private const string c_unlockSID = "STR_UNLOCK";

    /// <summary>
    /// Setup the dialog
    /// </summary>
    /// <param name="chapterID">Chapter ID this dialog is related to</param>
    /// <param name="goldCost">Price of paying gold to skip this requirement</param>
    /// <param name="purchaseHandler">Handle purchases</param>
    public void Setup(int chapterID, int goldCost, UIPurchaseHelper.PurchaseFlowCompletedFunc purchaseHandler)
    {
        // Only stores values; nothing on screen changes until Open runs.
        m_chapterID = chapterID;
        m_goldCost = goldCost;
        m_purchaseHandler = purchaseHandler;
    }

    /// <summary>
    /// On cancel pressed close dialog
    /// </summary>
    public void OnPressedCancel()
    {
        Close();
    }

    /// <summary>
    /// On take me to button pressed take player to either patrol or campaign map depending on setup
    /// </summary>
    public void OnPressedMissionFinder()
    {
        // Null when Open found no deficit, so the press then just closes the dialog.
        if (null != TakeMeThereAction)
        {
            TakeMeThereAction();
        }
        Close();
    }

    /// <summary>
    /// On skip button pressed execute the purchase handler
    /// </summary>
    public void OnPressedSkipButton()
    {
        if (m_purchaseHandler != null)
        {
            // The chapter name fills the first slot, and the literal "{0}" is passed back in as
            // the second argument, so the resulting string still holds a {0} placeholder when it
            // is handed to SpendCurrency.
            string fullName = string.Format(GameText.Get("STR_UNLOCKITEMFORCURRENCY"), GameText.Get("STR_CHAPTER_"+m_chapterID), "{0}");
            UIActions.GetInstance().SpendCurrency(fullName, true, ECurrencyType.Hard, m_goldCost, m_purchaseHandler, null);
        }
        // Runs whether or not a spend was requested; Close then clears m_purchaseHandler after it
        // has already been handed to SpendCurrency.
        Close();
    }
    
    /// Awake is called when the script instance is being loaded.
    void Awake()
    {
    }


    /// <summary>
    /// On open run setup
    /// </summary>
    public override void Open()
    {
        base.Open();
        // For example, chapter 3 gives the key "STR_CHAPTER_3".
        m_titleText.text = GameText.Get(string.Format(c_titleSIDFormat, m_chapterID));

        // Recomputed on every Open, so the text reflects medals and stars owned at that moment.
        RequirementsMode requirementsMode = GetCurentReqMode();
        string requirementsText;
        string takeMeButtonText;
        switch (requirementsMode)
        {
            case RequirementsMode.PatrolMedals:
                requirementsText = string.Format(GameText.Get(c_requirementsSID_Patrols), PatrolMedalDeficit);
                takeMeButtonText = GameText.Get(c_takeMeToPatrolsSID);
                TakeMeThereAction = TakePlayerToPatrols;
                break;
            case RequirementsMode.CampaignStars:
                requirementsText = string.Format(GameText.Get(c_requirementsSID_Stars), CampaignStarDeficit);
                takeMeButtonText = GameText.Get(c_takeMeToCampaignSID);
                TakeMeThereAction = TakePlayerToCampaignMap;
                break;
            case RequirementsMode.Both:
                // Worked example: 30 stars needed and 24 owned gives 6; 10 medals needed and 7
                // owned gives 3; the arguments are (6, 3). The button still points to patrols in
                // this mode.
                requirementsText = string.Format(GameText.Get(c_requirementsSID_Both), CampaignStarDeficit, PatrolMedalDeficit);
                takeMeButtonText = GameText.Get(c_takeMeToPatrolsSID);
                TakeMeThereAction = TakePlayerToPatrols;
                break;
            default:
                requirementsText = "Oops, there are no requirements to display!";
                takeMeButtonText = "--";
                TakeMeThereAction = null;
                break;
        }
        m_requirementsText.text = requirementsText;
        m_takeMeButtonText.text = takeMeButtonText;

        // The gold cost appears in the skip message whatever the requirements mode is.
        string skipMessageText = string.Format(GameText.Get(c_goldSkipMessageSID), m_goldCost);
        m_skipMessageText.text = skipMessageText;

        string skipButtonText = GameText.Get(c_unlockSID) + " " + GameText.GetCurrencyString(ECurrencyType.Hard, m_goldCost);

        m_skipButtonText.text = skipButtonText;
    }

    /// <summary>
    /// When on close null delegates
    /// </summary>
    public override void Close()
    {
        m_purchaseHandler = null;

        base.Close();
    }

    private int PatrolMedalsOwned
    {
        get
        {
            return GameData.GetInstance().GetPlayerData().GetNumPatrolMedals();
        }
    }

    private int TotalMedalsNeeded
    {
        get
        {
            return GameDataUnlocking.GetPatrolMedalsRequiredForChapter(m_chapterID);
        }
    }

    private int PatrolMedalDeficit
    {
        get
        {
            // Can be zero or negative when the player owns more than required; GetCurentReqMode
            // counts only positive values as missing.
            return TotalMedalsNeeded - PatrolMedalsOwned;
        }
    }

    private int CampaignStarsOwned
    {
        get
        {
            return GameDataUnlocking.GetCurrentTotalStars();
        }
    }

    private int TotalStarsNeeded
    {
        get
        {
            return GameDataUnlocking.GetStarsRequiredForChapter(m_chapterID);
        }
    }

    private int CampaignStarDeficit
    {
        get
        {
            return TotalStarsNeeded - CampaignStarsOwned;
        }
    }

    private RequirementsMode GetCurentReqMode()
    {
        int missingMedals = PatrolMedalDeficit;
        int missingStars = CampaignStarDeficit;

        // Both is checked first. For example, 0 missing medals and 5 missing stars skips this and
        // the next branch and returns CampaignStars.
        if (missingMedals > 0 && missingStars > 0)
        {
            return RequirementsMode.Both;
        }
        else if (missingMedals > 0)
        {
            return RequirementsMode.PatrolMedals;
        }
        else if (missingStars > 0)
        {
            return RequirementsMode.CampaignStars;
        }
        // Reached when both deficits are zero or below; Open then shows placeholder text and
        // clears the navigation action.
        return RequirementsMode.None;
    }

    private void TakePlayerToPatrols()
    {
        UIScreen_CampaignMap.GetInstance().TogglePatrols();
    }

    private void TakePlayerToCampaignMap()
    {
        GameData d = GameData.GetInstance();
        int nextPlay = -1;

        // Tries an unplayed objective first, then a suggested mission; -1 from either means it had
        // no suggestion.
        nextPlay = d.SuggestUnplayedObjective();
        if (nextPlay == -1)
        {
            nextPlay = d.SuggestMission(false, true);
        }

        if (nextPlay != -1)
        {
            UIScreen_CampaignMap.GoToMissionDetails(nextPlay);
        }
        else
        {
            // With no suggestion from either call, the map moves to the previous chapter instead
            // of opening mission details.
            UIScreen_CampaignMap.GetInstance().GoToPrevChapter();
        }
    }
}
