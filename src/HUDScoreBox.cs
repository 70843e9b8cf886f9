/*
 * Polls ScoreData every frame to show the score, the active multiplier level, the multiplier bar
 * and the elapsed time, and shows score event popups one at a time. Cached values skip text
 * updates when nothing has changed. A popup is taken only while no tween is running and is
 * refreshed as its count or level changes. Once it stops showing, the out tween plays, the popup
 * is popped from ScoreData, and the root is hidden after the tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// ====================================================================================================
// class:
// ====================================================================================================

// represents the HUD element that shows the player's score
public class HUDScoreBox : MonoBehaviour
{
    // ----------------------------------------
    // prefab references:
    // ----------------------------------------
    public TextMeshProUGUI      m_scoreText;
    public TextMeshProUGUI      m_timeText;
    public Image                m_multiplierBar;
    public GameObject[]         m_multiplierLevels;

    public GameObject           m_scoreEventRoot;
    public TextMeshProUGUI      m_scoreEventText;
    public TextMeshProUGUI      m_scoreEventScore;

    public PTTweener            m_scoreEventTweenIn;
    public PTTweener            m_scoreEventTweenOut;


    // ----------------------------------------
    // private member variables:
    // ----------------------------------------
   
   private int                 m_iCurrScore    = -1;
   /// <summary>
   /// Starts at -1 so the first Update writes the multiplier state for any level from zero up.
   /// </summary>
   private int                 m_iCurrMulti    = -1;
   private float               m_fCurrMultiBarFill = -1.0f;
   /// <summary>
   /// The popup on screen; null lets the next Update take a new one from ScoreData.
   /// </summary>
   private ScoreDataEventPopup m_currentPopup;
   private int                 m_currentPopupEventCount;
   private int                 m_currentPopupEventLevel;

    // ====================================================================================================
    // METHODS:
    // ====================================================================================================

    // ----------------------------------------
    // OnEnable():
    // ---------------------------------------- 
    void OnEnable()
    {
        // Re-enabling drops any popup in progress and resets both tweens, so the event area starts
        // hidden.
        m_currentPopup = null;
        m_scoreEventRoot.SetActive( false );
        m_scoreEventTweenIn.Reset();
        m_scoreEventTweenOut.Reset();
    }

	// ----------------------------------------
	// Update():
	// ----------------------------------------	
    void Update()
    {
        // get a reference to the score manager
        ScoreData scoreData = ScoreData.GetInstance();
        if ( scoreData != null )
        {

            // update score
            int iScore = scoreData.GetScore();
            if ( iScore != m_iCurrScore )
            {
                m_iCurrScore    = iScore;
                // The n0 format adds group separators and no decimals, so 12345 becomes 12,345 in
                // an English culture.
                m_scoreText.text = iScore.ToString( "n0" );
            }

            // update multiplier
            int iMulti = scoreData.GetMultiplierLevel();
            if (iMulti != m_iCurrMulti)
            {
                // Only the object whose index equals the level stays active; a level outside the
                // array turns all of them off, and null entries are skipped.
                for (int i = 0; i < m_multiplierLevels.Length; ++i)
                {
                    if (m_multiplierLevels[i] != null)
                    {
                        m_multiplierLevels[i].SetActive(i == iMulti);
                    }
                }

                m_iCurrMulti = iMulti;
            }

            // update multiplier bar
            float fMultiBarFill = scoreData.GetMultiplierBarPercent();
            if( fMultiBarFill != m_fCurrMultiBarFill )
            {
                m_multiplierBar.fillAmount = fMultiBarFill;
            }

            // update timer
            m_timeText.text = ScoreData.FormatTimeString( scoreData.GetElapsedTime() );

            // update score event
            if( !m_scoreEventTweenIn.IsTweening() && !m_scoreEventTweenOut.IsTweening() )
            {
                // No tween is running at this point, so a new popup never interrupts an in or out
                // animation.
                if( m_currentPopup == null )
                {
                    ScoreDataEventPopup popup = scoreData.GetCurrentScoreEventPopup();
                    if( popup != null )
                    {
                        m_currentPopup = popup;
                        m_scoreEventRoot.SetActive( true );
                        m_currentPopupEventCount = 0;
                        m_scoreEventTweenIn.Reset();
                        m_scoreEventTweenIn.Play( true );
                    }
                }

                if( m_currentPopup != null )
                {
                    // The texts are rebuilt only when the popup's count or level differs from the
                    // last values shown.
                    if( m_currentPopupEventCount != m_currentPopup.count || m_currentPopupEventLevel != m_currentPopup.level )
                    {
                        m_currentPopupEventCount = m_currentPopup.count;
                        m_currentPopupEventLevel = m_currentPopup.level;
                        m_scoreEventText.text = m_currentPopup.text;
                        m_scoreEventScore.text = string.Format( GameText.Get( "STR_NPOINTS" ), m_currentPopup.score );
                    }

                    if( !m_currentPopup.show )
                    {
                        // The out tween is reset, skipped and played backwards before the popup is
                        // released and popped from ScoreData.
                        m_scoreEventTweenOut.Reset();
                        m_scoreEventTweenOut.Skip();
                        m_scoreEventTweenOut.Play( false );
                        m_currentPopup = null;
                        scoreData.PopScorePopup();
                    }
                }
            }

            // The root is hidden only after the out tween ends, so the fade stays visible.
            if( m_currentPopup == null && m_scoreEventRoot.activeInHierarchy && !m_scoreEventTweenOut.IsTweening() )
            {
                m_scoreEventRoot.SetActive( false );
            }
        }
    }

}
