/*
 * Animates a score total over one tween. The text fades in, then counts up from zero to the value
 * given to Init while a looping sound rises in pitch. It then pulses in scale, and at the pulse's
 * peak the loop stops and a one-shot sound plays. Booster tweeners are played and reset with it,
 * and a soft currency burst can fire from the text when progress first reaches 1. Init sets the
 * target and clears the text and must come before Play. ApplyValue maps the base tweener's
 * progress m_fValue onto all of these effects.
 */
using UnityEngine;

public class ScoreTotalTweener : PTTweener
{
    private const float k_halfCurrencyIconW = 20f;
    private const float k_startPitch = 0.6f;
    private const float k_endPitch = 1.4f;

    public PTTextMeshPro m_ScoreValue;
    public EScoreFormat m_ScoreFormat;
    public string m_audioID;
    public bool m_currencySpew;
    public PTTweener[] m_boosterTweeners;

    private Vector3 m_vOriginalScoreValuePos = Vector3.zero;
    private Vector3 m_vOriginalScoreValueScale = Vector3.one;
    private Vector3 m_vOriginalScoreStatPos = Vector3.zero;
    private Vector3 m_vOriginalScoreStatScale = Vector3.one;
    /// <summary>
    /// Original position and scale are captured lazily on the first update rather than in Init.
    /// </summary>
    private bool m_bInitialized = false;

    private RectTransform m_rectTransform;
    private int m_destValue;

    private string m_loopingTotalSound = "InGameUI_Popup_Total_Loop";
    private AudioSource m_audioSrcLoop;
    private bool m_audioDone;

    public void Init(int value)
    {
        m_destValue = value;
        m_ScoreValue.text = string.Empty;
        m_audioDone = false;
    }

    protected override void InternalUpdate(float fTimeStep)
    {
        if (!m_bInitialized)
        {
            if (m_ScoreValue != null)
            {
                m_rectTransform = m_ScoreValue.GetComponent<RectTransform>();
                m_vOriginalScoreValuePos = m_rectTransform.anchoredPosition;
                m_vOriginalScoreValueScale = transform.localScale;
            }
            m_bInitialized = true;
        }

        // Progress before the step is kept so the spew fires only on the update that crosses 1,
        // not on every later one.
        float wasValue = m_fValue;
        base.InternalUpdate(fTimeStep);

        if (m_currencySpew)
        {
            if ((m_fValue >= 1f) && (wasValue < 1f))
            {
                Vector3 spewOffset = Vector3.zero;
                // Shifts left by the text's full width (extents are half-sizes) and then right by
                // half an icon width. For example, text 100 wide gives x = -100 + 20 = -80 in the
                // text's local space.
                spewOffset.x = -(m_ScoreValue.bounds.extents.x*2f) + k_halfCurrencyIconW;
            UICurrencySpew.GetInstance().Spew(ECurrencyType.Soft, m_ScoreValue.transform, spewOffset, false, 12);
            }
        }
    }

    public override void Play(bool bForward)
    {
        // The loop starts at the low pitch, and ApplyValue raises it as the count climbs.
        m_audioSrcLoop = PTAudio.GetInstance().Play(m_loopingTotalSound, Vector3.zero, 1f, true, this.transform, false);
        m_audioSrcLoop.pitch = k_startPitch;

        foreach(PTTweener tweener in m_boosterTweeners)
        {
            // Only boosters whose objects are active are played, while Reset resets all of them.
            if (tweener.gameObject.activeSelf)
            {
                tweener.Play(true);
            }
        }
        base.Play(bForward);
    }

    public override void Skip()
    {
        if (m_audioSrcLoop != null)
        {
            PTAudio.GetInstance().StopLoopingSound(m_audioSrcLoop);
        }
        base.Skip();
    }

    public override void Reset()
    {
        foreach (PTTweener tweener in m_boosterTweeners)
        {
            tweener.Reset();
        }

        base.Reset();

        if (m_audioSrcLoop != null)
        {
            PTAudio.GetInstance().StopLoopingSound(m_audioSrcLoop);
        }
    }

    public override void ApplyValue()
    {
        if (m_ScoreValue != null)
        {
            // visible first 20%
            float alpha = Mathf.Clamp01(5f * m_fValue);

            Color textColor = m_ScoreValue.color;
            textColor.a = alpha;

            // count up over the first 75%
            float countScale = Mathf.Clamp01(m_fValue / 0.75f);
            // With a target of 1000 at progress 0.375, countScale is 0.5 and 500 is shown. From
            // 0.75 onward the count stays at 1000.
            int countValue = Mathf.RoundToInt(Mathf.Lerp(0, m_destValue, countScale));

            if (m_audioSrcLoop != null)
            {
                m_audioSrcLoop.pitch = Mathf.Lerp(k_startPitch, k_endPitch, countScale);
            }

            // scale up & down over the last 25%
            float scaleScale = Mathf.Clamp01((m_fValue - 0.75f) * 4f);
            // Sine bump: the scale is 1 up to progress 0.75, peaks at 1.65 at 0.875 and is back to
            // 1 at 1.
            float scaleAmt = 1f + (0.65f * Mathf.Sin(Mathf.PI* scaleScale));

            m_ScoreValue.color = textColor;

            // Comparing sizes before and after finds the first frame the pulse shrinks, just past
            // its peak. m_audioDone limits the sound to once per Init.
            float lastScale = m_ScoreValue.transform.localScale.magnitude;
            m_ScoreValue.transform.localScale = m_vOriginalScoreValueScale*scaleAmt;
            if (m_audioID != string.Empty)
            {
                if (lastScale > m_ScoreValue.transform.localScale.magnitude)
                {
                    if (!m_audioDone)
                    {
                        if (m_audioSrcLoop != null)
                        {
                            PTAudio.GetInstance().StopLoopingSound(m_audioSrcLoop);
                        }

                        PTAudio.GetInstance().Play2D(m_audioID, 1f);

                        m_audioDone = true;
                    }
                }
            }

            // XP uses a localised format string with the count as {0}. Formats without their own
            // case use grouped digits, so 12345 shows as "12,345" in cultures that use a comma
            // separator.
            if (m_ScoreFormat == EScoreFormat.XP)
            {
                m_ScoreValue.text = string.Format(GameText.Get("STR_XPVALUE"), countValue);
            }
            else if (m_ScoreFormat == EScoreFormat.SoftCurr)
            {
                m_ScoreValue.text = GameText.GetCurrencyString(ECurrencyType.Soft, countValue);
            }
            else
            {
                m_ScoreValue.text = string.Format("{0:n0}", countValue);
            }
        }
    }
}
