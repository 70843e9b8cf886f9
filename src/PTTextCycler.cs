/*
 * Cycles a PTTextMeshPro component through a list of strings, showing each for m_displayTimer
 * seconds of RealTime. With two or more strings it fades alpha over m_fadeTime at the start and
 * end of each showing. Every change to the list restarts the sequence from the first string via
 * InitSequence.
 */
using UnityEngine;
using System.Collections.Generic;

public class PTTextCycler : MonoBehaviour
{
    private List<string> m_strings = new List<string>();

    public float m_displayTimer = 2.5f;
    public float m_fadeTime     = 0.25f;

    private int m_stringIdx;
    private PTTextMeshPro m_ptTMP;
    private float m_timer;

    private void Awake()
    {
        InitSequence();
    }

    public void AddString(string displayString)
    {
        m_strings.Add(displayString);
        InitSequence();
    }

    public void ClearStrings()
    {
        m_strings.Clear();
        InitSequence();
    }

    private void InitSequence()
    {
        m_stringIdx = 0;
        m_timer = m_displayTimer;

        if (m_ptTMP == null)
        {
            m_ptTMP = GetComponent<PTTextMeshPro>();
        }
        if(m_ptTMP)
        {
            // With several strings the first one starts invisible so that it fades in; a single
            // string is shown fully, and an empty list clears the text.
            if (m_strings.Count > 1)
            {
                SetText(m_strings[0]);
                SetAlpha(0.0f);
            }
            else if (m_strings.Count == 1)
            {
                SetText(m_strings[0]);
                SetAlpha(1.0f);
            }
            else
            {
                SetText(string.Empty);
            }
        }
    }

    private void Update()
    {
        if (m_strings.Count > 0)
        {
			m_timer -= RealTime.deltaTime;
			if (m_timer <= 0.0f)
            {
                // Adding the interval rather than resetting keeps any overshoot, e.g. with 2.5
                // seconds a timer at -0.1 becomes 2.4.
                m_timer += m_displayTimer;

                // Change string
                ++m_stringIdx;
                if (m_stringIdx >= m_strings.Count)
                {
                    m_stringIdx = 0;
                }
                SetText(m_strings[m_stringIdx]);
            }

            // Update alpha
            float alpha = 1.0f;
            // With display 2.5 and fade 0.25, a timer of 2.4 means 0.1 seconds shown, giving alpha
            // 0.4 while fading in; a timer of 0.1 gives alpha 0.4 while fading out. The fade-in
            // test runs second, so it wins if the two windows overlap.
            if (m_strings.Count > 1)
            {
                if(m_timer < m_fadeTime)
                {
                    alpha = m_timer / m_fadeTime;
                }
                float displayTime = m_displayTimer - m_timer;
                if(displayTime < m_fadeTime)
                {
                    alpha = displayTime / m_fadeTime;
                }
            }
            SetAlpha(alpha);
        }
    }

    private void SetText(string text)
    {
        if (m_ptTMP != null)
        {
            m_ptTMP.text = text;
        }
    }

    private void SetAlpha(float alpha)
    {
        if (m_ptTMP != null)
        {
            Color color = m_ptTMP.color;
            color.a = alpha;
            m_ptTMP.color = color;
        }
    }
}
