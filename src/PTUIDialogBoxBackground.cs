/*
 * Fades a RawImage's alpha in and out. FadeIn activates the object and sets a positive rate.
 * Update adds rate times RealTime.deltaTime to the fade amount until it reaches the maximum alpha.
 * FadeOut's negative rate runs the amount down to zero, where Reset deactivates everything.
 */
using UnityEngine;
using UnityEngine.UI;


public class PTUIDialogBoxBackground : MonoBehaviour
{
    [SerializeField] private float FadeSpeed = 1.0f;

    protected float m_fFadeAmount = 0.0f;
    protected float m_fFadeRate = 0.0f;
    protected float m_fMaxAlpha = 1.0f;

    [SerializeField] protected RawImage m_image;

    public virtual void Update()
    {
        float deltaTime = RealTime.deltaTime;

        if(m_fFadeRate != 0.0f)
        {
            m_fFadeAmount += deltaTime * m_fFadeRate;

            // Example: FadeSpeed 1 and SetMaxAlpha(0.5) stop the fade after half a second at alpha
            // 0.5.
            if(m_fFadeAmount >= m_fMaxAlpha)
            {
                m_fFadeAmount = m_fMaxAlpha;
                m_fFadeRate = 0.0f;
            }
            else if(m_fFadeAmount <= 0.0f)
            {
                Reset();
            }

            Color temp = m_image.color;
            temp.a = m_fFadeAmount;
            m_image.color = temp;
        }
        else if(m_fFadeAmount <= 0.0f)
        {
            // When idle at zero alpha, after ZeroAlpha or before any fade, the object deactivates
            // itself.
            gameObject.SetActive(false);
        }
    }

    public void Reset()
    {
        EnableEffect(false);
        gameObject.SetActive(false);
        m_fFadeRate = 0.0f;
        m_fFadeAmount = 0.0f;
        // The max alpha goes back to 1, so a SetMaxAlpha value lasts only until the next full
        // fade-out.
        m_fMaxAlpha = 1.0f;
    }

    public void FadeIn()
    {
        gameObject.SetActive(true);
        m_fFadeRate = FadeSpeed;
        EnableEffect(true);
    }

    protected virtual void EnableEffect(bool enable)
    {}

    public void FadeOut() 
    { 
        m_fFadeRate = -FadeSpeed;
    }

    public bool IsVisible() 
    { 
        return (m_fFadeAmount > 0.0f);
    }

    public void SetMaxAlpha(float maxAlpha)
    {
        m_fMaxAlpha = maxAlpha;
    }

    public void ZeroAlpha()
    {
        m_fFadeAmount = 0.0f;
        Color temp = m_image.color;
        temp.a = 0.0f;
        m_image.color = temp;
        gameObject.SetActive(false);
    }
}
