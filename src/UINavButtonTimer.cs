/*
 * Shows a countdown label and optional glow over a nav button. SetState writes the formatted time
 * when it changes and chooses which of two glow images is active; a zero time forces the timer
 * off. LateUpdate shows the root when enabled with positive time and an interactable button, or no
 * button at all, hides it when disabled or the button is not interactable, and pulses the first
 * glow while shown.
 */
using System;
using UnityEngine;

public class UINavButtonTimer : MonoBehaviour
{
    public UINavButton m_button;
    public GameObject m_root;
    public PTTextMeshPro m_label;
    public UnityEngine.UI.Image m_glow;
    public UnityEngine.UI.Image m_glow2;

    protected bool m_enabled;
    protected TimeSpan m_time = TimeSpan.Zero;
    protected bool m_glowing;
    protected float m_spikeSpin;

    public void SetState(bool enabled)
    {
        SetState(enabled, TimeSpan.Zero);
    }

    //Pass m_glow.enabled = true | m_glow2.enabled = true to display the relevant glow for buttons during challenge rank/weekly event
    public void SetState(bool enabled, TimeSpan time, bool glowType1Active = false, bool glowType2Active = false)
    {
        // Only exactly zero disables here; a negative time stays enabled but LateUpdate never
        // shows the root because TotalSeconds must be positive.
        if (time == TimeSpan.Zero)
        {
            enabled = false;
        }

        m_enabled = enabled;
        if(m_time != time)
        {
            m_time = time;
            m_label.text = ScoreData.FormatTimeSpan(m_time, true);
        }

        // With both flags set the method returns early, leaving both glows and m_glowing as they
        // were; enabled and the label are already updated above.
        if (glowType1Active == true && glowType2Active == true)
        {
            //Do nothing so both glows keep their current state
            return;
        }
        else if (glowType1Active == true)
        {
            if (null != m_glow)
            {
                m_glow.gameObject.SetActive(true);
            }
            if (null != m_glow2)
            {
                m_glow2.gameObject.SetActive(false);
            }

            m_glowing = true;
        }
        else if (glowType2Active == true)
        {
            if (null != m_glow)
            {
                m_glow.gameObject.SetActive(false);
            }
            if (null != m_glow2)
            {
                m_glow2.gameObject.SetActive(true);
            }

            m_glowing = true;
        }
        else
        {
            if (null != m_glow)
            {
                m_glow.gameObject.SetActive(false);
            }
            if (null != m_glow2)
            {
                m_glow2.gameObject.SetActive(false);
            }

            m_glowing = false;
        }
    }

    private void LateUpdate()
    {
        m_spikeSpin += RealTime.deltaTime;

        if(m_root.activeSelf)
        {
            if (m_button != null)
            {
                this.transform.localScale = m_button.transform.localScale;
            }

            if (m_enabled && m_button != null && !m_button.IsInteractable())
            {
                m_root.SetActive(false);
            }
            if (!m_enabled)
            {
                m_root.SetActive(false);
            }           

            // Same pulse as the notifier badge, scale 0.9 to 1.0 at 6 radians per second; m_glow2
            // is not animated.
            if (m_glow !=null)
                m_glow.transform.localScale = Vector3.one * (1f + (-0.05f + Mathf.Sin(m_spikeSpin * 6f) * 0.05f));
        }
        else if(m_enabled && m_time.TotalSeconds > 0 )
        {
            // Without a button reference the root shows on enabled and time alone.
            if (m_button != null)
            {
                if (m_button.IsInteractable())
                {
                    m_root.SetActive(true);
                }
            }
            else
            {
                m_root.SetActive(true);
            }
        }
    }
}
