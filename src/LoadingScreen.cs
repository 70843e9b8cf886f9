using UnityEngine;
using System.Collections ;

/// <summary>
/// Loading screen. The logic here should be specific to loading, the content
/// should be attached to the content gameobject, and refrenced here.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared just before destruction, so callers of GetInstance must handle
    /// null.
    /// </summary>
    private static LoadingScreen    s_instance  = null ;
    private static TalroLor      s_Log = TalroLor.Create("LoadingScreen");

    [SerializeField]
    private Camera              m_loadingCamera;
    [SerializeField]
    private LoadingScreenContent m_loadingScreenContent;
    [SerializeField]
    private AudioListener       m_audioListener;

    [SerializeField]
    private Canvas              m_canvas;

    bool    m_bCoroutineStarted ;
    bool    m_bLoadingStarted ;
    AsyncOperation  m_AsyncOp ;
    bool    m_bLoadingGameLevel ;
    /// <summary>
    /// A frame countdown: the fade in starts only after the screen has rendered for this many
    /// frames.
    /// </summary>
    int     m_iScreenFadeDelay ;
    bool    m_prePrologueActive;
    bool    m_skipToFENow;

    // Magic amount of progress required to actually activate the new scene
    // Having a "progress viewer" is basically useless if we activate the new scene as soon
    // as possible without giving the game engine a change to make the progress counter fill up
    // So based on this page - http://answers.unity3d.com/questions/1098106/scene-asynchronous-loading-wait-for-progress-to-be.html
    // 0.9f seems the closest we can get to curving the loading bar as in the scene prior to starting the download
    private const float s_fMagicProgressValue = 0.9f;

    // Screen group usage flags
    private const int s_iScreenGroupUsageFrontEnd   = 1;
    /// <summary>
    /// Bit flags that get ORed together, so each value must be a distinct power of two.
    /// </summary>
    private const int s_iScreenGroupUsageLevel      = 2;
    private const int s_iScreenGroupUsagePrologue   = 4;

    [SerializeField]
    private GameObject m_skipToFEButton;

    [SerializeField]
    private PTUIDialogDefinition m_lowPerformanceWarningDialogDef = null;

    /// <summary>
    /// Defines the singleton instance of the loading screen
    /// </summary>
    /// <returns>
    /// The instance.
    /// </returns>
    public static LoadingScreen GetInstance ()
    {
        return s_instance ;
    }

    /// <summary>
    /// Runs before Start, so the instance and the dialog-camera canvas exist before any content
    /// setup.
    /// </summary>
    void Awake ()
    {
        s_instance = this;

        m_loadingCamera.gameObject.SetActive( false ) ;
        m_audioListener.enabled = true ;
        m_canvas.worldCamera = PTUIScreenManager.GetDialogCamera() ;

        // This will persist beyond level end

        DontDestroyOnLoad( gameObject ) ;

        // Keep the skip to FE button hidden until we can actually skip to FE
        m_skipToFEButton.SetActive(false);
    }

    void Start ()
    {
        Time.timeScale = 1.0f;

        m_iScreenFadeDelay = 2 ; // we need this to ensure loading screen is displayed
        m_AsyncOp = null ;

        // Any scene other than "FrontEnd" counts as a game level, which selects the content setup
        // and screen group flags.
        m_bLoadingGameLevel = Global.GetNextScene() != "FrontEnd" ;
        
        // Hide this too, if it happens to exist
        if (UISharedButtonBar.GetInstance())
        {
            UISharedButtonBar.GetInstance().Hide (true) ;
        }

        if( m_bLoadingGameLevel )
        {
            m_loadingScreenContent.SetUpForLevel() ;
        }
        else
        {
            m_loadingScreenContent.SetUpForFrontEnd() ;
        }
        if( ! PTAdvertisingRewardedVideo.IsRewardedVideoInitialised() )
        {
            PTAdvertising.Init( string.Empty ) ;
        }

        ABTesting.GetInstance().RefreshIAPs();
    }

    /// <summary>
    /// Runs in order: fade-in countdown, then waiting for activation once loading starts, otherwise
    /// the prologue wait or starting Load; all but the first also wait for the fade to finish.
    /// </summary>
    void Update()
    {
        if (m_iScreenFadeDelay > 0)
        {
            // Check for Screen Fade
            m_iScreenFadeDelay--;
            if (m_iScreenFadeDelay <= 0)
            {
                Global.StartScreenFade(ScreenFades.Direction.In, ScreenFades.Style.Default, 2.0f, false);
            }
        }
        else if (m_bLoadingStarted)
        {
            // We can kick off the async operation and assign it to 
            // m_AsyncOp whenever we want. We just need to turn off
            // allowSceneActivation first.
            //
            // This will complete when we have loaded our dependencies
            // but not activated the level(i.e it will be in memory)
            // This is useful as you can then kick off other operations
            // like transitions(E.g. showing the level name)
            if( ! Global.IsScreenFadeActive() )
            {
                // Saving happens on every frame while loading, with SaveGameIfRequired deciding
                // whether anything is written.
                bool bLocalSuccess = GameData.GetInstance().SaveGameIfRequired();
                
                if ( !bLocalSuccess )
                { 
                    AchievementManager.GetInstance().SynchroniseOnlineIfRequired();
                }
                
                if( m_AsyncOp != null )
                {
                    // Still not making sure we don't continue the progess bar until we are activating the new scene
                    bool bMagicValue = (m_AsyncOp.progress >= s_fMagicProgressValue) ;

                    // Activation is withheld until the 0.9 mark, so the new scene cannot replace
                    // this one part-way.
                    if( bMagicValue == true )
                    {
                        //Activate the scene
                        m_AsyncOp.allowSceneActivation = true ;
                    }
                }
            }
        }
        else if( ! m_bCoroutineStarted && ! Global.IsScreenFadeActive() )
        {
            // Load is started once, only after the pre-prologue slideshow has ended;
            // m_bCoroutineStarted blocks a second start.
            if (!m_loadingScreenContent.IsInPrePrologueSequence())
            {
                if (m_prePrologueActive)
                {
                    Analytics.GetCastedInstance().GetStatsTracker().OnMissionLoadingStart();
                }
                
                m_skipToFEButton.SetActive(false);
                StartCoroutine( "Load" ) ;
                m_bCoroutineStarted = true ;
                m_prePrologueActive = false;
            }
            else if (!m_prePrologueActive)
            {
                // This runs on the first frame the slideshow is seen active; the layer switch and
                // perf warning happen only once.
                m_prePrologueActive = true;

                // Move UI elements into the main scene layer for pre-prologue operation
                SwitchToMainUILayer();
                m_loadingScreenContent.SwitchToMainUILayer();

                if (PerformanceManager.NeedToShowPerfWarning())
                {
                    PTUIDefaultDialog dialog = PTUIDialogManager.GetDefaultDialog();
                    m_lowPerformanceWarningDialogDef.SetDialog(dialog);
                
                    string strExtended = GameText.Get("STR_BAD_PERFORMANCE_DEVICE");
                    strExtended = string.Format(strExtended, GetPlatformName());
                    m_lowPerformanceWarningDialogDef.SetExtendedMessage(strExtended);
                                
                    UIActions.GetInstance().RequestDialog(m_lowPerformanceWarningDialogDef);
                }
            }
            else
            {
                if (PTCloudSaveManager.NeedsResolve())
                {
                    PTCloudSaveManager.CheckConflicts();
                }
           
                // Wait for a skip to FE click, or until prologue is done
                if (m_skipToFENow)
                {
                    // Reached on a later frame after SkipToFE_PreFade started the fade out and the
                    // fade has finished.
                    SkipToFE_PostFade();
                }
                else if (GameData.GetInstance().IsPrologueDone())
                {
                    // Either prologue sequence has been skipped or has completed - UI can be returned to its normal layer
                    // Need to delay this as hijacking the scene at the right time is a bit of a challenge!
                    SkipToFE_PreFade();
                }
            }
        }

        // Checked every frame in any state, so the content finishing its transition-off ends this
        // object even mid-load.
        if (m_loadingScreenContent.IsFinished())
        {
            m_loadingScreenContent.UnloadImage();

            // This is required since otherwise we still have a reference
            // to the destroyed loading screen as an asset
            s_instance = null;

            Destroy( gameObject ) ;
        }
    }

    /// <summary>
    /// Disables the audio listener.
    /// </summary>
    public void DisableAudioListener()
    {
        m_audioListener.enabled = false ;
    }

    /// <summary>
    /// Dismisses the loading screen.
    /// </summary>
    public void Dismiss(bool toContinueState = false)
    {
        m_loadingScreenContent.Dismiss(toContinueState) ;
    }

    /// <summary>
    /// Switches to main ui layer.
    /// </summary>
    public void SwitchToMainUILayer()
    {
        m_canvas.worldCamera = PTUIScreenManager.GetMainCamera();
        int iEngineLayer = LayerMask.NameToLayer("UI - Main");
        
        m_loadingCamera.gameObject.layer = iEngineLayer;
        m_canvas.gameObject.layer = iEngineLayer;
    }

    /// <summary>
    /// Gets the content.
    /// </summary>
    /// <returns>
    /// The content.
    /// </returns>
    public LoadingScreenContent GetContent()
    {
        return m_loadingScreenContent;
    }

    public void SkipToFE()
    {
        SkipToFE_PreFade();
    }

    /// <summary>
    /// When the prologue is skipped unfinished, fake results are applied and chapter 1 is unlocked
    /// so the front end has progress to show.
    /// </summary>
    private void SkipToFE_PreFade()
    {
        if (GameData.GetInstance().IsPrologueActive())
        {
            if (!GameData.GetInstance().IsPrologueDone())
            {
                GameDataUnlocking.ApplyFakeMissionResults(0, 0);
                GameDataUnlocking.UnlockChapter(1);
            }

            // End loadout/platform swap state so we don't get stuck loading HD assets forever only to throw them away
            GameData.GetInstance().EndLoadoutSwapState(true);
        }

        // The fade out has to finish before SkipToFE_PostFade runs in Update.
        Global.StartScreenFade(ScreenFades.Direction.Out, ScreenFades.Style.Default, 2.0f, false);

        // Also stops the prologue branch from calling this again each frame.
        m_skipToFENow = true;
    }

    private void SkipToFE_PostFade()
    {
        // Destroyed before returning to the front end so this persistent object does not carry
        // over.
        Destroy(gameObject);
        Global.ReturnToFrontEnd();
    }

    /// <summary>
    /// Loads the scene asynchronously.
    /// </summary>
    /// <returns>
    /// The scene.
    /// </returns>
    IEnumerator Load()
    {
        // First load screen groups asynchronously
        if( Global.IsUnityPro() )
        {
            // Front end and level groups are exclusive; the prologue flag is added until the
            // prologue is done.
            int iUsageFlags = ( ! m_bLoadingGameLevel ) ? s_iScreenGroupUsageFrontEnd :
                                                          s_iScreenGroupUsageLevel ;
            
            if (!GameData.GetInstance().IsPrologueDone())
            {
                iUsageFlags |= s_iScreenGroupUsagePrologue;
            }
            
            IEnumerator loadGroups = PTUIScreenManager.LoadScreenGroupsAsync(iUsageFlags);
            
            // Steps the screen-group loader inside this coroutine so the scene load starts only
            // after the groups finish.
            while(loadGroups.MoveNext())
            {
                yield return loadGroups.Current;
            }
        }
        else
        {
            int iUsageFlags = ( ! m_bLoadingGameLevel ) ? s_iScreenGroupUsageFrontEnd :
                                                          s_iScreenGroupUsageLevel ;

            if (!GameData.GetInstance().IsPrologueDone() )
            {
                iUsageFlags |= s_iScreenGroupUsagePrologue;
            }
            PTUIScreenManager.LoadScreenGroups(iUsageFlags, false);
        }

        // Now move on to the scene itself
        string              strScene = Global.GetNextScene() ;

        if( Global.IsUnityPro() )
        {
            m_AsyncOp = Global.LoadSceneAsync( strScene ) ;
            // Must be set before yielding; otherwise the scene activates before Update can gate it
            // on progress.
            m_AsyncOp.allowSceneActivation = false ;

            // We must set this to true before returning so we dont restart the load (or set m_AsyncOp to null)
            m_bLoadingStarted = true ;
            // m_bLoadingStarted is already set, so Update takes over activation while this yield
            // waits.
            yield return m_AsyncOp ;
        }
        else
        {
            // The synchronous path sets the flag only after the load call returns.
            Global.LoadScene( strScene ) ;
            m_bLoadingStarted = true ;
        }
    }

    private string GetPlatformName()
    {
        string platformName = string.Empty;
        platformName = GameText.Get("STR_IFUTURE");

        return platformName;
    }

}
