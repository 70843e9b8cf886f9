using UnityEngine;
using UnityEngine.UI ;
using System.Collections.Generic;
using System;

[Serializable]
public class PrePrologueImage
{
    public string imageFile = string.Empty; // image
    public float scrollX;                   // screen scrolling values
    public float scrollY;
    
    public string textID            = string.Empty;  // text (and corresponding VO)
    public string[] audioIDs;               // additional sound fx
    
    public float duration           = 3.0f; // pacing (seconds)
    public float zoom               = 1.3f; // (eg. 1.3 = zoomed in by 30%, 0.8 = zoomed out by 20%)
}

/// <summary>
/// This is responsible for animating the images in the content section of the 
/// screen. It's a state machine, which will be driven by the loadingscreen
/// class (as will the scene loads etc).
/// 
/// This probably will not have much code driving it, but will be driven by
/// public methods to set it onto different things. And possibly to start and
/// stop the animations
/// </summary>
public class LoadingScreenContent : MonoBehaviour
{
    private const float k_musicPrePrologueVolumeDefault     = 0.6f;
    private const float k_musicPrePrologueVolumeDecreased   = 0.2f;
    private const string k_musicPrePrologueID               = "CM_Sorrow";
    private const string k_strLoadingMusicID                = "FE_Customisation";
    private const float k_TimeToFadeOutGameMusic            = 1f;

    [SerializeField]
    private bool m_isRestartMissionInstance = false;
    [SerializeField]
    private PTTextMeshPro m_missionTitle;
    [SerializeField]
    private GameObject m_missionTitleBanner;
    [SerializeField]
    private GameObject m_buttonsWithVideoAd ;
    [SerializeField]
    private GameObject m_buttonsWithoutVideoAd ;
    [SerializeField]
    private UINavButton m_videoAdButton ;
    [SerializeField]
    private PTTextMeshPro m_bottomOfScreenTitle;

    // Objectives can be either challenge name for campaign or special string
    [SerializeField]
    private PTTextMeshPro m_missionObjectives;
    [SerializeField]
    private PTTextMeshPro m_tipText;
    [SerializeField]
    private GameObject m_tipBox;
    [SerializeField]
    private RawImage m_missionImage;
    [SerializeField]
    private PTAnimatingSprite m_loadingIcon;
    [SerializeField]
    private PTTextMeshPro m_continueButtonText;
    
    // Pre-prologue sequence
    [SerializeField]
    private List<PrePrologueImage> m_prePrologueImages;
    
    [SerializeField]
    private Transform           m_leftAudioTransform ;
    [SerializeField]
    private Transform           m_rightAudioTransform ;
    [SerializeField]
    private PTAudioBank         m_audioBank;
    private PTAudioBank         m_audioBankVO;
    /// <summary>
    /// Replaced by the source from PTAudio.Play when narration plays; until then it is never
    /// playing, so the VO-ended check does nothing while m_VOActive is false.
    /// </summary>
    private AudioSource         m_audioSrcVO = new AudioSource();
    private List<AudioSource>   m_audioSrcs = new List<AudioSource>();
    private bool                m_VOActive;
    private bool                m_musicPlaying;

    private bool m_isInPrePrologueSequence = false;
    private bool m_isFinished;
    private bool m_isFinishedWhenAnimEnds;
    private bool m_hideImageWhenAnimEnds;

    private bool m_continueButtonRequired;
    private bool m_continueButtonPressed;
    
    private float m_prePrologueTimer;
    private int m_prePrologueImage;

    private System.Action   m_adButtonCallback;

    void Awake()
    {
        m_audioSrcs.Clear();
    
        m_continueButtonRequired = false;
        m_musicPlaying = false;
    }

