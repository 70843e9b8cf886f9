using UnityEngine;

/// <summary>
/// Dims text over time (usually with an instruction, or encouragement, that we want people click on stuff).
/// Bounces back to could-be-better (more visible) over time.
/// </summary>
public class UIIdleTextFader : MonoBehaviour
{
    [System.Serializable]
    public class UserInteractionFlags
    {
        public bool ScreenIsTouched = true;
    }

    [System.Serializable]
    public class UIContextFlags
    {
        public bool ADialogIsVisible = true;
        public string ThisCalloutIsVisible = "UJ00_FutureMultiplayerCalloutName";
    }



#region Serialized Settings
    /// <summary>
    /// Text whose alpha is driven; its colour is rewritten every time the fade advances.
    /// </summary>
    [SerializeField]
    PTTextMeshPro m_textMesh;

    [SerializeField]
    float m_waitTime = 1.0f;

    [SerializeField]
    float m_fullAlpha = 1;

    [SerializeField]
    float m_fadedAlpha = 0;

    [SerializeField]
    float m_fadeInTime = 1.5f;

    [SerializeField]
    float m_fadeOutTime = 0.35f;

    /// <summary>
    /// Maps fade progress (0 to 1) to a blend factor between m_fadedAlpha and m_fullAlpha.
    /// </summary>
    [SerializeField]
    AnimationCurve m_fadeCurve = AnimationCurve.Linear(0, 0, 1, 1);

    [SerializeField]
    UserInteractionFlags m_hidesWhen = new UserInteractionFlags();

    [SerializeField]
    UIContextFlags m_blockedWhen = new UIContextFlags();
    #endregion



    /// <summary>
    /// Starts at float.MinValue so the first Update already counts as idle for longer than
    /// m_waitTime.
    /// </summary>
    float m_idleSinceTime = float.MinValue;
    /// <summary>
    /// True once the text is fully shown or fading in. BreakIdle clears it even when no fade-out
    /// starts.
    /// </summary>
    bool m_targetVisibleOrFadingIn = false;

    float m_fadeDir = 1.0f;
    bool m_fading = false;
    float m_fadeStartTime = float.MinValue;

    /// <summary>
    /// Last fade progress on the 0-to-1 visibility scale. BeginFade uses it to resume a reversed
    /// fade from the same point.
    /// </summary>
    float m_currentCurveFraction = 0;
    float m_currentFadeDuration = 0;



    bool Fading { get { return m_fading; } }
    bool FadingIn { get { return m_fading && m_fadeDir == 1.0f; } }
    bool FadingOut { get { return m_fading && m_fadeDir == -1.0f; } }



	void Awake ()
    {
    }

    void OnEnable()
    {
        // Snaps to the faded alpha first, so the fade-in always starts from the hidden end.
        SetToBeginning();
        FadeIn();
    }

	void Update ()
	{
        // A blocking dialog or callout forces a fade-out even while the player is idle.
        if (!CheckContextIsClear() && m_targetVisibleOrFadingIn)
            FadeOut();

        // Idle state is updated before fading so a fade begun this frame is applied in the same
        // frame.
        UpdateIdleState();
        UpdateFading();
	}



    bool CheckContextIsClear()
    {
        bool blocked = false;

        // If there is a UI dialog open, we should be hidden
        if (m_blockedWhen.ADialogIsVisible && PTUIDialogManager.IsDialogActive())
            blocked = true;

        // If we're over a specific tutorial call out, we should step aside
        if (m_blockedWhen.ThisCalloutIsVisible != string.Empty
            && TutorialCallOut.CurrentlyDisplayedCalloutID != string.Empty
            && TutorialCallOut.CurrentlyDisplayedCalloutID == m_blockedWhen.ThisCalloutIsVisible
            )
            blocked = true;

        return !blocked;
    }

    void UpdateIdleState()
    {
        // Check if the idle countdown should stop
        if (m_hidesWhen.ScreenIsTouched)
        {
            bool touched = false;

            // Check for touches
            touched = Input.touchCount > 0;

            // Break idle if necessary
            if (touched)
                BreakIdle();
        }

        // Any touch resets m_idleSinceTime, so the text only comes back after m_waitTime seconds
        // with no touches.
        float idleTime = Time.time - m_idleSinceTime;
        if (idleTime > m_waitTime && CheckContextIsClear())
            EnterIdle();
    }

    void UpdateFading()
    {
        if (!m_fading)
            return;

        // InverseLerp clamps, so a zero duration gives 1 and the fade ends at once.
        float fadeFraction = Mathf.InverseLerp(m_fadeStartTime, m_fadeStartTime + m_currentFadeDuration, Time.time);

        if (fadeFraction >= 1)
        {
            // All done

            if (FadingIn)
                SetToEnd();
            else if (FadingOut)
                SetToBeginning();

            StopFading();
        }
        else
        {

            // Fade is still going on...

            m_currentCurveFraction = FadingIn ? fadeFraction : 1 - fadeFraction;
            UpdateVisuals(m_currentCurveFraction);
        }
    }

    void EnterIdle()
    {
        // Nothing happens if we're already fading in / faded in...
        // But restart if we were in the middle of fading out.
        if (!m_targetVisibleOrFadingIn)
            FadeIn();
    }

    void BreakIdle()
    {
        m_idleSinceTime = Time.time;

        // A fade-out already running is left alone so its start time is not reset.
        if (m_targetVisibleOrFadingIn && !FadingOut)
            FadeOut();

        m_targetVisibleOrFadingIn = false;
    }

    void FadeIn()
    {
        BeginFade(forwards: true);
    }

    void FadeOut()
    {
        BeginFade(forwards: false);
    }

    /// <summary>
    /// Why all this business around m_currentCurveFraction, m_currentFadeDuration, etc? Because if faded switches halfway through..
    /// we WANT to take into account the fact that we're already partway there -- and not start from one end of the curve
    /// and fade in / out the wrong way.
    /// </summary>
    void BeginFade(bool forwards)
    {
        m_targetVisibleOrFadingIn = forwards;

        m_currentFadeDuration = forwards ? m_fadeInTime : m_fadeOutTime;

        float timeOffset = 0;

        // Effectively, where in the fade out phase we are. 
        if (forwards && FadingOut) {
            timeOffset = m_currentFadeDuration * m_currentCurveFraction;
        }
        else if (!forwards && FadingIn) {
            timeOffset = m_currentFadeDuration * (1 - m_currentCurveFraction);
        }

        m_fadeStartTime = Time.time - timeOffset;
        m_fadeDir = forwards ? 1.0f : -1.0f;
        m_fading = true;
    }

    void StopFading()
    {
        m_fading = false;
    }

    void SetToBeginning()
    {
        m_targetVisibleOrFadingIn = false;
        UpdateVisuals(0);
    }

    void SetToEnd()
    {
        m_targetVisibleOrFadingIn = true;
        UpdateVisuals(1);
    }

    void UpdateVisuals(float fadeFraction)
    {
        float val = m_fadeCurve.Evaluate(fadeFraction);
        // A curve value of 0 gives m_fadedAlpha and 1 gives m_fullAlpha; the text's RGB is kept.
        float a = Mathf.Lerp(m_fadedAlpha, m_fullAlpha, val);
        Color c = m_textMesh.color;
        c.a = a;
        m_textMesh.color = c;
    }
}
