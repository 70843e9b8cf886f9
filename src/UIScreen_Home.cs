/*
 * Drives the front-end home screen: feature buttons, timers, the special offers panel, the
 * social-login button and the exit prompt. The first instance to wake becomes the static instance
 * used by other code. Enter, and a resume while idle on this screen, run one shared refresh that
 * rebuilds button states and the popup manager. Process then runs every tick to update the supply
 * run, events and social button states, poll cloud saves and handle the back button. A resume
 * while a dialog or popup is open is deferred through a flag until the screen is idle again, and
 * Exit clears that flag and the scrap callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using GameSparks.Api;

public class UIScreen_Home : UIFrontEndScreen
{
    /// <summary>
    /// Set only by the first instance to run Awake; later instances never replace it.
    /// </summary>
    private static UIScreen_Home s_instance = null;

    [SerializeField] UINavButton m_supplyRunButton;
    [SerializeField] UINavButtonTimer m_supplyRunTimer;
    /// <summary>
    /// The notifier shows whether a free salvage is available; Process sets it every tick while the
    /// feature is unlocked.
    /// </summary>
    [SerializeField] UINavButtonNotifier m_supplyRunNotifier; // For mail!
    [SerializeField] UINavButton m_dailyChallengeButton;
    [SerializeField] UINavButtonNotifier m_challengesNotifier;
    [SerializeField] UINavButton m_questsButton;
    [SerializeField] UINavButton m_multiplayerButton;
    [SerializeField] UINavButton m_campaignButton;
    [SerializeField] UISpecialOfferPanel m_specialOfferPanel;
    [SerializeField] GameObject m_devMenuButton;
    [SerializeField] UINavButton m_facebookButton;
    [SerializeField] PTTextMeshPro m_facebookButtonTextA;
    [SerializeField] PTTextMeshPro m_facebookButtonTextB;
    [SerializeField] PTUIDialogDefinition m_confirmExitGameDialogDef;

    /// <summary>
    /// Last seen connection and login states; UpdateFacebookBtnState compares against them so the
    /// button text is only rebuilt when one changes.
    /// </summary>
    private bool m_internetConnectLastChecked = false;
    private bool m_facebookLoggedInLastChecked = false;
    /// <summary>
    /// Cached by InitFeatureButtonsAndTimers and read by Update_EventsTimer every tick.
    /// </summary>
    private bool m_dailyChallengeUnlocked = false;
    /// <summary>
    /// Set when the app resumes while something else is showing; Process runs the refresh once the
    /// screen is idle and the refresh clears the flag.
    /// </summary>
    private bool m_waitingToRefreshWhenIdle = false;

    /// <summary>
    /// Set when the back button is seen, so the exit dialog opens on the following idle tick rather
    /// than the same one.
    /// </summary>
    private bool m_showConfirmExitDialog = false;
    private FrontEndPopupManager m_popupManager;

    static readonly TimeSpan s_timeBetweenCloudSavePolls = new TimeSpan( 0, 5, 0 ); // When on Home screen we check cloud saves every 5 minutes if no saves in cache.

    public static UIScreen_Home GetInstance()
    {
        return s_instance;
    }

    /// <summary>
    /// False when no instance exists; otherwise true only if the events button is both active and
    /// interactable.
    /// </summary>
    public static bool EventsButtonIsActive
    {
        get
        {
            if ( s_instance == null )
            {
                return false;
            }

            bool isActive = s_instance.m_dailyChallengeButton.IsActive();
            bool isInteractable = s_instance.m_dailyChallengeButton.IsInteractable();

            return isActive && isInteractable;
        }
    }

    private bool CurrentScreenIsHomeScreen
    {
        get
        {
            // Compares with the screen manager's current screen, so it is false while another
            // screen is on top.
            return PTUIScreenManager.GetInstance().GetCurrentScreen() == this;
        }
    }

    void Awake()
    {
        if ( s_instance == null )
        {
            s_instance = this;
        }

        m_popupManager = GetComponent<FrontEndPopupManager>();
    }

    public override void BeginEnter()
    {
        FrontEnd.GetInstance().ChangeCamera( "FEScreen_Home", false );
    }

    public override void Enter()
    {
        base.Enter();
        GameData.GetInstance().GetMainKnightState().RefreshFromInventoryAndGameData();
        RefreshOnEnterOrResume();
    }

    private void OnApplicationPause( bool paused )
    {
        // Unity calls this with paused false on resume; only a resume while this screen is current
        // does anything.
        if ( !paused && CurrentScreenIsHomeScreen )
        {
            if ( IdleOnCurrentScreen )
            {
                // Just resumed on Home screen
                RefreshOnEnterOrResume();
            }
            else
            {
                // Just resumed on Home screen, but other dialogs, popups etc. are displayed, so just flag that we want to resume when the user is finished doing whatever they're doing.
                m_waitingToRefreshWhenIdle = true;
            }
        }
    }

    /// <summary>
    /// Shared by Enter, resume and the deferred path in Process; it ends by clearing the deferred
    /// flag.
    /// </summary>
    private void RefreshOnEnterOrResume()
    {
        // Not for production use
        m_devMenuButton.SetActive( false );

        // Set the nav button alert statuses based on feature status (accommodate multiple unlocked via same FeatureAccess)
        InitFeatureButtonsAndTimers();

        // Special Offers panel
        InitSpecialOffersPanel();

        // Facebook button invite fb friends
        UpdateFacebookBtnState( true );

        // Registered so that scrapping items rebuilds the feature buttons; Exit unregisters it.
        UIActions.SetScrapWorstItemsCallback( InitFeatureButtonsAndTimers );

        OfferwallProvider.GetInstance().RequestOfferwallCredits();

        m_popupManager.InitOrRefresh();
        m_waitingToRefreshWhenIdle = false;
    }

    public void InitFeatureButtonsAndTimers()
    {
        // True when the inventory is not at its hardest limit status; that value is passed to each
        // button's semi-interactable setting.
        bool interactableOnlyWhenShowingSpecialOffersScene = !GameData.GetInstance().GetInventory().UpdateAndCheckLimitStatus( Inventory.LimitStatus.SuperHard );

        m_dailyChallengeUnlocked = GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.DailyChallenge );
        m_dailyChallengeButton.SetSemiInteractible( interactableOnlyWhenShowingSpecialOffersScene );

        // Runs after the unlock flag above is cached, because the events timer reads it.
        Update_EventsTimer();

        // New
        m_challengesNotifier.SetState( false, 1, false );

        bool questsUnlocked = GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.Quests );
        m_questsButton.SetInteractable( questsUnlocked );
        m_questsButton.SetSemiInteractible( interactableOnlyWhenShowingSpecialOffersScene );

        #region Supply Run
        bool supplyRunUnlocked = GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.SupplyRun );
        m_supplyRunButton.SetInteractable( supplyRunUnlocked );
        m_supplyRunButton.SetSemiInteractible( interactableOnlyWhenShowingSpecialOffersScene );

        // Initial update.
        m_supplyRunTimer.SetState( false, TimeSpan.Zero, false );
        m_supplyRunNotifier.SetState( false, 1, false );

        // Set all the feature buttons based on feature access.
        if ( GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.Multiplayer ) )
        {
            m_multiplayerButton.SetInteractable( true );
        }
        else
        {
            m_multiplayerButton.SetInteractable( false );
        }
        #endregion //Supply Run
    }

    private void InitSpecialOffersPanel()
    {
        GameData gd = GameData.GetInstance();
        if ( gd.IsFeatureUnlocked( GameData.FeatureAccess.SpecialOfferPanel ) )
        {
            // Just hide special offers panel in target specific manner.
            // Need to do this everytime we re-enter as server can change when the special
            // offer panel should be shown.
                if ( PTInternet.IsConnected() == false &&
                     SupplyDrop.IsSupplyDropAvailable() == false )
                {
                    m_specialOfferPanel.gameObject.SetActive( false );
                }
                else
                {
                    m_specialOfferPanel.gameObject.SetActive( true );
                }
            m_specialOfferPanel.Refresh();
        }
        else
        {
            m_specialOfferPanel.gameObject.SetActive( false );
        }
    }

    public override void Process( float fTimeStep )
    {
        base.Process( fTimeStep );

        // Picks up a resume that happened while a dialog or popup was open, as soon as the screen
        // becomes idle.
        if ( m_waitingToRefreshWhenIdle == true && IdleOnCurrentScreen )
        {
            RefreshOnEnterOrResume();
        }

        // Facebook button invite fb friends
        UpdateFacebookBtnState();

        #region Mail/Messages/SupplyRun
        if ( GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.SupplyRun ) )
        {
            TimeSpan timeFromLastFreeSpinAndCurrent = SupplyRun.GetLeftTime();

                // Check if we can do a free spin.
                if ( SupplyRun.IsFreeSalvageAvailable() )
                {
                    m_supplyRunNotifier.SetState( true, 1, true );
                    m_supplyRunTimer.SetState( false, TimeSpan.Zero, false );
                }
                else
                {
                    m_supplyRunNotifier.SetState( false, 1, false );
                    m_supplyRunTimer.SetState( true, timeFromLastFreeSpinAndCurrent, false );
                }
        }
        #endregion //Mail/Messages/SupplyRun

        // Events Timer
        Update_EventsTimer();

        // Do periodic polling for cloud saves
        Update_CloudSaves();

        // Check for user quitting app
        if ( IdleOnCurrentScreen )
        {
            // For example, a back press on one idle tick sets the flag and the dialog opens on the
            // next idle tick, which clears the flag; a non-idle tick in between leaves the flag
            // waiting.
            if ( m_showConfirmExitDialog )
            {
                m_showConfirmExitDialog = false;
                DoExitGameDialog();
            }
            else if ( Global.BackButtonPressed() ) // no processing currently being done in the front end. Global.cs currently implements back button listener
            {
                m_showConfirmExitDialog = true; // Do dialog on next update
            }
        }
    }

    private void DoExitGameDialog()
    {
        // The default dialog is attached to the confirm definition before the request, so the
        // definition's buttons drive that dialog.
        PTUIDefaultDialog dialogBase = PTUIDialogManager.GetDefaultDialog();
        m_confirmExitGameDialogDef.SetDialog( dialogBase );
        UIActions.GetInstance().RequestDialog( m_confirmExitGameDialogDef );
    }

    public void OnConfirmExitGame()
    {
        // Saved before quitting so progress is written before the app closes.
        GameData.GetInstance().SaveGameNow();
        Application.Quit();
    }

    private void Update()
    {
        // Runs on Unity's per-frame update, separately from Process, passing the screen state and
        // idle status each frame.
        m_popupManager.Update_( m_eScreenState, IdleOnCurrentScreen );
    }

    void UpdateFacebookBtnState(bool bForceRefresh = false)
    {
        // With the feature locked, the button is hidden and no state is cached, so unlocking later
        // shows it on the next tick.
        if( !GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.HomeFacebookButton ) )
        {
            m_facebookButton.gameObject.SetActive( false );
            return;
        }

        bool wasInternetCheckStatusUpdated = false;
        // A change in connection, or a forced refresh, shows or hides the button and forces the
        // text rebuild below.
        if( m_internetConnectLastChecked != PTInternet.IsConnected() || bForceRefresh )
        {
            m_internetConnectLastChecked = PTInternet.IsConnected();
            m_facebookButton.gameObject.SetActive( m_internetConnectLastChecked );
            wasInternetCheckStatusUpdated = true;
        }
        if( m_internetConnectLastChecked )
        {
            // Text is rebuilt only on a login change, a forced refresh or a connection change; an
            // unchanged state leaves it as is.
            if( m_facebookLoggedInLastChecked != PTFacebook.IsLoggedIn() || bForceRefresh ||
                wasInternetCheckStatusUpdated )
            {
                m_facebookLoggedInLastChecked = PTFacebook.IsLoggedIn();

                // Number of successfully rewarded friends.
                int numRewardedFriends = 0;
                // A null list of rewarded friend IDs counts as zero rewarded friends.
                if ( GameData.GetInstance().GetSettings().RewardedInvitedFBFriendID != null )
                {
                    numRewardedFriends = GameData.GetInstance().GetSettings().RewardedInvitedFBFriendID.Count;
                }
                // Compares the stored count of rewarded friends with the configured maximum; the
                // result picks the per-friend gold text or the plain invite text.
                bool canReward = ( numRewardedFriends <= CoreValues.Get().SocialValues.MaxRewardedFBInvite );

                // Set FB button message
                if( m_facebookLoggedInLastChecked )
                {
                    string headline = GameText.Get( "STR_FB_INVITE_FRIENDS" );
                    string detail = string.Empty;
                    if ( canReward == true )
                    {
                        detail = string.Format( GameText.Get( "STR_FB_EARN_X_GOLD_PER_FRIEND" ), CoreValues.Get().SocialValues.HardCurrencyPerRewardedFBInvite );
                    }
                    else
                    {
                        detail = GameText.Get( "STR_FB_INVITE_FRIENDS" );
                    }
                    m_facebookButtonTextA.text = headline;
                    m_facebookButtonTextB.text = detail;
                }
                else
                {
                    // We are not logged in and never have logged in so show the initial Facebook logged in reward
                    // E.g Facebook Connect! 100 Gold

                    string headline = GameText.Get( "STR_FBCONNECT" );
                    string detail = string.Empty;
                    GameDataPlayer thePlayer = GameData.GetInstance().GetPlayerData();
                    // A player who has not yet received the login incentive sees the incentive
                    // amount; after that the text falls back to the invite reward rules used for
                    // logged-in players.
                    if ( !thePlayer.GetHasRecievedFacebookIncentive() )
                    {
                        detail = GameText.GetCurrencyString( ECurrencyType.Hard, CoreValues.Get().FacebookIncentiveHardCurrency );
                    }
                    else if ( canReward == true )
                    {
                        detail = string.Format( GameText.Get( "STR_FB_EARN_X_GOLD_PER_FRIEND" ), CoreValues.Get().SocialValues.HardCurrencyPerRewardedFBInvite );
                    }
                    else
                    {
                        detail = GameText.Get( "STR_FB_INVITE_FRIENDS" );
                    }


                    m_facebookButtonTextA.text = headline;
                    m_facebookButtonTextB.text = detail;
                }
            }
        }
    }

    private void Update_CloudSaves()
    {
        // Measured in UTC from the manager's last retrieval time; a poll is requested only when
        // more than five minutes have passed and the services manager reports authentication.
        TimeSpan timeSinceLastPoll = System.DateTime.UtcNow - PTCloudSaveManager.GetLastCloudRetrieval();
        if ( timeSinceLastPoll > s_timeBetweenCloudSavePolls &&
             PTGPGServicesManager.GetInstance().IsAuthenticated() )  // Only attempt to poll cloud if user is signed into iCloud.
        {
            // Do poll.
            PTCloudSaveManager.GetInstance().RequestCloudSaveRead();
        }
    }

    private void Update_EventsTimer()
    {
        UINavButton challengesNavButton = m_challengesNotifier.GetNavButton();

        // First case: the backend is not logged in or locked out, a login popup is needed, the
        // device is online and events are unlocked, so the button is highlighted and opens the
        // login.
        if ( !BackEnd.GetInstance().IsGameSparksLoggedIn && !BackEnd.GetInstance().IsGameSparksLockedOut() && UIScreen_SocialLogin.RequiresLoginPopup() && PTInternet.IsConnected() && m_dailyChallengeUnlocked )
        {
            // Login to events.
            challengesNavButton.SetHighlighted( true );
            challengesNavButton.SetInteractable( true );
            m_challengesNotifier.SetState( false, 0, false );
        }
        else if ( m_dailyChallengeUnlocked == true &&
            GameData.GetInstance().GetPeriodicChallengeCollection().ChallengeCount() > 0 &&
            BackEnd.GetInstance().IsGameSparksLoggedIn &&
            BackEnd.GetInstance().IsGameSparksLockedOut() == false )
        {
            // Available events.
            // NB. This is just a workaround for the nav button requiring highlighted state.
            challengesNavButton.SetHighlighted( false );
            challengesNavButton.SetInteractable(true);

            int unplayedEvents = GameData.GetInstance().GetPeriodicChallengeCollection().GetNumAvailableUnplayedEvents();
            m_challengesNotifier.SetState( true, unplayedEvents, true );
        }
        else
        {
            // Any other case disables the button and hides the notifier.
            challengesNavButton.SetHighlighted( false );
            challengesNavButton.SetInteractable( false );
            m_challengesNotifier.SetState( false, 0, false );
        }
    }

    public override void Exit()
    {
        // Unregistered so scrapping items while away from this screen does not touch its buttons.
        UIActions.SetScrapWorstItemsCallback( null );

        m_waitingToRefreshWhenIdle = false;

        base.Exit();
    }

    public void ViewKnightButtonPressed()
    {
        // Taps that end a camera drag are ignored so dragging the view does not open the knight
        // screen.
        if ( FrontEnd.GetInstance().IsDraggingCamera() )
        {
            return;
        }

        PTAudio.GetInstance().PlayUIButtonSound( PTAudio.EUIButtonAudio.Nav );
        UIActions.GetInstance().GoToScreen( "ViewKnight" );
    }

    public void InviteFBFriends()
    {
        // A logged-in player gets the invite flow; otherwise the login flow starts instead.
        if( PTFacebook.IsLoggedIn() )
        {
            PTFacebook.InviteFriends();
        }
        else
        {
            UIActions_GameServices.GetInstance().ConfigureFacebookLogin();
        }
    }
}