    void Update ()
    {
        bool playingAnim = false;
        // Unscaled delta so the animations still advance while Time.timeScale is zero.
        float realTimeDeltaTime = RealTime.deltaTime;
        foreach (AnimationState state in animation)
        {
            if (state.enabled)
            {
                // Any enabled state that has not reached its end counts as playing; a looping
                // state past 1 counts as finished.
                playingAnim |= state.normalizedTime < 1.0f;
                if ( Time.timeScale <= 0.0f ) // allow animation to play even if game is paused so main menu animations can always run context
                {
                    // When the animation is played again, the normalizedTime value will be ignored and it will start from normalizedTime = 0f as described in the documentation. 
                    // Explicitly setting the time allows the animation to continue playing from the current position.
                    state.time += realTimeDeltaTime;
                    animation.Sample();
                }
            }
        }
        // A finish or hide flag from Dismiss or Continue fires only once all animations have
        // ended, then clears.
        if (m_isFinishedWhenAnimEnds && !playingAnim)
        {
            m_isFinished = true;
            m_isFinishedWhenAnimEnds = false;
        }
        if (m_hideImageWhenAnimEnds && !playingAnim)
        {
            m_missionImage.gameObject.SetActive(false);
            m_hideImageWhenAnimEnds = false;
        }
        
        if (m_isInPrePrologueSequence)
        {
            UpdatePrePrologueSequence();
        }
        
        // Brings the music back up once a narration line ends; m_VOActive makes this happen once
        // per line.
        if (m_audioSrcVO != null     && 
            !m_audioSrcVO.isPlaying  && 
            m_VOActive)
        {
            PTMusic.GetInstance().IncreaseVolume(k_musicPrePrologueVolumeDefault, 1.0f);
            m_VOActive = false;
        }
        
        // Ducks the prologue music once when it first becomes the current track; m_musicPlaying is
        // never reset, so it happens only once per instance.
        if (PTMusic.GetInstance().GetCurrentClipMusicID() == k_musicPrePrologueID &&
            !m_musicPlaying)
        {
            PTMusic.GetInstance().DecreaseVolume(k_musicPrePrologueVolumeDecreased, 1.0f);
            m_musicPlaying = true;
        }
    }
    
    // Start pre-prologue image slideshow
    private void BeginPrePrologueSequence()
    {
        // VO bank
        m_audioBankVO = Resources.Load("Audio/AudioBanks/VO/VO_Narrator_en_GB", typeof(PTAudioBank)) as PTAudioBank;
        
        if (m_audioBankVO != null)
        {
            PTAudio.GetInstance().LoadAudioBank(m_audioBankVO);
        }
        
        // SFX bank
        PTAudio.GetInstance().LoadAudioBank(m_audioBank);
    
        m_isInPrePrologueSequence = true;
        // Overwritten by InitPrePrologueImage with the first image's duration when any image
        // exists.
        m_prePrologueTimer        = 10.0f;
        m_prePrologueImage        = 0;
        
        m_loadingIcon.gameObject.SetActive(false);
        
        // Override voice volume to 100% on startup if the current language is en-*
        // (if we don't, pre-prologue narration will never play on first install)
        bool isEnglishLanguage = false;
        isEnglishLanguage |= (PTLanguages.GetCurrentLanguage() == PTLanguage.en_GB);
        isEnglishLanguage |= (PTLanguages.GetCurrentLanguage() == PTLanguage.en_US);
        // This overwrites any VO volume the player saved, on every slideshow start in English.
        if (isEnglishLanguage)
        {
            GameData.GetInstance().GetSettings().VOVolume = 1.0f;
        }
        // Outside English the VO tag is muted only when the saved VO volume is exactly zero.
        PTAudio.GetInstance().ToggleMuteTaggedAudioSources("VO", GameData.GetInstance().GetSettings().VOVolume == 0.0f);
    
        InitPrePrologueImage();
        ShowVideoAdButton(false) ;
        ShowButtons(false);
        
        // Play the POP (pre-prologue) music track
        PTMusic.GetInstance().PlayMusic(k_musicPrePrologueID, true, k_musicPrePrologueVolumeDefault, 1f, 0f, true, k_TimeToFadeOutGameMusic);
    }
    
    // Turn on/off the continue button
    private void ShowButtons(bool show)
    {
        // A missing "ContinueButtonGroup" child throws here, since the result is used without a
        // check.
        GameObject continueButton = SceneUtil.FindChildGameObjectRecursive(gameObject, "ContinueButtonGroup");
        continueButton.SetActive(show);
    }

