/*
 * Knight name entry screen used both for first-time naming and for renaming, chosen by a static
 * flag set through SetIsRenaming before the screen opens. On a first-time entry the hidden
 * elements stay off until a dialog has opened and then closed, which a small state machine in
 * Update tracks; when renaming they show at once. Exit clears the rename flag or, for a first-time
 * entry, marks naming done, sets the customise screen to NoExit and records the name in analytics.
 */
using UnityEngine;

public class UIScreen_EnterName : UIFrontEndScreen
{
    private enum State
    {
        WaitFirstPopupsOpen,
        WaitFirstPopupsClose,
        Done
    };

    [SerializeField]
    private GameObject m_hiddenElements;
    [SerializeField]
    private KnightNameInput m_knightNameInput;
    // Two buttons sets are loaded in a disabled state. Enabling one will
    // automatically trigger its contained "FadeInContent" RectTransform to begin its fade-in anim
    [SerializeField]
    private GameObject m_buttonsFirstTime;
    [SerializeField]
    private GameObject m_buttonsRename;

    private State m_state = State.WaitFirstPopupsOpen;
    private static bool s_isRenaming = false;
    private string m_prevName = string.Empty;

    public static void SetIsRenaming()
    {
        s_isRenaming = true;
    }

    public override void Enter()
    {
        m_buttonsFirstTime.SetActive(!s_isRenaming);
        m_buttonsRename.SetActive(s_isRenaming);

        if (s_isRenaming)
        {
            m_prevName = GameData.GetInstance().GetPlayerData().GetKnightName();
            m_hiddenElements.SetActive(true);
            m_state = State.Done;
        }
        else
        {
            m_hiddenElements.SetActive(false);
            m_state = State.WaitFirstPopupsOpen;
        }
    }

    /// <summary>
    /// Disabled interventions override the state machine and show the elements every frame.
    /// Otherwise a dialog must appear before the code waits for none to be active, so the elements
    /// stay hidden in the frames before the first popup opens.
    /// </summary>
    private void Update()
    {
        if(GameData.GetInstance().InterventionsDisabled)
        {
            m_hiddenElements.SetActive(true);
            return;
        }

        switch(m_state)
        {
        case State.WaitFirstPopupsOpen:
            if(PTUIDialogManager.IsDialogActive())
                m_state = State.WaitFirstPopupsClose;
            break;
        case State.WaitFirstPopupsClose:
            if(!PTUIDialogManager.IsDialogActive())
            {
                m_hiddenElements.SetActive(true);
                m_state = State.Done;
            }
            break;
        case State.Done:
            break;
        }
    }

    /// <summary>
    /// Restores the name captured on Enter, then has the back end check for a name change before
    /// returning.
    /// </summary>
    public void CancelRename()
    {
        GameData.GetInstance().GetPlayerData().SetKnightName(m_prevName);
        BackEnd.GetInstance().CheckForUserNameUpdate(false);
        UIActions.GetInstance().GoToPreviousScreen();
    }

    public void AcceptRename()
    {
        BackEnd.GetInstance().CheckForUserNameUpdate(false);
        UIActions.GetInstance().GoToPreviousScreen();
    }

    public override void Exit()
    {
        if( s_isRenaming )
        {
            s_isRenaming = false;
        }
        else
        {
            GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
            playerData.SetDoneNameEntry();

            UIActions.GetInstance().SetCustomiseScreenMode(CustomiseScreenMode.NoExit);

            Analytics.GetCastedInstance().RecordEvent_NameUpdated(playerData.GetKnightName());
        }

        base.Exit();
    }
}
