/*
 * Runs the mission-failure screen, which offers a revive, a restart or an abort after a failed
 * mission. Enter builds the screen from the score results, the failure message, a random tip and
 * the revive and advert settings, and caches the lost loot list. The restart and abort paths first
 * go through DoLootReviveNag, which may show a warning dialog that later calls RestartMission or
 * DoContinue itself. The revive path spends a revive if one is owned and otherwise opens a shop
 * dialog. The free-revive advert path adds a revive and then routes back into ReviveButtonPressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Prime31;
using GameSparks.Core;
using GameSparks.RT;

public class UIScreen_FailureScreen : UIScreen
{
    /// <summary>
    /// Horizontal anchored positions for the tip panel: centred when no lost loot panel is shown,
    /// shifted left to make room for it otherwise.
    /// </summary>
    const float k_centredDialogPanelX = 0;
    const float k_offsetDialogPanelX = -180;
    const float k_reviveInfoMessageTime = 2.5f;

    public GameObject m_lostLootPanel;
    public PTTextMeshPro m_reasonLabel;
    public RectTransform m_dialoguePanel;
    public PTTextMeshPro m_dialogueText;
    public Image m_dialogueImage;
    public UINavButton m_abortButton;
    public UINavButton m_restartButton;
    public PTTextMeshPro m_reviveButtonText;
    public UINavButton m_reviveButton;
    public PTTextCycler m_reviveInfoTextCycler;
    public LostLootDisplay m_lostLootDisplay;
    public PTUIDialogDefinition m_lootReviveNag;
    public List< InventoryItem > m_lostLoot;
    [SerializeField] private PTUIDialogDefinition m_buyRevivesDialogDefinition;
    [SerializeField] private UIAdButton m_videoAdButton;

    /// <summary>
    /// Set in Enter from the count of the results' loot list; it picks the revive message and
    /// decides whether the lost loot panel shows.
    /// </summary>
    bool m_hasLostLoot = false;
    /// <summary>
    /// Number of revives spent by one press of the revive button; Enter resets it to 1 each time
    /// the screen opens.
    /// </summary>
    int m_reviveCost = 1;
    private GameDataAdvertising m_advertisingData;

    public override void Enter()
    {
        // Results are read before base.Enter so the loot list used below is the one from the run
        // that just failed.
        ScoreDataResults rr = ScoreData.GetInstance().GetResults();

        base.Enter();
        string reason = Game.GetInstance().GetLevelManager().GetFailureMessageID();
        // A null failure message ID falls back to the generic death string.
        if ( reason == null )
        {
            reason = "STR_FAILURE_DEATH";
        }
        m_reasonLabel.text = GameText.Get( reason );


        bool didRevive = GameData.GetInstance().IsReviveAllowed();
        bool firstRevive = !GameData.GetInstance().GetPlayerData().HasUsedReviveBefore();

        // Cleared on every entry so a previous failure's loot does not carry over when reviving is
        // not allowed.
        m_hasLostLoot = false;
        m_lostLoot = null;

        GameDataFailureTips tips = GameData.GetInstance().GetFailureTips();
        string message = GameText.Get( tips.GetTip() );
        // When a portrait matches the tip's ID, the tip is prefixed with the speaker's localised
        // name in a rich-text colour tag; otherwise the tip shows alone and the image sprite is
        // left unchanged.
        UICharacterPortrait speaker = UICharacterPortraits.GetInstance().FindById( tips.GetTipPortraitID() );
        if ( speaker != null )
        {
            m_dialogueImage.sprite = speaker.m_portrait;
            message = string.Format( "<#FEBD06>{0}:</color>\n{1}", GameText.Get( speaker.m_nameStringID ), message );
        }

        m_dialogueText.text = message;

        // Hidden by default and only re-enabled in the revive branch when the server setting and
        // an available advert both allow it.
        m_videoAdButton.gameObject.SetActive( false );

        if ( !didRevive )
        {
            // No revive button
            m_reviveButton.gameObject.SetActive( false );
            m_lostLootPanel.SetActive( false );
            Vector2 pos = m_dialoguePanel.anchoredPosition;
            pos.x = k_centredDialogPanelX;
            m_dialoguePanel.anchoredPosition = pos;
            m_reviveInfoTextCycler.gameObject.SetActive( false );
        }
        else
        {
            // Revive button
            m_reviveButton.gameObject.SetActive( true );

            RectTransform reviveMessageRect = m_reviveInfoTextCycler.gameObject.GetComponent<RectTransform>();
            Vector2 sizingDelta = reviveMessageRect.sizeDelta;

            // Both the server flag (false when missing) and a loaded rewarded video are required
            // for the free-revive advert button; the info text is narrowed to make room for it.
            if ( ServerSettingsInterface.GetInstance().GetBool( "Gameplay.IsVideoAdFreeRevive", false ) &&
                 PTAdvertisingRewardedVideo.IsVideoAdvertAvailable() )
            {
                m_videoAdButton.gameObject.SetActive( true );
                m_videoAdButton.SetText( GameText.Get( "STR_REVIVE" ) );
                sizingDelta.x = 330.0f; // hack!!! as is not resizing as expected
            }
            else
            {
                sizingDelta.x = 440.0f; // hack!!! as is not resizing as expected
            }

            reviveMessageRect.sizeDelta = sizingDelta;

            m_reviveInfoTextCycler.gameObject.SetActive( true );

            m_lostLoot = rr.m_loot;
            // For example, three lost items give true, so the panel shows and the tip panel moves
            // to -180; an empty list gives false and x stays at 0.
            m_hasLostLoot = ( m_lostLoot.Count > 0 );
            // Runs once m_hasLostLoot is known, which picks the message.
            SetupReviveInfoMessages();
            m_lostLootDisplay.Show( m_lostLoot );
            // Don't show lost loot stuff if no lost loot.
            m_lostLootPanel.SetActive( m_hasLostLoot );
            Vector2 pos = m_dialoguePanel.anchoredPosition;
            pos.x = m_hasLostLoot ? k_offsetDialogPanelX : k_centredDialogPanelX;
            m_dialoguePanel.anchoredPosition = pos;

            m_reviveCost = 1;
            m_reviveButton.SetHighlighted( true );
        }

        // Restart and abort are locked only when reviving is allowed and the player has never
        // revived before, leaving revive as the only choice; in every other case both are enabled.
        if ( didRevive && firstRevive )
        {
            // First time mission failed (therefore revive available) restart and abort cannot be pressed.
            m_restartButton.SetInteractable( false );
            m_abortButton.SetInteractable( false );
        }
        else
        {
            m_restartButton.SetInteractable( true );
            m_abortButton.SetInteractable( true );
        }

        PTAudio.GetInstance().Play( "MissionFail", transform.position, false );

        m_advertisingData = GameData.GetInstance().GetAdvertisingData();

        // Called once here so the advert button's active state and timer are right on the first
        // frame rather than one frame later.
        Update();
    }

    /// <summary>
    /// Unity calls this every frame while the screen is enabled, so the advert button's countdown
    /// keeps ticking; nothing happens until Enter has cached the advertising data.
    /// </summary>
    void Update()
    {
        if ( m_advertisingData != null )
        {
            if ( m_advertisingData.IsFreeReviveAvailable() )
            {
                m_videoAdButton.SetAdActive( true );
            }
            else
            {
                m_videoAdButton.SetAdActive( false );

                TimeSpan timeLeft = m_advertisingData.GetFreeRevivesLeftTime();
                m_videoAdButton.UpdateTimer( timeLeft );
            }
        }
    }

    /// <summary>
    /// Fills the cycler with two strings: a recover-loot or continue prompt, then the owned revive
    /// count formatted into a localised template.
    /// </summary>
    void SetupReviveInfoMessages()
    {
        m_reviveInfoTextCycler.ClearStrings();
        if ( m_hasLostLoot )
        {
            m_reviveInfoTextCycler.AddString( GameText.Get( "STR_REVIVETORECOVER" ) );
        }
        else
        {
            m_reviveInfoTextCycler.AddString( GameText.Get( "STR_REVIVETOCONTINUE" ) );
        }
        int availableRevives = GameData.GetInstance().GetConsumables().Get( EConsumable.Revive ).GetCount();
        m_reviveInfoTextCycler.AddString( string.Format( GameText.Get( "STR_CURREVIVECOUNT" ), availableRevives ) );
    }

    public virtual void RestartButtonPressed()
    {
        GameDataPlayer player = GameData.GetInstance().GetPlayerData();

        // The restart request only proceeds through the integrity check's callback, so a failed
        // check never reaches the loot warning or the restart.
        player.DoIntegrityCheckForMissionStart( RequestRestartMission );
    }

    public void RequestRestartMission()
    {
        // A false return means no warning dialog was queued, so the restart happens at once;
        // otherwise the dialog's confirm button calls RestartMission later.
        if ( DoLootReviveNag( ELootNagFunction.Restart ) == false )
        {
            RestartMission();
        }
    }

    public void RestartMission()
    {
        Game.GetInstance().ExitUI( EExitUIType.Restart );
        // Clears the cached loot and the low-pass filters after handing control back to the game.
        OnExitScreen();
    }

    public void ReviveButtonPressed()
    {
        GameDataConsumable revive = GameData.GetInstance().GetConsumables().Get( EConsumable.Revive );
        int reviveCount = revive.GetCount();
        // With at least one revive owned, the revive is spent, counted in the score results and on
        // the player, and the game resumes; with none, the shop dialog opens instead.
        if ( reviveCount > 0 )
        {
            revive.Consume( m_reviveCost );
            ScoreData.GetInstance().GetResults().m_reviveCount++;
            GameData.GetInstance().GetPlayerData().UseARevive();
            Game.GetInstance().ExitUI( EExitUIType.Revive );
            OnExitScreen();
        }
        else
        {
            // ReviveButtonPressed is passed to the shop dialog as its third callback.
            GoToShop( EConsumable.Revive );
        }
    }

    public void ContinueButtonPressed()
    {

        // Same pattern as the restart path: only when no loot warning was queued does the mission
        // end here.
        if ( DoLootReviveNag( ELootNagFunction.Quit ) == false )
        {
            DoContinue();
        }
    }

    public void DoContinue()
    {
        Game.GetInstance().ExitUI( EExitUIType.ExitToFE );
        OnExitScreen();
        Analytics.GetCastedInstance().RecordEvent_MissionAbandoned();
    }

    /// <summary>
    /// Returns true only when there is lost loot and a warning dialog was queued. The dialog's
    /// confirm button is wired to RestartMission or DoContinue to match func, so the caller must
    /// not act itself when this returns true.
    /// </summary>
    private bool DoLootReviveNag( ELootNagFunction func )
    {
        bool doNag = ( ( m_lostLoot != null ) && ( m_lostLoot.Count > 0 ) );
        if ( doNag == true )
        {
            PTUIDialogBase dBase = PTUIDialogManager.GetListedDialog( "UIDialog_LootReviveNag" );
            UIDialog_LootReviveNag dialog = dBase as UIDialog_LootReviveNag;

            m_lootReviveNag.SetDialog( dialog );
            dialog.SetUp( m_lostLoot, ELootNagLocation.PauseScreen, func );

            UnityEngine.Events.UnityEvent eventPress = new UnityEngine.Events.UnityEvent();
            if ( func == ELootNagFunction.Restart )
            {
                eventPress.AddListener( RestartMission );
            }
            if ( func == ELootNagFunction.Quit )
            {
                eventPress.AddListener( DoContinue );
            }

            m_lootReviveNag.SetOnButtonAEvent( eventPress );

            PTUIDialogManager.QueueDialog( m_lootReviveNag,
                                           PTUIDialogManager.BackgroundMode.Blur,
                                           0.0f );
        }

        return doNag;
    }

    public void OnExitScreen()
    {
        // Clear the lost loot
        m_lostLoot = null;

        PTMusic.GetInstance().DisableLowPassFilter();
        PTAudio.GetInstance().DisableLowPassFilter();
    }

    public void PurchaseSuccessful()
    {
        //don't have to do anything with this I think - just keeping in to go along with the purchaseFlow descriptions
    }

    public void GoToShop( EConsumable type )
    {
        UIDialog_InsufficientConsumables storeDialogPopup = ( UIDialog_InsufficientConsumables ) PTUIDialogManager.GetListedDialog( "UIDialog_InsufficientConsumables" );
        
        PTUIDialogManager.QueueDialog( storeDialogPopup, PTUIDialogManager.BackgroundMode.Blur, 0.0f );
        
        // Populated after queueing, so the dialog instance is filled in before it is drawn.
        storeDialogPopup.PopulatePanels( type, PurchaseSuccessful, ReviveButtonPressed );
    }

    public void DisplayAdvertDialog()
    {
        WatchAdForFreeRevive();
    }

    private void WatchAdForFreeRevive()
    {
        // The finished and closed delegates are set before the advert is displayed so neither
        // callback is missed.
        Analytics.GetCastedInstance().RecordEvent_AdVideoStarted( "FailureScreen_FreeRevive", Analytics.GetCurrentMissionName() );
        PTAdvertisingRewardedVideo.SetVideoAdvertFinishedDelegate( FinishedWatchingAd );
        PTAdvertisingRewardedVideo.SetVideoAdvertClosedDelegate( ClosedVideoAd );
        PTAdvertisingRewardedVideo.DisplayVideoAdvert();
    }

    private void FinishedWatchingAd( bool isAllowReward )
    {
        // Only a rewarded finish adds the revive, counts a used free revive, shows the reward
        // dialog and records a zero-cost transaction; the finish event below is recorded either
        // way.
        if ( isAllowReward )
        {
            GameData.GetInstance().GetAdvertisingData().IncrementUsedFreeReviveCounter();

            GameData.GetInstance().GetConsumables().AddConsumables( EConsumable.Revive, 1 );

            UIDialog_AdReward rewardDialog = ( UIDialog_AdReward ) PTUIDialogManager.GetListedDialog( "UIDialog_AdReward" );
            PTUIDialogManager.QueueDialog( rewardDialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f  );

            string revive = GameText.Get( GameData.GetInstance().GetConsumables().Get( EConsumable.Revive ).GetNameStringId() );
            rewardDialog.SetMessage( string.Format( GameText.Get( "STR_WATCH_VIDEO_COMPLETION_EVENT" ), revive ) );

            // Continuing from the reward dialog spends the revive just granted, because the count
            // is now at least one.
            rewardDialog.SetOnContinuePressed( ReviveButtonPressed );

            // Analytics
            PTDeltaDNAProducts productBags = new PTDeltaDNAProducts();
            PTDeltaDNAItem product = AnalyticsHelper.CreateConsumableItem( EConsumable.Revive, 1 );
            productBags.AddItem( product );

            PTDeltaDNATransaction transaction = AnalyticsHelper.CreatePurchaseTransaction( "Supersonic Ad",
                                                                                            "supersonic_free_revive",
                                                                                            ECurrencyType.Hard,
                                                                                            0,
                                                                                            productBags );
            Analytics.GetCastedInstance().RecordEvent_Transaction( transaction );
        }

        Analytics.GetCastedInstance().RecordEvent_AdVideoFinished( "FailureScreen_FreeRevive", isAllowReward, Analytics.GetCurrentMissionName() );
    }

    private void ClosedVideoAd()
    {
        // Records an unrewarded finish only when the stats tracker does not report the video as
        // finished.
        if ( !( Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished() ) )
        {
            Analytics.GetCastedInstance().RecordEvent_AdVideoFinished( "FailureScreen_FreeRevive", false, Analytics.GetCurrentMissionName() );
        }
    }
}