    // This is called when a pre-prologue image needs to change contents. It loads the next texture and sets up any gameobjects, sounds,
    // etc. that need to change for the next image
    // It initialises the image's start state based on the time set in the constructor
    private void InitPrePrologueImage()
    {
        // Past the last image nothing changes, so the last image and its looping sounds stay.
        if (m_prePrologueImage < m_prePrologueImages.Count)
        {
            PrePrologueImage prePrologueImg = m_prePrologueImages[m_prePrologueImage];
            m_prePrologueTimer = prePrologueImg.duration;

            UnloadImage();
            LoadImage(prePrologueImg.imageFile);

            // -- sound and text
            if (prePrologueImg.textID != string.Empty)
            {
                m_tipBox.SetActive(true);
                m_tipText.text = GameText.Get(prePrologueImg.textID);
                
                // VO
                if (m_audioBankVO != null)
                {
                    if (PTMusic.GetInstance().IsMusicPlaying())
                    {
                        PTMusic.GetInstance().DecreaseVolume(k_musicPrePrologueVolumeDecreased, 1.0f);
                    }
                    
                    // The clip ID is the bank name, an underscore and the text ID, so every text
                    // entry needs a matching VO clip.
                    m_audioSrcVO = PTAudio.GetInstance().Play(m_audioBankVO.m_AudioBankName + "_" + prePrologueImg.textID, Vector3.zero, 1, false, transform, true);
                    m_VOActive = true;
                }
            }
            
            // Looping effects from the previous image are stopped, but the list is not cleared, so
            // old sources get stopped again on later images.
            foreach (AudioSource src in m_audioSrcs)
            {
                PTAudio.GetInstance().StopLoopingSound(src);
            }

            if (prePrologueImg.audioIDs.Length != 0)
            {
                foreach (string soundFx in prePrologueImg.audioIDs)
                {
                    // Each effect plays twice, once on each side transform, so it sounds in
                    // stereo.
                    AudioSource srcLeft  = PTAudio.GetInstance().Play(soundFx, Vector3.zero, 1, true, m_leftAudioTransform, true );
                    AudioSource srcRight = PTAudio.GetInstance().Play(soundFx, Vector3.zero, 1, true, m_rightAudioTransform, true );
                    m_audioSrcs.Add(srcLeft);
                    m_audioSrcs.Add(srcRight);
                }
            }
            
            // -- reset screen scrolling position and scale
            m_missionImage.transform.localPosition = Vector3.zero;
            m_missionImage.transform.localScale = Vector3.one;
        }
    }

    // Pans across the pre-prologue images
    // Sets the position in the middle of the pacing window the way we want it
    private void UpdatePrePrologueSequence()
    {
        // The timer stops while a dialog is open, so the perf warning does not use up slide time.
        if (!PTUIDialogManager.IsDialogActive()) 
        {
            m_prePrologueTimer -= Time.deltaTime;
        }

        // -- screen scrolling
        if (m_prePrologueImage < m_prePrologueImages.Count)
        {
            PrePrologueImage prePrologueImg = m_prePrologueImages[m_prePrologueImage];
 
            // Goes from 0 to 1 as the slide plays; with duration 4 and 1 second left this gives
            // 0.75 of the pan and zoom, e.g. zoom 1.3 gives scale 1.225.
            float screenDisplacedTime = 1.0f - m_prePrologueTimer/prePrologueImg.duration;
            m_missionImage.transform.localPosition = Vector3.Lerp(Vector3.zero, new Vector3(prePrologueImg.scrollX, prePrologueImg.scrollY, 0), screenDisplacedTime);

            // -- screen zoom
            m_missionImage.transform.localScale =  Vector3.one * Mathf.Lerp(1, prePrologueImg.zoom, screenDisplacedTime);
        }

        // -- switching images
        if (m_prePrologueTimer <= 0f)
        {
            m_prePrologueImage++;
            InitPrePrologueImage();
            
            // Reveal loading icon soon before finishing preprologue
	        if (m_prePrologueImage >= m_prePrologueImages.Count -1)
	        {
	            m_loadingIcon.gameObject.SetActive(true);
	            m_isInPrePrologueSequence = false;
	        }
        }
    }

    /// <summary>
    /// Determines whether this instance is finished animating and returning finished system, ie this GameObject can now be deleted.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is finished; otherwise, <c>false</c>.
    /// </returns>
    public bool IsFinished()
    {
        return m_isFinished;
    }
    
    /// <summary>
    /// Determines whether this instance is waiting for an animation to finish. Some functions should not be calld while an animation is still in progress (eg this state)
    /// </summary>
    /// <returns>
    /// <c>true</c> if an animation is in progress; otherwise, <c>false</c>.
    /// </returns>
    public bool IsAnimActive()
    {
        bool playingAnim = false;
        foreach (AnimationState state in animation)
        {
            if (state.enabled)
            {
                // Same rule as Update, without advancing time while paused.
                playingAnim |= state.normalizedTime < 1.0f;
            }
        }
        return playingAnim;
    }

