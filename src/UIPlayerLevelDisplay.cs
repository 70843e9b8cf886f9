/*
 * Shows the player's level, XP bar and knight name, either tracking live player data or playing an
 * animated XP gain. In Default, Update polls GameData and refreshes on change. InitAnimatedXPGain
 * sets a start point and parks in Waiting, where nothing updates; BeginAnimatedXPGain then enters
 * Animating, which eases cumulative XP from that start to the live total over one second of real
 * time. SetLocked freezes polling and, on unlock, animates any gain made meanwhile. Every path
 * ends in Refresh, which writes the displayed values to the UI.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIPlayerLevelDisplay : MonoBehaviour
{
    private enum EState
    {
        Default,
        AnimatedXPGain_Waiting,
        AnimatedXPGain_Animating,
    }

    #region public members

    public TextMeshProUGUI m_levelText;
    public TextMeshProUGUI m_nameText;
    public Image m_xpBar;

    #endregion

    #region private members

    private const float k_fBarFillZero = 0.013f;
    private const float k_fBarFillOne = 0.992f;

    private EState m_state;
    private string m_displayedName = string.Empty;
    private int m_displayedLevel;
    private int m_displayedXP;
    private float m_xpLerpTimer;
    private float m_xpLerpRate;
    /// <summary>
    /// Cumulative XP across all levels at the animation's start and at its end.
    /// </summary>
    private float m_startingCumulativeXP;
    private float m_currentCumulativeXP;
    /// <summary>
    /// While true, the Default state stops copying live data, so the display holds still.
    /// </summary>
    private bool m_locked;
    private bool m_audioDone;

    #endregion



    private void Awake()
    {
        // Skipped when InitAnimatedXPGain ran before Awake, so the start values it set survive.
        if (m_state == EState.Default)
        {
            GameDataPlayer pd = GameData.GetInstance().GetPlayerData();
            m_displayedLevel = pd.GetCurrentLevel();
            m_displayedXP = pd.GetCurrentXP();
            m_displayedName = pd.GetKnightName();
            m_audioDone = false;
            Refresh();
        }
    }

    public void SetLocked(bool locked)
    {
        // Only the change from locked to unlocked animates, from the values frozen while locked to
        // the live ones; if nothing changed there is no animation.
        if (m_locked && !locked)
        {
            // Trigger post-lock animation
            GameData gd = GameData.GetInstance();
            GameDataPlayer pd = gd.GetPlayerData();
            int currentLevel = pd.GetCurrentLevel();
            int currentXP = pd.GetCurrentXP();

            if (currentLevel != m_displayedLevel || currentXP != m_displayedXP)
            {
                InitAnimatedXPGain( m_displayedLevel, m_displayedXP );
                BeginAnimatedXPGain();
            }
        }

        m_locked = locked;
    }

    private void Update()
    {
        GameData gd = GameData.GetInstance();
        GameDataPlayer pd = gd.GetPlayerData();
        GameDataLevelling defs = gd.GetLevellingData();

        int currentLevel;
        int currentXP;
        string newName = "";

        switch(m_state)
        {
            case EState.Default:
                currentLevel = pd.GetCurrentLevel();
                currentXP = pd.GetCurrentXP();
                newName = pd.GetKnightName();

                if (!m_locked)
                {
                    if (currentLevel != m_displayedLevel || currentXP != m_displayedXP || newName != m_displayedName)
                    {
                        m_displayedLevel = currentLevel;
                        m_displayedXP = currentXP;
                        m_displayedName = newName;
                        Refresh();
                    }
                }
                break;

            case EState.AnimatedXPGain_Animating:
                // The timer falls from 1 to 0 at m_xpLerpRate per real second.
                m_xpLerpTimer = Mathf.Max( 0.0f, m_xpLerpTimer - (m_xpLerpRate * RealTime.deltaTime) );

                if (m_xpLerpTimer > 0.0f)
                {
                    // Weighted toward the start while the timer is high. Example: start 100, end
                    // 300, timer 0.75 gives SmoothStep 0.84375 and 300 - 200 * 0.84375 = 131.
                    int newCumulativeXP = (int)Mathf.Lerp( m_currentCumulativeXP, m_startingCumulativeXP, Mathf.SmoothStep(0.0f, 1.0f, m_xpLerpTimer) );

                    int newLevel = pd.CalcLevelFromCumulativeXP( newCumulativeXP );
                    PlayerLevelScaling levelScal = defs.GetPlayerScalingData( newLevel, true );
                    
                    // Converted back to XP within the level, clamped to that level's 0..iXPToLevel
                    // range.
                    int newXP = newCumulativeXP - levelScal.iCumulativeXPToThisLevel;
                    newXP = Mathf.Clamp( newXP, 0, levelScal.iXPToLevel );

                    m_displayedLevel = newLevel;
                    m_displayedXP = newXP;
                    Refresh();
                }
                else if (m_xpLerpTimer < 0.1f && !m_audioDone)
                {
                    // With the timer at zero, one frame plays the impact sound if m_audioDone is
                    // false; that flag is reset only in Awake.
                    PTAudio.GetInstance().Play2D("InGameUI_LevelUp_Impact", 1.0f);
                    m_audioDone = true;
                }
                else
                {
                    // Final frame: snap to live data and return to Default.
                    currentLevel = pd.GetCurrentLevel();
                    currentXP = pd.GetCurrentXP();

                    m_displayedLevel = currentLevel;
                    m_displayedXP = currentXP;
                    Refresh();

                    m_state = EState.Default;
                }
                break;
        }
    }

    #region Animated XP gain

    public void InitAnimatedXPGain( int iFromLevel, int iFromXP )
    {
        m_displayedLevel = iFromLevel;
        m_displayedXP = iFromXP;

        m_state = EState.AnimatedXPGain_Waiting;
        Refresh();
    }

    public void BeginAnimatedXPGain()
    {
        GameDataPlayer pd = GameData.GetInstance().GetPlayerData();

        // Cumulative values let the interpolation cross level boundaries.
        m_startingCumulativeXP = pd.CalcCumulativeXP( m_displayedLevel, m_displayedXP );
        m_currentCumulativeXP = pd.CalcCumulativeXP( pd.GetCurrentLevel(), pd.GetCurrentXP() );

        m_xpLerpTimer = 1.0f;
        m_xpLerpRate = 1.0f;

        m_state = EState.AnimatedXPGain_Animating;

        PTAudio.GetInstance().Play2D("InGameUI_LevelUp_Bar", 1.0f);
    }

    /// <summary>
    /// Returns to Default; the next unlocked Update snaps to live data if it differs from what is
    /// displayed.
    /// </summary>
    public void CancelAnimatedXPGain()
    {
        m_xpLerpTimer = 0.0f;
        m_state = EState.Default;
    }

    public bool HasFinishedAnimating()
    {
        return m_state == EState.Default;
    }

    public bool IsWaitingToAnimate()
    {
        return m_state == EState.AnimatedXPGain_Waiting;
    }

    #endregion

    public void Refresh()
    {
        // Levels of 0 or below leave the UI untouched.
        if (m_displayedLevel > 0)
        {
            GameDataPlayer pd = GameData.GetInstance().GetPlayerData();

            //--- Calculate XP percentage
            int xpInLevel = pd.GetXPInLevel( m_displayedLevel );
            float xpProportion = (float)m_displayedXP / (float)xpInLevel;

            // The level cap forces a full bar whatever the XP.
            if ( m_displayedLevel == GameDataLevelling.GetPlayerLevelCap() )
                xpProportion = 1.0f;

            //--- Set the UI to visualise all this info
            m_levelText.text = string.Format( GameText.Get( "STR_FORMAT_INT" ), m_displayedLevel );
            // Fill is remapped into 0.013..0.992; a proportion of 0.5 gives 0.013 + 0.979 * 0.5 =
            // 0.5025.
            m_xpBar.fillAmount = Mathf.Lerp( k_fBarFillZero, k_fBarFillOne, xpProportion );

            if (m_nameText != null)
                m_nameText.text = m_displayedName;
        }
    }
}
