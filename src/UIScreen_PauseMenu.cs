/*
 * Runs the in-mission pause menu. Enter shows the lost-loot crates, hides prologue-only objects
 * and fills in the mission name and objective, taken from the active periodic challenge or from
 * the selected level and challenge. It also saves the playing music clip, its time and its volume,
 * then switches to pause music; OnLeavePauseMenu later resumes the saved clip. Restart and exit
 * first go through the loot revive nag: if loot is being carried, a dialog is queued whose A
 * button runs RestartMission or ExitMission; otherwise those run at once. Both reduce structural
 * integrity from the player's current health ratio before leaving. The audio toggles refresh their
 * button labels from the saved settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_PauseMenu : UIScreen
{
    private const string    c_PauseMusicID = "CM_Briefing";
    private const float     c_TimeToFadeOutGameMusic = 1.0f;
    /// <summary>
    /// Clip position to resume the in-game music from, saved by Enter.
    /// </summary>
    private float           m_timeInGameMusicStopped = 0.0f;
    private string          m_InGameMusicID = string.Empty;
    private float           m_prevClipVol = 1.0f;

    public UnityEngine.GameObject m_cheatButtons = null;
    public PTTextMeshPro m_cheatStarsText = null;
    /// <summary>
    /// Objects that are deactivated while the prologue is active and reactivated otherwise.
    /// </summary>
    public UnityEngine.GameObject[] m_hideDuringPrologue = null;
    public UnityEngine.GameObject[] m_hideDuringCutscenes = null;
    public PTTextMeshPro m_SFXButtonText;
    public PTTextMeshPro m_musicButtonText;
    public PTTextMeshPro m_VOButtonText;
    public UINavButton m_SFXButton;
    public UINavButton m_MusicButton;
    public UINavButton m_VOButton;

    public PTTextMeshPro m_missionName;
    public PTTextMeshPro m_missionObjective;

    /// <summary>
    /// One dialog definition serves both the restart nag and the quit nag; DoLootReviveNag rebinds
    /// its button A each time.
    /// </summary>
    public PTUIDialogDefinition m_lootReviveNag;

    public LostLootDisplay m_lootCrates;

    public override void Enter()
    {
        // The currency bar is shown only once the prologue is finished.
        EnableCurrencyBar(GameData.GetInstance().IsPrologueDone());

        base.Enter();

        List<InventoryItem> currentLoot = ScoreData.GetInstance().GetCurrentLoot();
        if (null != m_lootCrates)
        {
            m_lootCrates.Show(currentLoot);
        }

        // Cheat buttons are always hidden on entry.
        m_cheatButtons.SetActive(false);

        foreach( UnityEngine.GameObject _go in m_hideDuringPrologue )
        {
            _go.SetActive( ! GameData.GetInstance().IsPrologueActive() );
        }

        GameDataLevel gdl = GameData.GetInstance().GetSelectedLevel();
        GameDataChallenge g = GameData.GetInstance().GetSelectedChallenge();

        // A periodic challenge takes its name and info from the active periodic challenge, not
        // from the selected level.
        if (g.IsPeriodicChallenge())
        {
            GameDataPeriodicChallengeBase gdpc = GameData.GetInstance().GetActivePeriodicChallenge();
            m_missionName.text = gdpc.GetFormattedEventName();
            m_missionObjective.text = gdpc.GetFormattedEventInfo();
        }
        else
        {
            m_missionName.text = gdl.GetMissionTitle();

            string id = g.GetID();
            // The Story challenge uses its own short-description key. Other challenges build keys
            // from the upper-cased ID, so ID "Survive" shows the text of STRL_OBJECTIVE_SURVIVE in
            // capitals, then ": ", then the text of STRL_OBJECTIVE_SURVIVE_DESC_SHORT.
            if (id == "Story")
            {
                m_missionObjective.text = GameText.Get(g.GetShortDesc());
            }
            else
            {
                string desc = "STRL_OBJECTIVE_" + id.ToUpper() + "_DESC_SHORT";

                string name = GameText.Get("STRL_OBJECTIVE_" + g.GetID().ToUpper()).ToUpper() + ": ";
                m_missionObjective.text = name + GameText.Get(desc);
            }
        }

        // Saves the current clip time plus the fade-out constant, with the clip ID and volume, so
        // that OnLeavePauseMenu can resume from this point.
        m_timeInGameMusicStopped = PTMusic.GetInstance().GetCurrentClipTime() + c_TimeToFadeOutGameMusic;
        m_InGameMusicID = PTMusic.GetInstance().GetCurrentClipMusicID();
        m_prevClipVol = PTMusic.GetInstance().GetStoredVolume();
        PTMusic.GetInstance().PlayMusic(c_PauseMusicID, true, c_TimeToFadeOutGameMusic, 1.0f, 0.0f, false, 1);

        UpdateAudioButtonText();
    }

    public override void Exit()
    {
        // Discards any structural-integrity preview made while the menu was open.
        GameData.GetInstance().GetPlayerData().ResetPreviewedStructuralIntegrity();
    }

    /// <summary>
    /// Does nothing during a periodic challenge or when there is no player. Health is the clamped
    /// ratio of current HP to initial HP, so 30 of 120 HP passes 0.25. previewOnly is passed
    /// through unchanged.
    /// </summary>
    protected void ReduceStructuralIntegrity(bool previewOnly = false)
    {
        if (!GameData.GetInstance().IsPeriodicChallengeActive())
        {
            Player player = Game.GetInstance().GetPlayer();
            if (player != null)
            {
                float health = Mathf.Clamp(player.GetHP() / player.GetInitialHP(), 0f, 1f);
                GameData.GetInstance().GetPlayerData().ReduceStructuralIntegrity(health, previewOnly);
            }
        }
    }

    public void ResumeButtonPressed()
    {
        Game.GetInstance().ExitUI(EExitUIType.Resume);
        OnLeavePauseMenu();
    }

    /// <summary>
    /// The restart request only goes ahead through the callback given to the integrity check.
    /// </summary>
    public virtual void RestartButtonPressed()
    {

        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
        playerData.DoIntegrityCheckForMissionStart(this.RequestRestartMission);
    }

    public void RequestRestartMission()    
    {
        // If the nag dialog was queued, the restart waits for that dialog's button instead.
        if (DoLootReviveNag(ELootNagFunction.Restart))
            return;
        RestartMission();
    }

    public void RestartMission()   
    {
        // Integrity is reduced before the UI exit, while the player's HP is still readable.
        ReduceStructuralIntegrity();
        Game.GetInstance().ExitUI(EExitUIType.Restart);
        OnLeavePauseMenu();
        if (Game.GetInstance().GetPlayer().IsInMeleeMode())
            PTMusic.GetInstance().IncreaseVolume(1.0f, 1.0f);
    }

    public virtual void ExitButtonPressed()
    {
        // With loot in hand, leaving waits for the nag dialog's button.
        if (DoLootReviveNag(ELootNagFunction.Quit))
            return;
        ExitMission();
    }

    public void ExitMission()
    {
        ReduceStructuralIntegrity();
        Game.GetInstance().ExitUI(EExitUIType.ExitToFE);
        OnLeavePauseMenu();
        if (Game.GetInstance().GetPlayer().IsInMeleeMode())
            PTMusic.GetInstance().IncreaseVolume(1.0f, 1.0f);

        // Abandonment is recorded only on this path, including when it is reached from the nag
        // dialog.
        Analytics.GetCastedInstance().RecordEvent_MissionAbandoned();        
    }

    /// <summary>
    /// Returns true when loot is carried and the dialog has been queued; callers then stop. The
    /// dialog's button A runs RestartMission or ExitMission to match func, so the nag leads into
    /// the same action.
    /// </summary>
    private bool DoLootReviveNag(ELootNagFunction func)
    {
        List<InventoryItem> loot = ScoreData.GetInstance().GetCurrentLoot();
        bool nag = loot.Count > 0;
        if (nag)
        {
            PTUIDialogBase dialog = PTUIDialogManager.GetListedDialog("UIDialog_LootReviveNag");
            UIDialog_LootReviveNag lr = dialog as UIDialog_LootReviveNag;

            m_lootReviveNag.SetDialog(lr);
            
            lr.SetUp(loot, ELootNagLocation.PauseScreen, func);

            UnityEngine.Events.UnityEvent unityEvent = new UnityEngine.Events.UnityEvent();

            if (func == ELootNagFunction.Restart)
            {
                unityEvent.AddListener(this.RestartMission); 
            }
            if (func == ELootNagFunction.Quit)
            {
                unityEvent.AddListener(this.ExitMission);
            }

            m_lootReviveNag.SetOnButtonAEvent(unityEvent); 

            PTUIDialogManager.QueueDialog(m_lootReviveNag, PTUIDialogManager.BackgroundMode.Blur);
        }

        return nag;
    }

    public void CheatyIWinButtonPressed(bool win)
    {

    }

    public void CheatyToggleWinStars()
    {

    }

    /// <summary>
    /// Replays the saved in-game clip at its saved volume from the saved time, then lets PTAudio
    /// leave its pause state.
    /// </summary>
    protected void OnLeavePauseMenu()
    {
        if (Game.GetInstance().GetPlayer().IsInMeleeMode())
            PTMusic.GetInstance().IncreaseVolume(1.0f, 1.0f);
        PTMusic.GetInstance().PlayMusic(m_InGameMusicID, true, m_prevClipVol, 1.0f, m_timeInGameMusicStopped, true, 1);
        PTAudio.GetInstance().OnExitPause();
    }

    public void ToggleSFX()
    {
        UIActions.GetInstance().ToggleSFX();
        UpdateAudioButtonText();
    }

    public void ToggleMusic()
    {
        UIActions.GetInstance().ToggleMusic();
        UpdateAudioButtonText();
    }

    public void ToggleVO()
    {
        UIActions.GetInstance().ToggleVO();
        UpdateAudioButtonText();
    }

    /// <summary>
    /// Any volume at or below 0 shows the "off" label and unselects the button. Music shows
    /// "unavailable" whenever ExternalAudioHandler is active, whatever its volume.
    /// </summary>
    private void UpdateAudioButtonText()
    {
        GameDataSettings settings = GameData.GetInstance().GetSettings();
        float sfxVol = settings.SfxVolume;
        float musicVol = settings.MusicVolume;
        float voVol = settings.VOVolume;

        if (sfxVol <= 0)
        {
            m_SFXButtonText.text = GameText.Get("STR_SFX_OFF");
            m_SFXButton.SetSelected(false);
        }
        else
        {
            m_SFXButtonText.text = GameText.Get("STR_SFX_ON");
            m_SFXButton.SetSelected(true);
        }

        if (ExternalAudioHandler.Active)
        {
            m_musicButtonText.text = GameText.Get("STR_MUSIC_UNAVAILABLE");
            m_MusicButton.SetSelected(false);
        }
        else if (musicVol <= 0)
        {
            m_musicButtonText.text = GameText.Get("STR_MUSIC_OFF");
            m_MusicButton.SetSelected(false);
        }
        else
        {
            m_musicButtonText.text = GameText.Get("STR_MUSIC_ON");
            m_MusicButton.SetSelected(true);
        }

        if (voVol <= 0)
        {
            m_VOButtonText.text = GameText.Get("STR_VO_OFF");
            m_VOButton.SetSelected(false);
        }
        else
        {
            m_VOButtonText.text = GameText.Get("STR_VO_ON");
            m_VOButton.SetSelected(true);
        }
    }

}