    /// <summary>
    /// Dismisses this instance.
    /// </summary>
    public void Dismiss(bool toContinueState = false)
    {
        // With the continue state the screen half-hides and waits for Continue; otherwise it plays
        // the full exit and then finishes.
        m_continueButtonRequired = toContinueState;
        
        ShowButtons(m_continueButtonRequired);
        if (!m_continueButtonRequired)
        {
            animation.Play("LoadingScreen_TransitionOff");
            m_isFinishedWhenAnimEnds = true;
        }
        else
        {
            animation.Play("LoadingScreen_TransitionHalfOff");
            m_hideImageWhenAnimEnds = true;
        }
    }    
    
    /// <summary>
    /// Switches to main ui layer.
    /// </summary>
    public void SwitchToMainUILayer()
    {
        int iEngineLayer = LayerMask.NameToLayer("UI - Main");
        
        SceneUtil.SetLayerRecursive(gameObject, iEngineLayer);
  }

    private void SetupCommon()
    {
        m_isFinished                        = false;
        m_isFinishedWhenAnimEnds            = false;
        m_hideImageWhenAnimEnds             = false;
        m_continueButtonPressed             = false;

        gameObject.SetActive(true) ;
    }

    public void ShowVideoAdButton( bool enable )
    {
        m_buttonsWithVideoAd.SetActive( enable ) ;
        m_buttonsWithoutVideoAd.SetActive( ! enable ) ;
    }
    
    public void VideoAdButtonPressed()
    {
        // Throws if no callback has been set.
        m_adButtonCallback() ;
    }
    public void SetVideoAdButtonCallback( System.Action callback )
    {
        m_adButtonCallback = callback ;
    }

    public void ContinueButtonPressed()
    {
        bool playingAnim = IsAnimActive(); 
        // Presses during a transition are ignored, so Continue cannot start while the half-off
        // animation is still playing.
        if ( ! playingAnim )
        {
            m_continueButtonPressed = true;
            m_videoAdButton.SetInteractable(false);
        }
    }
    
    public void Continue()
    {
        m_continueButtonPressed = false;
        
        animation.Play("LoadingScreen_TransitionHalfOffPart2");
        m_isFinishedWhenAnimEnds = true;
    }
    
    public bool WasContinueButtonPressed()
    {
       return m_continueButtonPressed; 
    }
    
    public bool IsInPrePrologueSequence()
    {
       return m_isInPrePrologueSequence; 
    }
    
    /// <summary>
    /// Unloads the image.
    /// </summary>
    public void UnloadImage()
    {
        Texture image = m_missionImage.texture;
        m_missionImage.texture = null;

        if( image != null )
        {
            // Only textures loaded from Resources are unloaded here; clearing the reference first
            // means the RawImage never points at an unloaded texture.
            Resources.UnloadAsset( image );
            image = null;
        }
    }

