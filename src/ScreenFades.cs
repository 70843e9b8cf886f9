/*
 * Darkens the screen with a black quad and an optional loading indicator, and separately sets the
 * alpha of a second quad on request. StartScreenFade sets direction, rate and starting amount,
 * then applies them at once through Process(0). Update advances the fade by the clamped frame
 * time. Out means darkening, with the amount going from 0 to 1. In goes from 1 to 0 and hides the
 * loading indicator when it reaches 0. The indicator's CanvasGroup alpha follows the fade amount.
 */
using UnityEngine;

public class ScreenFades : MonoBehaviour
{
    public GameObject m_StandardFadeQuad;
    public GameObject m_FE3DFadeQuad;

    public GameObject m_LoadingIndicatorRoot;
    public CanvasGroup m_LoadingIndicatorCanvasGroup;

    public enum Direction
    {
        In,
        Out,
    };
    public enum Style
    {
        Default,
        FadeToBlack, // Fade to black
    };

    private float m_fFadeAmount;
    private float m_fFadeRate;
    private Direction m_eFadeDir;
    private Style m_eFadeStyle;

    private bool m_showLoadingIndicator;

    private void Awake()
    {
        m_FE3DFadeQuad.SetActive(false);
        m_StandardFadeQuad.SetActive(false);

        m_fFadeAmount = 0.0f;
        m_fFadeRate = 0.0f;
        m_eFadeDir = Direction.Out;
        m_eFadeStyle = Style.Default;

        // A high sorting order keeps the fade quad drawn over content with lower orders.
        m_StandardFadeQuad.renderer.sortingOrder = 255;
    }

    private void Update()
    {
        Process(RealTime.deltaTime);
    }

    private void Process(float fTimeStep)
    {
        // Clamping limits a frame hitch of 0.5 seconds at rate 2 to a 0.2 step instead of a jump
        // straight to the end.
        fTimeStep = Mathf.Clamp(fTimeStep, 0.0f, 0.1f);

        if(m_fFadeRate > 0.0f)
        {
            if(m_eFadeDir == Direction.Out)
            {
                m_fFadeAmount += fTimeStep*m_fFadeRate;
                if(m_fFadeAmount >= 1.0f)
                {
                    m_fFadeAmount = 1.0f;
                    m_fFadeRate = 0.0f;
                }
            }
            else
            {
                m_fFadeAmount -= fTimeStep*m_fFadeRate;
                if(m_fFadeAmount <= 0.0f)
                {
                    m_fFadeAmount = 0.0f;
                    m_fFadeRate = 0.0f;
                    m_LoadingIndicatorRoot.SetActive(false);
                }
            }
            bool drawit = m_fFadeAmount > 0.0f;
            if(m_StandardFadeQuad.activeSelf != drawit)
            {
                m_StandardFadeQuad.SetActive(drawit);
            }

            if(drawit)
            {
                Color drawColor = new Color(0.0f, 0.0f, 0.0f, m_fFadeAmount);
                m_StandardFadeQuad.renderer.material.color = drawColor;

                m_LoadingIndicatorCanvasGroup.alpha = m_fFadeAmount;
            }
        }
    }

    public void StartScreenFade(Direction eDir, Style eStyle, float fadeRate, bool showLoadingIndicator = false )
    {
        if( eStyle == Style.Default )
        {
            m_eFadeStyle = Style.FadeToBlack; // Always fade to black.
            m_fFadeRate = fadeRate;
        }
        else
        {
            m_eFadeStyle = eStyle;
            m_fFadeRate = fadeRate;
        }

        m_eFadeDir = eDir;

        // Only a fade out changes the indicator; a fade in leaves it until the amount reaches 0.
        if (eDir == Direction.Out)
        {
            m_showLoadingIndicator = showLoadingIndicator;
            m_LoadingIndicatorRoot.SetActive(m_showLoadingIndicator);
        }

        if( eDir == Direction.In )
        {
            m_fFadeAmount = 1.0f; // ensure fade is visible (prevents short flashes)
        }
        else
        {
            // A fade out always restarts from fully clear, even if the screen is already partly
            // dark.
            m_fFadeAmount = 0.0f;
        }

        Process(0.0f);
    }

    /// <summary>
    /// Process(0) with the amount forced to 1 takes the end branch, which zeroes the rate, so the
    /// screen is black at once and no fade stays active. The indicator is hidden because the
    /// default flag is false.
    /// </summary>
    public void ForceToFadedOut(Style eStyle)
    {
        StartScreenFade(Direction.Out, eStyle, 2.0f);
        m_fFadeAmount = 1.0f;
        Process(0.0f);
    }

    /// <summary>
    /// True only while a fade is running; once it finishes the rate is 0.
    /// </summary>
    public bool IsScreenFadeActive()
    {
        return m_fFadeRate != 0.0f;
    }

    /// <summary>
    /// True for any darkening at all, not only a full fade to black.
    /// </summary>
    public bool IsScreenFadedOut()
    {
        return m_fFadeAmount > 0.0f;
    }

    public void SetFE3DFadeState(float alpha)
    {
        // An alpha of 0 or less deactivates the quad. The activeSelf checks avoid calling
        // SetActive when nothing changes.
        if (alpha > 0.0f)
        {
            Color drawColor = new Color(0.0f, 0.0f, 0.0f, alpha);
            m_FE3DFadeQuad.renderer.material.color = drawColor;
            if (!m_FE3DFadeQuad.activeSelf)
            {
                m_FE3DFadeQuad.SetActive(true);
            }
        }
        else if (m_FE3DFadeQuad.activeSelf)
        {
            m_FE3DFadeQuad.SetActive(false);
        }
    }
}
