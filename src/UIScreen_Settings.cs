/*
 * Runs the front-end settings screen. On entry it sets the music, SFX, voice-over and damage-text
 * toggles from the saved settings and shows the player ID and build version. Each Toggle method
 * changes the setting through UIActions and then redraws its own toggle. Opening the FAQ arms a
 * flag, and when the app resumes from pause a satisfaction dialog is queued. Its Yes/No handlers
 * report the answer to analytics, and leaving the screen saves the game.
 */
using UnityEngine;

public class UIScreen_Settings : UIFrontEndScreen
{
    [SerializeField]
    PTUIDialogDefinition    m_ReviewSystemNotAvailableDialogDef = null;

    // UI
    [SerializeField]
    private PTSpriteToggle m_musicSpriteToggle;

    [SerializeField]
    private PTSpriteToggle m_SFXSpriteToggle;

    [SerializeField]
    private PTSpriteToggle m_VOSpriteToggle;

    [SerializeField]
    private PTSpriteToggle m_DamageTextSpriteToggle;

    [SerializeField]
    private PTTextMeshPro m_playerIDText;
    [SerializeField]
    private PTTextMeshPro m_gameVersionText;

    [SerializeField]
    private UINavButton m_restorePurchaseBtn;

    [SerializeField]
    private PTTextMeshPro m_debugInfoText;

    /// <summary>
    /// Set when the FAQ link-out begins and cleared once the dialog is queued, so the dialog
    /// appears once per link-out.
    /// </summary>
    private bool m_needToShowSatisfactionDialog = false;

    [SerializeField]
    private PTUIDialogDefinition m_helpSatisfactionDialog;

    public override void InternalEnter(PTUIScreenActivate eScreenActivate)
    {
        base.InternalEnter(eScreenActivate);

        Update_Music_Button();
        Update_SFX_Button();
        Update_VO_Button();
        Update_CombatDamageText_Button();
        ShowPlayerID();
        ShowGameVersion();

        m_debugInfoText.gameObject.SetActive(false);
    }

    public override void Process(float fTimeStep)
    {
        base.Process(fTimeStep);

        // Checked every frame, so the restore button stays disabled for as long as a restore is in
        // progress.
        m_restorePurchaseBtn.SetInteractable(!UIActions.GetInstance().IsRestorePurchasesInProgress());
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Unity sends false when the app resumes. Returning from the external FAQ page is what
        // triggers the satisfaction dialog.
        if(pauseStatus == false)
        {
            if(m_needToShowSatisfactionDialog == true)
            {
                PTUIDialogManager.QueueDialog(m_helpSatisfactionDialog, PTUIDialogManager.BackgroundMode.Blur);
                m_needToShowSatisfactionDialog = false;
            }
        }
    }


    public override void InternalBeginExit(PTUIScreenActivate eScreenActivate, PTUIScreen nextScreen)
    {
        base.InternalBeginExit(eScreenActivate, nextScreen);
        
        // Saves on every exit, so toggle changes made on this screen are stored.
        GameData.GetInstance().SaveGameNow();
    }

    void Update_SFX_Button()
    {
        float sfxVolume = GameData.GetInstance().GetSettings().SfxVolume;

        m_SFXSpriteToggle.Toggle(sfxVolume > 0.0f);
    }

    void Update_Music_Button()
    {
        float musicVolume = GameData.GetInstance().GetSettings().MusicVolume;

		// While external audio is active, the music toggle shows off, whatever volume is saved.
		if (ExternalAudioHandler.Active)
			musicVolume = 0.0f;

        // Any volume above zero counts as on. The toggle only shows on or off, not the level.
        m_musicSpriteToggle.Toggle(musicVolume > 0.0f);
    }

    void Update_VO_Button()
    {
        float voVolume = GameData.GetInstance().GetSettings().VOVolume;

        m_VOSpriteToggle.Toggle(voVolume > 0.0f);
    }

    void Update_CombatDamageText_Button()
    {
        bool enabled = GameData.GetInstance().GetSettings().CombatDamageTextEnabled;

        m_DamageTextSpriteToggle.Toggle(enabled);
    }

    public void ToggleSFX()
    {
        UIActions.GetInstance().ToggleSFX();
        // Each Toggle method refreshes its toggle after UIActions changes the setting, so the
        // sprite shows the new value.
        Update_SFX_Button();
    }

    public void ToggleMusic()
    {
        UIActions.GetInstance().ToggleMusic();
        Update_Music_Button();
    }

    public void ToggleVO()
    {
        UIActions.GetInstance().ToggleVO();
        Update_VO_Button();
    }

    public void ToggleCombatDamageText()
    {
        UIActions.GetInstance().ToggleCombatDamageText();
        Update_CombatDamageText_Button();
    }

    public void ShowReviewSystemNotAvailableDialog()
    {
        PTUIDialogManager.QueueDialog(m_ReviewSystemNotAvailableDialogDef, PTUIDialogManager.BackgroundMode.Blur);
    }

    public void TriggerNetworkServicesErrorDialog()
    {
        // trigger the network services error dialog
        PTUIDialogDefinition gamecenterDialog = PTUIDialogManager.GetListedDialogDef("DialogDef_GameCenterDisabled");
        // Nothing is queued if no dialog with this name is listed.
        if (gamecenterDialog != null)
        {
            PTUIDialogManager.QueueDialog(gamecenterDialog, PTUIDialogManager.BackgroundMode.Blur);
        }
    }

    void ShowPlayerID()
    {
        // The ID label is hidden unless the backend reports a logged-in session.
        if (BackEnd.GetInstance().IsGameSparksLoggedIn)
        {
            m_playerIDText.enabled = true;
            m_playerIDText.text = "PlayerID: " + BackEnd.GetInstance().GameSparksUserID;
        }
        else
        {
            m_playerIDText.enabled = false;
        }
    }

    void ShowGameVersion()
    {
        string version = "x.x";
        version = PTVersionNumber.GetCurrentVersionNumber().ToString();
        // Shows the version number followed by the bundle version, for example "v1.2 - 45".
        m_gameVersionText.text = "v" + version + " - " + PTSettings.GetInstance().BundleVersion;
    }

    public void OpenFaqPageAndSetupSatisfactionDialog()
    {
        m_needToShowSatisfactionDialog = true;
        UIActions.GetInstance().LinkOutToFAQ();
    }

    public void OnHelpSatisfactionNo()
    {
        Analytics.GetCastedInstance().RecordEvent_Support(Analytics.ESupportType.FAQ, "No");
    }

    public void OnHelpSatisfactionYes()
    {
        Analytics.GetCastedInstance().RecordEvent_Support(Analytics.ESupportType.FAQ, "Yes");
    }
}