    /// <summary>
    /// Sets up the cotnent for level
    /// </summary>
    public void SetUpForLevel()
    {        
        m_isInPrePrologueSequence = false ;
        string strMissionImage = null ;

        GameDataLevel level = GameData.GetInstance().GetSelectedLevel();
        GameDataChallenge challenge = GameData.GetInstance().GetSelectedChallenge();

        // The selected challenge must not be null, while the level may be for the tip; later lines
        // use the level without a check.
        string missionObjectives = challenge.GetShortDesc();
        string missionTip = level != null ? level.GetTipOverride() : string.Empty;

        bool isPeriodicChallenge = challenge.IsPeriodicChallenge();
        if (isPeriodicChallenge)
        {
            GameDataPeriodicChallengeBase periodicChallenge = GameData.GetInstance().GetActivePeriodicChallenge();
            
            // m_missionTitle
            m_missionTitle.text = periodicChallenge.GetFormattedEventName();
            
            // m_missionObjectives
            m_missionObjectives.gameObject.SetActive(true);
            m_missionObjectives.text = periodicChallenge.GetFormattedEventInfo();
        }
        else // default challenge
        {
            // m_missionTitle
            m_missionTitle.text = level.GetMissionTitle();

            // m_missionObjectives
            m_missionObjectives.gameObject.SetActive(true);
            m_missionObjectives.text = GameText.Get(missionObjectives);

            string strChallengeID = challenge.GetID();
            if (strChallengeID == "Story")
            {
                m_missionObjectives.text = GameText.Get(challenge.GetShortDesc());
            }
            else
            {
                string missionChallengeDescShort = "STRL_OBJECTIVE_" + strChallengeID.ToUpper() + "_DESC_SHORT";
                // Builds keys from the upper-case challenge ID, e.g. "Boss" gives
                // "STRL_OBJECTIVE_BOSS" and "STRL_OBJECTIVE_BOSS_DESC_SHORT".
                string challengeNameTitle = GameText.Get("STRL_OBJECTIVE_" + challenge.GetID().ToUpper()).ToUpper() + ": ";
                
                m_missionObjectives.text = challengeNameTitle + GameText.Get(missionChallengeDescShort);
            }
        }
        m_bottomOfScreenTitle.gameObject.SetActive(false);
        
        // m_loadingIcon
        m_loadingIcon.gameObject.SetActive(true);

        // level image
        if (level.GetID() == "FD01") // Special case - pre-prologue
        {
            // tip box
            m_tipBox.SetActive(false);

            // mission objectives
            m_missionObjectives.gameObject.SetActive(false);
            m_missionTitleBanner.SetActive(false);
        
            // mission image
            strMissionImage = null;
            
            // Begin pre-prologue image slideshow
            BeginPrePrologueSequence();
        }
        else
        {
            m_missionTitleBanner.SetActive(true);

            // tip box
            m_tipBox.SetActive(true);
            // The level's own tip is shown only until the challenge has earned a star; after that
            // a random tip is used.
            if (missionTip == string.Empty || challenge.GetBestStars() > 0)
            {
                m_tipText.text = GameData.GetInstance().GetRandomLoadingTip();
            }
            else
            {
                m_tipText.text = GameText.Get(missionTip);
            }
            
            // mission image
            strMissionImage = level.GetImage();

            // Play loading music
            PTMusic.GetInstance().PlayMusic(k_strLoadingMusicID, true, 1.0f, 1f, 0f, true, k_TimeToFadeOutGameMusic);
        }

        // The restart instance jumps straight to the last frame of the half-off pose with the
        // continue buttons showing and no image.
        if (m_isRestartMissionInstance)
        {
            m_missionImage.gameObject.SetActive(false);
            ShowButtons(true);
            string animName = "LoadingScreen_TransitionHalfOff";
            foreach ( AnimationState state in animation )
            {
                state.enabled = false;
            }
            animation.Play( animName );
            animation[animName].normalizedTime = 1f;
            animation[animName].weight = 1f;
            animation.Sample();
        }
        else
        {
            ShowButtons(false);
            LoadImage(strMissionImage);
        }
        
        // Runs last and resets the finish flags, so they must not be set earlier in setup.
        SetupCommon() ;
        m_videoAdButton.SetInteractable( true ) ;
    }

    /// <summary>
    /// Sets up the content for entering the frontend. Something slightly
    /// different to levels
    /// </summary>
    public void SetUpForFrontEnd()
    {
        string strImage = "Fist_of_caliban";
        
        m_bottomOfScreenTitle.gameObject.SetActive(false);

        if (GameData.GetInstance().HaveBeenInFrontEnd())
        {
            m_bottomOfScreenTitle.text = GameText.Get("STR_RETURN_TO_FE");
            m_missionTitleBanner.gameObject.SetActive(false);
            m_bottomOfScreenTitle.gameObject.SetActive(true);
            m_tipBox.SetActive(false);
        }
        else
        {
            m_missionTitle.text = GameText.Get("STR_FE_FIRST_TIME");
            m_missionObjectives.text = GameText.Get("STR_FE_FIRST_TIME_STORY");
            m_missionTitleBanner.gameObject.SetActive(true);
            m_bottomOfScreenTitle.gameObject.SetActive(false);
            m_tipBox.SetActive(false);
        }

        LoadImage (strImage);
        ShowButtons(false);
        
        SetupCommon() ;
    }

    private void LoadImage (string name)
    {
        // A null name keeps whatever texture and visibility the image already has.
        if (name != null)
        {
            Texture2D image = Resources.Load<Texture2D> (name);
            m_missionImage.texture = image;
            m_missionImage.gameObject.SetActive(true);
        }
    }
}
