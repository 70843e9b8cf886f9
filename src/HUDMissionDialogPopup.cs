/*
 * Shows a mission dialog panel with a portrait, an optional character name and text revealed
 * character by character, and plays a voice-over clip or a terminal sound, ducking music and
 * listener volume around the voice. Show fills the panel and starts the in animation. Update then
 * moves a state machine from AnimIn through Waiting and AnimOut to Idle, ending Waiting when the
 * duration runs out or Clear shortens it. PlayAudio and FadeVOAudio share the AudioSource and the
 * VO flags with Update, which fades music back up once the voice ends or a final dialog closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// ====================================================================================================
// class:
// ====================================================================================================
public class HUDMissionDialogPopup : MonoBehaviour
{
    // ----------------------------------------
    // private enumerations:
    // ----------------------------------------
    private enum EState
    {
        /// <summary>
        /// Idle is the initial state and the only one in which the object is inactive; Show
        /// restarts the in animation from Idle or AnimOut.
        /// </summary>
        AnimIn,
        Waiting,
        AnimOut,
        Idle
    }

    // ----------------------------------------
    // private constants:
    // ----------------------------------------
    private const float k_audioFadeRate = 3.0f;                 // in seconds to go from 1 to 0 
    private const float k_audioListenerDecreaseVol = 0.3f;      // Final Listener Volume
    private const float k_musicFadeDownRate = 2.0f;             // Music audio in seconds to go to volume 1 to 0
    private const float k_musicFadeUpRate = 1.0f;               // Music audio in seconds to go to volume 0 to 1
    private const float k_musicDecreaseVolFactor = 0.2f;        // The VO Playing uses a decrease Factor to the Stored Volume    
    /// <summary>
    /// Show marks a dialog whose duration equals this value as not final; since the Waiting
    /// countdown only runs while the timer is positive, such a dialog also never times out and
    /// stays up until Clear is called.
    /// </summary>
    private const float k_durationCheck = -1.0f;                // This is hack need to be refactored            

    // ----------------------------------------
    // public exposed properties:
    // ----------------------------------------
    public Image            m_image;

    public TextMeshProUGUI  m_text;
    public TextMeshProUGUI  m_characterName;
    public Animation        m_anim;
    
    public string           m_inClip;
    public string           m_outClip;

    public Image[]          m_colorableImages;
    public Color            m_hostileColor;
    public Color            m_friendlyColor;
    public bool             m_useLongCharacterName;

	// ----------------------------------------
    // private member variables:
    // ----------------------------------------
    private float           m_revealRate = 2.0f;
    private float           m_timer;
    private int             m_totalChars;
    private int             m_visibleChars;
    /// <summary>
    /// Reveal progress from 0 to 1, advanced at m_revealRate per second, so the default rate of 2
    /// reveals the whole text in half a second.
    /// </summary>
    private float           m_revealTimer;
    /// <summary>
    /// Highest name alpha reached so far; it is reset only when Show starts a fresh in animation,
    /// so the name does not fade back when new text arrives mid-dialog.
    /// </summary>
    private float           m_characterNameAlpha;
    private bool            m_useRealTime;
    private Color           m_factionColor;
    private String          m_audioID = "UI_Terminal"; // default value

    private AudioSource     m_audioSrc = null;
    private bool            m_audioIsVO = false;
    private bool            m_bVOPlaying = false;
    private float           m_musicTimer = k_musicFadeDownRate;     
    private bool            m_bVOFading = false;
    private bool            m_bMusicDecreasingOrMin = false;
    /// <summary>
    /// Decides whether AnimOut restores music and listener volume; Show derives it from the
    /// duration and Clear can override it.
    /// </summary>
    private bool            m_bFinalDialog = false;
    /// <summary>
    /// When true, a voice-over that ends early during Waiting leaves the music ducked until the
    /// dialog closes.
    /// </summary>
    private bool            m_bVOWaitForAnimOut = false;

    HUDMissionDialogPopup.EState            m_state = HUDMissionDialogPopup.EState.Idle;

	// ====================================================================================================
    // METHODS:
    // ====================================================================================================

	// ----------------------------------------
    // Awake():
    // ----------------------------------------
    private void Awake ()
    {
        // Gives this Image its own material copy, so the noise vector set every frame in Update
        // does not change other Images sharing the material.
        m_image.material = new Material(m_image.material);
        m_musicTimer = k_musicFadeDownRate;        
        m_bVOPlaying = false;
        m_bVOFading = false;
        m_bMusicDecreasingOrMin = false;
        m_bVOWaitForAnimOut = false;

        m_audioSrc = null;
    }


    // ----------------------------------------
    // Update():
    // ----------------------------------------
    void Update ()
    {
        var deltaTime = m_useRealTime ? RealTime.deltaTime : Time.deltaTime;
        if (m_musicTimer >= 0.0f)
        {
            m_musicTimer = -deltaTime;
        }

        switch (m_state)
        {
            case HUDMissionDialogPopup.EState.AnimIn:
                {
                    // Ducking applies only to voice-over; when music is playing it passes the
                    // stored volume times 0.2 with the two-second rate, so a stored volume of 0.5
                    // gives 0.1.
                    if (!m_bMusicDecreasingOrMin && m_audioIsVO)
                    {
                        PTAudio.GetInstance().DecreaseListenerVolume(k_audioListenerDecreaseVol);
                        if (PTMusic.GetInstance().IsMusicPlaying())
                        {
                            var currentVolume = PTMusic.GetInstance().GetStoredVolume(); //Higher the Music - More decrease                        
                            PTMusic.GetInstance().DecreaseVolume(currentVolume * k_musicDecreaseVolFactor, k_musicFadeDownRate);  // Music Decreases faster to Vol 0
                            m_bMusicDecreasingOrMin = true;                            
                        }
                    }
                    
                    if (!m_anim.isPlaying)
                    {                        
                        m_state = HUDMissionDialogPopup.EState.Waiting;                        
                        PlayAudio();
                    }
                }
                break;
            case HUDMissionDialogPopup.EState.Waiting:
                {
                    // Example: 40 characters at rate 2; after 0.25 seconds the reveal timer is 0.5
                    // and 20 characters show, and the clamp holds the count at the total once
                    // reached.
                    m_revealTimer = Mathf.Clamp(m_revealTimer + ( deltaTime * m_revealRate ), 0.0f, 1.0f);
                    m_visibleChars = (int)Mathf.Lerp(0.0f, (float)m_totalChars, m_revealTimer);
                    m_text.maxVisibleCharacters = m_visibleChars;

                    if (m_characterName != null)
                    {
                        var color = m_factionColor;
                        // The name fades in at twice the text speed, reaching full opacity when
                        // half the text shows; Max keeps the alpha from dropping after Show resets
                        // the reveal timer.
                        color.a = Mathf.Max(m_characterNameAlpha, Mathf.Clamp01(m_revealTimer * 2.0f));
                        m_characterNameAlpha = color.a;
                        m_characterName.color = color;
                    }

                    if (m_timer > 0.0f)
                    {
                        m_timer = Mathf.Max(0.0f, m_timer - deltaTime);

                       
                        // If the voice-over has finished before the timeout, music fades back up
                        // to its stored volume and the listener volume is raised, unless the
                        // caller asked to keep ducking until the out animation.
                        if (!m_bVOWaitForAnimOut && m_bVOPlaying && !m_bVOFading && m_audioSrc != null && !m_audioSrc.isPlaying)
                        {
                            var currVolume = PTMusic.GetInstance().GetStoredVolume();
                            PTMusic.GetInstance().IncreaseVolume(currVolume, k_musicFadeUpRate); // Music Increase to Stored Vol
                            PTAudio.GetInstance().IncreaseListenerVolume(k_musicFadeUpRate);
                            m_bMusicDecreasingOrMin = false;
                            m_bVOPlaying = false;
                        }

                        if ( m_timer <= 0.0f )
                        {
                            // Starting the out animation also starts fading any voice still
                            // playing, and AnimOut waits for both to end.
                            m_anim.Play(m_outClip);
                            FadeVOAudio(); 
                            m_state = HUDMissionDialogPopup.EState.AnimOut;
                        }
                    }                         
                }
                break;
            case HUDMissionDialogPopup.EState.AnimOut:
                {
                    // The voice fade must end here too, because deactivating the object stops
                    // Update and nothing else would finish the fade.
                    if (!m_anim.isPlaying && !m_bVOFading)
                    {                        
                        m_state = HUDMissionDialogPopup.EState.Idle;

                        if (m_bFinalDialog)
                        {
                            var currVolume = PTMusic.GetInstance().GetStoredVolume();
                            PTMusic.GetInstance().IncreaseVolume(currVolume, k_musicFadeUpRate); //Music Recover to Stored Volume
                            PTAudio.GetInstance().IncreaseListenerVolume(k_musicFadeUpRate);
                            m_bMusicDecreasingOrMin = false;                            
                        }
                        gameObject.SetActive(false);
                    }                  
                }
                break;
        }

        // VO Audio fading
        if (m_bVOFading)
        {
            // Uses unscaled time whatever m_useRealTime says; at 3 per second a full-volume voice
            // reaches silence in about a third of a second.
            if (m_audioSrc.volume > 0.0f)
            {
                m_audioSrc.volume -= k_audioFadeRate * Time.unscaledDeltaTime;
            }
            else
            {
                m_audioSrc.volume = 0.0f;
                m_bVOFading = false;
            }
        }

        // X and y stay fixed while z and w get fresh random values each frame, written to this
        // instance's own material.
        var v = new Vector4(2.0f, 3.0f, 0.0f, 0.0f);
        v.z = UnityEngine.Random.Range(0.0f, 1.0f);
        v.w = UnityEngine.Random.Range(0.0f, 1.0f);
        m_image.material.SetVector("_NoiseOfsAndScale", v);
    }


	// ----------------------------------------
    // Show():
    // ----------------------------------------
    public void Show ( Sprite dialogSprite, string dialogTextID, float duration, bool useRealTime = false, string audioBankName = null, bool voWaitForAnimOut = false)
    {
        m_useRealTime = useRealTime;
        m_bVOWaitForAnimOut = voWaitForAnimOut;        
        // Any duration other than k_durationCheck makes this a final dialog, so closing it
        // restores music.
        m_bFinalDialog = duration != k_durationCheck; // Just a hack            
                
        m_image.sprite = dialogSprite;
        m_text.text = GameText.ReplaceTokens(GameText.Get(dialogTextID));
        
        var game = Game.GetInstance();
        // In a game the level's VO bank takes priority over audioBankName; for example level ID A
        // and dialog ID B give the clip ID VO_A_B.
        if (game != null)
        {
            // VO from Level config
            if (game.GetAudioBankVO() != null) // Chapter config but just Level
            {
                var myLevel = GameData.GetInstance().GetSelectedLevel().GetID();
                if (myLevel != null)
                {
                    m_audioID = "VO_" + myLevel + "_" + dialogTextID; // Build Audio string
                    m_audioIsVO = true;
                }
            }            
            // VO Assigned from upper class - like HUD                   
            else if (audioBankName != null)
            {
                m_audioID = audioBankName + "_" + dialogTextID; // Build Audio string
                m_audioIsVO = true;
            }
            // Misc with No other VO.
            else
            {
                m_audioIsVO = false;                        
            }            
        }
        // Out of Level - VO Assigned
        else if (audioBankName != null && dialogTextID != String.Empty)
        {
            // Outside a game the caller's bank is used only when a dialog ID is given; otherwise
            // PlayAudio falls back to the terminal sound.
            m_audioID = audioBankName + "_" + dialogTextID; // Build Audio string
            m_audioIsVO = true;
        }        
        else
        {
            m_audioIsVO = false;
        }            
        
        m_totalChars = m_text.text.Length;
        m_visibleChars = 0;
        m_text.maxVisibleCharacters = m_visibleChars;
        m_text.enabled = true;

        m_timer = duration;
        m_revealTimer = 0.0f;

        // A fresh dialog replays the in animation from the start, while a call during AnimIn or
        // Waiting keeps the panel up and swaps text and audio in place.
        if (m_state != HUDMissionDialogPopup.EState.Waiting && m_state != HUDMissionDialogPopup.EState.AnimIn)
        {
            m_anim.Stop();    
            m_anim.Play(m_inClip);
            gameObject.SetActive(true);
                        
            m_state = HUDMissionDialogPopup.EState.AnimIn;     
            m_bMusicDecreasingOrMin = false;
            m_characterNameAlpha = 0.0f;
        }

        else
        {
            PlayAudio();    // Show Called inside the Mission - Just Immediate Play Audio           
        }

        // The faction comes from the sprite name: a name containing Friendly selects the friendly
        // colour, and anything else, including a null sprite, selects the hostile one.
        bool friendly = dialogSprite != null && dialogSprite.name.Contains("Friendly");
        m_factionColor = friendly == true ? m_friendlyColor : m_hostileColor;
        for (int i = 0; i < m_colorableImages.Length; i++)
        {
            m_colorableImages[i].color = m_factionColor;
        }

        if (m_characterName != null)
        {

            m_characterName.text = string.Empty;
            m_characterName.transform.parent.gameObject.SetActive(false);

            if (dialogSprite != null)
            {
                var portrait = UICharacterPortraits.GetInstance().FindBySpriteName(dialogSprite.name);
                if (portrait != null)
                {
                    m_characterName.text = GameText.Get(m_useLongCharacterName ? portrait.m_nameStringID : portrait.m_shortNameID);
                    var color = m_factionColor;
                    color.a = 0.0f;
                    m_characterName.color = color;
                    m_characterName.transform.parent.gameObject.SetActive(true);
                }
            }
        }
    }


	// ----------------------------------------
    // Clear():
    // ----------------------------------------
    public void Clear ( bool finalDialog = true )
    {
        // A small positive timer makes Waiting end on its next frame and start the out animation,
        // even for a dialog shown without a timeout; in Idle or AnimOut it has no effect.
        m_timer = 0.01f;
        m_bFinalDialog = finalDialog;
    }


	// ----------------------------------------
    // Reset():
    // ----------------------------------------
    public void Reset ()
    {
        // Goes straight to Idle with no out animation and no audio restore, so ducked music stays
        // where it is.
        m_state = HUDMissionDialogPopup.EState.Idle;
        m_timer = 0.0f;
        m_revealTimer = 0.0f;        
        m_image.sprite = null;
        m_text.text = string.Empty;
        gameObject.SetActive(false);
    }


	// ----------------------------------------
    // IsIdle():
    // ----------------------------------------
    public bool IsIdle ()
    {
        return m_state == HUDMissionDialogPopup.EState.Idle;
    }


	// ----------------------------------------
    // IsWaiting():
    // ----------------------------------------
    public bool IsWaiting ()
    {
        return m_state == HUDMissionDialogPopup.EState.Waiting;
    }

    private void PlayAudio()
    {
        // Voice-over plays only when it was selected in Show and the VO volume setting is above
        // zero; otherwise the terminal sound plays in 2D.
        if (m_audioIsVO && GameData.GetInstance().GetSettings().VOVolume > 0.0f)
        {
            if (m_audioSrc != null && m_bVOFading)
            {
                m_bVOFading = false; // Just in Case
            }

            m_audioSrc = gameObject.GetComponent<AudioSource>();
            if (m_audioSrc == null)
            {
                m_audioSrc = gameObject.AddComponent<AudioSource>();    
            }
            
            PTAudio.GetInstance().PlayOnAudioSource(m_audioSrc, m_audioID, 1.0f, 1.0f);
            m_bVOPlaying = true;
        }
        else
        {
            PTAudio.GetInstance().Play2D("UI_Terminal", 1.0f);
        }
    }

    /// <summary>
    /// A fade starts only while a voice is actually playing; Update then lowers the volume each
    /// frame until it reaches zero.
    /// </summary>
    public void FadeVOAudio()
    {
        if (m_audioSrc != null && m_audioSrc.isPlaying)
        {
            m_bVOFading = true;            
        }
    }
}
